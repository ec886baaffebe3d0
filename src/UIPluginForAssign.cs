using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Entry for one unit in a collected plugin's unit list; clicking fits the plugin on the unit's
/// first free slot.
/// </summary>
public class UIPluginForAssign : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]private Text label;
    private Unit unitItem;
    public ItemBlueprint.BlueprintType pluginType;

    public Unit UnitItem {
        get {return unitItem;}
        set {
            unitItem = value;
            label.text = value.unitDatas.unitName;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        int slotIndex = (unitItem.unitDatas.pluginsActive[0] == ItemBlueprint.BlueprintType.none) ? 0 : 1;
        TeamManager.Tm.PlugUnit(unitItem.unitDatas.unitId, pluginType, slotIndex);
    }
}
