/*
 * Turns the unit on the same GameObject into a player companion. It starts the convert effect,
 * rewrites faction and type, clears its AI targets and reapplies its parameters. It then registers
 * the unit with the player team. A unit not yet in the player dictionary gets a new team card and
 * a dialogue, and it is removed from the current saved level's unit list. A unit already in the
 * dictionary only has its card refreshed. The scan card, unit relations and unit numbers are
 * updated last.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitConvert : MonoBehaviour
{
    Unit thisUnit;
    private void Awake()
    {
        thisUnit = this.gameObject.GetComponent<Unit>();
    }

    public void ConvertUnit()
    {
        StartCoroutine(thisUnit.DisplayConvertEffect());
        thisUnit.unitDatas.unitFaction = Unit.UnitFaction.player;
        thisUnit.unitDatas.unitType = Unit.UnitType.companion;

        thisUnit.unitDatas.hasBeenCompanion = true;

        thisUnit.unitDatas.attractionTiles.Clear();
        thisUnit.unitDatas.attractionTilesBackup.Clear();
        thisUnit.unitDatas.targetTile = null;
        thisUnit.unitDatas.baseTile = null;


        thisUnit.SetParam();

        thisUnit.unitDatas.stickyAi = true;

        if (!TeamManager.Tm.unitDictPlayer.ContainsKey(thisUnit.unitDatas.unitId))
        {
            TeamManager.Tm.unitDictPlayer.Add(thisUnit.unitDatas.unitId, this.thisUnit);
            CanvasManager.Can.AddTeamCard(this.gameObject);
            CanvasManager.Can.UpdateTeamCardEmpty();
            // Dialogue when gain a new unit
            DialogboxManager.Dm.AddMessageStack(new string[] { "107", "112" });

            // The loop runs backward so that removing an entry does not skip the next one. Every
            // entry with this unit's id is removed.
            for (int i = SaveManager.Sm.curSavedLevel.levelUnits.Count -1; i >= 0; i--)
            {
                if (SaveManager.Sm.curSavedLevel.levelUnits[i].unitId == thisUnit.unitDatas.unitId)
                {
                    SaveManager.Sm.curSavedLevel.levelUnits.Remove(SaveManager.Sm.curSavedLevel.levelUnits[i]);
                }
            }

        }
        else
        {
            CanvasManager.Can.UpdateTeamCard(this.gameObject);
        }

        thisUnit.scanCard.SetStatus();
        CanvasManager.Can.DisplayUnitScanCard(this.thisUnit, false);
        GameManager.Gm.UpdateUnitsRelations(false);
        TeamManager.Tm.ResetUnitsNums();
    }

    public void AlertDisbandUnit()
    {
        thisUnit.behaviourImage.color = new Color32(255, 0, 0, 225);
    }

    public void ClearAlertDisbandUnit()
    {
        thisUnit.behaviourImage.color = new Color32(0, 0, 0, 0);
    }
}
