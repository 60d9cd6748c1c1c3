/*
 * Switches the UI from the menu to gameplay on pointer down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StartGameButton : Button
{
    public override void OnPointerDown(PointerEventData eventData)
    {
        GameController.instance.UI.MenuToGameplay();
    }
}
