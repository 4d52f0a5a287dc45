/*
 * Drives the consent flow through the scene: each test seeds PlayerPrefs, starts with an ad SDK
 * dialog state such as Applies or DoesNotApply, taps buttons by name, then checks which consent
 * buttons show, which prefs keys were written and what consent the ad SDK logged or holds. The
 * keys isGDPRApplicable, isGDPRVerified, hasConsentTaken and toggleads carry state between windows
 * and across starts, so seeding them must come before Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConsentTests : SceneTest
{
    [Fact]
    public void WhereGdprAppliesTheConsentWindowOpensAndNoConsentIsGiven()
    {
        Start("Applies");
        Assert.Equal("GiveConsent ManageData", Screen());
        Assert.Equal(1, PlayerPrefs.GetInt("isGDPRApplicable"));
        // Counting log lines that start with the SDK call shows consent was neither granted nor
        // revoked while the window waits.
        Assert.Equal(0, Logged("MAX SetHasUserConsent"));
    }

    [Fact]
    public void AnUnknownDialogStateOrAStoredVerificationGrantsConsentWithoutAWindow()
    {
        Start();
        Assert.Equal("", Screen());
        Assert.True(MaxSdkAndroid.HasUserConsent());

        // The prefs are set after this reset, so the second start sees a stored verification on a
        // fresh engine.
        PlayerLoop.Reset();
        PlayerPrefs.SetInt("isGDPRVerified", 1);
        Start("Applies");
        Assert.Equal("", Screen());
        Assert.True(MaxSdkAndroid.HasUserConsent());
        // With verification stored, the applicability key is not written at all.
        Assert.False(PlayerPrefs.HasKey("isGDPRApplicable"));
    }

    [Fact]
    public void OutsideGdprConsentIsRecordedAsGiven()
    {
        Start("DoesNotApply");
        Assert.Equal("", Screen());
        // The default of 1 makes this fail if the key was never written, so only a stored 0
        // passes.
        Assert.Equal(0, PlayerPrefs.GetInt("isGDPRApplicable", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("hasConsentTaken"));
        Assert.Equal(1, PlayerPrefs.GetInt("isGDPRVerified"));
        Assert.True(MaxSdkAndroid.HasUserConsent());
    }

    [Fact]
    public void ADeniedToggleAtStartOpensTheFixAlertAndRevokesConsent()
    {
        // Consent was taken earlier but the ads toggle is stored as 1, which counts as denied.
        PlayerPrefs.SetInt("hasConsentTaken", 1);
        PlayerPrefs.SetInt("toggleads", 1);
        Start("Applies");
        Assert.Equal("FixConsent CloseAlert", Screen());
        // Exactly one revoking call shows it is made once at start.
        Assert.Equal(1, Logged("MAX SetHasUserConsent False"));
    }

    [Fact]
    public void TheConsentWindowsLeadToEachOther()
    {
        Start("Applies");
        Tap("ManageData");
        Assert.Equal("OpenSettings", Screen());
        Tap("OpenSettings");
        Assert.Equal("ToggleAnalytics ToggleAds Accept Back", Screen());
        Tap("Back");
        Assert.Equal("OpenSettings", Screen());
        Tap("OpenSettings", "Accept");
        Assert.Equal("", Screen());
        Assert.Equal(1, PlayerPrefs.GetInt("isGDPRVerified"));

        // With ads switched off, Accept asks for Fix or Decline instead of closing.
        Tap("PrivacyButton", "ToggleAds", "Accept");
        Assert.Equal("Fix Decline", Screen());
        Tap("Decline");
        Assert.Equal("FixConsent CloseAlert", Screen());
        Tap("CloseAlert");
        Assert.Equal("", Screen());
        GDPRConsentManager.Instance.EnablefixConsentAlertWindow();
        // Settings reached through Accept and Fix end in Close, while FixConsent alone, below,
        // leads to them with Back.
        Tap("FixConsent", "Accept", "Fix");
        Assert.Equal("ToggleAnalytics ToggleAds Accept Close", Screen());
        Tap("Close");
        Assert.Equal("", Screen());
        GDPRConsentManager.Instance.EnablefixConsentAlertWindow();
        Tap("FixConsent");
        Assert.Equal("ToggleAnalytics ToggleAds Accept Back", Screen());
    }

    [Fact]
    public void ATogglesTapStoresItsStateAndRevokesConsentWhileShowingItOnlyShows()
    {
        Start("Applies");
        Tap("GiveConsent", "PrivacyButton", "ToggleAds");
        // The ads toggle is taken as the settings window's second child, so reordering those
        // children breaks this lookup.
        var toggle = GDPRConsentManager.Instance.consentSettingWindow.transform.GetChild(1).GetComponent<ToggleButton>();
        var image = toggle.GetComponent<Image>();
        Assert.Equal(1, PlayerPrefs.GetInt("toggleads"));
        Assert.Same(toggle.imgToggleOff, image.sprite);
        // A toggle tap drops the stored verification and the SDK consent at once, before any
        // Accept.
        Assert.False(PlayerPrefs.HasKey("isGDPRVerified"));
        Assert.False(MaxSdkAndroid.HasUserConsent());

        // Reopening the settings only redraws the toggle from prefs: the sprite stays off and the
        // revoking call still counts once.
        Tap("Close", "PrivacyButton");
        Assert.Same(toggle.imgToggleOff, image.sprite);
        Assert.Equal(1, Logged("MAX SetHasUserConsent False"));
        Tap("ToggleAds");
        Assert.Equal(0, PlayerPrefs.GetInt("toggleads"));
        Assert.Same(toggle.imgToggleOn, image.sprite);
    }

    [Fact]
    public void ThePrivacyButtonIsTappableOnlyWhereGdprAppliesAndOpensTheSettingsToClose()
    {
        Start("Applies");
        var image = Object.FindObjectOfType<PrivacyButtonControl>().GetComponent<Image>();
        // Half alpha marks the button as not yet tappable while the consent window is up.
        Assert.Equal(0.5f, image.color.a);
        Assert.DoesNotContain("PrivacyButton", Scene.OnScreen());
        Tap("GiveConsent", "PrivacyButton");
        Assert.Equal(1, image.color.a);
        Assert.Equal("ToggleAnalytics ToggleAds Accept Close", Screen());
    }

    [Fact]
    public void ResetConsentOnALaterStartReopensTheConsentWindowAndHidesTheBanner()
    {
        PlayerPrefs.SetInt("isGDPRApplicable", 1);
        PlayerPrefs.SetInt("isGDPRVerified", 1);
        PlayerPrefs.SetInt("hasConsentTaken", 1);
        Start("Applies");
        Assert.True(AdController.Instance.BannerOverlay.activeSelf);
        // ResetConsent deletes the keys rather than zeroing them, reopens the first window and
        // hides the banner.
        Tap("ResetConsent");
        Assert.Equal("GiveConsent ManageData", Screen());
        Assert.False(PlayerPrefs.HasKey("isGDPRVerified"));
        Assert.False(PlayerPrefs.HasKey("hasConsentTaken"));
        Assert.False(AdController.Instance.BannerOverlay.activeSelf);
    }
}
