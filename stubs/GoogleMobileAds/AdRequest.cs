// Stand-in for the Google Mobile Ads Unity plug-in (GoogleMobileAds.Api, old v3 API): the small
// value types (MobileAds, AdRequest, AdSize, AdPosition, event arguments, Reward).
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// iOS only: on Android (the stand-in's platform) it changes nothing.
        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
        public static readonly AdSize SmartBanner = new AdSize(); // full width, height by screen
        AdSize() { }
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs { }
}
