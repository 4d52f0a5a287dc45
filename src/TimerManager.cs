using UnityEngine;

/// <summary>
/// Holds the interstitial timer; AdController resets it when an interstitial shows.
/// </summary>
public class TimerManager : Singleton<TimerManager>
{
    public float AdTimer;
}
