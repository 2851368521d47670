/*
 * Sets a fixed 576 by 1024 windowed resolution when the scene starts.
 */
using UnityEngine;

public class ForceResolution : MonoBehaviour {
	void Start () {
        Screen.SetResolution( 576, 1024, false);
    }
}
