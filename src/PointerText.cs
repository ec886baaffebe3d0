using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Image cursor over a message box: a pulsing loop while the text types, a waiting image once it
/// is typed.
/// </summary>
public class PointerText : MonoBehaviour
{
    public enum DisplayStates { None, Looping, Waiting }
    public DisplayStates currentState;

    [SerializeField]private RectTransform thisRectTransform;
    [SerializeField]private UIPointerMovingLoop movingLoop;
    [SerializeField]private GameObject waitingImage;

    void Update () {
        thisRectTransform.position = Mouse.current.position.ReadValue();
    }

    public void SetState(DisplayStates state){
        currentState = state;
        movingLoop.gameObject.SetActive(state == DisplayStates.Looping);
        waitingImage.SetActive(state == DisplayStates.Waiting);
        if (state == DisplayStates.Looping){
            movingLoop.StartLoop();
        } else {
            movingLoop.StopLoop();
        }
    }
}
