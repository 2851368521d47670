// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): analytics calls only log what would be sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Takes no callbacks and sets IsInitialized at once; the SDK's Init accepts optional
        /// callbacks such as onInitComplete.
        /// </summary>
        public static void Init()
        {
            IsInitialized = true;
            Debug.Log("FB (stand-in): Init");
        }

        public static void ActivateApp()
        {
            if (Ready("ActivateApp"))
            {
                Debug.Log("FB (stand-in): ActivateApp");
            }
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            if (!Ready("LogAppEvent"))
            {
                return;
            }
            string line = "FB (stand-in): LogAppEvent " + logEvent;
            if (valueToSum.HasValue)
            {
                line += " value " + valueToSum.Value;
            }
            if (parameters != null && parameters.Count > 0)
            {
                line += " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}";
            }
            Debug.Log(line);
        }

        static bool Ready(string call)
        {
            if (!IsInitialized)
            {
                Debug.LogError("FB (stand-in): " + call + " before FB.Init()");
            }
            return IsInitialized;
        }
    }
}
