using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Energy source: conducts while its path of tiles is level and unblocked, which powers the exit
/// portal through the global "mainKeyActiveEnergy".
/// </summary>
public class ItemEnergySource : MonoBehaviour {
    public Item thisItem;
    public List<Tile> pathTiles = new List<Tile>();

    [SerializeField] ItemPortal exitPortal;

    void Awake() {
        thisItem = gameObject.GetComponent<Item>();
    }

    public void CheckPath() {
        bool conducting = IsPathWhole(pathTiles);
        thisItem.itemDatas.isOperational = conducting;
        // The flag is written before the portal re-checks, as the portal reads it.
        SaveManager.Sm.GetGlobalDataItem("mainKeyActiveEnergy").isActive = conducting;
        exitPortal.CheckOperationalState();
    }

    /// <summary>
    /// A path is whole when no tile blocks and each tile stands at the height of the one before.
    /// </summary>
    public static bool IsPathWhole(List<Tile> path) {
        for (int i = 0; i < path.Count; i++) {
            if (path[i].blocking) {
                return false;
            }
            if (i > 0 && Mathf.Approximately(path[i].tileDatas.Y, path[i - 1].tileDatas.Y) == false) {
                return false;
            }
        }
        return true;
    }
}
