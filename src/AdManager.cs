/*
 * Loads and shows Google Mobile Ads rewarded videos and interstitials, skipping every load and
 * show when DBHandler.instance.iap is set. SDK callbacks queue their work onto
 * UnityMainThreadDispatcher before they touch game state. Opening an ad pauses music and sets
 * Time.timeScale to 0. Closing one records the close time, resumes the game and loads the next ad.
 * Load results and rewards go to listeners through NotificationCenter, and ShowInterstitial also
 * runs when the app returns from pause.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdManager : MonoBehaviour 
{
    /// <summary>
    /// Only the first AdManager to wake is stored here; later copies leave it pointing at the
    /// first.
    /// </summary>
    public static AdManager instance = null;

    /// <summary>
    /// RewardBasedVideoAd.Instance is one shared object and this method runs again after each close
    /// or failed show, so without this flag each handler would be subscribed, and fire, once per
    /// request.
    /// </summary>
    bool m_rewardBasedEventHandlersSet = false;
    /// <summary>
    /// Set true when either ad kind opens and false when it closes; ShowInterstitial will not show
    /// while it is true.
    /// </summary>
    bool m_isAdStarted = false;
    InterstitialAd m_interstitial;
    /// <summary>
    /// MinValue makes the 60-second gap in ShowInterstitial pass for the first ad of the session.
    /// </summary>
    DateTime m_lastAdCloseTime = DateTime.MinValue;

    void Awake()
    {
        if (instance == null)
            instance = this;
    }

    void Start()
    {
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();

        RequestRewardBasedVideo();
        RequestInterstitial();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus false means the app is resuming; the interstitial is tried 0.1 seconds later
        // through LeanTween rather than inside this callback.
        if (pauseStatus == false && !DBHandler.instance.iap)
        {
            LeanTween.delayedCall(0.1f, () =>
            {
                ShowInterstitial();
            });
        }
    }

    public void RequestRewardBasedVideo()
    {
        if (DBHandler.instance.iap)
            return;
        
        string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";

        // Get singleton reward based video ad reference.
        RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the rewarded video ad with the request.
        rewardBasedVideo.LoadAd(request, adUnitId);

        // Attach event method to the video ad.
        if (m_rewardBasedEventHandlersSet == false)
        {
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

            m_rewardBasedEventHandlersSet = true;
        }
    }

    #region Event for reward
    void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        // Success and failure post the same notification, so listeners must read rewardVideoLoaded
        // to learn the outcome.
        UnityMainThreadDispatcher.instance.Enqueue(() =>
        {
            MonoBehaviour.print("HandleRewardBasedVideoLoaded");

            NotificationCenter.defaultCenter.PostNotification(this, "OnVideoLoadEventNotifycation");
        });
    }

    void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        UnityMainThreadDispatcher.instance.Enqueue(() =>
        {
            NotificationCenter.defaultCenter.PostNotification(this, "OnVideoLoadEventNotifycation");
        });
    }

    void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        UnityMainThreadDispatcher.instance.Enqueue(() =>
        {
            m_isAdStarted = true;

            PauseGame();
        });
    }

    void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoClosed");

        // The next video is requested at once so one may be ready by the next ShowRewardVideo
        // call.
        UnityMainThreadDispatcher.instance.Enqueue(() =>
        {
            RequestRewardBasedVideo();
            m_lastAdCloseTime = System.DateTime.Now;
            m_isAdStarted = false;

            ResumeGame();
        });
    }

    void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Grants the reward through DBHandler before the two notifications, so their listeners see
        // the updated data.
        UnityMainThreadDispatcher.instance.Enqueue(() =>
        {
            DBHandler.instance.WatchVideoDone();
            NotificationCenter.defaultCenter.PostNotification(this, "OnPurchaseDoneNotifycation");
            NotificationCenter.defaultCenter.PostNotification(this, "OnWatchVideoDoneNotifycation");
        });
    }

    /// <summary>
    /// Reports the shared ad's loaded state without checking iap.
    /// </summary>
    public bool rewardVideoLoaded
    {
        get
        {
            RewardBasedVideoAd ad = RewardBasedVideoAd.Instance;

            return ad.IsLoaded();
        }
    }

    /// <summary>
    /// When nothing is loaded, this only starts a load; the caller gets no ad this time and can
    /// wait for OnVideoLoadEventNotifycation.
    /// </summary>
    public void ShowRewardVideo()
    {
        if (DBHandler.instance.iap)
            return;
        
        RewardBasedVideoAd ad = RewardBasedVideoAd.Instance;

        if (ad.IsLoaded())
        {
            ad.Show();
        }
        else
        {
            RequestRewardBasedVideo();
        }
    }
    #endregion

    #region Event for Interstitial
    /// <summary>
    /// Each call destroys the previous InterstitialAd and builds a new one, so handlers go onto a
    /// fresh object and need no guard flag.
    /// </summary>
    void RequestInterstitial()
    {
        if (DBHandler.instance.iap)
            return;
        
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        if (m_interstitial != null)
            m_interstitial.Destroy();

        // Initialize an InterstitialAd.
        m_interstitial = new InterstitialAd(adUnitId);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the interstitial with the request.
        m_interstitial.LoadAd(request);

        // Attach event method to the interstitial.
        m_interstitial.OnAdFailedToLoad += HandleAdmobAdFailedToLoad;
        m_interstitial.OnAdOpening += HandleAdmobAdOpening;
        m_interstitial.OnAdClosed += HandleAdmobAdClosed;
 }

    public void HandleAdmobAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleAdmobAdFailedToLoad");
    }

    private void HandleAdmobAdOpening(object sender, EventArgs args)
    {
        UnityMainThreadDispatcher.instance.Enqueue(() =>
        {
            m_isAdStarted = true;

            PauseGame();
        });
    }

    private void HandleAdmobAdClosed(object sender, EventArgs args)
    {
        UnityMainThreadDispatcher.instance.Enqueue(() =>
        {
            Debug.Log("Interstitial ad closed");
            m_lastAdCloseTime = System.DateTime.Now;
            m_isAdStarted = false;
            RequestInterstitial();

            ResumeGame();
        });
    }

    /// <summary>
    /// Checks run in order: iap or level below adStartLevel, an ad already open, not loaded (which
    /// starts a reload), then the cooldown. Example: a close at 12:00:00 blocks a call at 12:00:45
    /// (45 &lt; 60), while a call at 12:01:05 shows.
    /// </summary>
    public void ShowInterstitial()
    {
        if (DBHandler.instance.iap || DBHandler.instance.GetMaxPassedLevel() < DBHandler.instance.adStartLevel)
            return;
        
        if (m_isAdStarted)
            return;

        if (m_interstitial == null || !m_interstitial.IsLoaded())
        {
            RequestInterstitial();
            return;
        }

        if ((System.DateTime.Now - m_lastAdCloseTime).TotalSeconds < 60)
            return;

        m_interstitial.Show();
    }
    #endregion

    /// <summary>
    /// Time.timeScale 0 freezes scaled time while the ad is up; ResumeGame sets it back to 1, not
    /// to any earlier value.
    /// </summary>
    void PauseGame()
    {
        AudioManager.instance.PauseMusic();
        Time.timeScale = 0.0f;
    }

    void ResumeGame()
    {
        AudioManager.instance.ResumeMusic();
        Time.timeScale = 1.0f;
    }
}
