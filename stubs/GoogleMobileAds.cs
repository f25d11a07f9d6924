// Stand-in for Google Mobile Ads (AdMob) interstitials: every load succeeds at once, and showing
// an ad prints it and closes it straight away, as a viewer dismissing it would.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public Dictionary<string, string> Extras { get; private set; }

        private AdRequest(Dictionary<string, string> extras)
        {
            Extras = extras;
        }

        public class Builder
        {
            private readonly Dictionary<string, string> extras = new Dictionary<string, string>();

            public Builder AddExtra(string key, string value)
            {
                extras[key] = value;
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new Dictionary<string, string>(extras));
            }
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            Debug.Log("Interstitial ad shown");
            loaded = false;
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }

        /// <summary>Releases the ad: it no longer shows nor raises its events.</summary>
        public void Destroy()
        {
            loaded = false;
            OnAdClosed = null;
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
