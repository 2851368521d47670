/*
 * Keeps this object's CharacterVisuals in step with the equipment manager. It applies the current
 * appearance on Start and again on every equipment change event, and unsubscribes when destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterVisuals))]
public class CharacterEquipmentListener : MonoBehaviour {
    private CharacterVisuals visuals;

    private void Start()
    {
        visuals = GetComponent<CharacterVisuals>();
        EquipmentManager.instance.OnEquipmentChange += RefreshAppearance;
        RefreshAppearance();
    }

    private void OnDestroy()
    {
        EquipmentManager.instance.OnEquipmentChange -= RefreshAppearance;
    }

    private void RefreshAppearance()
    {
        visuals.SetCurrentAppearance(EquipmentManager.instance.GetCurrentAppearance());
    }
}
