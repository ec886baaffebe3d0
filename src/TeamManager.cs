/*
 * Singleton holding the team's TeamDatas and the live player units keyed by unit id. The setters
 * of EnergyCur, EnergyCap and CompanionSlots write into teamDatas and refresh the HUD in the same
 * step. DisbandUnit and LoseUnit take a unit out of the team and free its plugins; PlugUnit and
 * UnplugUnit move a collected plugin between the free pool and a unit's slot. A plugin counts as
 * free when its unitId is null or empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The player's team: its datas and units, energy, slots and plugins fitted on its companions.
public class TeamManager : MonoBehaviour
{
    private static TeamManager _tm;
    public static TeamManager Tm { get { return _tm; } }

    public TeamDatas teamDatas = new TeamDatas();
    public Dictionary<string, Unit> unitDictPlayer = new Dictionary<string, Unit>();

    /// <summary>
    /// A new list on each read, in the dictionary's enumeration order.
    /// </summary>
    public List<Unit> UnitListPlayer { get { return unitDictPlayer.Values.ToList(); } }

    public int CompanionSlots
    {
        get { return teamDatas.companionSlots; }
        set
        {
            teamDatas.companionSlots = value;
            CanvasManager.Can.UpdateTeamCardEmpty();
        }
    }

    public float EnergyCur
    {
        get { return teamDatas.energyCur; }
        set
        {
            // Clamped to the cap: with a cap of 20, setting 25 stores 20 and setting -3 stores 0.
            teamDatas.energyCur = Mathf.Clamp(value, 0f, teamDatas.energyCap);
            UpdateRessourcesDisplay();
        }
    }

    public float EnergyCap
    {
        get { return teamDatas.energyCap; }
        set
        {
            teamDatas.energyCap = value;
            // Passes the current value through the setter again, so a lowered cap clamps it: cap
            // 10 with 15 current gives 10, and the display is refreshed.
            EnergyCur = teamDatas.energyCur;
        }
    }

    private void Awake()
    {
        if (_tm != null && _tm != this)
        {
            Destroy(this.gameObject);
            return;
        }

        _tm = this;
    }

    public void UpdateRessourcesDisplay()
    {
        CanvasManager.Can.uiRessourcesAmount.SetRessourcesUIMax(teamDatas.energyCap);
        CanvasManager.Can.uiRessourcesAmount.SetRessourcesUICur(teamDatas.energyCur);
        CanvasManager.Can.uiRessourcesStats.SetRessourcesUIMax(teamDatas.energyCap);
        CanvasManager.Can.uiRessourcesStats.SetRessourcesUICur(teamDatas.energyCur);
        CanvasManager.Can.uiRessourcesStats.SetCellsUICur(teamDatas.cells);
    }

    // The companion goes back to a neutral errand vessel of the level, its plugins back to the unfitted ones.
    public void DisbandUnit(Unit unit, bool updateRelations = true)
    {
        foreach (PluginCollectedItem plugin in teamDatas.collectedPlugins)
        {
            // Every plugin fitted on this unit goes back to the free pool.
            if (plugin.unitId == unit.unitDatas.unitId)
            {
                plugin.unitId = null;
            }
        }
        unit.unitDatas.pluginsActive[0] = ItemBlueprint.BlueprintType.none;
        unit.unitDatas.pluginsActive[1] = ItemBlueprint.BlueprintType.none;
        unit.unitDatas.unitFaction = Unit.UnitFaction.neutral;
        unit.unitDatas.unitType = Unit.UnitType.errand;
        unit.unitDatas.stickyAi = false;
        unit.unitDatas.linkTarget = null;
        // The unit's base becomes its current tile, so InitUnit brings it back there as a
        // non-player unit.
        unit.unitDatas.baseTile = unit.Tile.tileDatas.tileId;
        unit.unitMovement.LeaveRessource();
        unit.unitConvert.ClearAlertDisbandUnit();
        unit.unitUI.SetNum(-1);
        unit.SetParam();
        unit.scanCard.SetStatus();

        // Removed before renumbering, so the remaining units are numbered from 0 without gaps.
        unitDictPlayer.Remove(unit.unitDatas.unitId);
        CanvasManager.Can.UpdateTeamCardEmpty();
        CanvasManager.Can.UpdateConfigPanel();
        ResetUnitsNums();

        if (GameManager.Gm.selectedUnit == unit)
        {
            GameManager.Gm.SelectNode();
        }
        if (updateRelations)
        {
            GameManager.Gm.UpdateUnitsRelations();
        }
    }

    // A companion lost or left behind: its datas wait in the level as an ally, for a respawn terminal.
    public void LoseUnit(Unit unit)
    {
        // The relations update is skipped here; HurtUnit runs it after the unit is removed from
        // the level.
        DisbandUnit(unit, false);
        unit.unitDatas.unitFaction = Unit.UnitFaction.ally;
        // Set after DisbandUnit gave it a base tile, and before the clone, so the stored record is
        // an ally without a base tile and InitUnit places it by position.
        unit.unitDatas.baseTile = null;
        SaveManager.Sm.curSavedLevel.levelUnitsLost.Add(unit.unitDatas.Clone());
    }

    public void PlugUnit(string unitId, ItemBlueprint.BlueprintType type, int slot)
    {
        // Takes the first free plugin of the type; with none free, Find gives null and the next
        // line fails.
        PluginCollectedItem plugin = teamDatas.collectedPlugins.Find(p => p.type == type && string.IsNullOrEmpty(p.unitId));
        plugin.unitId = unitId;
        unitDictPlayer[unitId].unitDatas.pluginsActive[slot] = type;
        UpdatePluggedUnit(unitDictPlayer[unitId]);
    }

    public void UnplugUnit(string unitId, ItemBlueprint.BlueprintType type, int slot)
    {
        // With two plugins of the same type on the unit, the first match is freed.
        PluginCollectedItem plugin = teamDatas.collectedPlugins.Find(p => p.type == type && p.unitId == unitId);
        plugin.unitId = null;
        unitDictPlayer[unitId].unitDatas.pluginsActive[slot] = ItemBlueprint.BlueprintType.none;
        UpdatePluggedUnit(unitDictPlayer[unitId]);
    }

    void UpdatePluggedUnit(Unit unit)
    {
        unit.SetParam();
        // Every card: the other companions' add buttons follow the count of unfitted plugins.
        CanvasManager.Can.UpdateTeamCardPlugin(true);
        CanvasManager.Can.UpdateConfigPanel();
        GameManager.Gm.UpdateActionAndVisibility();
    }

    public int GetAvailableCollectedItem()
    {
        // Number of collected plugins fitted on no unit.
        return teamDatas.collectedPlugins.Count(p => string.IsNullOrEmpty(p.unitId));
    }

    // Numbers the team in the order GameManager.SelectUnitByNum uses.
    public void ResetUnitsNums()
    {
        // Numbers start at 0 and follow the dictionary's enumeration order.
        int num = 0;
        foreach (Unit unit in unitDictPlayer.Values)
        {
            unit.unitUI.SetNum(num);
            num++;
        }
    }
}
