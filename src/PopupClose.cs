/*
 * Plays the back-select sound and calls Popup.Hide(false) on pointer release; the empty
 * pointer-down handler is what lets Unity deliver pointer-up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PopupClose : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        AudioManager.instance.Play("SFX_GUI_Generic_BackSelect_01");
        Popup.Hide(false);
    }
}
