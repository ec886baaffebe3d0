/*
 * Keeps one pointer manager alive across scenes and drives the custom cursor every frame. Update
 * raycasts the UI under the mouse and switches between the Button and Default cursor as the
 * pointer enters or leaves an element tagged Button or Input. It also hides the system cursor
 * while the mouse is inside the window. UpdateCursorDisplay maps a cursor type to states of the
 * neutral and text pointers, and shows the action menu overlay only for MenuAction.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.EventSystems;

public class PointersManager : MonoBehaviour
{


	private static PointersManager _pm;
	public static PointersManager Pm {
		get {
			return _pm;
		}
	}

    public enum CursorType {
        Null,
        Default,
        Button,
        OutOfRange,
        MenuAction,
        Text,
    }
    public CursorType currentCursorType;

    // overlay
    [SerializeField] public OverActionMenu _overActionMenu;
    [SerializeField] private PointerNeutral pointerNeutral;
	public PointerText pointerText;
    public CursorMode cursorMode;
	private int currentFrame;
	private float frameTimer;

	public bool cursorIsOverUi;
    private PointerEventData pointerEventData;
    private List<RaycastResult> raycastResultsList;

	public bool buttonClicked;
    [SerializeField] private bool isButtonCursor;
    [SerializeField] private RectTransform thisRectTransform;

	/// <summary>
	/// The first instance is kept and carried across scene loads; later ones are destroyed.
	/// </summary>
	void Awake () {
		if (_pm != null && _pm != this) {
			Destroy (gameObject);
		}
		else
		{
			_pm = this;
		}
		DontDestroyOnLoad (gameObject);
	}

    void Start () {
        // Relies on EventSystem.current existing at Start; every Update raycast reuses this one
        // event data object.
        pointerEventData = new PointerEventData(EventSystem.current);
    }

    void Update () {

        // Setting buttonClicked makes UpdateCursorDisplay refuse later requests, so the cursor
        // switching below cannot replace the ButtonClick state set here.
        if (currentCursorType == CursorType.Button && Mouse.current.leftButton.wasPressedThisFrame) {
            buttonClicked = true;
            pointerNeutral.SetState(PointerNeutral.DisplayStates.ButtonClick);
        }

        // Both flags are recomputed every frame from the raycast.
        cursorIsOverUi = false;
        isButtonCursor = false;

        //Set Pointer Event Data position to the current coordinates.
        pointerEventData.position = Mouse.current.position.ReadValue();

        //Create a list for our results.
        raycastResultsList = new List<RaycastResult>();

        //Raycast all the elements in the UI that are below the mouse position.
        EventSystem.current.RaycastAll(pointerEventData, raycastResultsList);

        // Any UI hit counts as over UI; the scan stops at the first hit tagged Button or Input.
        foreach (RaycastResult raycastResult in raycastResultsList) {
            cursorIsOverUi = true;
            if (raycastResult.gameObject.tag == "Button" || raycastResult.gameObject.tag == "Input") {
                isButtonCursor = true;
                break;
            }
        }

        // Only Button and Default are swapped here, so another cursor type set elsewhere stays
        // until the pointer enters a button.
        if (isButtonCursor && currentCursorType != CursorType.Button) {
            UpdateCursorDisplay(CursorType.Button);
        }
        else if (!isButtonCursor && currentCursorType == CursorType.Button) {
            UpdateCursorDisplay(CursorType.Default);
        }

        // The system cursor is shown only at or beyond the window edges.
        Cursor.visible = !MouseScreenCheck();

    }

    public void UpdateCursorDisplay (CursorType cursorType) {

        // While a message box is open, only the Text cursor may be set; buttonClicked blocks every
        // change.
        if (DialogboxManager.Dm != null && DialogboxManager.Dm.messageBoxIsOn && cursorType != CursorType.Text) {
            return;
        }

        if (buttonClicked) {
            return;
        }

        currentCursorType = cursorType;
        if (currentCursorType == CursorType.MenuAction) {
            if (_overActionMenu != null) {
                _overActionMenu.DisplayMenu(true);    
            }
        }
        else {
            if (_overActionMenu != null) {
                _overActionMenu.DisplayMenu(false);
            }            
        }

		// Null, OutOfRange and MenuAction fall to the default branch, which hides both pointers.
		switch (cursorType) {
			case CursorType.Default :
                pointerNeutral.SetState(PointerNeutral.DisplayStates.Default);
                pointerText.SetState(PointerText.DisplayStates.None);				
				break;

			case CursorType.Button :
                pointerNeutral.SetState(PointerNeutral.DisplayStates.Button);
                pointerText.SetState(PointerText.DisplayStates.None);				
				break;

			case CursorType.Text :
                pointerNeutral.SetState(PointerNeutral.DisplayStates.None);
                pointerText.SetState(PointerText.DisplayStates.Looping);				
				break;


            default :
                pointerNeutral.SetState(PointerNeutral.DisplayStates.None);
                pointerText.SetState(PointerText.DisplayStates.None);				
                break;
		}
	}

    /// <summary>
    /// True only when the mouse is strictly inside the window, away from the outermost pixel on
    /// each side. On a screen 1920 wide, an x of 0 or 1919 counts as outside.
    /// </summary>
    public bool MouseScreenCheck () {
        if (
            Mouse.current.position.ReadValue().x <= 0 ||
            Mouse.current.position.ReadValue().y <= 0 ||
            Mouse.current.position.ReadValue().x >= Screen.width - 1 ||
            Mouse.current.position.ReadValue().y >= Screen.height - 1
        ) {
            return false;
        }
        return true;
    }

}
