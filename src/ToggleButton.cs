/*
 * Binds a button to the PlayerPrefs key named by prefName, storing 0 when on and 1 when off, the
 * convention GDPRConsentManager reads for its consent toggles. On enable the saved state sets the
 * sprite. Each click flips the state, saves it and reports consent as unverified.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
    public Sprite imgToggleOn;
    public Sprite imgToggleOff;
    public Button btnToggle;
    public string prefName;
    public bool isToggleOn = true;

    void OnEnable()
    {
        // A missing key reads as 0, so toggles start on.
        isToggleOn = PlayerPrefs.GetInt(prefName, 0) == 0;
        InitChangeToggleState();
        if (btnToggle != null)
            btnToggle.onClick.AddListener(delegate
            {
                isToggleOn = !isToggleOn;
                ChangeToggleState();
            });
    }

    private void OnDisable()
    {
        if (btnToggle != null)
            btnToggle.onClick.RemoveAllListeners();
    }

    void ChangeToggleState()
    {
        if (isToggleOn)
        {
            PlayerPrefs.SetInt(prefName, 0);
            btnToggle.GetComponent<Image>().sprite = imgToggleOn;
        }
        else
        {
            PlayerPrefs.SetInt(prefName, 1);
            btnToggle.GetComponent<Image>().sprite = imgToggleOff;
        }

        // Every click reports false, whichever way it moved; true comes back only when the
        // settings are accepted with both toggles allowed.
        GDPRConsentManager.Instance.OnGDPRStatusChange(false);
    }

    void InitChangeToggleState()
    {
        if (isToggleOn)
        {
            PlayerPrefs.SetInt(prefName, 0);
            btnToggle.GetComponent<Image>().sprite = imgToggleOn;
        }
        else
        {
            PlayerPrefs.SetInt(prefName, 1);
            btnToggle.GetComponent<Image>().sprite = imgToggleOff;
        }
    }
}
