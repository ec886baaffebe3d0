/*
 * Spends one team cell to bring back a lost ally. UseCell looks for the first ally among the
 * current level's lost units, then in other saved levels, and removes it from that list. It then
 * spawns a unit from it on the respawn capsule's tile as a neutral errand unit, also recorded in
 * the level's saved units. A dialog message is queued when there are no cells, when no lost ally
 * is found, and on success.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemRespawnTerminal : MonoBehaviour {
    [Header("read only")]
    public Item thisItem;

    [Header("refs")]
    public ItemRespawnCapsule itemRespawnCapsule;

    void Awake() {
        thisItem = gameObject.GetComponent<Item>();
    }

    public void UseCell() {
        if (TeamManager.Tm.teamDatas.cells <= 0) {
            DialogboxManager.Dm.AddMessageStack(new string[] {"409"});
        } else {
            UnitDatas ud = null;
            // The first ally found is removed and the loop is left at once, so the list is not
            // iterated after it changes.
            foreach (UnitDatas udt in SaveManager.Sm.curSavedLevel.levelUnitsLost) {
                if (udt.unitFaction == Unit.UnitFaction.ally) {
                    ud = udt.Clone();
                    SaveManager.Sm.curSavedLevel.levelUnitsLost.Remove(udt);
                    break;
                }
            }
            if (ud == null) {
                foreach (SaveLevel sl in SaveManager.Sm.saveGameData.savedLevels) {
                    // The current level is skipped here because it was already searched above.
                    if (sl.levelName != SaveManager.Sm.curSavedLevel.levelName) {
                        foreach (UnitDatas udt in sl.levelUnitsLost) {
                            if (udt.unitFaction == Unit.UnitFaction.ally) {
                                ud = udt.Clone();
                                sl.levelUnitsLost.Remove(udt);
                                break;
                            }
                        }
                        if (ud != null) {
                            break;
                        }
                    }
                }
            }
            // A cell and the selected unit's energy are spent only when an ally was found.
            if (ud != null) {
                TeamManager.Tm.teamDatas.cells--;
                GameManager.Gm.selectedUnit.ConsumeEnergy(UnitAction.ActionType.Respawn);
                itemRespawnCapsule.SpawnUnitEffect();
                GameObject goUnit = Instantiate(GameManager.Gm.prefab_unit, itemRespawnCapsule.thisItem.tile.transform.position, Quaternion.identity);
                goUnit.transform.SetParent(GameObject.Find("UnitsCont").transform);
                goUnit.SetActive(true);

                Unit resUnit = goUnit.GetComponent<Unit>();
                resUnit.isOutOfLevel = false;
                resUnit.unitDatas = ud.Clone();
                // Faction and type are changed before the Clone result is added to levelUnits, so
                // the saved record holds the new values.
                resUnit.unitDatas.unitFaction = Unit.UnitFaction.neutral;
                resUnit.unitDatas.unitType = Unit.UnitType.errand;
                SaveManager.Sm.curSavedLevel.levelUnits.Add(resUnit.unitDatas.Clone());
                resUnit.InitUnit();
                CanvasManager.Can.InitUnitScanCards(resUnit);
                // Down time starts from the AI's delay for ActionDelayType.NONE, before the unit
                // is marked live.
                resUnit.InitiateDownTime(resUnit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                resUnit.isLive = true;
                DialogboxManager.Dm.AddMessageStack(new string[] {"408"});
            } else {
                DialogboxManager.Dm.AddMessageStack(new string[] {"407"});
            }
        }
    }
}
