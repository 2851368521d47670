/*
 * Plays the back-select sound and calls Popup.Hide(true) on pointer release; Unity sends
 * pointer-up only to objects that also handle pointer-down.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PopupClickthrough : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        AudioManager.instance.Play("SFX_GUI_Generic_BackSelect_01");
        Popup.Hide(true);
    }
}
