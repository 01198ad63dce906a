// Stand-in for Firebase Remote Config (Firebase.RemoteConfig, the old static API): there is no
// server, so a fetch completes at once with nothing new and GetValue answers the defaults given
// to SetDefaults. As in Firebase, values are kept as strings and converted when read; a value
// that does not convert reads as 0, and an unknown key reads as empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (defaults)
            {
                defaults.Clear();
                foreach (var pair in values) defaults[pair.Key] = ToConfigString(pair.Value);
            }
        }

        /// Completes at once: no server answers, so there is nothing to activate.
        public static Task FetchAsync(TimeSpan cacheExpiration) { return Task.CompletedTask; }

        /// False: no fetched values are waiting.
        public static bool ActivateFetched() { return false; }

        public static ConfigValue GetValue(string key)
        {
            lock (defaults)
            {
                string value;
                return defaults.TryGetValue(key, out value) ? new ConfigValue(value) : new ConfigValue(null);
            }
        }

        static string ToConfigString(object value)
        {
            if (value is string s) return s;
            if (value is IEnumerable list) // string[] and the like: comma-joined
            {
                var parts = new List<string>();
                foreach (var item in list) parts.Add(ToConfigString(item));
                return string.Join(",", parts);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public struct ConfigValue
    {
        readonly string value;
        internal ConfigValue(string value) { this.value = value; }

        public string StringValue { get { return value ?? ""; } }

        public long LongValue
        {
            get
            {
                long l;
                return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : 0;
            }
        }

        public double DoubleValue
        {
            get
            {
                double d;
                return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
        }
    }
}
