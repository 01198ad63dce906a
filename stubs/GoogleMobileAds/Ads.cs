// Stand-in for the Google Mobile Ads Unity plug-in (GoogleMobileAds.Api, old v3 API): banner,
// interstitial and rewarded video. Every ad loads on the next frame (OnAdLoaded). A shown full-screen ad is spent: it is not loaded again until
// the next LoadAd. Showing it pauses the app (OnApplicationPause(true) through the engine), raises
// its events and then resumes the app, so a rewarded video's reward is known before the resume.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// What the three kinds share: one load at a time, answered on the next frame.
    public abstract class AdBase
    {
        bool loaded, destroyed;
        int loadId;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        internal void StartLoad()
        {
            if (destroyed) return;
            loaded = false;
            int id = ++loadId;
            AdsStandIn.Later(() =>
            {
                if (destroyed || id != loadId) return; // destroyed or superseded by a newer load
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Destroy() { destroyed = true; loaded = false; }

        /// Spends a loaded full-screen ad: on the next frame the app pauses, showing runs, the ad
        /// closes and the app resumes.
        internal void StartShow(string kind, Action showing)
        {
            if (!IsLoaded()) { AdsStandIn.Log(kind + " not loaded, not shown"); return; }
            loaded = false;
            AdsStandIn.Later(() =>
            {
                AdsStandIn.Log(kind + " shown");
                StandIn.SetAppPaused(true);
                try
                {
                    showing?.Invoke();
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                    AdsStandIn.Log(kind + " closed");
                }
                finally { StandIn.SetAppPaused(false); }
            });
        }
    }

    public class BannerView : AdBase
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) { StartLoad(); }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { StartLoad(); }

        public void Show() { StartShow("interstitial", null); }
    }

    public class RewardBasedVideoAd : AdBase
    {
        static RewardBasedVideoAd instance;

        public static RewardBasedVideoAd Instance
        {
            get
            {
                AdsStandIn.CheckWorld();
                return instance ?? (instance = new RewardBasedVideoAd());
            }
        }

        internal static void Forget() { instance = null; }

        RewardBasedVideoAd() { }

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        /// Never raised (nobody taps the ad), so its handlers are not kept.
        public event EventHandler<EventArgs> OnAdLeavingApplication { add { } remove { } }

        public void LoadAd(AdRequest request, string adUnitId) { StartLoad(); }

        /// Opening, Started, Rewarded (unless AdsStandIn.CloseWithoutReward), then Closed.
        public void Show()
        {
            StartShow("rewarded video", () =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                if (AdsStandIn.CloseWithoutReward)
                    AdsStandIn.Log("rewarded video closed before the reward");
                else
                    OnAdRewarded?.Invoke(this, new Reward());
            });
        }
    }
}
