using UnityEngine;

/// <summary>
/// Sound effects: each PlaySound plays its clip when sound is on.
/// </summary>
public class AudioController : Singleton<AudioController>
{
    public AudioSource source;
    public AudioClip[] clips; // 0-catch mini, 1-button, 2-countdown, 3-start, 4-win, 5-lose

    void Play(int index)
    {
        if (GameSetting.Sound)
        {
            source.clip = clips[index];
            source.Play();
        }
    }

    public void PlaySound() { Play(0); }
    public void PlaySound1() { Play(1); }
    public void PlaySound2() { Play(2); }
    public void PlaySound3() { Play(3); }
    public void PlaySound4() { Play(4); }
    public void PlaySound5() { Play(5); }
}
