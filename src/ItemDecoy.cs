using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Dropped decoy: enemy sentries within range head for its tile until its time runs out.
/// </summary>
public class ItemDecoy : MonoBehaviour {
    [Header("refs")]
    [SerializeField] Item thisItem;

    [Header("settings")]
    [SerializeField] float attractionDistance = 4.0f;

    [Header("read only")]
    [SerializeField] bool isLive = false;
    [SerializeField] float lifeTime;
    [SerializeField] List<MapManager.DistTileItem> surroundingTiles;
    [SerializeField] List<Unit> attractedUnits = new List<Unit>();

    /// <summary>
    /// The decoy lasts value seconds of unpaused game time.
    /// </summary>
    public void Setup(float value) {
        // Taken here: Setup follows Instantiate at once, and the clone must not wait for Awake.
        thisItem = gameObject.GetComponent<Item>();
        lifeTime = value;
        surroundingTiles = MapManager.Map.GetTilesFromPointsByDistance(thisItem.tile, attractionDistance);
        isLive = true;
        AttractUnits();
    }

    void Update() {
        if (isLive && GameManager.Gm.gameIsPaused == false) {
            AttractUnits();
            lifeTime -= Time.deltaTime;
            if (lifeTime <= 0) {
                EndDecoy();
            }
        }
    }

    void AttractUnits() {
        foreach (MapManager.DistTileItem dti in surroundingTiles) {
            if (string.IsNullOrEmpty(dti.tile.UnitId) == false) {
                Unit unit = UnitsManager.Um.unitListGlobal[dti.tile.UnitId];
                if (unit.unitDatas.unitFaction == Unit.UnitFaction.enemy && unit.unitDatas.unitType == Unit.UnitType.sentry && attractedUnits.Contains(unit) == false) {
                    unit.unitDatas.attractionTiles.Add(thisItem.tile.tileDatas.tileId);
                    attractedUnits.Add(unit);
                }
            }
        }
    }

    void EndDecoy() {
        isLive = false;
        foreach (Unit unit in attractedUnits) {
            // A sentry destroyed meanwhile compares equal to null.
            if (unit != null) {
                unit.unitDatas.attractionTiles.Remove(thisItem.tile.tileDatas.tileId);
            }
        }
        thisItem.tile.RemoveItem(thisItem.itemDatas.itemId);
        GameManager.Gm.itemList.Remove(thisItem.itemDatas.itemId);
        Destroy(gameObject);
    }
}
