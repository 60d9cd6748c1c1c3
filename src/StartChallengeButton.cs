/*
 * Starts a challenge-mode game as soon as the pointer goes down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StartChallengeButton : Button
{
    public override void OnPointerDown(PointerEventData eventData)
    {
        GameController.instance.StartGame(GameController.GameMode.CHALLENGE);
    }
}
