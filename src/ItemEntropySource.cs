using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Entropy source: reports to its tower whether its path of tiles is level and unblocked.
/// </summary>
public class ItemEntropySource : MonoBehaviour {
    public Item thisItem;
    public List<Tile> pathTiles = new List<Tile>();

    [SerializeField] int pathId;
    [SerializeField] ItemEntropyTower entropyTower;

    void Awake() {
        thisItem = gameObject.GetComponent<Item>();
    }

    public void CheckPath() {
        bool conducting = ItemEnergySource.IsPathWhole(pathTiles);
        thisItem.itemDatas.isOperational = conducting;
        entropyTower.UpdateActivePaths(pathId, conducting);
    }
}
