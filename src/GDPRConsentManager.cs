/*
 * Decides whether ad consent is settled and reports it through the static OnGDPRVerified event,
 * which AdController and PrivacyButtonControl consume. When the MAX SDK finishes initializing, a
 * saved isGDPRVerified key or an unknown dialog state reports true at once. Otherwise the SDK's
 * dialog state decides whether GDPR applies, and CheckForGDPR either grants consent, opens the
 * consent window or flags denied toggles. The window methods share currentActiveWindow, so each
 * hides the previous window before showing its own. Choices persist in PlayerPrefs, where
 * toggleanalytics and toggleads read 0 for allowed, as ToggleButton writes them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GDPRConsentManager : Singleton<GDPRConsentManager>
{
    public GameObject consentWindow;
    public GameObject consentManageDataWindow;
    public GameObject consentSettingWindow;
    public GameObject consentAlertWindow;
    public GameObject fixConsentAlertWindow;

    public Button consentSettingBackButton;
    public Button consentSettingCloseButton;

    bool hasConsentTaken;
    /// <summary>
    /// Set from the SDK's dialog state or restored in ResetConsent; CheckForGDPR reads it, so it
    /// must be set before that call.
    /// </summary>
    bool isGDPRApplicable;
    bool isPersonalizedContentallowed;

    /// <summary>
    /// Null until the first window opens, which is why each method checks for null before hiding
    /// it.
    /// </summary>
    GameObject currentActiveWindow;

    public static event Action<bool> OnGDPRVerified;

    void Start()
    {
        MaxSdkCallbacks.OnSdkInitializedEvent += sdkConfiguration =>
        {
            // Because OnGDPRStatusChange(false) deletes isGDPRVerified, a denied state is checked
            // again on the next launch instead of being reported as true.
            if (PlayerPrefs.HasKey("isGDPRVerified") || sdkConfiguration.ConsentDialogState == MaxSdkBase.ConsentDialogState.Unknown)
            {
                OnGDPRVerified?.Invoke(true);
            }
            else
            {
                VerifyGDPRConsent(sdkConfiguration);
            }
        };
    }

    public void DisablefixConsentAlertWindow()
    {
        fixConsentAlertWindow.SetActive(false);
    }

    /// <summary>
    /// Shows the fix alert and reports false when either toggle is denied; with both allowed it
    /// does nothing.
    /// </summary>
    public void EnablefixConsentAlertWindow()
    {
        var isAnalyticsConsentAllowed = PlayerPrefs.GetInt("toggleanalytics", 0) == 0;
        var isAdConsentAllowed = PlayerPrefs.GetInt("toggleads", 0) == 0;

        if (!isAnalyticsConsentAllowed || !isAdConsentAllowed)
        {
            fixConsentAlertWindow.SetActive(true);
            currentActiveWindow = fixConsentAlertWindow;
            OnGDPRStatusChange(false);
        }
    }

    void VerifyGDPRConsent(MaxSdkBase.SdkConfiguration sdkConfiguration)
    {
        if (sdkConfiguration.ConsentDialogState == MaxSdkBase.ConsentDialogState.Applies)
        {
            isGDPRApplicable = true;
        }
        else
        {
            isGDPRApplicable = false;
        }

        // Saved so that PrivacyButtonControl and ResetConsent can read it without the SDK
        // configuration.
        PlayerPrefs.SetInt("isGDPRApplicable", isGDPRApplicable ? 1 : 0);


        if (!PlayerPrefs.HasKey("isGDPRVerified"))
        {
            CheckForGDPR();
        }
    }

    /// <summary>
    /// Examples: GDPR not applicable raises true. Applicable with no hasConsentTaken opens the
    /// consent window and raises nothing until a button is pressed. Applicable, consent taken and
    /// toggleads = 1 shows the fix alert and raises false. Applicable, consent taken and both
    /// toggles allowed raises nothing.
    /// </summary>
    public void CheckForGDPR()
    {
        if (!isGDPRApplicable)
        {
            hasConsentTaken = true;
            isPersonalizedContentallowed = true;
            PlayerPrefs.SetInt("isPersonalizedContentallowed", 1);

            PlayerPrefs.SetInt("hasConsentTaken", 1);

            OnGDPRStatusChange(true);
        }
        else
        {
            hasConsentTaken = PlayerPrefs.GetInt("hasConsentTaken", 0) != 0;

            if (!hasConsentTaken)
            {
                OpenConsentWindow();
            }
            else
            {
                var isAnalyticsConsentAllowed = PlayerPrefs.GetInt("toggleanalytics", 0) == 0;
                var isAdConsentAllowed = PlayerPrefs.GetInt("toggleads", 0) == 0;

                if (!isAnalyticsConsentAllowed || !isAdConsentAllowed)
                {
                    fixConsentAlertWindow.SetActive(true);
                    currentActiveWindow = fixConsentAlertWindow;
                    OnGDPRStatusChange(false);
                }
            }
        }

    }

    public void OpenConsentWindow()
    {
        if (currentActiveWindow != null)
            currentActiveWindow.SetActive(false);
        consentWindow.SetActive(true);
        currentActiveWindow = consentWindow;
    }

    public void OnGiveConsentButtonPressed()
    {
        // Hides the window but leaves currentActiveWindow pointing at it.
        if (currentActiveWindow != null)
            currentActiveWindow.SetActive(false);
        PlayerPrefs.SetInt("hasConsentTaken", 1);
        OnGDPRStatusChange(true);
    }

    public void OnManageDataSettingsButtonPressed()
    {
        if (currentActiveWindow != null)
            currentActiveWindow.SetActive(false);
        consentManageDataWindow.SetActive(true);
        currentActiveWindow = consentManageDataWindow;
    }

    /// <summary>
    /// openFromInfo true shows Close; false shows Back, which returns to the manage-data window.
    /// </summary>
    public void OpenConsentSettingsButtonPressed(bool openFromInfo)
    {
        if (currentActiveWindow != null)
            currentActiveWindow.SetActive(false);
        consentSettingWindow.SetActive(true);
        currentActiveWindow = consentSettingWindow;

        consentSettingCloseButton.gameObject.SetActive(openFromInfo);
        consentSettingBackButton.gameObject.SetActive(!openFromInfo);
    }

    public void OnConsentSettingAcceptButtonPressed()
    {
        // The toggles are read before any window changes, and hasConsentTaken is saved whichever
        // branch runs, so CheckForGDPR will not reopen the consent window.
        var isAnalyticsConsentAllowed = PlayerPrefs.GetInt("toggleanalytics", 0) == 0;
        var isAdConsentAllowed = PlayerPrefs.GetInt("toggleads", 0) == 0;

        if (currentActiveWindow != null)
            currentActiveWindow.SetActive(false);

        if (!isAnalyticsConsentAllowed || !isAdConsentAllowed)
        {
            consentAlertWindow.SetActive(true);
            currentActiveWindow = consentAlertWindow;
            OnGDPRStatusChange(false);
        }
        else
        {
            OnGDPRStatusChange(true);
        }

        PlayerPrefs.SetInt("hasConsentTaken", 1);

    }

    /// <summary>
    /// Opens the settings window without touching Close or Back, so their last state remains.
    /// </summary>
    public void FixConsentStatusButtonPressed(bool openFromInfo = false)
    {
        if (currentActiveWindow != null)
            currentActiveWindow.SetActive(false);
        consentSettingWindow.SetActive(true);
        currentActiveWindow = consentSettingWindow;
    }

    public void OnConsentFixSettingsDeclined()
    {
        if (currentActiveWindow != null)
            currentActiveWindow.SetActive(false);
        fixConsentAlertWindow.SetActive(true);
        currentActiveWindow = fixConsentAlertWindow;
    }

    public void OnConsentSettingsBackButtonPressed()
    {
        if (currentActiveWindow != null)
            currentActiveWindow.SetActive(false);
        consentManageDataWindow.SetActive(true);
        currentActiveWindow = consentManageDataWindow;
    }

    public void OnConsentSettingCloseButtonPressed()
    {
        // Puts Back back as the default, so the next opening that does not set the buttons shows
        // Back.
        consentSettingCloseButton.gameObject.SetActive(false);
        consentSettingBackButton.gameObject.SetActive(true);

        if (currentActiveWindow != null)
            currentActiveWindow.SetActive(false);
    }

    /// <summary>
    /// False deletes both keys so that consent is rechecked later; true saves them. The event is
    /// raised in both cases, and AdController passes it on to the SDK.
    /// </summary>
    public void OnGDPRStatusChange(bool status)
    {
        if (!status)
        {
            PlayerPrefs.DeleteKey("isPersonalizedContentallowed");
            PlayerPrefs.DeleteKey("isGDPRVerified");
        }
        else
        {
            PlayerPrefs.SetInt("isPersonalizedContentallowed", 1);
            PlayerPrefs.SetInt("isGDPRVerified", 1);
        }

        OnGDPRVerified?.Invoke(status);
    }

    public void ResetConsent()
    {
        PlayerPrefs.DeleteKey("isGDPRVerified");
        PlayerPrefs.DeleteKey("hasConsentTaken");
        AdController.Instance.RemoveBannerAd();

        // The SDK callback does not run again, so applicability is restored from PlayerPrefs.
        // Since hasConsentTaken was just deleted, an applicable region gets the consent window
        // again.
        isGDPRApplicable = PlayerPrefs.GetInt("isGDPRApplicable", 0) == 1;
        CheckForGDPR();
    }
}
