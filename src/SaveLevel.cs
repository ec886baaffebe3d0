using System.Collections.Generic;

// Saved state of one level: messages already shown, tiles, items, its own units and the companions left behind.
[System.Serializable]
public class SaveLevel
{
    public string levelName;
    public List<string> uniqueMessages = new List<string>();
    public List<TileDatas> levelTiles = new List<TileDatas>();
    public List<ItemDatas> levelItems = new List<ItemDatas>();
    public List<UnitDatas> levelUnits = new List<UnitDatas>();
    public List<UnitDatas> levelUnitsLost = new List<UnitDatas>();

    public SaveLevel Clone () {
        SaveLevel sl = new SaveLevel();
        sl.levelName = levelName;
        sl.uniqueMessages = new List<string>(uniqueMessages);
        sl.levelTiles = levelTiles.ConvertAll(t => t.Clone());
        sl.levelItems = levelItems.ConvertAll(i => i.Clone());
        sl.levelUnits = levelUnits.ConvertAll(u => u.Clone());
        sl.levelUnitsLost = levelUnitsLost.ConvertAll(u => u.Clone());
        return sl;
    }
}
