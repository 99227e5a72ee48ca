/*
 * Plays ClickSound when a pointer presses this UI element, and EnterSound through Play2D when a
 * pointer enters it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
 
public class UIAudio : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
{
    public ZObject ClickSound;
    public ZObject EnterSound;

    public void OnPointerDown(PointerEventData ped)
    {
        ClickSound.Play();
       
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        EnterSound.Play2D(1f, 1f);
    }
}
