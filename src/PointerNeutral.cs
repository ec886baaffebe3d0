using UnityEngine;
using UnityEngine.InputSystem;
using DG.Tweening;

/// <summary>
/// Image cursor for the default and button states; it follows the mouse and plays a short click
/// animation, after which PointersManager takes clicks on buttons again.
/// </summary>
public class PointerNeutral : MonoBehaviour
{
    public enum DisplayStates { None, Default, Button, ButtonClick }
    public DisplayStates currentState;

    [SerializeField]private RectTransform thisRectTransform;
    [SerializeField]private GameObject defaultImage;
    [SerializeField]private GameObject buttonImage;
    [SerializeField]private GameObject buttonClickImage;
    [SerializeField]private float clickDuration = 0.2f;
    private Tweener clickTweener;

    void Update () {
        thisRectTransform.position = Mouse.current.position.ReadValue();
    }

    public void SetState(DisplayStates state){
        currentState = state;
        defaultImage.SetActive(state == DisplayStates.Default);
        buttonImage.SetActive(state == DisplayStates.Button);
        buttonClickImage.SetActive(state == DisplayStates.ButtonClick);

        if (state == DisplayStates.ButtonClick){
            clickTweener.Kill();
            thisRectTransform.localScale = Vector3.one;
            clickTweener = thisRectTransform.DOScale(0.8f, clickDuration / 2).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic).OnComplete(ClickCompleted);
        }
    }

    void ClickCompleted(){
        PointersManager.Pm.buttonClicked = false;
        // Shows the cursor of the current type again, as it could not change during the click.
        PointersManager.Pm.UpdateCursorDisplay(PointersManager.Pm.currentCursorType);
    }
}
