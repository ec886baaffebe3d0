/*
 * Applies a picked-up blueprint: the five upgrade types change team or node values at once and
 * queue an upgrade message pair. Every other type, none included, is stored as an unassigned
 * plugin with its own message pair. Either way the item is then marked used and hidden.
 */
using UnityEngine;

/// <summary>
/// Blueprint item: a companion plugin collected by the team, or a node upgrade applied at once.
/// </summary>
public class ItemBlueprint : MonoBehaviour {
    public enum BlueprintType { none, attack, scout, repair, structure, protect, gather, swaptile, hack, leveltiles, decoy, slot, convert, movetile, energy }

    public Item thisItem;
    public BlueprintType blueprintType;

    void Awake() {
        // Cached so PickupBlueprint can mark and hide the item.
        thisItem = gameObject.GetComponent<Item>();
    }

    public void PickupBlueprint() {
        TeamDatas teamDatas = TeamManager.Tm.teamDatas;
        string upgradeMsg = null;
        switch (blueprintType) {
            case BlueprintType.slot:
                // One more slot shows as one more empty team card the next time
                // UpdateTeamCardEmpty runs.
                TeamManager.Tm.CompanionSlots += 1;
                upgradeMsg = "101";
                break;
            case BlueprintType.convert:
                // Converting needs a free slot, so the upgrade brings one (as debugStartMode does).
                TeamManager.Tm.CompanionSlots += 1;
                teamDatas.nodeUpgradeConvert += 1;
                upgradeMsg = "102";
                break;
            case BlueprintType.movetile:
                teamDatas.nodeUpgradeMoveTile += 1;
                upgradeMsg = "103";
                break;
            case BlueprintType.structure:
                // The indexer throws if the node's id is not among the player units.
                Unit node = TeamManager.Tm.unitDictPlayer[teamDatas.unitNodeId];
                // Both values rise, so the added point arrives filled.
                node.unitDatas.structureMax += 1;
                node.unitDatas.structureCur += 1;
                node.SetParam();
                upgradeMsg = "109";
                break;
            case BlueprintType.energy:
                TeamManager.Tm.EnergyCap += 4;
                upgradeMsg = "110";
                break;
        }
        if (upgradeMsg != null) {
            DialogboxManager.Dm.AddMessageStack(new string[] { "108", upgradeMsg });
        } else {
            // Plugin messages follow the enum: attack "200" ... decoy "209".
            teamDatas.collectedPlugins.Add(new PluginCollectedItem(blueprintType, null));
            // Scout has index 2, giving "201".
            DialogboxManager.Dm.AddMessageStack(new string[] { "100", (199 + (int)blueprintType).ToString() });
        }
        // A delay of 0 runs the state animation at once, before the item is hidden.
        thisItem.UseItem(true, 0);
        thisItem.SetRenderState(false);
    }
}
