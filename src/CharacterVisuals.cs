/*
 * Shows one appearance object per equipment slot: for each slot, only the object at the chosen
 * index is active. The slot arrays are gathered into a dictionary on first use, and the chosen
 * indices come from a dictionary that SetCurrentAppearance stores by reference, so the caller's
 * later edits show on the next refresh. SetCurrentSlot changes one slot in that same dictionary
 * and refreshes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterVisuals : MonoBehaviour {
    private Dictionary<EquipmentSlot, GameObject[]> appearanceObjects;
    private Dictionary<EquipmentSlot, int> currentAppearance;

    public GameObject[] hairs;
    public GameObject[] bodies;
    public GameObject[] hands;
    public GameObject[] pants;
    public GameObject[] boots;
    public GameObject[] weapons;

    private void Awake()
    {
        // SetCurrentAppearance, and Init through RefreshAppearance, may already have run before
        // Awake.
        if (currentAppearance == null)
            currentAppearance = new Dictionary<EquipmentSlot, int>();
        if (appearanceObjects == null)
            Init();
    }

    private void Init()
    {
        appearanceObjects = new Dictionary<EquipmentSlot, GameObject[]>();
        appearanceObjects.Add(EquipmentSlot.HAIR, hairs);
        appearanceObjects.Add(EquipmentSlot.BODY, bodies);
        appearanceObjects.Add(EquipmentSlot.HANDS, hands);
        appearanceObjects.Add(EquipmentSlot.PANTS, pants);
        appearanceObjects.Add(EquipmentSlot.BOOTS, boots);
        appearanceObjects.Add(EquipmentSlot.WEAPON, weapons);
    }

    private void RefreshAppearance()
    {
        if (appearanceObjects == null)
            Init();

        // Every EquipmentSlot value needs an entry in both dictionaries. For a slot with four
        // objects and index 2, only the third object is active; an index outside the array hides
        // all of them.
        foreach (EquipmentSlot slot in System.Enum.GetValues(typeof(EquipmentSlot)))
        {
            for(int i=0; i<appearanceObjects[slot].Length; i++)
            {
                appearanceObjects[slot][i].SetActive(i == currentAppearance[slot]);
            }
        }
    }

    public void SetCurrentAppearance(Dictionary<EquipmentSlot, int> currentAppearance)
    {
        this.currentAppearance = currentAppearance;
        RefreshAppearance();
    }

    //QD function as this component is shared with player and enemies, but player objects don't have a messenger
    public void SetCurrentSlot(EquipmentSlot slot, int index)
    {
        currentAppearance[slot] = index;
        RefreshAppearance();
    }

    private void OnDestroy()
    {
        EquipmentManager.instance.OnEquipmentChange -= RefreshAppearance;
    }
}
