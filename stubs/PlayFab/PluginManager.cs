// Stand-in for the PlayFab SDK (PlayFab): the serializer plugin, handed on to System.Text.Json with fields included.
using System.Text.Json;

namespace PlayFab
{
    public enum PluginContract { PlayFab_Serializer }

    public interface ISerializerPlugin
    {
        T DeserializeObject<T>(string serialized);
        string SerializeObject(object obj);
    }

    public static class PluginManager
    {
        static readonly ISerializerPlugin serializer = new JsonPlugin();

        public static T GetPlugin<T>(PluginContract contract) where T : class
        {
            return serializer as T;
        }
    }

    internal sealed class JsonPlugin : ISerializerPlugin
    {
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public T DeserializeObject<T>(string serialized) { return JsonSerializer.Deserialize<T>(serialized, Options); }
        public string SerializeObject(object obj) { return JsonSerializer.Serialize(obj, Options); }
    }
}
