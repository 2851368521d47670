/*
 * Holds an equipment choice's lock overlay and its button.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentIcon : MonoBehaviour
{
    public GameObject lockIcon;
    public Button button;
}
