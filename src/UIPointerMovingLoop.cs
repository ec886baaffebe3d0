/*
 * Pulses an icon while some action is pending. StartLoop fades it to 40% alpha and shrinks the
 * inner rect to 0.8 scale, each yoyoing every 0.4 seconds without end. StopLoop kills both tweens,
 * leaving the values wherever they had reached. The isInAction flag makes repeated calls to either
 * method do nothing.
 */
using UnityEngine;
using DG.Tweening;

public class UIPointerMovingLoop : MonoBehaviour
{
   
    private Tweener loopAnim;
    private Tweener loopAnimScale;

    [SerializeField]private RectTransform incoreRectTransform;
    [SerializeField]private CanvasGroup iconCanvasGroup;

    private bool isInAction;

    public void StartLoop(){
        if (isInAction is false){
            isInAction = true;
            loopAnim.Kill();
            loopAnim = iconCanvasGroup.DOFade(0.4f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic);

            loopAnimScale.Kill();
            loopAnimScale = incoreRectTransform.DOScale(0.8f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic);
        }
    }

    public void StopLoop(){
        if (isInAction){
            isInAction = false;
            loopAnim.Kill();
            loopAnimScale.Kill();
        }
    }
}
