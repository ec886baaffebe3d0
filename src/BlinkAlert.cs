/*
 * When InitBlinkAlert is called, blinks the CanvasGroup on this object seven times, each blink a
 * DOTween fade of alpha to 0 and back to 1.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class BlinkAlert : MonoBehaviour {

    private CanvasGroup targetCanvasGroup;

    private float speedIn = 0.5f;
    private float speedOut = 0.5f;
    private int iterations = 7;


    void Awake () {
        targetCanvasGroup = this.gameObject.GetComponent<CanvasGroup>();
    }

    public void InitBlinkAlert () {
        StartCoroutine(Fade());
    }

    private IEnumerator Fade () {
        for (int i = 0; i < iterations; i++) {
            Sequence seq = DOTween.Sequence();
            seq.Append(targetCanvasGroup.DOFade(0, speedIn).SetEase(Ease.InCubic)).
                Append(targetCanvasGroup.DOFade(1, speedOut).SetEase(Ease.OutCubic));
            // Waits out the one-second sequence plus 0.2 s, so each blink ends before the next one
            // starts.
            yield return new WaitForSeconds(seq.Duration(true) + 0.2f);
        }
    }
}
