/*
 * Singleton that plays named sound effects once on its AudioSource. Nothing plays while the SFX
 * preference is 0, and CheckPrefs must be called again after that preference changes.
 */
using System.Linq;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;
    private AudioSource source;
    private bool canPlay;

    public AudioClip[] clips;

    void Start()
    {
        source = GetComponent<AudioSource>();
        instance = this;
        CheckPrefs();
    }

    public void Play(string name)
    {
        // An unknown name finds no clip and plays nothing.
        var clip = clips.FirstOrDefault(x => x.name == name);
        if (clip && canPlay)
        {
            source.PlayOneShot(clip);
        }
    }

    public void CheckPrefs()
    {
        canPlay = PlayerPrefs.GetInt(Options.PREFS_SFX, 1) == 1;
    }
}
