/*
 * Builds the game's objects by hand and lets Program and the tests find and tap its buttons. Load
 * sets up each top-level object while it is inactive, so no Awake or OnEnable runs until its
 * fields and listeners are set. Only the final loop activates five roots. Windows are inactive
 * children that appear only when something sets them active. Tap and OnScreen see only buttons
 * that are active in the hierarchy and interactable, so what can be tapped follows the windows'
 * state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The engine's part of a scene load: each object is created inactive, its components added, its
/// fields set and its buttons wired, then it is activated, as a Unity scene would be.
/// </summary>
public static class Scene
{
    public static void Load()
    {
        // Roots that the final loop leaves out, such as the two banner overlays here, stay hidden
        // until game code calls SetActive on them.
        var ads = Root("AdController");
        var adController = ads.AddComponent<AdController>();
        adController.BannerOverlay = Root("BannerOverlay");
        adController.BannerOverlayiPhone = Root("BannerOverlayiPhone");

        var firebase = Root("FirebaseController");
        firebase.AddComponent<FirebaseController>();

        var consent = Root("GDPRConsentManager");
        var gdpr = consent.AddComponent<GDPRConsentManager>();
        // Each consent window is an inactive child of an inactive root, so its buttons stay out of
        // Tap and OnScreen until that window is set active.
        gdpr.consentWindow = Window("consentWindow", consent);
        AddButton("GiveConsent", gdpr.consentWindow, gdpr.OnGiveConsentButtonPressed);
        AddButton("ManageData", gdpr.consentWindow, gdpr.OnManageDataSettingsButtonPressed);
        gdpr.consentManageDataWindow = Window("consentManageDataWindow", consent);
        // The lambda passes the false argument that a UnityAction, which takes none, cannot
        // supply.
        AddButton("OpenSettings", gdpr.consentManageDataWindow, () => gdpr.OpenConsentSettingsButtonPressed(false));
        gdpr.consentSettingWindow = Window("consentSettingWindow", consent);
        Toggle("ToggleAnalytics", gdpr.consentSettingWindow, "toggleanalytics");
        Toggle("ToggleAds", gdpr.consentSettingWindow, "toggleads");
        AddButton("Accept", gdpr.consentSettingWindow, gdpr.OnConsentSettingAcceptButtonPressed);
        gdpr.consentSettingBackButton = AddButton("Back", gdpr.consentSettingWindow, gdpr.OnConsentSettingsBackButtonPressed);
        gdpr.consentSettingCloseButton = AddButton("Close", gdpr.consentSettingWindow, gdpr.OnConsentSettingCloseButtonPressed);
        gdpr.consentAlertWindow = Window("consentAlertWindow", consent);
        AddButton("Fix", gdpr.consentAlertWindow, () => gdpr.FixConsentStatusButtonPressed());
        AddButton("Decline", gdpr.consentAlertWindow, gdpr.OnConsentFixSettingsDeclined);
        gdpr.fixConsentAlertWindow = Window("fixConsentAlertWindow", consent);
        gdpr.fixConsentAlertWindow.AddComponent<ConsentFixAlert>();
        AddButton("FixConsent", gdpr.fixConsentAlertWindow, () => gdpr.FixConsentStatusButtonPressed());
        AddButton("CloseAlert", gdpr.fixConsentAlertWindow, gdpr.DisablefixConsentAlertWindow);

        // The no-ads button is only shown or hidden: buying is the store's, which this project lacks.
        var home = Root("HomePanel");
        var homePanel = home.AddComponent<HomePanelControl>();
        homePanel.btnNoAds = Child("NoAds", home);
        homePanel.txtCash = Child("Cash", home).AddComponent<Text>();
        var privacy = AddButton("PrivacyButton", home, null).gameObject;
        privacy.AddComponent<Image>();
        privacy.AddComponent<PrivacyButtonControl>();
        var policy = AddButton("PrivacyPolicy", home, null).gameObject;
        policy.AddComponent<URLButton>();
        Child("Address", policy).AddComponent<Text>().text = "https://example.com/privacy-policy";
        var version = Child("Version", home);
        // AppVersion is added while its root is inactive, so its Awake waits for activation, and
        // by then txtVersion is set.
        version.AddComponent<AppVersion>().txtVersion = version.AddComponent<Text>();
        AddButton("ResetConsent", home, gdpr.ResetConsent);

        var garage = Root("GaragePanel");
        garage.AddComponent<GarageControl>().txtCash = Child("Cash", garage).AddComponent<Text>();

        // Inactive until a run ends.
        var gameOver = Root("GameOverPanel");
        // Its root is left out of the activation loop, so GameOverPanelControl gets no Awake here.
        // GameOverPanelControl.Instance stays null until the panel is first activated.
        var gameOverPanel = gameOver.AddComponent<GameOverPanelControl>();
        gameOverPanel.secondChanceWindow = Child("SecondChance", gameOver);
        AddButton("NoThanks", gameOverPanel.secondChanceWindow, gameOverPanel.OnNoThanksButtonPressed);
        // SecondChance is a plain child and Result an inactive window, so activating the panel
        // shows only the second-chance window; OnNoThanksButtonPressed swaps the two.
        gameOverPanel.resultWindow = Window("Result", gameOver);

        // SetActive wakes each root at once, in this order. Components of earlier roots therefore
        // run Awake and OnEnable while later roots are still inactive and their static Instance
        // fields may be unset.
        foreach (var root in new[] { ads, firebase, consent, home, garage })
            root.SetActive(true);
    }

    /// <summary>
    /// Taps the button of that name if it is on screen and can be tapped.
    /// </summary>
    public static bool Tap(string name)
    {
        // Inactive objects are skipped, so buttons in hidden windows never match. Among buttons
        // with the same name the first created wins, and false means none matched.
        var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name && b.interactable);
        button?.onClick.Invoke();
        return button != null;
    }

    public static string[] OnScreen() =>
        Object.FindObjectsOfType<Button>().Where(b => b.interactable).Select(b => b.gameObject.name).ToArray();

    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject Window(string name, GameObject parent)
    {
        var go = Child(name, parent);
        go.SetActive(false);
        return go;
    }

    static Button AddButton(string name, GameObject parent, UnityAction onTap)
    {
        var button = Child(name, parent).AddComponent<Button>();
        if (onTap != null)
            button.onClick.AddListener(onTap);
        return button;
    }

    static void Toggle(string name, GameObject parent, string prefName)
    {
        // Both callers pass the inactive settings window, so ToggleButton's Awake waits until that
        // window opens, after btnToggle, prefName and both sprites are set.
        var button = AddButton(name, parent, null);
        button.gameObject.AddComponent<Image>();
        var toggle = button.gameObject.AddComponent<ToggleButton>();
        toggle.btnToggle = button;
        toggle.prefName = prefName;
        toggle.imgToggleOn = new Sprite { name = "ToggleOn" };
        toggle.imgToggleOff = new Sprite { name = "ToggleOff" };
    }
}
