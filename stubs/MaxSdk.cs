// Stand-in for AppLovin MAX, the ad service: no ads are served. Each call is logged, and its callbacks
// come on a later frame through the player loop, as the real SDK's do. Setting MAX_CONSENT_DIALOG_STATE
// (Unknown, Applies, DoesNotApply; default Unknown) is the dialog state that InitializeSdk reports;
// MAX_REWARDED_CLOSED_EARLY=1 closes a rewarded ad before its reward.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class MaxSdkBase
{
    public enum ConsentDialogState { Unknown, Applies, DoesNotApply }
    public enum BannerPosition { BottomCenter }

    public class SdkConfiguration
    {
        public ConsentDialogState ConsentDialogState;
    }

    public class Reward { }
}

public class MaxSdkAndroid : MaxSdkBase
{
    static bool consent;
    static readonly HashSet<string> ready = new HashSet<string>();

    static void Log(string call) => Debug.Log("MAX " + call);

    public static bool HasUserConsent() => consent;

    public static void SetHasUserConsent(bool hasUserConsent)
    {
        Log("SetHasUserConsent " + hasUserConsent);
        consent = hasUserConsent;
    }

    public static void SetSdkKey(string sdkKey) => Log("SetSdkKey " + sdkKey);

    public static void InitializeSdk()
    {
        var state = Enum.Parse<ConsentDialogState>(Environment.GetEnvironmentVariable("MAX_CONSENT_DIALOG_STATE") ?? "Unknown");
        Log("InitializeSdk, consent dialog state " + state);
        PlayerLoop.Post(() => MaxSdkCallbacks.Raise("OnSdkInitializedEvent", new SdkConfiguration { ConsentDialogState = state }));
    }

    public static void CreateBanner(string adUnitId, BannerPosition position)
    {
        Log("CreateBanner " + adUnitId + " " + position);
        PlayerLoop.Post(() => MaxSdkCallbacks.Raise("OnBannerAdLoadedEvent", adUnitId));
    }

    public static void ShowBanner(string adUnitId) => Log("ShowBanner " + adUnitId);
    public static void HideBanner(string adUnitId) => Log("HideBanner " + adUnitId);

    public static void LoadInterstitial(string adUnitId) => Load("LoadInterstitial", adUnitId, "OnInterstitialLoadedEvent", "OnInterstitialLoadFailedEvent");
    public static void LoadRewardedAd(string adUnitId) => Load("LoadRewardedAd", adUnitId, "OnRewardedAdLoadedEvent", "OnRewardedAdLoadFailedEvent");
    public static bool IsInterstitialReady(string adUnitId) => ready.Contains(adUnitId);
    public static bool IsRewardedAdReady(string adUnitId) => ready.Contains(adUnitId);

    public static void ShowInterstitial(string adUnitId) =>
        Show(adUnitId, "OnInterstitialAdFailedToDisplayEvent", null, "OnInterstitialHiddenEvent");

    public static void ShowRewardedAd(string adUnitId) =>
        Show(adUnitId, "OnRewardedAdFailedToDisplayEvent",
            Environment.GetEnvironmentVariable("MAX_REWARDED_CLOSED_EARLY") == "1" ? null : "OnRewardedAdReceivedRewardEvent", "OnRewardedAdHiddenEvent");

    // A null or empty ad unit id fails to load; any other loads and is ready until shown.
    static void Load(string call, string adUnitId, string loaded, string failed)
    {
        Log(call + " " + adUnitId);
        PlayerLoop.Post(() =>
        {
            if (string.IsNullOrEmpty(adUnitId))
                MaxSdkCallbacks.Raise(failed, adUnitId, -1);
            else
            {
                ready.Add(adUnitId);
                MaxSdkCallbacks.Raise(loaded, adUnitId);
            }
        });
    }

    /// <summary>
    /// A shown ad closes by the next frame. No displayed, click or revenue events are raised,
    /// though MAX raises them for a real ad.
    /// </summary>
    static void Show(string adUnitId, string failed, string rewarded, string hidden)
    {
        bool shown = ready.Remove(adUnitId);
        Log((shown ? "Show " : "Not ready to show ") + adUnitId);
        PlayerLoop.Post(() =>
        {
            if (!shown)
                MaxSdkCallbacks.Raise(failed, adUnitId, -1);
            else
            {
                if (rewarded != null)
                    MaxSdkCallbacks.Raise(rewarded, adUnitId, new Reward());
                MaxSdkCallbacks.Raise(hidden, adUnitId);
            }
        });
    }

    /// <summary>
    /// Not part of MAX: clears consent, ready ads and every callback handler so a test starts
    /// afresh.
    /// </summary>
    internal static void Reset()
    {
        consent = false;
        ready.Clear();
        MaxSdkCallbacks.Reset();
    }
}

public static class MaxSdkCallbacks
{
#pragma warning disable CS0067 // raised by name through Raise
    public static event Action<MaxSdkBase.SdkConfiguration> OnSdkInitializedEvent;
    public static event Action<string> OnBannerAdLoadedEvent, OnInterstitialLoadedEvent, OnInterstitialHiddenEvent, OnRewardedAdLoadedEvent, OnRewardedAdHiddenEvent;
    public static event Action<string, int> OnInterstitialLoadFailedEvent, OnInterstitialAdFailedToDisplayEvent, OnRewardedAdLoadFailedEvent, OnRewardedAdFailedToDisplayEvent;
    public static event Action<string, MaxSdkBase.Reward> OnRewardedAdReceivedRewardEvent;
#pragma warning restore CS0067

    static FieldInfo[] Events => typeof(MaxSdkCallbacks).GetFields(BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>
    /// Not part of MAX: finds the event's field by name and invokes its handlers. An event with no
    /// handlers does nothing, and an unknown name throws.
    /// </summary>
    internal static void Raise(string name, params object[] args) =>
        (Events.First(f => f.Name == name).GetValue(null) as Delegate)?.DynamicInvoke(args);

    internal static void Reset()
    {
        foreach (var f in Events)
            f.SetValue(null, null);
    }
}
