/*
 * Publishes the running instance statically so floating text can reach its anchor.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour {
    public static GameUI Instance;

    public Transform floatingTextAnchor;

	void Start () {
        Instance = this;
	}
}
