/*
 * Scales the object from its starting scale to that scale multiplied per axis by scalePulse and
 * back again, looping forever with a DOTween yoyo.
 */
using UnityEngine;
using DG.Tweening;

public class PulsingItem : MonoBehaviour {

    [SerializeField]
    private Vector3 scalePulse = new Vector3(2, 2, 2);
    [SerializeField]
    private float durationPulse = 1f;

    private Vector3 adaptedScalePulse;

    void Start () {
        adaptedScalePulse = Vector3.Scale(transform.localScale, scalePulse);
        
        transform.DOScale(adaptedScalePulse, durationPulse).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic);
    }
}
