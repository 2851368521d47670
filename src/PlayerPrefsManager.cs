/*
 * Reads the stored preferences version at startup; PlayerPrefs.GetInt yields 0 when the key is
 * absent, and case 0 takes no action.
 */
using UnityEngine;

public class PlayerPrefsManager : MonoBehaviour {

    public static string PLAYERPREFS_VERSION = "dungeonracers_version";

    public static int LATEST_VERSION = 1;

    // Use this for initialization
    void Start () {
        int version = PlayerPrefs.GetInt(PLAYERPREFS_VERSION);

        switch(version)
        {
            case 0: break;
        }	
	}
}
