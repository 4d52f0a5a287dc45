/*
 * Checks AdController's ad flow against the engine and MAX SDK classes under stubs. Each test
 * calls the inherited Start and advances time with PlayerLoop.Run in 0.05 s frames. It then
 * asserts on counted MAX log lines, PlayerPrefs, Time.timeScale, AudioListener.pause and UI state.
 * SDK callbacks are posted during a call and run at the end of the next frame, so most asserts
 * come one frame after the call that caused them.
 */
using System;
using UnityEngine;
using Xunit;

public class AdTests : SceneTest
{
    [Fact]
    public void TheSdkStartsOnceOnlineRetryingEachSecondWhileOffline()
    {
        Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", "NotReachable");
        Start();
        PlayerLoop.Run(2);
        Assert.Equal(0, Logged("MAX InitializeSdk"));
        // Application.internetReachability reads this setting on each use, so the change takes
        // effect without a restart.
        Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", "ReachableViaCarrierDataNetwork");
        // 1.2 s is 24 frames. Each count of one shows the SDK key was set and the SDK started
        // exactly once after going online.
        PlayerLoop.Run(1.2f);
        Assert.Equal(1, Logged("MAX SetSdkKey YOUR_APPLOVIN_MAX_SDK_KEY"));
        Assert.Equal(1, Logged("MAX InitializeSdk"));
        Assert.Equal(1, Logged("MAX LoadInterstitial YOUR_INTERSTITIAL_AD_UNIT_ID"));
    }

    [Fact]
    public void EveryConsentChangeReachesMaxAndOnlyTheFirstLoadsTheAds()
    {
        Start("Applies");
        Tap("GiveConsent");
        Assert.True(MaxSdkAndroid.HasUserConsent());
        // Turning ads off must reach MAX while the load counts below stay at one, so a later
        // consent change starts no second load.
        Tap("PrivacyButton", "ToggleAds");
        Assert.False(MaxSdkAndroid.HasUserConsent());
        Assert.Equal(1, Logged("MAX CreateBanner YOUR_BANNER_AD_UNIT_ID"));
        Assert.Equal(1, Logged("MAX LoadInterstitial YOUR_INTERSTITIAL_AD_UNIT_ID"));
        Assert.Equal(1, Logged("MAX LoadRewardedAd YOUR_REWARDED_AD_UNIT_ID"));
    }

    [Fact]
    public void ALoadedBannerShowsWithItsOverlayUntilRemoved()
    {
        Start();
        var ads = AdController.Instance;
        Assert.True(ads.BannerOverlay.activeSelf);
        Assert.Equal(1, Logged("MAX ShowBanner YOUR_BANNER_AD_UNIT_ID"));
        ads.RemoveBannerAd();
        Assert.False(ads.BannerOverlay.activeSelf);
        Assert.Equal(1, Logged("MAX HideBanner YOUR_BANNER_AD_UNIT_ID"));
    }

    [Fact]
    public void AnInterstitialPausesTheGameUntilDismissedThenReloads()
    {
        Start();
        var ads = AdController.Instance;
        TimerManager.Instance.AdTimer = 12;
        Assert.True(ads.isInterstitialAvailable());
        ads.ShowInterstitial();
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, TimerManager.Instance.AdTimer);
        // This frame runs the hidden callback posted by the show, which restores the time scale.
        // Show removed the ad from the ready set, so being available after the next frame needs a
        // fresh load.
        PlayerLoop.Run(PlayerLoop.FrameTime);
        Assert.Equal(1, Time.timeScale);
        Assert.False(ads.showingInterestitial);
        PlayerLoop.Run(PlayerLoop.FrameTime);
        Assert.True(ads.isInterstitialAvailable());
    }

    [Fact]
    public void AnInterstitialLoadFailureResumesTheGameAndRetriesAfterTwoSeconds()
    {
        Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", "NotReachable");
        Start();
        // Outside GDPR consent comes at once, so the ads load before MAX has its ad unit ids.
        Scene.Tap("ResetConsent");
        // With timeScale 0 this frame adds no game time; the 1 asserted afterwards comes from the
        // load-failure callback run in that frame.
        Time.timeScale = 0;
        PlayerLoop.Run(PlayerLoop.FrameTime);
        Assert.Equal(1, Time.timeScale);
        // 38 frames (1.9 s) bring no second load and 2 more frames do, so the retry falls between
        // 1.9 s and 2.0 s of game time after the failure frame.
        PlayerLoop.Run(1.9f);
        Assert.Equal(1, Logged("MAX LoadInterstitial"));
        PlayerLoop.Run(0.1f);
        Assert.Equal(2, Logged("MAX LoadInterstitial"));
    }

    [Fact]
    public void ARewardedVideoPausesTheMusicUntilDismissedThenReloads()
    {
        Start();
        var ads = AdController.Instance;
        ads.RewardType = "None";
        Assert.True(ads.isRewardedAvailable());
        ads.ShowRewardedVideo();
        Assert.True(AudioListener.pause);
        PlayerLoop.Run(PlayerLoop.FrameTime);
        Assert.False(AudioListener.pause);
        Assert.False(ads.showingRewardedVideo);
        PlayerLoop.Run(PlayerLoop.FrameTime);
        Assert.True(ads.isRewardedAvailable());
    }

    [Fact]
    public void RewardsPayByRewardTypeAndAnUnknownOnePaysNothing()
    {
        Start();
        var ads = AdController.Instance;
        Reward("GiveMoney100");
        Assert.Equal(100, PlayerPrefs.GetInt("Cash"));
        Assert.Equal("100", HomePanelControl.Instance.txtCash.text);
        Assert.Equal("100", GarageControl.Instance.txtCash.text);
        Reward("Unknown");
        Assert.Equal(100, PlayerPrefs.GetInt("Cash"));
        ads.CarId = 7;
        Reward("CarReward");
        Assert.Equal(1, PlayerPrefs.GetInt("Car7Unlocked"));
        // Give2XMoney adds the panel's earnedMoney to Cash, so 100 plus the run's 50 gives 150.
        EndRun(50);
        Reward("Give2XMoney");
        Assert.Equal(150, PlayerPrefs.GetInt("Cash"));
    }

    [Fact]
    public void ASecondChanceTakenRevivesThePlayerAndRestartsTheAdTimer()
    {
        Start();
        var panel = EndRun(0);
        Reward("SecondChance");
        PlayerLoop.Run(1);
        Assert.False(panel.gameObject.activeSelf);
        Assert.False(panel.resultWindow.activeSelf);
        Assert.Equal(AdController.Instance.IntrestitialDelay, TimerManager.Instance.AdTimer);
    }

    [Fact]
    public void ASecondChanceClosedEarlyPressesNoThanksHalfASecondLater()
    {
        Environment.SetEnvironmentVariable("MAX_REWARDED_CLOSED_EARLY", "1");
        Start();
        var panel = EndRun(0);
        Reward("SecondChance");
        // With no reward event posted, Reward's first frame delivers only the hidden callback. The
        // window must still be open 0.45 s after that callback and closed 0.65 s after it.
        PlayerLoop.Run(0.4f);
        Assert.True(panel.secondChanceWindow.activeSelf);
        PlayerLoop.Run(0.2f);
        Assert.False(panel.secondChanceWindow.activeSelf);
        Assert.True(panel.resultWindow.activeSelf);
    }

    [Fact]
    public void NoAdsHidesTheBannerEvenWhileLoadingAndBlocksBannerAndInterstitialOnTheNextStart()
    {
        Start("Applies");
        Scene.Tap("GiveConsent");
        var ads = AdController.Instance;
        ads.PurchaseNoAds();
        PlayerLoop.Run(0.1f);
        Assert.Equal(0, Logged("MAX ShowBanner"));
        Assert.False(ads.BannerOverlay.activeSelf);
        Assert.False(HomePanelControl.Instance.btnNoAds.activeSelf);

        // A restart within one test: the asserts after it check what the purchase left for the
        // next launch.
        PlayerLoop.Reset();
        Start();
        ads = AdController.Instance;
        Assert.True(ads.isPremiumUser);
        Assert.Equal(1, Logged("MAX CreateBanner"));
        ads.ShowInterstitial();
        Assert.Equal(1, Time.timeScale);
        Reward("None");
        // An ad that is not ready logs "Not ready to show", so these counts include only shows
        // that went through.
        Assert.Equal(0, Logged("MAX Show YOUR_INTERSTITIAL_AD_UNIT_ID"));
        Assert.Equal(1, Logged("MAX Show YOUR_REWARDED_AD_UNIT_ID"));
    }

    /// <summary>
    /// 0.1 s is two frames: the show's posted callbacks run in the first, and a load they post
    /// completes in the second.
    /// </summary>
    static void Reward(string rewardType)
    {
        AdController.Instance.RewardType = rewardType;
        AdController.Instance.ShowRewardedVideo();
        PlayerLoop.Run(0.1f);
    }
}
