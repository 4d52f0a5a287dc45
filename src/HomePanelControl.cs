using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Instance is null while no home panel is loaded, so callers test it first.
/// </summary>
public class HomePanelControl : MonoBehaviour
{
    public static HomePanelControl Instance;

    public GameObject btnNoAds;
    public Text txtCash;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The no-ads button shows only while the player is not premium.
    /// </summary>
    public void CheckForButtonState()
    {
        btnNoAds.SetActive(!AdController.Instance.isPremiumUser);
        txtCash.text = PlayerPrefs.GetInt("Cash").ToString();
    }
}
