/*
 * Plays background music chosen by clip name and keeps playback in line with the music preference,
 * which defaults to on.
 */
using System.Linq;
using UnityEngine;

public class MusicMaker : MonoBehaviour {
    public AudioClip[] musicClips;
    public static MusicMaker instance;
    public AudioSource source;

    private bool canPlay = false;

    // Use this for initialization
    void Start () {
        instance = this;
        source = GetComponent<AudioSource>();
        CheckPrefs();
    }

    public void Play(string name, bool loop = true)
    {
        // An unknown name leaves the current clip untouched.
        AudioClip clip = musicClips.FirstOrDefault(x => x.name == name);
        if (clip)
        {
            source.clip = clip;
            source.loop = loop;
            CheckPrefs();
        }
    }

    public void CheckPrefs()
    {
        // A stored 1, or no stored value, enables music; playback starts only if it is not already
        // playing.
        canPlay = PlayerPrefs.GetInt(Options.PREFS_MUSIC, 1) == 1;
        if (canPlay)
        {
            if (!source.isPlaying)
            {
                source.Play();
            }
        }
        else
        {
            source.Stop();
        }
    }
}
