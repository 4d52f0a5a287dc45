using UnityEngine;
using UnityEngine.UI;

public class GarageControl : MonoBehaviour
{
    public static GarageControl Instance;

    public Text txtCash;
    int cash;

    void Awake()
    {
        Instance = this;
        cash = PlayerPrefs.GetInt("Cash");
        txtCash.text = cash.ToString();
    }

    /// <summary>
    /// Updates the shown cash only; the caller has already stored it in PlayerPrefs.
    /// </summary>
    public void GiveDollar(int amount)
    {
        cash += amount;
        txtCash.text = cash.ToString();
    }

    public void OnReceivedCarReward(int carId)
    {
        PlayerPrefs.SetInt("Car" + carId + "Unlocked", 1);
    }
}
