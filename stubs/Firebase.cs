// Stand-in for the remote-config service (Firebase, Firebase.RemoteConfig, Firebase.Unity.Editor):
// a fetch completes at once with no remote values, so GetValue gives the defaults that were set, as
// the real service does offline.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) { }
    }
}

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        private static readonly Dictionary<string, object> _defaults = new Dictionary<string, object>();

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            _defaults.Clear();
            foreach (var pair in defaults) _defaults[pair.Key] = pair.Value;
        }

        public static Task FetchAsync() { return Task.CompletedTask; }
        public static bool ActivateFetched() { return false; }

        public static ConfigValue GetValue(string key)
        {
            return new ConfigValue { StringValue = _defaults.TryGetValue(key, out var v) ? v?.ToString() ?? string.Empty : string.Empty };
        }
    }
}
