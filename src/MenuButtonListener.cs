/*
 * Plays the shared click sound on pointer down through AudioManager.Instance, which must already
 * exist.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuButtonListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler 
{
    public void OnPointerDown(PointerEventData eventData)
    {
        AudioManager.Instance.PlayButtonClick();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        
    }
}
