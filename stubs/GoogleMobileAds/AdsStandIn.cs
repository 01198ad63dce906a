// Stand-in for the Google Mobile Ads Unity plug-in (GoogleMobileAds.Api, old v3 API): the
// stand-in's own switches and its hidden "[Ads]" runner. As on the device, an ad's answers come
// back on a later frame: a load completes on the next frame, and a shown full-screen ad pauses the
// app, raises its events and resumes the app on the frame after Show. The runner lives across
// scenes; when it is gone (the world was torn down) pending answers and the rewarded-video
// singleton go with it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class AdsStandIn
    {
        /// Tests only: a rewarded video closes without raising OnAdRewarded.
        public static bool CloseWithoutReward;

        static AdsRunner runner;

        /// Runs the action on the next frame.
        internal static void Later(Action action)
        {
            CheckWorld();
            if (runner == null)
            {
                var go = new GameObject("[Ads]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<AdsRunner>();
            }
            runner.pending.Add(action);
        }

        /// A runner that existed and is now destroyed means a new world: forget the old one's ads.
        internal static void CheckWorld()
        {
            if (!(runner is null) && runner == null)
            {
                runner = null;
                RewardBasedVideoAd.Forget();
            }
        }

        internal static void Log(string message) { Debug.Log("[Ads] " + message); }
    }

    public class AdsRunner : MonoBehaviour
    {
        internal readonly List<Action> pending = new List<Action>();

        void Update()
        {
            // Only what was pending when the frame began; if one throws, the rest wait a frame.
            for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
            {
                var action = pending[0];
                pending.RemoveAt(0);
                action();
            }
        }
    }
}
