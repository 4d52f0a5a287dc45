/*
 * Makes the manage-consent button usable only where GDPR applies, reading the isGDPRApplicable key
 * that GDPRConsentManager stores: full opacity and interactable when it is 1, half opacity and
 * disabled otherwise. The state is set on enable and refreshed on every OnGDPRVerified event. A
 * click opens the consent settings with the Close button shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PrivacyButtonControl : MonoBehaviour
{
    [SerializeField]
    Button btnManageGDPRConsent;
    private void OnEnable()
    {
        btnManageGDPRConsent = GetComponent<Button>();
        btnManageGDPRConsent.onClick.AddListener(delegate 
        {
            GDPRConsentManager.Instance.OpenConsentSettingsButtonPressed(true);
        });

        if (PlayerPrefs.GetInt("isGDPRApplicable", 0) == 1)
        {
            // A duration of 0 sets the alpha at once.
            GetComponent<Image>().DOFade(1, 0);
            btnManageGDPRConsent.interactable = true;
        }

        else
        {
            GetComponent<Image>().DOFade(.5f, 0);
            btnManageGDPRConsent.interactable = false;
        }

        GDPRConsentManager.OnGDPRVerified += OnGDPRVerifiedEvent;


    }

    private void OnDisable()
    {
        btnManageGDPRConsent.onClick.RemoveAllListeners();

        GDPRConsentManager.OnGDPRVerified -= OnGDPRVerifiedEvent;
    }

    void OnGDPRVerifiedEvent(bool status)
    {
        if (PlayerPrefs.GetInt("isGDPRApplicable", 0) == 1)
        {
            GetComponent<Image>().DOFade(1, 0);
            btnManageGDPRConsent.interactable = true;
        }

        else
        {
            GetComponent<Image>().DOFade(.5f, 0);
            btnManageGDPRConsent.interactable = false;
        }
    }
}
