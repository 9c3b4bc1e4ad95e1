// Stand-in for the Google Mobile Ads plug-in: interstitials that show nothing. A loaded ad raises
// AdOpened when shown and AdClosed as the player closes it on the next frame; then it must be loaded again.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        bool loaded;

        public event EventHandler<EventArgs> AdOpened = delegate { };
        public event EventHandler<EventArgs> AdClosed = delegate { };

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { loaded = true; }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            AdOpened(this, EventArgs.Empty);
            PlayerLoop.nextFrame += () => AdClosed(this, EventArgs.Empty);
        }
    }
}
