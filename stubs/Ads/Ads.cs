// Stand-in for the ad service (Com.Google.Ads): banners and interstitials that show no ad.
using System;

namespace Com.Google.Ads
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
    }

    public class DismissScreenEventArgs : EventArgs
    {
    }

    public class AdView : Android.Widget.RelativeLayout
    {
        public AdView(Android.App.Activity context, AdSize size, string adUnitId) : base(context)
        {
        }

        public void LoadAd(AdRequest request)
        {
        }
    }

    public class InterstitialAd
    {
        public bool IsReady
        {
            // Always false in this stub, even after LoadAd; the real interstitial turns ready once
            // an ad has loaded.
            get { return false; }
        }

        public void Show()
        {
        }

        public void LoadAd(AdRequest request)
        {
        }
    }
}
