/*
 * Binds the music and sound-effect toggles to stored preferences, where 1 means on and a missing
 * value counts as on. After each change, every music and audio manager re-reads the preferences.
 */
using UnityEngine;
using UnityEngine.UI;


public class Options : MonoBehaviour
{
    /// <summary>
    /// Preference keys; MusicMaker reads the music one as well.
    /// </summary>
    public static string PREFS_MUSIC = "DD_Music";
    public static string PREFS_SFX = "DD_SFX";

    public Toggle musicToggle;
    public Toggle sfxToggle;
	// Use this for initialization
	void Start ()
    {
        musicToggle.isOn = PlayerPrefs.GetInt(PREFS_MUSIC, 1) == 1;
        sfxToggle.isOn = PlayerPrefs.GetInt(PREFS_SFX, 1) == 1;

        musicToggle.onValueChanged.AddListener(MusicToggle);
        sfxToggle.onValueChanged.AddListener(SFXToggle);
    }

    public void MusicToggle(bool toggle)
    {
        // A toggle flipped while the title menu is being dragged is not saved, and RefreshSounds
        // then resets it to the stored value.
        if (!TitleContentMenu.isDragging)
        {
            PlayerPrefs.SetInt(PREFS_MUSIC, toggle ? 1 : 0);
            PlayerPrefs.Save();
        }
        RefreshSounds();
    }

    public void SFXToggle(bool toggle)
    {
        if (!TitleContentMenu.isDragging)
        {
            PlayerPrefs.SetInt(PREFS_SFX, toggle ? 1 : 0);
            PlayerPrefs.Save();
        }
        RefreshSounds();
    }


    private void RefreshSounds()
    {
        foreach (MusicMaker m in FindObjectsOfType<MusicMaker>())
        {
            m.CheckPrefs();
        }
        foreach (AudioManager a in FindObjectsOfType<AudioManager>())
        {
            a.CheckPrefs();
        }

        musicToggle.isOn = PlayerPrefs.GetInt(PREFS_MUSIC, 1) == 1;
        sfxToggle.isOn = PlayerPrefs.GetInt(PREFS_SFX, 1) == 1;
    }
}
