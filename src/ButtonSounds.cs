/*
 * Plays one sound when a pointer presses this UI element and another when the pointer is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSounds : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public void OnPointerDown(PointerEventData eventData) =>
        Sounds.ButtonDown.Play();
    public void OnPointerUp(PointerEventData eventData) =>
        Sounds.ButtonUp.Play();
}
