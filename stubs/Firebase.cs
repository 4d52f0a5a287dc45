// Stand-in for Firebase: the app check answers Available (nothing to fix on this machine), and Remote
// Config is a small working replacement that serves the string values of the JSON file named by the
// setting REMOTE_CONFIG_FILE; no setting or no file is a failed fetch. Remote Config logs each call.
// ContinueWithOnMainThread runs its continuation in a frame of the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            Debug.Log("Firebase CheckAndFixDependenciesAsync");
            return Task.Run(() => DependencyStatus.Available);
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            var done = new TaskCompletionSource();
            task.ContinueWith(t => PlayerLoop.Post(() =>
            {
                continuation(t);
                done.SetResult();
            }));
            return done.Task;
        }
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Error, Throttled }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason;
    }

    public class ConfigValue
    {
        readonly string text;
        public ConfigValue(string text) => this.text = text ?? "";
        public string StringValue => text;
        public long LongValue => long.TryParse(text, out var v) ? v : 0;
        public bool BooleanValue => text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        public double DoubleValue => double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0;
    }

    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, object> defaults = new Dictionary<string, object>();
        static Dictionary<string, string> fetched = new Dictionary<string, string>(), active = new Dictionary<string, string>();
        static DateTime fetchedAt = DateTime.MinValue;

        public static ConfigInfo Info { get; private set; } = new ConfigInfo();
        public static IEnumerable<string> Keys => active.Keys.Union(defaults.Keys).ToList();

        static void Log(string call) => Debug.Log("RemoteConfig " + call);

        public static void SetDefaults(IDictionary<string, object> defaultValues)
        {
            Log("SetDefaults, " + defaultValues.Count + " values");
            defaults = new Dictionary<string, object>(defaultValues);
        }

        // A good fetch younger than cacheExpiration is reused, not read again.
        public static Task FetchAsync(TimeSpan cacheExpiration) => Task.Run(() =>
        {
            if (DateTime.UtcNow - fetchedAt < cacheExpiration)
            {
                Log("FetchAsync: cached values reused");
                return;
            }
            var file = Environment.GetEnvironmentVariable("REMOTE_CONFIG_FILE");
            try
            {
                fetched = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
                fetchedAt = DateTime.UtcNow;
                Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success };
                Log("FetchAsync: Success, " + fetched.Count + " values from " + file);
            }
            catch (Exception e)
            {
                Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error };
                Log("FetchAsync: Failure, " + e.Message);
            }
        });

        /// <summary>
        /// This always returns true; Firebase returns false when no fetched config exists or it is
        /// already active.
        /// </summary>
        public static bool ActivateFetched()
        {
            Log("ActivateFetched");
            active = new Dictionary<string, string>(fetched);
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            Log("GetValue " + key);
            return new ConfigValue(active.TryGetValue(key, out var v) ? v : defaults.GetValueOrDefault(key)?.ToString());
        }

        /// <summary>
        /// Not part of Firebase: PlayerLoop.Reset calls it to drop defaults, fetched and active
        /// values and the fetch time between tests.
        /// </summary>
        internal static void Reset()
        {
            defaults.Clear();
            fetched.Clear();
            active.Clear();
            fetchedAt = DateTime.MinValue;
            Info = new ConfigInfo();
        }
    }
}
