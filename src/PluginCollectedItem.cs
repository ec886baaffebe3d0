/*
 * Pairs a blueprint type with a unit id; Clone builds a new instance holding the same two values.
 */
using UnityEngine;

[System.Serializable]
public class PluginCollectedItem
{
    public ItemBlueprint.BlueprintType type;
    public string unitId;

    public PluginCollectedItem (ItemBlueprint.BlueprintType _type, string _unitId) {
        type = _type;
        unitId = _unitId;
    }

    public PluginCollectedItem Clone () {
        return new PluginCollectedItem (type, unitId);
    }

}
