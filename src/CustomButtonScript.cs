/*
 * Button that shrinks to 90% and plays the button sound on press, then restores its scale on
 * release; Button's onClick still fires.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomButtonScript : Button
{
    public override void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 0.9f;
        GameController.instance.soundController.Play(SoundController.Sounds.BUTTON, 1f);
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one;
    }
}
