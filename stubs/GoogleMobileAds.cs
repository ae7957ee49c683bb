// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): the banner prints what would be on the screen.
using System;

namespace GoogleMobileAds.Api {
    public enum AdPosition { Top, Bottom }

    public class AdSize {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest {
        public class Builder {
            public Builder AddTestDevice (string deviceId) => this;
            public AdRequest Build () => new AdRequest();
        }
    }

    public static class MobileAds {
        public static void Initialize (string appId) { }
    }

    public class BannerView {
        private AdPosition position;
        public BannerView (string adUnitId, AdSize adSize, AdPosition position) { this.position = position; }
        /// <summary>
        /// LoadAd shows the banner at once and never fails, where the real banner loads over the
        /// network first.
        /// </summary>
        public void LoadAd (AdRequest request) => Show();
        public void Show () => Console.WriteLine("[banner] shown at the " + position.ToString().ToLower());
        public void Hide () => Console.WriteLine("[banner] hidden");
        public void SetPosition (AdPosition adPosition) { position = adPosition; }
        public void Destroy () => Console.WriteLine("[banner] destroyed");
    }
}
