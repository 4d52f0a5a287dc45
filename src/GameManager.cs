using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Revives the player: the game-over panel closes and the run goes on.
    /// </summary>
    public void GiveSecondChance()
    {
        GameOverPanelControl.Instance.gameObject.SetActive(false);
    }
}
