using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// The tests share the engine's statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new engine with empty prefs and no settings, and reads what the stand-ins log.
/// </summary>
public abstract class SceneTest
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter output;

    protected SceneTest()
    {
        PlayerLoop.Reset();
        PlayerPrefs.DeleteAll();
        foreach (var setting in new[] { "NETWORK_REACHABILITY", "MAX_CONSENT_DIALOG_STATE", "MAX_REWARDED_CLOSED_EARLY", "REMOTE_CONFIG_FILE" })
            Environment.SetEnvironmentVariable(setting, null);
        output = TextWriter.Synchronized(log);
        Console.SetOut(output);
    }

    // The log lines that start so. The synchronized writer locks itself, and background threads write to it.
    protected int Logged(string start)
    {
        lock (output)
            return Regex.Matches(log.ToString(), "^" + Regex.Escape(start), RegexOptions.Multiline).Count;
    }

    // Loads the scene and runs it until the ad SDK has reported its dialog state and, when online,
    // Firebase has started its fetch, so that no start of it reaches the next test's scene.
    protected static void Start(string consentDialogState = null)
    {
        Environment.SetEnvironmentVariable("MAX_CONSENT_DIALOG_STATE", consentDialogState);
        Scene.Load();
        PlayerLoop.Run(0.2f);
        if (Application.internetReachability != NetworkReachability.NotReachable)
            Assert.True(Until(() => FirebaseController.Instance.isFirebaseInitialized));
    }

    protected static void Tap(params string[] buttons)
    {
        foreach (var button in buttons)
        {
            Assert.True(Scene.Tap(button), button + " cannot be tapped");
            PlayerLoop.Run(0.1f);
        }
    }

    // The consent windows' buttons on screen that can be tapped.
    protected static string Screen() => string.Join(" ", Scene.OnScreen().Except(new[] { "PrivacyButton", "PrivacyPolicy", "ResetConsent" }));

    protected static GameOverPanelControl EndRun(int earnedMoney)
    {
        var panel = UnityEngine.Object.FindObjectsOfType<GameOverPanelControl>(true).Single();
        panel.gameObject.SetActive(true);
        panel.earnedMoney = earnedMoney;
        return panel;
    }

    protected static void Serve(string json)
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, json);
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", file);
    }

    // Firebase's work runs on the thread pool and hands its results to the player loop, so frames run
    // while waiting, paced as the start paces them.
    protected static bool Until(Func<bool> condition) => SpinWait.SpinUntil(() =>
    {
        PlayerLoop.Run(PlayerLoop.FrameTime);
        Thread.Sleep(10);
        return condition();
    }, 5000);
}
