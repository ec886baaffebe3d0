/*
 * Keeps a single SaveGameData in memory, in a singleton that survives scene loads, and mirrors it
 * to one JSON file. Awake reads the file or, with no file, builds a fresh save through CreateSave.
 * LoadLevelDatas, run as a coroutine, copies one level's saved record into curSavedLevel, feeds
 * its tiles and items to the map and item managers, gives TeamManager a copy of the team and sets
 * the game up. SaveGame gathers the live level and team back, stores clones in saveGameData and
 * writes the file. The file is written only by SetSaveName and SaveGame.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Keeps the save (one JSON file under persistentDataPath): creates it, loads a level's datas into the scene and saves them back.
public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Backing field of the singleton; the first SaveManager to run Awake claims it.
    /// </summary>
    private static SaveManager _sm;
    public static SaveManager Sm { get { return _sm; } }

    public SaveGameData saveGameData;
    public SaveLevel curSavedLevel;
    public bool IsLevelSaved { get; private set; }

    [SerializeField]
    private string saveFileName = "savegame.json";
    [SerializeField]
    private string openingLevel = "level_00A";

    // starting values of a new save
    [SerializeField]
    private float startEnergy = 20f;
    [SerializeField]
    private int startNodeStructure = 3;

    private string SavePath { get { return Path.Combine(Application.persistentDataPath, saveFileName); } }

    private void Awake()
    {
        // A later copy destroys its own object, so only the first instance and its loaded save
        // remain.
        if (_sm != null && _sm != this)
        {
            Destroy(gameObject);
            return;
        }
        _sm = this;
        DontDestroyOnLoad(gameObject);

        if (File.Exists(SavePath))
        {
            saveGameData = JsonUtility.FromJson<SaveGameData>(File.ReadAllText(SavePath));
            // JSON gives "" for a null string; an unfitted plugin has a null unitId.
            foreach (PluginCollectedItem plugin in saveGameData.teamDatas.collectedPlugins)
            {
                if (plugin.unitId == "") { plugin.unitId = null; }
            }
        }
        else
        {
            // With no file, the new save exists only in memory until SetSaveName or SaveGame
            // writes it.
            CreateSave();
        }
    }

    public void CreateSave()
    {
        saveGameData = new SaveGameData();

        UnitDatas node = new UnitDatas();
        // The node takes the team's node id, so SaveGame's lookup of unitNodeId in the player
        // units finds it.
        node.unitId = saveGameData.teamDatas.unitNodeId;
        node.unitName = "node";
        node.unitFaction = Unit.UnitFaction.player;
        node.unitType = Unit.UnitType.node;
        node.structureMax = startNodeStructure;
        node.structureCur = startNodeStructure;

        saveGameData.teamDatas.unitsDatas.Add(node);
        // Energy starts full, with cap and current both at startEnergy (20 by default).
        saveGameData.teamDatas.energyCap = startEnergy;
        saveGameData.teamDatas.energyCur = startEnergy;
    }

    public void SetSaveName(string saveName)
    {
        saveGameData.saveName = saveName;
        WriteSave();
        RootManager.Rm.LaunchGame();
    }

    public bool IsFirstLaunch()
    {
        // True until the first SaveGame stores a level record.
        return saveGameData.savedLevels.Count == 0;
    }

    public string GetLastActiveLevelName()
    {
        return string.IsNullOrEmpty(saveGameData.lastActiveLevel) ? openingLevel : saveGameData.lastActiveLevel;
    }

    public GlobalDataItem GetGlobalDataItem(string key)
    {
        // Get-or-create: a missing key adds a new item to the save, so edits on the returned
        // object land in saveGameData, and the same key always gives back the same item.
        GlobalDataItem item = saveGameData.globalDatas.Find(g => g.key == key);
        if (item == null)
        {
            item = new GlobalDataItem();
            item.key = key;
            saveGameData.globalDatas.Add(item);
        }
        return item;
    }

    // Runs after GameManager.Init, once the level scene is loaded.
    public IEnumerator LoadLevelDatas(string levelName)
    {
        // Waits one frame before any manager of the loaded scene is used.
        yield return null;

        SaveLevel saved = saveGameData.savedLevels.Find(l => l.levelName == levelName);
        IsLevelSaved = saved != null;
        if (IsLevelSaved)
        {
            // The working record is a clone, so play leaves saveGameData untouched until SaveGame
            // stores a new clone.
            curSavedLevel = saved.Clone();
            MapManager.Map.MapLoadData(curSavedLevel.levelTiles);
            ItemsManager.Im.ItemsLoadData(curSavedLevel.levelItems);
        }
        else
        {
            // A level with no record starts empty; map and items keep what the scene already
            // holds.
            curSavedLevel = new SaveLevel();
            curSavedLevel.levelName = levelName;
        }

        MapManager.Map.MapSetup();
        TeamManager.Tm.teamDatas = saveGameData.teamDatas.Clone();
        GameManager.Gm.SetUp();
        // A memory tower takes up the state of its paths again, as the sources do in SetUp.
        foreach (Item item in GameManager.Gm.itemList.Values)
        {
            if (item.itemDatas.itemType == ItemDatas.ItemType.memoryTower)
            {
                item.GetComponent<ItemMemoryTower>().CheckSymmetry();
            }
        }
        // The title shares the message box's canvas: it waits until the box (the intro, or one opened
        // while it faded out) has faded out.
        while (DialogboxManager.Dm.messageBoxIsOn)
        {
            // The inner loop waits for the box to close, then 0.3 s pass; if a box opened during
            // that pause, the outer loop starts the wait again.
            while (DialogboxManager.Dm.messageBoxIsOn) { yield return null; }
            yield return new WaitForSeconds(0.3f);
        }
        DialogboxManager.Dm.DisplayTitle(levelName);
    }

    // Saves the level being left and the team, then records where the player goes.
    public void SaveGame(string currentLevel, string nextLevel)
    {
        curSavedLevel.levelTiles = MapManager.Map.mapTiles.ConvertAll(t => t.tileDatas.Clone());
        curSavedLevel.levelItems = ItemsManager.Im.ItemsSaveDatas().ConvertAll(i => i.Clone());

        curSavedLevel.levelUnits = new List<UnitDatas>();
        foreach (Unit unit in UnitsManager.Um.unitListGlobal.Values)
        {
            // Only units outside the team and not allies are kept here; lost companions reach the
            // level as allies through levelUnitsLost instead.
            if (!TeamManager.Tm.unitDictPlayer.ContainsKey(unit.unitDatas.unitId) && unit.unitDatas.unitFaction != Unit.UnitFaction.ally)
            {
                curSavedLevel.levelUnits.Add(unit.unitDatas.Clone());
            }
        }

        TeamDatas team = TeamManager.Tm.teamDatas;
        team.unitsDatas = new List<UnitDatas>();
        // The node is written first and the other companions follow in dictionary order; a team
        // without its node id throws here.
        team.unitsDatas.Add(TeamManager.Tm.unitDictPlayer[team.unitNodeId].unitDatas.Clone());
        foreach (Unit unit in TeamManager.Tm.unitDictPlayer.Values)
        {
            if (unit.unitDatas.unitId != team.unitNodeId)
            {
                team.unitsDatas.Add(unit.unitDatas.Clone());
            }
        }
        // A clone is stored, so later changes to TeamManager's teamDatas do not reach the save
        // until the next SaveGame.
        saveGameData.teamDatas = team.Clone();

        // One record per level name: an existing one is replaced, otherwise the record is
        // appended.
        int index = saveGameData.savedLevels.FindIndex(l => l.levelName == curSavedLevel.levelName);
        if (index >= 0)
        {
            saveGameData.savedLevels[index] = curSavedLevel.Clone();
        }
        else
        {
            saveGameData.savedLevels.Add(curSavedLevel.Clone());
        }

        // The next load starts from nextLevel through GetLastActiveLevelName.
        saveGameData.lastActiveLevel = nextLevel;
        saveGameData.previousLevel = currentLevel;
        WriteSave();
    }

    void WriteSave()
    {
        // The whole file is overwritten with the current save.
        File.WriteAllText(SavePath, JsonUtility.ToJson(saveGameData));
    }
}
