/*
 * A map tile keeps its saved TileDatas and runtime state: the id of the unit on it (written
 * through Unit.Tile), the ids of its items and triggers, and whether it blocks. Items and triggers
 * are kept as ids and looked up in GameManager's itemList and triggerList, so those dictionaries
 * must hold the ids before the lookups run. InitTile readies the tile before use; SetStepLevel
 * moves it with its unit and items and has sources and memory paths check their connections again.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

// One hex tile of the map: its datas, neighbours, occupant, items, triggers and stored actions.
public class Tile : MonoBehaviour {

	public enum TileType { WHITE, BLUE }

	public TileDatas tileDatas = new TileDatas ();
	public int tileIndex;
	public List<Tile> neighbours = new List<Tile> ();
	public TileInteract tileInteract;

	public string UnitId { get; set; }
	public string unitIdVirtual;
	public bool blocking;
	public Vector3 desiredPosition;
	public bool spawnFree;
	public bool visible;
	public bool isAlwaysVisible;

	// actions the selected unit can do here, stored by UnitAI; moveTileValue is the Movetile level
	public List<UnitAction.ActionType> tileActions = new List<UnitAction.ActionType> ();
	public string moveTileValue;

	[SerializeField] private List<string> tileItems = new List<string> ();
	[SerializeField] private List<string> tileTriggers = new List<string> ();

	[SerializeField] private GameObject tileWhite;
	[SerializeField] private GameObject tileBlue;
	[SerializeField] private GameObject doorPath;
	[SerializeField] private float stepDuration = 0.8f;
	[SerializeField] private float flattenDuration = 0.4f;
	private Tweener stepTweener;

	public void InitTile () {
		tileInteract = GetComponent<TileInteract> ();
		desiredPosition = transform.position;
		// The virtual occupant starts as the real one.
		unitIdVirtual = UnitId;
		SetTypeDisplay ();
	}

	public void AddItem (string id) {
		tileItems.Add (id);
		// Adding can only set blocking; clearing is left to RemoveItem.
		if (GameManager.Gm.itemList [id].IsBlocking) {
			blocking = true;
		}
	}

	public void RemoveItem (string id) {
		tileItems.Remove (id);
		// Recomputed from scratch: false unless an item still on the tile blocks.
		blocking = false;
		foreach (string itemId in tileItems) {
			if (GameManager.Gm.itemList [itemId].IsBlocking) {
				blocking = true;
			}
		}
	}

	public Item GetTileItem () {
		if (tileItems.Count > 0) {
			// Only the first item is returned.
			return GameManager.Gm.itemList [tileItems [0]];
		}
		return null;
	}

	// GameManager.SetUpTrigger only gives the id, so the trigger object is looked up in TriggerCont.
	public void AddTrigger (string id) {
		tileTriggers.Add (id);
		// Each child with this id writes its object into triggerList, so a later match replaces an
		// earlier one.
		foreach (Transform child in GameManager.Gm.triggerCont.transform) {
			if (child.GetComponent<EventTrigger> ().itemId == id) {
				GameManager.Gm.triggerList [id] = child.gameObject;
			}
		}
	}

	public List<EventTrigger> GetTileTriggers () {
		List<EventTrigger> triggers = new List<EventTrigger> ();
		foreach (string id in tileTriggers) {
			triggers.Add (GameManager.Gm.triggerList [id].GetComponent<EventTrigger> ());
		}
		return triggers;
	}

	public void UpdateVisibility () {
		bool isVisible = visible || isAlwaysVisible;
		Helpers.ChangeObjectVisibility (transform, isVisible);
		// The unit on the tile follows the tile's visibility.
		if (!string.IsNullOrEmpty (UnitId)) {
			Helpers.ChangeObjectVisibility (UnitsManager.Um.unitListGlobal [UnitId].transform, isVisible);
		}
		foreach (string id in tileItems) {
			Helpers.ChangeObjectVisibility (GameManager.Gm.itemList [id].transform, isVisible);
		}
	}

	public void DisplayDoorPath (int i) {
		tileDatas.doorPathActive = true;
		doorPath.SetActive (true);
		doorPath.transform.localScale = Vector3.zero;
		// Each tile of the path lights up 0.1 s after the one before it.
		doorPath.transform.DOScale (1f, 0.4f).SetDelay (i * 0.1f).SetEase (Ease.OutCubic);
	}

	/// <summary>
	/// Moves the tile, and what stands on it, to the height of level; a flatten settles faster.
	/// </summary>
	public void SetStepLevel (float level, bool flatten) {
		float height = MapManager.Map.GetYWorldCoord (level);
		// The shift from the current height is added to the tile, its unit and each item, so they
		// keep their heights relative to the tile.
		float shift = height - transform.position.y;
		float duration = flatten ? flattenDuration : stepDuration;
		// The saved height and desiredPosition take the new value at once, before the tween ends.
		tileDatas.Y = height;
		desiredPosition = new Vector3 (tileDatas.X, height, tileDatas.Z);

		// A step still running is stopped so it does not keep moving toward its old height.
		stepTweener.Kill ();
		stepTweener = transform.DOLocalMoveY (transform.localPosition.y + shift, duration).SetEase (Ease.InOutCubic);
		if (!string.IsNullOrEmpty (UnitId)) {
			Transform unitTransform = UnitsManager.Um.unitListGlobal [UnitId].transform;
			unitTransform.DOLocalMoveY (unitTransform.localPosition.y + shift, duration).SetEase (Ease.InOutCubic);
		}
		foreach (string id in tileItems) {
			Item item = GameManager.Gm.itemList [id];
			item.transform.DOLocalMoveY (item.transform.localPosition.y + shift, duration).SetEase (Ease.InOutCubic);
			if (item.itemDatas.itemType == ItemDatas.ItemType.memoryPath) {
				item.GetComponent<ItemMemoryPath> ().CheckConnection ();
			}
		}

		// Every energy and entropy source in the level checks its path after any step, not only
		// those on this tile.
		foreach (Item item in GameManager.Gm.itemList.Values) {
			if (item.itemDatas.itemType == ItemDatas.ItemType.energysource) {
				item.GetComponent<ItemEnergySource> ().CheckPath ();
			}
			if (item.itemDatas.itemType == ItemDatas.ItemType.entropysource) {
				item.GetComponent<ItemEntropySource> ().CheckPath ();
			}
		}
	}

	public void SwapTileType (TileType type) {
		tileDatas.tileType = type;
		SetTypeDisplay ();
	}

	void SetTypeDisplay () {
		// Exactly one of the two visuals is active.
		tileWhite.SetActive (tileDatas.tileType == TileType.WHITE);
		tileBlue.SetActive (tileDatas.tileType == TileType.BLUE);
	}
}
