/*
 * Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api), written for this project: no
 * network; an ad that is shown prints a line to standard output. Only the members called here.
 */
using System;

namespace GoogleMobileAds.Api {
    public class AdRequest {
        public class Builder {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd {
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;
        public void Show() => Console.WriteLine("[interstitial ad shown]");
    }

    public enum AdSize { Banner }

    public enum AdPosition { Bottom }

    public class BannerView {
        public BannerView(string adUnitId, AdSize adSize, AdPosition adPosition) { }

        public void LoadAd(AdRequest request) => Console.WriteLine("[banner ad shown]");
    }
}
