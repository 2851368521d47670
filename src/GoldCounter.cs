/*
 * Each frame shows the inventory's gold count, or -1 while no inventory instance exists.
 */
using UnityEngine;
using UnityEngine.UI;
using Monetisation;

public class GoldCounter : MonoBehaviour {
    [SerializeField]
    private Text goldCount;
    [SerializeField]
    private Item goldItem;

    void Update () {
        goldCount.text = Inventory.Instance == null ? "-1" : Inventory.Instance.GetItemCount(goldItem).ToString();
	}
}
