/*
 * Runs AdMob banner, interstitial and rewarded video ads through a singleton that is created on
 * first use, with Unity Ads "rewardedVideo" as a second source for rewarded video. The first read
 * of Instance builds a persistent object, sets up the ad objects and requests all three ad types.
 * The static Show and Hide methods do nothing until that instance exists. Interstitials reload
 * after each close. Rewarded video is requested again after a failed load and after a reward.
 * OnGainVideoReward is raised for a completed video from either source.
 */
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;

/// <summary> Класс для работы с рекламой. </summary>
internal class AdsManager : ExtMonoBeh {
    private static AdsManager _instance;
    /// <summary>
    /// Set by the AdMob loaded event and cleared before every new video request, so it is true only
    /// while an AdMob video is ready to show.
    /// </summary>
    private bool _isVadLoaded;

    /// <summary>
    /// Raised for each earned reward, either from AdMob's rewarded event or from a Unity Ads show
    /// that finished.
    /// </summary>
    public UnityAction OnGainVideoReward;

    private InterstitialAd _interAd;
    private BannerView _banner;
    private string _videoRewardId;

    public static AdsManager Instance {
        get {
            // DontDestroyOnLoad keeps the object across scene loads, so Init and the first ad
            // requests run once per app run.
            if (_instance == null) {
                var o = new GameObject("AdsManager");
                DontDestroyOnLoad(o);
                _instance = o.AddComponent<AdsManager>();
                _instance.Init();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Stays false until Instance has been read at least once, even when Unity Ads already has a
    /// video ready.
    /// </summary>
    public static bool IsVadLoaded => _instance != null && (_instance._isVadLoaded || Advertisement.IsReady("rewardedVideo"));

    private void Init() {
        const string appId = "YOUR_ADMOB_APP_ID";
        const string bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
        const string interId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
        _videoRewardId = "YOUR_ADMOB_REWARDED_UNIT_ID";

        MobileAds.Initialize(appId);
        _banner = new BannerView(bannerId, AdSize.Banner, AdPosition.Bottom);
        _interAd = new InterstitialAd(interId);
        // Requesting a new interstitial on close keeps one loaded for the next ShowInter call.
        _interAd.OnAdClosed += (sender, args) => RequestInter();

        RewardBasedVideoAd.Instance.OnAdRewarded += (sender, reward) => GainVideoReward();
        RewardBasedVideoAd.Instance.OnAdLoaded += (sender, args) => _isVadLoaded = true;
        // A failed load is retried through TweenWait with a delay of 30, and the retry repeats for
        // as long as loads keep failing.
        RewardBasedVideoAd.Instance.OnAdFailedToLoad += (sender, args) => {
            new TweenWait(30, x => RequestVideo()).DoAlive();
        };

        Request();
    }


    private void Request() {
        var adRequest = new AdRequest.Builder().TagForChildDirectedTreatment(true).Build();
        _banner.LoadAd(adRequest);
        RequestInter();
        RequestVideo();
    }


    private void RequestInter() {
        var adRequest = new AdRequest.Builder().TagForChildDirectedTreatment(true).Build();
        _interAd.LoadAd(adRequest);
    }


    private IEnumerator AsyncRequestVideo() {
        _isVadLoaded = false;
        yield return new WaitForSeconds(1.5f);
        RequestVideo();
    }


    private void RequestVideo() {
        _isVadLoaded = false;
        var adRequest = new AdRequest.Builder().TagForChildDirectedTreatment(true).Build();
        RewardBasedVideoAd.Instance.LoadAd(adRequest, _videoRewardId);
    }


    private void GainVideoReward() {
        if (OnGainVideoReward != null) OnGainVideoReward();
        // The flag is cleared at once, so IsVadLoaded no longer reports the AdMob video that was
        // just used; the next request follows after 1.5 seconds.
        StartCoroutine(AsyncRequestVideo());
    }


    /**
     * Показывает баннер. Место показа фиксировано.
     */
    public static void ShowBanner() {
        if (_instance != null && _instance._banner != null) _instance._banner.Show();
    }


    /**
     * Скрывает баннер. 
     */
    public static void HideBanner() {
        if (_instance != null && _instance._banner != null) _instance._banner.Hide();
    }


    /**
     * Показать межстраничную рекламу (межстраничная реклама - это полноэкранное объявление, которое выстреливает в определенный момент работы приложения).
     */
    public static void ShowInter() {
        if (_instance != null && _instance._interAd != null && _instance._interAd.IsLoaded()) _instance._interAd.Show();
    }


    /**
     * Показывает видео из RewardVideo ( вознаграждаемая реклама - по окончанию просмотра ролика игроку выдаётся приз).
     * Если видео не готово то попытается показать из альтернативного источника.
     */
    public static void ShowVideo() {
        if (IsVadLoaded) {
            // AdMob is tried first. Unity Ads is used only when no AdMob video is loaded, and its
            // reward is granted only for ShowResult.Finished.
            if (_instance._isVadLoaded) {
                RewardBasedVideoAd.Instance.Show();
            } else if (Advertisement.IsReady("rewardedVideo")) {
                var options = new ShowOptions { resultCallback = x => { if (x == ShowResult.Finished) _instance.GainVideoReward(); } };
                Advertisement.Show("rewardedVideo", options);
            }
        }
    }


    /**
     * Позволяет отключить всю рекламу.
     */
    public static void TurnOff() {
        if (_instance != null) {
            HideBanner();
            // With the interstitial dropped, ShowInter becomes a no-op; only the AdMob video flag
            // is cleared here.
            _instance._interAd = null;
            _instance._isVadLoaded = false;
        }
    }
}
