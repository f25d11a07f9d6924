// Stand-in for Firebase Remote Config and Firebase Analytics: remote config serves only the
// defaults the game sets (nothing is fetched); analytics events are printed to the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults.Clear();
            foreach (KeyValuePair<string, object> pair in values)
            {
                defaults[pair.Key] = pair.Value;
            }
        }

        public static ConfigValue GetValue(string key)
        {
            object value;
            defaults.TryGetValue(key, out value);
            return new ConfigValue(value);
        }
    }

    // A missing value reads as 0.
    public struct ConfigValue
    {
        private readonly object value;

        internal ConfigValue(object value)
        {
            this.value = value;
        }

        public double DoubleValue
        {
            get { return value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }

        public long LongValue
        {
            get { return value == null ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture); }
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Debug.Log("Analytics: " + name + " " + parameterName + " " + parameterValue);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("Analytics: screen " + screenName + (string.IsNullOrEmpty(screenClass) ? "" : " " + screenClass));
        }
    }
}
