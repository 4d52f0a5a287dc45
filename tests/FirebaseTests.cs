/*
 * Checks how Firebase starts and fetches remote config: tests set network reachability or serve a
 * JSON file, start the scene, then pump frames with Until while Firebase's thread-pool work hands
 * results back to the player loop. Fetched values are read both through the config getters and
 * through the ad controller's fields.
 */
using System;
using Firebase.RemoteConfig;
using UnityEngine;
using Xunit;

public class FirebaseTests : SceneTest
{
    [Fact]
    public void OfflineFirebaseWaitsForEnableFireBaseOnDelay()
    {
        // An unreachable network keeps Firebase from checking its dependencies, and Start skips
        // waiting for it.
        Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", "NotReachable");
        Start();
        PlayerLoop.Run(1);
        Assert.Equal(0, Logged("Firebase CheckAndFixDependenciesAsync"));
        // Clearing the setting first lets the delayed start see a network.
        Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", null);
        var firebase = FirebaseController.Instance;
        firebase.EnableFireBaseOnDelay();
        // Nothing has started after 0.4 s of frames but has after another 0.1 s, so the delay is
        // half a second.
        PlayerLoop.Run(0.4f);
        Assert.Equal(0, Logged("Firebase CheckAndFixDependenciesAsync"));
        PlayerLoop.Run(0.1f);
        Assert.True(Until(() => firebase.isFirebaseInitialized));
    }

    [Fact]
    public void AGoodFetchActivatesTheServedValuesAndTheyReachTheAds()
    {
        // Values are served as strings: 40 is expected as the delay and 0 as a false return flag.
        Serve("{\"int_ad_delay_and\": \"40\", \"int_ad_return_and\": \"0\"}");
        int readyThread = 0;
        Action ready = () => readyThread = Environment.CurrentManagedThreadId;
        FirebaseController.OnFirebaseRemoteConfigServiceReady += ready;
        Start();
        var ads = AdController.Instance;
        Assert.True(Until(() => !ads.int_ad_return));
        FirebaseController.OnFirebaseRemoteConfigServiceReady -= ready;
        // On the thread that runs the game, as Unity's objects ask.
        Assert.Equal(Environment.CurrentManagedThreadId, readyThread);
        Assert.Equal(40, ads.IntrestitialDelay);
        Assert.True(ads.FireBaseReady);
    }

    [Fact]
    public void AFailedFetchLeavesTheDefaults()
    {
        Start();
        // No file is served, so this fetch fails; waiting on it makes the status read next final.
        var fetch = FirebaseController.remoteConfig.FetchDataAsync();
        Assert.True(Until(() => fetch.IsCompleted));
        var ads = AdController.Instance;
        Assert.Equal(LastFetchStatus.Failure, FirebaseRemoteConfig.Info.LastFetchStatus);
        Assert.False(ads.FireBaseReady);
        // 25 and true are the ad controller's values when no fetch succeeded.
        Assert.Equal(25, ads.IntrestitialDelay);
        Assert.True(ads.int_ad_return);
    }

    [Fact]
    public void GettersGiveFetchedValuesAndTheCallersDefaultForOtherKeys()
    {
        Serve("{\"text\": \"car\", \"count\": \"7\", \"on\": \"true\", \"ratio\": \"2.5\"}");
        Start();
        var config = FirebaseController.remoteConfig;
        // The ready event comes last.
        Assert.True(Until(() => AdController.Instance.FireBaseReady));
        Assert.Equal("car", config.GetString("text", "none"));
        Assert.Equal(7, config.GetLong("count", 3));
        Assert.True(config.GetBoolean("on", false));
        Assert.Equal(2.5, config.GetDouble("ratio", 1.5));
        // Absent keys give back the caller's default for each type, not the type's zero.
        Assert.Equal("none", config.GetString("absent", "none"));
        Assert.Equal(3, config.GetLong("absent", 3));
        Assert.False(config.GetBoolean("absent", false));
        Assert.Equal(1.5, config.GetDouble("absent", 1.5));
    }
}
