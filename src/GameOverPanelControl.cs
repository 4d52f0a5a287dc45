using UnityEngine;

public class GameOverPanelControl : MonoBehaviour
{
    public static GameOverPanelControl Instance;

    /// <summary>
    /// This run's money, set by the game when the run ends.
    /// </summary>
    public int earnedMoney;
    public GameObject secondChanceWindow;
    public GameObject resultWindow;

    void Awake()
    {
        Instance = this;
    }

    public void OnNoThanksButtonPressed()
    {
        secondChanceWindow.SetActive(false);
        resultWindow.SetActive(true);
    }

    public void Give2XMoney()
    {
        PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + earnedMoney);
    }
}
