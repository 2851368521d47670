/*
 * Component holding one ability and the button, icon and text widgets that show it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityLoadoutButton : MonoBehaviour
{
    public Ability ability;

    public Button button;

    public Image icon;
    public Text manaCost;
    public Text abilityName;
}
