// Stand-in for the analytics service (UnityEngine.Analytics): plain, logs each event with Debug.Log.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var line = new StringBuilder("Analytics: ").Append(customEventName);
            if (eventData != null)
            {
                foreach (var pair in eventData)
                {
                    line.Append(' ').Append(pair.Key).Append('=').Append(System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                }
            }
            Debug.Log(line.ToString());
            // Always Ok, the only value of this enum. The service's AnalyticsResult also has
            // failure values.
            return AnalyticsResult.Ok;
        }
    }
}
