/*
 * Builds the cosmetics menu: one main button per slot showing the current sprite, and a pop-up
 * grid of choices for the slot being edited. Main button i stands for EquipmentSlot i, so the
 * button order must follow the enum. Choices go through EquipmentManager, whose change event calls
 * RefreshMenu to redraw the main icons. RefreshMenuInteraction then highlights and disables the
 * button of the open slot. Clicks are ignored while TitleContentMenu reports a drag.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentUI : MonoBehaviour {
    public GameObject equipmentPrefab;
    public GameObject equipmentHolderPrefab;
    public Button[] mainButtons;
    public Button maleButton;
    public Button femaleButton;

    public Transform currentEquipmentPane;
    public Transform selectEquipmentPane;

    /// <summary>
    /// Together with selectingSlot, decides which main button SlotIsSelected highlights; CloseMenu
    /// clears it.
    /// </summary>
    private bool selectionPaneOpen;
    private EquipmentSlot selectingSlot;

    public RectTransform bg;

    public Color highlightColour;

    void Start() {
        // Only the gender not currently chosen can be clicked.
        maleButton.interactable = EquipmentManager.instance.GetGender() == EquipmentManager.Gender.FEMALE;
        femaleButton.interactable = EquipmentManager.instance.GetGender() == EquipmentManager.Gender.MALE;

        EquipmentManager.instance.OnEquipmentChange += RefreshMenu;
        for (int i = 0; i < mainButtons.Length; i++) {
            // Copies i so each listener keeps its own slot rather than the loop's final value.
            int j = i;
            mainButtons[i].onClick.AddListener(() => ShowMenu((EquipmentSlot)j));
        }

        RefreshMenu();
        RefreshMenuInteraction();
    }

    private void RefreshMenu() {
        // Update icons
        for (int i = 0; i < mainButtons.Length; i++) {
            mainButtons[i].GetComponent<Image>().sprite = EquipmentManager.instance.GetCurrentIcon((EquipmentSlot)i);
        }
    }

    private void RefreshMenuInteraction() {
        for (int i = 0; i < mainButtons.Length; i++) {
            bool highlight = SlotIsSelected((EquipmentSlot)i);
            mainButtons[i].interactable = !highlight;
            mainButtons[i].GetComponent<Image>().color = highlight ? highlightColour : Color.white;
        }
    }

    public void ShowMenu(EquipmentSlot slot) {
        if (TitleContentMenu.isDragging) {
            return;
        }

        // Destroy old ones
        foreach (Transform t in selectEquipmentPane) {
            // Destroy takes effect at the end of the frame, so old rows still exist while new ones
            // are added but are gone before the next frame.
            Destroy(t.gameObject);
        }
        
        GameObject currentHolder = Instantiate(equipmentHolderPrefab, selectEquipmentPane);
        selectingSlot = slot;
        selectionPaneOpen = true;

        int iconCount = 0;
        foreach (Sprite s in EquipmentManager.instance.GetIcons(slot)) {
            // Each row holds three items; a new holder starts once the current one is full.
            if (currentHolder.transform.childCount == 3) {
                currentHolder = Instantiate(equipmentHolderPrefab, selectEquipmentPane);
            }

            GameObject equipmentGo = Instantiate(equipmentPrefab, currentHolder.transform);
            equipmentGo.GetComponent<Image>().sprite = s;

            // Copies the running count so the click handler selects this item's index.
            int index = iconCount;
            bool unlocked = EquipmentManager.instance.GetCosmeticIsUnlocked(slot, index);
            Color imageColour = unlocked ? Color.white : Color.grey;
            // The equipped item gets the highlight colour, which overrides the white or grey lock
            // tint.
            if (EquipmentManager.instance.GetCurrentAppearance()[slot] == index) {
                imageColour = highlightColour;
            }

            // Show lock icon if locked
            equipmentGo.GetComponent<EquipmentIcon>().lockIcon.SetActive(!unlocked);

            equipmentGo.GetComponent<Button>().onClick.AddListener(() => ChooseSlot(slot, index));
            equipmentGo.GetComponent<Button>().interactable = unlocked;
            equipmentGo.GetComponent<Image>().color = imageColour;

            iconCount++;
        }

        // Rounds up to whole rows. With 7 icons, 7/3 gives 2 plus a remainder, so there are 3 rows
        // and the background is 170 * 3 + 10 = 520 high.
        int rows = iconCount / 3;
        if (iconCount / 3f - rows != 0) {
            rows++;
        }

        bg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 170 * rows + 10);

        bg.gameObject.SetActive(true);
        selectEquipmentPane.gameObject.SetActive(true);
        RefreshMenuInteraction();
    }

    public void ChooseSlot(EquipmentSlot slot, int index) {
        if (TitleContentMenu.isDragging) {
            return;
        }

        Debug.Log("Choosing index " + index + " for slot " + slot); 
        // The manager saves the choice and its change event refreshes the main icons before the
        // pane closes.
        EquipmentManager.instance.SetSlotIndex(slot, index);

        CloseMenu();
    }

    public void CloseMenu() {
        selectionPaneOpen = false;
        bg.gameObject.SetActive(false);
        
        // Destroy old ones
        foreach (Transform t in selectEquipmentPane) {
            Destroy(t.gameObject);
        }
        selectEquipmentPane.gameObject.SetActive(false);
        RefreshMenuInteraction();
    }

    private bool SlotIsSelected(EquipmentSlot slot) {
        return selectionPaneOpen && selectingSlot == slot;
    }

    public void SetMale() {
        if (TitleContentMenu.isDragging) {
            return;
        }

        EquipmentManager.instance.SetGender(EquipmentManager.Gender.MALE);
        maleButton.interactable = false;
        femaleButton.interactable = true;
    }

    public void SetFemale() {
        if (TitleContentMenu.isDragging) {
            return;
        }

        EquipmentManager.instance.SetGender(EquipmentManager.Gender.FEMALE);
        maleButton.interactable = true;
        femaleButton.interactable = false;
    }

    void OnDestroy() {
        // The manager persists across scenes, so removing this handler stops its event from
        // keeping a reference to this destroyed menu.
        EquipmentManager.instance.OnEquipmentChange -= RefreshMenu;
    }
}
