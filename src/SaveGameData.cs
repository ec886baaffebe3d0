using System.Collections.Generic;

// The whole save: its name, the saved levels, where the player is, the team and the global flags.
[System.Serializable]
public class SaveGameData
{
    public string saveName;
    public List<SaveLevel> savedLevels = new List<SaveLevel>();
    public string lastActiveLevel;
    public string previousLevel;
    public TeamDatas teamDatas = new TeamDatas();
    public List<GlobalDataItem> globalDatas = new List<GlobalDataItem>();
}
