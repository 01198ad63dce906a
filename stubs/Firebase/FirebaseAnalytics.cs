// Stand-in for the Firebase Analytics SDK (Firebase.Analytics): there is no analytics server, so
// each event and screen is written to the log through Debug.Log.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            Debug.Log("[Analytics] event " + name);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("[Analytics] screen " + screenName + (string.IsNullOrEmpty(screenClass) ? "" : " (" + screenClass + ")"));
        }
    }
}
