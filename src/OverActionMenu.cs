/*
 * Shows a ring of action labels at the pointer, listing only the stored actions that menuTile
 * offers, and turns the label under the pointer into GameManager's current action when the press
 * ends. Each option carries an OptionPointer that sets overOption on enter and clears it on exit.
 * ReleaseMenu closes the menu before acting, and closing runs ClearOptions, which clears
 * overOption, so the option and tile are copied first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using System.Collections.Generic;
using DG.Tweening;

// Cursor menu opened by a press on a tile: one option per stored action, chosen by releasing on it.
public class OverActionMenu : MonoBehaviour {

	[SerializeField] private CanvasGroup menuCanvasGroup;
	[SerializeField] private GameObject optionPrefab;
	[SerializeField] private float optionRadius = 60f;
	/// <summary>
	/// List order sets each option's place around the ring; label is the text shown.
	/// </summary>
	[SerializeField] private List<ActionOption> actionOptions = new List<ActionOption> {
		new ActionOption { actionType = UnitAction.ActionType.Move, label = "move" },
		new ActionOption { actionType = UnitAction.ActionType.Movetile, label = "move tile" },
		new ActionOption { actionType = UnitAction.ActionType.Convert, label = "bind" },
		new ActionOption { actionType = UnitAction.ActionType.Disband, label = "unbind" },
		new ActionOption { actionType = UnitAction.ActionType.Attack, label = "attack" },
		new ActionOption { actionType = UnitAction.ActionType.Repair, label = "repair" },
		new ActionOption { actionType = UnitAction.ActionType.Swaptile, label = "swap tile" },
		new ActionOption { actionType = UnitAction.ActionType.Hack, label = "hack" },
		new ActionOption { actionType = UnitAction.ActionType.Flatten, label = "level tiles" },
		new ActionOption { actionType = UnitAction.ActionType.Decoy, label = "decoy" },
		new ActionOption { actionType = UnitAction.ActionType.Respawn, label = "respawn" },
		new ActionOption { actionType = UnitAction.ActionType.FollowAll, label = "all follow" },
		new ActionOption { actionType = UnitAction.ActionType.UnfollowAll, label = "all stay" },
		new ActionOption { actionType = UnitAction.ActionType.Follow, label = "follow" },
		new ActionOption { actionType = UnitAction.ActionType.Unfollow, label = "stay" }
	};

	/// <summary>
	/// BuildOptions reads this tile's actions, so it must be set before DisplayMenu(true).
	/// </summary>
	public Tile menuTile;
	public bool isDisplayed;
	private ActionOption overOption;
	private List<GameObject> optionObjs = new List<GameObject> ();
	private Tweener fadeTweener;

	// PointersManager is kept across loads: each GameMaster's menu hands itself over.
	void Start () {
		PointersManager.Pm._overActionMenu = this;
	}

	public void DisplayMenu (bool display) {
		if (display) {
			// Old options go first, so reopening never stacks a second ring.
			ClearOptions ();
			isDisplayed = true;
			transform.position = Mouse.current.position.ReadValue ();
			BuildOptions ();
			menuCanvasGroup.blocksRaycasts = true;
			fadeTweener.Kill ();
			fadeTweener = menuCanvasGroup.DOFade (1f, 0.2f).SetEase (Ease.OutCubic);
		}
		else if (isDisplayed) {
			isDisplayed = false;
			ClearOptions ();
			menuCanvasGroup.blocksRaycasts = false;
			fadeTweener.Kill ();
			fadeTweener = menuCanvasGroup.DOFade (0f, 0.2f).SetEase (Ease.OutCubic);
		}
	}

	// The tile actions were stored again: an open menu shows the new ones.
	public void ResetMenu () {
		ClearOptions ();
		if (isDisplayed) {
			BuildOptions ();
		}
	}

	public void ClearOverActionMenu () {
		ClearOptions ();
		isDisplayed = false;
		menuTile = null;
		menuCanvasGroup.blocksRaycasts = false;
		fadeTweener.Kill ();
		// Alpha drops straight to 0 instead of fading.
		menuCanvasGroup.alpha = 0f;
	}

	/// <summary>
	/// Ends the press: the option under the pointer becomes the current action, anywhere else aborts.
	/// </summary>
	public void ReleaseMenu () {
		if (!isDisplayed) {
			return;
		}
		ActionOption option = overOption;
		Tile tile = menuTile;
		PointersManager.Pm.UpdateCursorDisplay (PointersManager.CursorType.Default);
		DisplayMenu (false);

		// Releasing with no option under the pointer aborts the action and queues message "106".
		if (option == null) {
			EventManager.AbordAction ();
			DialogboxManager.Dm.AddMessageStack (new string[] { "106" });
			return;
		}
		// The action is built for the selected unit on the tile the menu was opened for.
		UnitAction unitAction = new UnitAction (option.actionType, GameManager.Gm.selectedUnit, tile);
		if (option.actionType == UnitAction.ActionType.Movetile) {
			// Only Movetile takes the tile's stored move value.
			unitAction.value = tile.moveTileValue;
		}
		// When resources fall short, a message is queued and the current action is left untouched.
		if (!unitAction.HasEnoughRessources) {
			DialogboxManager.Dm.AddMessageStack (new string[] { "309" });
			return;
		}
		GameManager.Gm.currentUnitAction = unitAction;
		GameManager.Gm.ValidAction ();
	}

	void BuildOptions () {
		List<ActionOption> options = actionOptions.FindAll (o => menuTile.tileActions.Contains (o.actionType));
		for (int i = 0; i < options.Count; i++) {
			GameObject optionObj = Instantiate (optionPrefab, transform);
			optionObj.name = "Option_" + options [i].actionType.ToString ();
			optionObj.GetComponent<Text> ().text = options [i].label;
			// Options sit on a circle around the pointer, the first one above it.
			float angle = i * Mathf.PI * 2f / options.Count;
			optionObj.transform.localPosition = new Vector3 (Mathf.Sin (angle), Mathf.Cos (angle), 0f) * optionRadius;
			// The pointer handler is added at runtime and bound to this menu and this option.
			optionObj.AddComponent<OptionPointer> ().Init (this, options [i]);
			optionObjs.Add (optionObj);
		}
	}

	void ClearOptions () {
		foreach (GameObject optionObj in optionObjs) {
			Destroy (optionObj);
		}
		optionObjs.Clear ();
		overOption = null;
	}

	// Pointer events of one option object of the menu.
	public class OptionPointer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
		private OverActionMenu menu;
		private ActionOption option;

		public void Init (OverActionMenu m, ActionOption o) {
			menu = m;
			option = o;
		}

		public void OnPointerEnter (PointerEventData eventData) {
			// Entering another option replaces the previous one; the label grows to 1.2 for
			// feedback.
			menu.overOption = option;
			transform.DOScale (1.2f, 0.1f);
		}

		public void OnPointerExit (PointerEventData eventData) {
			// Cleared only when still this option, so leaving an old label after entering a new
			// one keeps the new choice.
			if (menu.overOption == option) {
				menu.overOption = null;
			}
			transform.DOScale (1f, 0.1f);
		}
	}
}
