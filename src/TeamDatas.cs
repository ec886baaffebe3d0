using System.Collections.Generic;

// Saved state of the player's team: its units, slots, energy, cells, collected plugins and node upgrades.
[System.Serializable]
public class TeamDatas
{
    public string unitNodeId = "unit_node";
    public List<UnitDatas> unitsDatas = new List<UnitDatas>();
    public int companionSlots;
    public float energyCur;
    public float energyCap;
    public int cells;
    public List<PluginCollectedItem> collectedPlugins = new List<PluginCollectedItem>();
    public int nodeUpgradeConvert;
    public int nodeUpgradeMoveTile;
    public bool stickyGroupAi;

    public TeamDatas Clone () {
        TeamDatas td = (TeamDatas)MemberwiseClone();
        td.unitsDatas = unitsDatas.ConvertAll(u => u.Clone());
        td.collectedPlugins = collectedPlugins.ConvertAll(p => p.Clone());
        return td;
    }
}
