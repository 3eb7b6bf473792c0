// Stand-in for the ad services (GoogleMobileAds.Api, UnityEngine.Advertisements): loads succeed and
// raise their loaded events, a shown interstitial closes at once, a shown rewarded video raises its
// reward; Unity Ads never has anything ready. Nothing is shown; each call is logged.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Debug.Log("Ads: initialize " + appId); }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder TagForChildDirectedTreatment(bool value) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class Reward : EventArgs { }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class BannerView
    {
        public BannerView(string unitId, AdSize size, AdPosition position) { }
        public void LoadAd(AdRequest request) { Debug.Log("Ads: banner loaded"); }

        public void Show() { Debug.Log("Ads: banner shown"); }
        public void Hide() { Debug.Log("Ads: banner hidden"); }
    }

    public class InterstitialAd
    {
        private bool _loaded;
        public event EventHandler<EventArgs> OnAdClosed;
        /// <summary> How many interstitials were shown, in every instance. </summary>
        public static int ShownCount { get; private set; }

        public InterstitialAd(string unitId) { }

        public void LoadAd(AdRequest request)
        {
            _loaded = true;
        }

        public bool IsLoaded() { return _loaded; }

        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            ShownCount++;
            Debug.Log("Ads: interstitial shown and closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd _instance;
        private bool _loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        /// <summary>
        /// Unlike the plugin's lifelong singleton, this instance is dropped on each
        /// EnginePlayer.SceneReset, so handlers added before a reset stay on the old object.
        /// </summary>
        static RewardBasedVideoAd() { EnginePlayer.SceneReset += () => _instance = null; }

        public static RewardBasedVideoAd Instance { get { return _instance ?? (_instance = new RewardBasedVideoAd()); } }

        public void LoadAd(AdRequest request, string unitId)
        {
            _loaded = true;
            Debug.Log("Ads: rewarded video loaded");
            // OnAdLoaded fires inside LoadAd, before it returns, and the request and unit id are
            // ignored; the plugin loads over the network and raises the event later.
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Debug.Log("Ads: rewarded video watched");
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return false; }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads: nothing ready for " + placementId);
            options?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
