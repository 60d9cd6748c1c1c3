/*
 * While enabled, rocks its object between -10 and 10 degrees about Z in an endless half-second
 * yoyo tween, killed again on disable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AttentionSignController : MonoBehaviour
{
    private void OnEnable()
    {
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -10));
        transform.DOLocalRotate(new Vector3(0, 0, 10), 0.5f, RotateMode.Fast).SetLoops(-1, LoopType.Yoyo);
    }
    private void OnDisable()
    {
        transform.DOKill();
    }
}
