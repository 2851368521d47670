/*
 * Add puts amount of each listed item into the inventory and then saves it to JSON once. ClearSave
 * places the prefab in the popup's content area and shows the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddItem : MonoBehaviour
{
    public Monetisation.Item[] items;
    public int amount;

    public GameObject prefab;

    public void Add()
    {
        foreach(var item in items)
            Monetisation.Inventory.Instance.TryAddItems(item, amount);
        Monetisation.Inventory.Instance.SaveToJSON();
    }

    public void ClearSave()
    {
        Instantiate(prefab, Popup.contentAnchor);
        Popup.Show("YES", true, true);
    }
}
