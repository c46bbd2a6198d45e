// Stand-in for the Appodeal Unity plugin (AppodealAds.Unity): a blank ad is always loaded; shows call the listener and are recorded.
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity
{
    public struct AdShow
    {
        public int AdType;
        public string Placement;
        public AdShow(int adType, string placement) { AdType = adType; Placement = placement; }
    }
}

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
        void onInterstitialExpired();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool precache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoExpired();
        void onRewardedVideoClicked();
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 3;
        public const int REWARDED_VIDEO = 128;

        static IInterstitialAdListener interstitialListener;
        static IRewardedVideoAdListener rewardedVideoListener;
        public static readonly List<AdShow> Shows = new List<AdShow>();

        static Appodeal()
        {
            EngineHost.Cleared += () => { interstitialListener = null; rewardedVideoListener = null; Shows.Clear(); };
        }

        /// <summary>
        /// True for any mask with an interstitial or rewarded bit, with no initialize call or
        /// network load as the plugin needs, and the loaded callbacks never fire.
        /// </summary>
        public static bool isLoaded(int adTypes) { return (adTypes & (INTERSTITIAL | REWARDED_VIDEO)) != 0; }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedVideoListener = listener; }

        public static bool show(int adTypes) { return show(adTypes, "default"); }

        public static bool show(int adTypes, string placement)
        {
            if (!isLoaded(adTypes)) return false;
            Shows.Add(new AdShow(adTypes, placement));
            // The callbacks fire inside show, before it returns, not later as the ad is shown and
            // closed, as they do in the plugin.
            if ((adTypes & REWARDED_VIDEO) != 0)
            {
                IRewardedVideoAdListener l = rewardedVideoListener;
                if (l != null)
                {
                    l.onRewardedVideoShown();
                    l.onRewardedVideoFinished(1, placement);
                    l.onRewardedVideoClosed(true);
                }
            }
            else
            {
                IInterstitialAdListener l = interstitialListener;
                if (l != null)
                {
                    l.onInterstitialShown();
                    l.onInterstitialClosed();
                }
            }
            return true;
        }
    }
}
