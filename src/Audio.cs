/*
 * Keeps one music source alive across scene loads: the first instance to wake becomes the shared
 * one and later copies destroy themselves; a saved setting decides whether sound starts paused.
 */
using UnityEngine;

public class Audio : MonoBehaviour
{
    public AudioSource music;

    private static Audio instance = null;

    public static Audio Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);

        // A missing key gives 1, so sound plays; only a stored 0 pauses all audio.
        AudioListener.pause = PlayerPrefs.GetInt(Globle.AUDIO_PAUSE, 1) == 0;
        Play();
    }

    public void Play()
    {
        music.Play();
    }
}
