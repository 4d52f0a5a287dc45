using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    /// <summary>
    /// Pauses the game's audio when it plays and resumes it when paused; AdController calls it in
    /// pairs around a rewarded ad.
    /// </summary>
    public void BGMusicActivity()
    {
        AudioListener.pause = !AudioListener.pause;
    }
}
