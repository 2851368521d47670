/*
 * Balancing asset holding the ability colours and two integer floating-text settings.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Balancing/Constants")]
public class Constants : ScriptableObject
{
    public Color personalAbilities;
    public Color griefAbilities;
    public Color abilityNumbers;
    public int normalFloatingText;
    public int bigFloatingText;
}
