// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): interstitials never get a fill.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    /// <summary>
    /// The real arguments carry a failure message; these carry none.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class InterstitialAd
    {
        private static bool fill;

        private bool loaded;

        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        public event EventHandler<EventArgs> AdOpened;
        public event EventHandler<EventArgs> AdClosing;
        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<EventArgs> AdLeftApplication;

        public InterstitialAd(string adUnitId)
        {
        }

        /// <summary>
        /// Answers at once, inside this call; the real plug-in raises AdLoaded or AdFailedToLoad
        /// later, when the network replies.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            loaded = fill;
            if (loaded)
            {
                if (AdLoaded != null)
                    AdLoaded(this, EventArgs.Empty);
            }
            else if (AdFailedToLoad != null)
            {
                AdFailedToLoad(this, new AdFailedToLoadEventArgs());
            }
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // No screen here: a shown ad is seen and closed at once.
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            if (AdOpened != null)
                AdOpened(this, EventArgs.Empty);
            if (AdClosing != null)
                AdClosing(this, EventArgs.Empty);
            if (AdClosed != null)
                AdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
        }

        public static void ResetForTest()
        {
            fill = false;
        }
    }
}
