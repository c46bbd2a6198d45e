// Stand-in for the Photon client library (ExitGames.Client.Photon): Hashtable and the enums the game names.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum DebugLevel : byte { ERROR = 1 }

    public enum ConnectionProtocol : byte { Udp }

    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }
}
