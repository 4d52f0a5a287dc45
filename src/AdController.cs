/*
 * Runs the game's ads through the AppLovin MAX SDK. Start retries SDK setup once a second until
 * the device reports a carrier or LAN connection. The GDPR consent event then passes consent to
 * the SDK and, the first time only, loads the banner, interstitial and rewarded ads. SDK callbacks
 * subscribed in OnEnable keep the cycle going: a loaded banner is shown, a hidden or failed ad is
 * reloaded, and a reward is handed out according to the RewardType string set before
 * ShowRewardedVideo. Interstitials pause the game through Time.timeScale until a hidden or failure
 * callback restores it. The persisted isPremiumUser flag blocks banners and interstitials, and
 * Firebase remote config can override the interstitial settings.
 */
using UnityEngine;
using UnityEngine.Events;

public class AdController : Singleton<AdController>
{
    /// <summary>
    /// Picks the reward in OnRewardedAdReceivedRewardEvent and the follow-up after dismissal.
    /// Callers set it before ShowRewardedVideo; this class changes it only when a second chance
    /// turns "SecondChance" into "SecondChanceTaken".
    /// </summary>
    public string RewardType;
    /// <summary>
    /// Car handed to GarageControl when RewardType is "CarReward".
    /// </summary>
    public int CarId;
    /// <summary>
    /// Set to true each time an interstitial is shown; nothing in this class sets it back.
    /// </summary>
    public bool DifferentRuleApplied;

    //For Interestitial Ads
    public bool showingInterestitial;

    //For RewardedVideo Ads
    public bool showingRewardedVideo;
    /// <summary>
    /// Passed to SetSdkKey in InitAppLovinMax; being serialized, a value set in the Inspector
    /// replaces this initializer.
    /// </summary>
    [SerializeField]
    string AppLovinMaxSDKKey = "YOUR_APPLOVIN_MAX_SDK_KEY";

    /// <summary>
    /// Shown together with the banner and hidden in RemoveBannerAd; the iPhone overlay is only ever
    /// hidden here.
    /// </summary>
    public GameObject BannerOverlay;
    public GameObject BannerOverlayiPhone;

    /// <summary>
    /// The active unit ids stay null until InitAppLovinMax copies the _Google values into them.
    /// </summary>
    private string bannerAdUnitId;
    private string interstitialAdUnitId;
    private string rewardedAdUnitId;

    private string bannerAdUnitId_Google = "YOUR_BANNER_AD_UNIT_ID";
    private string interstitialAdUnitId_Google = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    private string rewardedAdUnitId_Google = "YOUR_REWARDED_AD_UNIT_ID";

   /// <summary>
   /// Restored from PlayerPrefs in Awake and set by both purchase methods.
   /// </summary>
   [HideInInspector]
    public bool isPremiumUser;

    public static bool isGameLoaded = false;
    /// <summary>
    /// Default 25, replaced by the remote key int_ad_delay_and; a second-chance reward writes it
    /// into TimerManager.AdTimer, while showing an interstitial sets AdTimer to 0.
    /// </summary>
    public int IntrestitialDelay = 25;
    /// <summary>
    /// Tracks int_ad_return_value: true for 1 or more, false for 0 or less.
    /// </summary>
    public bool int_ad_return = true;
    public int int_ad_return_value = 1;
    public bool BannerLoaded;
    public bool FireBaseReady;
    /// <summary>
    /// Guards the first ad loads so that later GDPR events only update consent.
    /// </summary>
    bool isAppLovinInitialized;
    void Awake()
    {
        // A saved NoAdsPurchased of 1 restores premium status across sessions; DontDestroyOnLoad
        // keeps this object and its SDK callbacks alive through scene loads.
        if (PlayerPrefs.GetInt("NoAdsPurchased", 0) == 1)
        {
            isPremiumUser = true;
        }

        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        // Every subscription here has a matching removal in OnDisable; a missing removal would
        // make handlers fire twice after the object is re-enabled.
        GDPRConsentManager.OnGDPRVerified += OnGDPRVerifiedEvent;
        FirebaseController.OnFirebaseRemoteConfigServiceReady += OnFirebaseRemoteConfigServiceReadyEvent;
        MaxSdkCallbacks.OnBannerAdLoadedEvent += OnBannerAdLoadedEvent;

        //For Interstitial Ads
        MaxSdkCallbacks.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
        MaxSdkCallbacks.OnInterstitialLoadFailedEvent += OnInterstitialFailedEvent;
        MaxSdkCallbacks.OnInterstitialAdFailedToDisplayEvent += InterstitialFailedToDisplayEvent;
        MaxSdkCallbacks.OnInterstitialHiddenEvent += OnInterstitialDismissedEvent;

        //For RewardedVideo Ads
        MaxSdkCallbacks.OnRewardedAdLoadedEvent += OnRewardedAdLoadedEvent;
        MaxSdkCallbacks.OnRewardedAdHiddenEvent += OnRewardedAdDismissedEvent;
        MaxSdkCallbacks.OnRewardedAdLoadFailedEvent += OnRewardedAdFailedEvent;
        MaxSdkCallbacks.OnRewardedAdFailedToDisplayEvent += RewardedAdFailedToDisplayEvent;
        MaxSdkCallbacks.OnRewardedAdReceivedRewardEvent += OnRewardedAdReceivedRewardEvent;
    }

    void OnDisable()
    {
        GDPRConsentManager.OnGDPRVerified -= OnGDPRVerifiedEvent;
        FirebaseController.OnFirebaseRemoteConfigServiceReady -= OnFirebaseRemoteConfigServiceReadyEvent;
        MaxSdkCallbacks.OnBannerAdLoadedEvent -= OnBannerAdLoadedEvent;

        //For Interstitial Ads
        MaxSdkCallbacks.OnInterstitialLoadedEvent -= OnInterstitialLoadedEvent;
        MaxSdkCallbacks.OnInterstitialLoadFailedEvent -= OnInterstitialFailedEvent;
        MaxSdkCallbacks.OnInterstitialAdFailedToDisplayEvent -= InterstitialFailedToDisplayEvent;
        MaxSdkCallbacks.OnInterstitialHiddenEvent -= OnInterstitialDismissedEvent;

        //For RewardedVideo Ads
        MaxSdkCallbacks.OnRewardedAdLoadedEvent -= OnRewardedAdLoadedEvent;
        MaxSdkCallbacks.OnRewardedAdHiddenEvent -= OnRewardedAdDismissedEvent;
        MaxSdkCallbacks.OnRewardedAdLoadFailedEvent -= OnRewardedAdFailedEvent;
        MaxSdkCallbacks.OnRewardedAdFailedToDisplayEvent -= RewardedAdFailedToDisplayEvent;
        MaxSdkCallbacks.OnRewardedAdReceivedRewardEvent -= OnRewardedAdReceivedRewardEvent;
    }

    void Start()
    {
        InitAppLovinMax();
    }

    /// <summary>
    /// Forwards consent on every event, but loads ads only the first time. Example: a first event
    /// of true sets consent and starts three loads; a later false from a toggle change only sets
    /// consent to false.
    /// </summary>
    void OnGDPRVerifiedEvent(bool status)
    {
        if (status)
        {
            MaxSdkAndroid.SetHasUserConsent(true);
        }
        else
        {
            MaxSdkAndroid.SetHasUserConsent(false);
        }

        if (!isAppLovinInitialized)
        {
            LoadBanner();
            LoadInterstitials();
            LoadRewardedVideo();
            isAppLovinInitialized = true;
        }
    }

    /// <summary>
    /// The unit ids are assigned before InitializeSdk, so they are set by the time SDK
    /// initialization leads, through GDPRConsentManager, to the load calls. When offline, Invoke
    /// calls this method again by name after 1 s, and keeps doing so until a connection is
    /// reported.
    /// </summary>
    void InitAppLovinMax()
    {
        if (isInternetAvailable())
        {
            bannerAdUnitId = bannerAdUnitId_Google;
            interstitialAdUnitId = interstitialAdUnitId_Google;
            rewardedAdUnitId = rewardedAdUnitId_Google;
            MaxSdkAndroid.SetSdkKey(AppLovinMaxSDKKey);
            MaxSdkAndroid.InitializeSdk();
        }
        else
        {
            Invoke("InitAppLovinMax", 1.0f);
        }


    }

    #region Banner Ad Methods

    /// <summary>
    /// Premium users never get a banner created; the banner is shown later, from
    /// OnBannerAdLoadedEvent.
    /// </summary>
    public void LoadBanner()
    {
        if (!isPremiumUser)
        {
            MaxSdkAndroid.CreateBanner(bannerAdUnitId, MaxSdkBase.BannerPosition.BottomCenter);
        }
    }

    /// <summary>
    /// Has no premium check of its own; the load callback does that check before calling it.
    /// </summary>
    public void ShowBanner()
    {
        MaxSdkAndroid.ShowBanner(bannerAdUnitId);
        BannerOverlay.SetActive(true);
    }

    /// <summary>
    /// Hides the banner without destroying it; the purchase methods and
    /// GDPRConsentManager.ResetConsent use it.
    /// </summary>
    public void RemoveBannerAd()
    {
        MaxSdkAndroid.HideBanner(bannerAdUnitId);
        BannerOverlay.SetActive(false);
        BannerOverlayiPhone.SetActive(false);

    }

    #endregion

    #region InterstitialMethods

    /// <summary>
    /// Called by name through Invoke in OnInterstitialFailedEvent, so renaming it would break that
    /// retry.
    /// </summary>
    void LoadInterstitials()
    {
        MaxSdkAndroid.LoadInterstitial(interstitialAdUnitId);
    }
    public bool isInterstitialAvailable()
    {
        return MaxSdkAndroid.IsInterstitialReady(interstitialAdUnitId);
    }
    /// <summary>
    /// Does nothing when no ad is ready or the user is premium. The pause set here lasts until the
    /// hidden or failed-to-display callback sets timeScale back to 1.
    /// </summary>
    public void ShowInterstitial()
    {
        if (MaxSdkAndroid.IsInterstitialReady(interstitialAdUnitId) && !isPremiumUser)
        {

            Time.timeScale = 0;
            DifferentRuleApplied = true;
            showingInterestitial = true;
            TimerManager.Instance.AdTimer = 0;
            MaxSdkAndroid.ShowInterstitial(interstitialAdUnitId);
        }


    }

    #endregion

    #region RewardedVideoMethods

    public void LoadRewardedVideo()
    {

        MaxSdkAndroid.LoadRewardedAd(rewardedAdUnitId);
    }

    public bool isRewardedAvailable()
    {
        return MaxSdkAndroid.IsRewardedAdReady(rewardedAdUnitId);
    }
    /// <summary>
    /// The rewarded path does not check isPremiumUser. BGMusicActivity is also called on dismiss or
    /// a failure to display, pairing the two calls.
    /// </summary>
    public void ShowRewardedVideo()
    {
        if (MaxSdkAndroid.IsRewardedAdReady(rewardedAdUnitId))
        {
            // Cleared again when the ad is hidden or fails to display.
            showingRewardedVideo = true;
            AudioManager.Instance.BGMusicActivity();
            MaxSdkAndroid.ShowRewardedAd(rewardedAdUnitId);
        }
    }

    #endregion

    #region EventCallbacks

    void OnFirebaseRemoteConfigServiceReadyEvent()
    {
        FireBaseReady = true;
        // GetLong returns the value passed in when the key was not fetched, so the current field
        // values act as defaults. The int casts keep only the low 32 bits of larger values.
        IntrestitialDelay = (int)FirebaseController.remoteConfig.GetLong("int_ad_delay_and", IntrestitialDelay);
        int_ad_return_value = (int)FirebaseController.remoteConfig.GetLong("int_ad_return_and", int_ad_return_value);
        // Example: int_ad_return_and = 0 gives false; if the key is missing, the value stays 1 and
        // gives true.
        if (int_ad_return_value >= 1)
        {
            int_ad_return = true;
        }
        else
        {
            int_ad_return = false;
        }
    }

    void GiveDollar(int amount)
    {
        // A missing Cash key reads as 0.
        PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + amount);

    }

    /// <summary>
    /// Differs from PurchaseNoAdsVIP only in also saving SubsPaidOnePeriod. Both hide the banner
    /// and refresh the home buttons when that panel exists.
    /// </summary>
    public void PurchaseNoAds()
    {
        isPremiumUser = true;
        PlayerPrefs.SetInt("SubsPaidOnePeriod", 1);
        PlayerPrefs.SetInt("NoAdsPurchased", 1);
        RemoveBannerAd();
        if(HomePanelControl.Instance)
            HomePanelControl.Instance.CheckForButtonState();
    }

    public void PurchaseNoAdsVIP()
    {
        isPremiumUser = true;
        PlayerPrefs.SetInt("NoAdsPurchased", 1);
        RemoveBannerAd();
        if (HomePanelControl.Instance)
            HomePanelControl.Instance.CheckForButtonState();
    }
    void OnBannerAdLoadedEvent(string adUnitId)
    {
        // Also covers a purchase made between CreateBanner and the load finishing.
        if (!isPremiumUser)
        {
            ShowBanner();
        }
    }

    void OnInterstitialLoadedEvent(string adUnitId)
    {
    }

    void OnInterstitialFailedEvent(string adUnitId, int errorCode)
    {
        // timeScale is restored before the retry because Invoke counts scaled time and does not
        // fire while timeScale is 0.
        Time.timeScale = 1;
        showingInterestitial = false;
        Invoke("LoadInterstitials", 2.0f);
    }

    /// <summary>
    /// Both display failure and dismissal end the pause and load the next interstitial immediately.
    /// </summary>
    void InterstitialFailedToDisplayEvent(string adUnitId, int errorCode)
    {
        Time.timeScale = 1;
        showingInterestitial = false;
        LoadInterstitials();
    }
    void OnInterstitialDismissedEvent(string adUnitId)
    {
        Time.timeScale = 1;
        showingInterestitial = false;
        LoadInterstitials();
    }

    void OnRewardedAdLoadedEvent(string adUnitId)
    {
    }

    /// <summary>
    /// Reloads for next time, toggles the music back, and checks the second-chance case after 0.5
    /// s. If the reward callback has run by then, RewardType reads "SecondChanceTaken" and the
    /// game-over path is skipped.
    /// </summary>
    void OnRewardedAdDismissedEvent(string adUnitId)
    {
        LoadRewardedVideo();
        showingRewardedVideo = false;
        AudioManager.Instance.BGMusicActivity();
        Invoke("checkForSecondChanceDissmmissed", 0.5f);

    }

    public void checkForSecondChanceDissmmissed()
    {
        if (RewardType == "SecondChance")
        {
            GameOverPanelControl.Instance.OnNoThanksButtonPressed();
        }
    }

    /// <summary>
    /// Nothing was shown, so only a 2 s retry is needed; the flag and the music are left as they
    /// are.
    /// </summary>
    void OnRewardedAdFailedEvent(string adUnitId, int errorCode)
    {
        Invoke("LoadRewardedVideo", 2.0f);
    }

    void RewardedAdFailedToDisplayEvent(string adUnitId, int errorCode)
    {
        LoadRewardedVideo();
        showingRewardedVideo = false;
        AudioManager.Instance.BGMusicActivity();
    }

    void OnRewardedAdReceivedRewardEvent(string adUnitId, MaxSdkBase.Reward reward)
    {
        // An unknown RewardType gives nothing. Apart from "SecondChance", the value is left
        // unchanged, so it still applies to the next rewarded ad.
        switch (RewardType)
        {
            case "SecondChance":
                RewardType = "SecondChanceTaken";
               GameManager.Instance.GiveSecondChance();
               // Instance is this same singleton, so this reads this object's IntrestitialDelay.
               TimerManager.Instance.AdTimer = Instance.IntrestitialDelay;
                break;

            case "Give2XMoney":
                GameOverPanelControl.Instance.Give2XMoney();
                break;

            // Adds 100 to the saved Cash and also calls GarageControl.GiveDollar(100) when a
            // garage is present.
            case "GiveMoney100":
                GiveDollar(100);
                if (HomePanelControl.Instance)
                    HomePanelControl.Instance.CheckForButtonState();
                if (GarageControl.Instance)
                {
                    GarageControl.Instance.GiveDollar (100);
                }
                break;
            case "CarReward":
                GarageControl.Instance.OnReceivedCarReward(CarId);
                break;

            default:
                break;
        }

    }

    #endregion

    #region Helper Methods

    public bool isInternetAvailable()
    {
        // Only carrier data and LAN count; NotReachable returns false. Reachability does not
        // confirm that the internet can actually be reached.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
            Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return true;

        }
        else
        {
            return false;
        }

    }
    #endregion

}
