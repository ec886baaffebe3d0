using UnityEngine;
using UnityEngine.EventSystems;

// Pointer handling of a tile: reachable highlight, scan cards on hover, selection and the action menu.
public class TileInteract : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {

	[SerializeField] private GameObject reachableMarker;
	private Tile tile;
	private Unit overUnit;

	void Awake () {
		tile = GetComponent<Tile> ();
	}

	public void UiReachableTile (bool reachable) {
		reachableMarker.SetActive (reachable);
	}

	public void OnPointerEnter (PointerEventData eventData) {
		// A hidden tile tells nothing about what stands on it.
		if (!tile.visible && !tile.isAlwaysVisible) {
			return;
		}
		Item item = tile.GetTileItem ();
		if (item != null) {
			CanvasManager.Can.DisplayItemScanCard (item, true);
		}
		if (!string.IsNullOrEmpty (tile.UnitId)) {
			overUnit = UnitsManager.Um.unitListGlobal [tile.UnitId];
			CanvasManager.Can.DisplayUnitScanCard (overUnit, true);
			overUnit.GetComponent<UnitInteract> ().SetOverActive (true);
		}
		// Companions that moving here would leave out of reach of the node are marked.
		if (tile.tileActions.Contains (UnitAction.ActionType.Move)) {
			foreach (Unit unit in GameManager.Gm.TestTeamLinks (GameManager.Gm.selectedUnit, tile)) {
				unit.unitConvert.AlertDisbandUnit ();
			}
		}
	}

	public void OnPointerExit (PointerEventData eventData) {
		CanvasManager.Can.UnselectScanCards ();
		if (overUnit != null) {
			overUnit.GetComponent<UnitInteract> ().SetOverActive (false);
			overUnit = null;
		}
		GameManager.Gm.ClearAlertTeamLinks ();
	}

	public void OnPointerClick (PointerEventData eventData) {
		if (eventData.button == PointerEventData.InputButton.Left && !string.IsNullOrEmpty (tile.UnitId) && TeamManager.Tm.unitDictPlayer.ContainsKey (tile.UnitId)) {
			EventManager.SelectUnit (TeamManager.Tm.unitDictPlayer [tile.UnitId]);
		}
	}

	public void OnPointerDown (PointerEventData eventData) {
		if (eventData.button == PointerEventData.InputButton.Left && tile.tileActions.Count > 0) {
			CanvasManager.Can.overActionMenu.menuTile = tile;
			PointersManager.Pm.UpdateCursorDisplay (PointersManager.CursorType.MenuAction);
		}
	}

	// Unity sends the release to the pressed object, so the menu is told whatever is under the pointer.
	public void OnPointerUp (PointerEventData eventData) {
		CanvasManager.Can.overActionMenu.ReleaseMenu ();
	}
}
