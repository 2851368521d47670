/*
 * Holds the sprites for active and inactive menu buttons and has no behaviour.
 */
using UnityEngine;

public class MenuContent : MonoBehaviour {

    public Sprite activeButton;
    public Sprite inactiveButton;
}
