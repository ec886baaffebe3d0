using UnityEngine;
using TMPro;

/// <summary>
/// HUD card of one team unit: its name, its number and its two plugin slots (none for the node).
/// </summary>
public class TeamUnitCard : MonoBehaviour
{
    public Unit unit;
    [SerializeField]private TextMeshProUGUI nameLabel;
    [SerializeField]private TextMeshProUGUI numLabel;
    [SerializeField]private UITeamUnitCardPlugin[] pluginSlots;

    public void SetNum(int num){
        numLabel.text = num.ToString();
    }

    /// <summary>
    /// Shows the name and each slot's fitted plugin; an empty slot shows the add button when
    /// addBtnCheck is true and a collected plugin is free.
    /// </summary>
    public void UpdateCard(bool addBtnCheck){
        nameLabel.text = unit.unitDatas.unitName;
        for (int i = 0; i < pluginSlots.Length; i++){
            if (unit.unitDatas.unitType == Unit.UnitType.node){
                pluginSlots[i].gameObject.SetActive(false);
            } else if (unit.unitDatas.pluginsActive[i] != ItemBlueprint.BlueprintType.none){
                pluginSlots[i].SetupPlugin(unit.unitDatas.pluginsActive[i].ToString());
            } else {
                pluginSlots[i].ClearPlugin(addBtnCheck);
            }
        }
    }
}
