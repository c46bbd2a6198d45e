// Stand-in for Photon PUN (PhotonPlayer): a player of the in-process room.
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public readonly bool isLocal;
    public string name;
    public string UserId { get; set; }
    public readonly Hashtable customProperties = new Hashtable();

    public PhotonPlayer(int id, bool isLocal, string name)
    {
        ID = id;
        this.isLocal = isLocal;
        this.name = name;
    }

    public string NickName { get { return name; } set { name = value; } }

    public string userId { get { return UserId; } }

    // Merges into the player's properties; a null value removes the key, as on Photon's server.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var pair in propertiesToSet)
        {
            if (pair.Value == null)
                customProperties.Remove(pair.Key);
            else
                customProperties[pair.Key] = pair.Value;
        }
    }

    internal static PhotonPlayer Find(int id)
    {
        Room room = PhotonNetwork.room;
        return room == null ? null : room.players.Find(p => p.ID == id);
    }

    public override string ToString()
    {
        return "#" + ID.ToString("00") + " '" + name + "'";
    }
}
