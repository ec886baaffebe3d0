/*
 * A unit's saved state as plain serializable fields, with tiles named by id so they can be matched
 * to map tiles later; linkTarget is NonSerialized and so never saved.
 */
using System.Collections.Generic;
using UnityEngine;

// Saved state of a unit: identity, faction, fitted plugins, structure and AI goals (tiles by id).
[System.Serializable]
public class UnitDatas
{
    public string unitId;
    public string unitName;
    public Unit.UnitFaction unitFaction;
    public Unit.UnitType unitType;
    public ItemBlueprint.BlueprintType[] pluginsActive = new ItemBlueprint.BlueprintType[2] { ItemBlueprint.BlueprintType.none, ItemBlueprint.BlueprintType.none };
    public bool hasBeenCompanion;
    public bool stickyAi;
    public int structureCur;
    public int structureMax;
    public List<string> attractionTiles = new List<string>();
    public List<string> attractionTilesBackup = new List<string>();
    public string targetTile;
    public string baseTile;
    [System.NonSerialized]
    public GameObject linkTarget;

    /// <summary>
    /// MemberwiseClone is shallow, so the plugin array and both tile lists are rebuilt to keep the
    /// clone and its source from sharing them; linkTarget stays shared.
    /// </summary>
    public UnitDatas Clone () {
        UnitDatas ud = (UnitDatas)MemberwiseClone();
        ud.pluginsActive = (ItemBlueprint.BlueprintType[])pluginsActive.Clone();
        ud.attractionTiles = new List<string>(attractionTiles);
        ud.attractionTilesBackup = new List<string>(attractionTilesBackup);
        return ud;
    }
}
