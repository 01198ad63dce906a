// Stand-in for the Google Mobile Ads Unity plug-in (GoogleMobileAds.Api, old v3 API): the small
// value types (MobileAds, AdRequest, AdSize, AdPosition, event arguments, Reward).
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static bool iOSAppPauseOnBackground { get; private set; }
        public static void SetiOSAppPauseOnBackground(bool pause) { iOSAppPauseOnBackground = pause; }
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
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize SmartBanner = new AdSize(0, 0); // full width, height by screen
        public int Width { get; private set; }
        public int Height { get; private set; }
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }
}
