using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Issue 8: leaving a level by its portals, saving between levels, the towers and sources of level_00B, the end.
public class LevelExitTests : GameTest
{
    static Tile T(string id) { return MapManager.Map.mapTiles.Find(t => t.name == id); }
    static Unit U(string id) { return TeamManager.Tm.unitDictPlayer[id]; }
    static Item I(string id) { return GameManager.Gm.itemList[id]; }
    static bool Key(string k) { return SaveManager.Sm.GetGlobalDataItem("mainKeyActive" + k).isActive; }
    static bool On(object c, string field) { return ((GameObject)Wire.Get(c, field)).activeSelf; }

    // A save that continues in level_00B, come from level_00A, with these companions; a saved level_00B
    // whose puzzles named in solved (m memory, e entropy, n energy) stand solved.
    void StartInB(string solved, params string[] comps)
    {
        SaveGameData s = SaveManager.Sm.saveGameData;
        if (solved != "")
        {
            SaveLevel b = new SaveLevel { levelName = "level_00B" };
            foreach (string t in new[] { "e210", "e410", "m241", "n740" })
            {
                int c = t[1] - '0', r = t[2] - '0';
                if (solved.Contains(t[0]))
                    b.levelTiles.Add(new TileDatas { tileId = "tile_" + c + "_" + r, X = 1.5f * c, Y = 0.5f * (t[3] - '0'), Z = 1.8f * r + 0.9f * (c % 2), tileType = Tile.TileType.BLUE });
            }
            s.savedLevels.Add(b);
            s.globalDatas.Add(new GlobalDataItem { key = "mainKeyActiveMemory", isActive = solved.Contains('m') });
        }
        s.saveName = "explorer";
        s.lastActiveLevel = "level_00B";
        s.previousLevel = "level_00A";
        TeamDatas team = s.teamDatas;
        team.energyCap = team.energyCur = 40;
        team.companionSlots = comps.Length + 1;
        team.nodeUpgradeConvert = team.nodeUpgradeMoveTile = 1;
        foreach (string c in comps)
            team.unitsDatas.Add(new UnitDatas { unitId = c, unitName = "comp", unitFaction = Unit.UnitFaction.player, unitType = Unit.UnitType.companion, structureCur = 2, structureMax = 2, hasBeenCompanion = true });
        Play("wait 1", "click Load", "wait 5");
        SkipMessages();
        Play("wait 1");
    }

    // Selects the unit, acts on the tile and returns the screen once it is done; messages are then read.
    string Act(string tile, string option, string unit = "unit_node")
    {
        string s = Play("click " + U(unit).Tile.name, "down " + tile, "enter Option_" + option, "up", "wait 2.5", "look");
        SkipMessages();
        Play("wait 1");
        return s;
    }

    [Fact]
    public void PortalTakesCompanionsFirstThenTheNodeLeavingTheRestBehind()
    {
        StartInB("", "comp_1", "comp_2");
        Unit c1 = U("comp_1"), c2 = U("comp_2");
        Assert.Contains("a companion has exit the area", Act("tile_0_0", "Move", "comp_1"));
        Assert.True(c1.isOutOfLevel);
        Assert.Equal(GameManager.Gm.warpZone.transform.position, c1.transform.position);
        Assert.False(UnitsManager.Um.unitListGlobal.ContainsKey("comp_1"));
        Assert.Null(T("tile_0_0").UnitId);
        Assert.Same(c1, U("comp_1"));

        ItemPortal portal = I("B_portal_to_A").GetComponent<ItemPortal>();
        Play("down tile_0_0", "enter Option_Move", "up", "wait 1.5");
        Assert.True(On(portal, "portalEffect"));
        Assert.Contains("node have exit the area", Play("wait 0.5", "look"));
        Assert.Contains("area left leaving companion behind", Play("wait 0.5", "look"));
        Assert.Equal(Unit.UnitFaction.ally, c2.unitDatas.unitFaction);
        Assert.Equal("comp_2", Assert.Single(SaveManager.Sm.curSavedLevel.levelUnitsLost).unitId);
        Assert.False(TeamManager.Tm.unitDictPlayer.ContainsKey("comp_2"));

        // the box left open while the level changes still closes in the next one
        Assert.Contains("scenes: GameMaster, level_00A", Play("wait 6", "look"));
        Play("key space", "wait 0.3", "key space", "wait 0.5");
        Assert.False(DialogboxManager.Dm.messageBoxIsOn);
        Assert.False(GameManager.Gm.gameIsPaused);
        Assert.Same(T("tile_8_2"), U("unit_node").Tile);
        Assert.Contains(U("comp_1").Tile, T("tile_8_2").neighbours);
        Assert.False(U("comp_1").isOutOfLevel);

        SaveGameData save = JsonUtility.FromJson<SaveGameData>(File.ReadAllText(Path.Combine(saveDir, "savegame.json")));
        Assert.Equal("level_00A", save.lastActiveLevel);
        Assert.Equal("level_00B", save.previousLevel);
        Assert.Equal(new[] { "unit_node", "comp_1" }, save.teamDatas.unitsDatas.ConvertAll(u => u.unitId));
        SaveLevel b = Assert.Single(save.savedLevels);
        Assert.Equal(Unit.UnitFaction.ally, Assert.Single(b.levelUnitsLost).unitFaction);
        Assert.Equal("unit_errand_B1", Assert.Single(b.levelUnits).unitId);
        Assert.Contains(b.levelItems, i => i.itemId == "B_portal_to_A" && i.isOperational);
        Assert.Equal(48, b.levelTiles.Count);
    }

    [Fact]
    public void ALevelEnteredAgainKeepsItsStateAndContinueGoesThere()
    {
        StartInB("", "comp_1");
        Act("tile_2_2", "Convert");
        Act("tile_2_1", "Movetile");
        Act("tile_0_4", "Move");
        Act("tile_0_1", "Move");
        Assert.Contains("area left leaving companions behind", Act("tile_0_0", "Move"));
        Assert.Equal(2, SaveManager.Sm.curSavedLevel.levelUnitsLost.Count);
        Play("wait 6");
        SkipMessages();
        Assert.Equal(new[] { "unit_node" }, new List<string>(TeamManager.Tm.unitDictPlayer.Keys));
        Act("tile_9_1", "Move");
        Play("wait 6");

        for (int run = 0; run < 2; run++)
        {
            Assert.Contains("scenes: GameMaster, level_00B", Play("look"));
            Assert.Same(T("tile_0_2"), U("unit_node").Tile);
            Assert.Equal(new[] { "unit_node" }, new List<string>(UnitsManager.Um.unitListGlobal.Keys));
            Assert.Null(GameObject.Find("unit_errand_B1"));
            Assert.Equal(0f, T("tile_2_1").tileDatas.Y);
            Assert.Equal(0f, T("tile_2_1").transform.position.y);
            Assert.Equal(Tile.TileType.BLUE, T("tile_2_1").tileDatas.tileType);
            Assert.True(I("B_cell").itemDatas.isUsed);
            Assert.True(I("B_entropy_source_0").itemDatas.isOperational);
            Assert.Equal(44f, TeamManager.Tm.EnergyCap);
            Restart();
            Play("wait 1", "click Load", "wait 5");
        }
    }

    [Fact]
    public void MemoryTowerLightsWhileItsPathsStandLevelAndOpensTheEndPortal()
    {
        StartInB("men");
        ItemMemoryTower tower = I("B_memory_tower").GetComponent<ItemMemoryTower>();
        ItemPortal end = I("B_portal_end").GetComponent<ItemPortal>();
        for (int i = 0; i < 3; i++)
        {
            bool level = i != 1;
            if (i > 0) Act("tile_2_4", "Movetile");
            Assert.Equal(level ? 0.5f : 0f, T("tile_2_4").tileDatas.Y);
            Assert.Equal(level, Key("Memory"));
            Assert.Equal(level, end.IsOperational);
            Assert.Equal(level, On(tower, "rotatingLightOn") && On(tower, "topLight") && !On(tower, "rotatingLightOff"));
        }
        Assert.True(I("B_memory_path_0").itemDatas.isUsed && I("B_memory_path_1").itemDatas.isUsed);
    }

    [Fact]
    public void EntropyTowerLightsOnExactlyTwoActivePaths()
    {
        StartInB("");
        ItemEntropyTower tower = I("B_entropy_tower").GetComponent<ItemEntropyTower>();
        List<GameObject> lights = (List<GameObject>)Wire.Get(tower, "pathLight");
        Act("tile_2_1", "Movetile");
        Assert.True(I("B_entropy_source_0").itemDatas.isOperational);
        Assert.True(lights[0].activeSelf && !lights[2].activeSelf);
        Assert.False(Key("Entropy") || On(tower, "topLight") || I("B_entropy_tower").itemDatas.isUsed);

        Act("tile_3_2", "Move");
        Act("tile_4_1", "Movetile");
        Assert.True(lights[0].activeSelf && lights[2].activeSelf);
        Assert.True(Key("Entropy") && On(tower, "topLight") && I("B_entropy_tower").itemDatas.isUsed);

        Act("tile_4_1", "Movetile");
        Assert.False(I("B_entropy_source_1").itemDatas.isOperational);
        Assert.False(Key("Entropy") || On(tower, "topLight") || I("B_entropy_tower").itemDatas.isUsed);
        Assert.True(lights[0].activeSelf && !lights[2].activeSelf);
    }

    [Fact]
    public void EnergySourceOpensTheEndPortalThatRefusesTheNodeWhileCompanionsRemain()
    {
        StartInB("me", "comp_1");
        ItemPortal end = I("B_portal_end").GetComponent<ItemPortal>();
        Assert.True(Key("Memory") && Key("Entropy") && !Key("Energy") && !end.IsOperational);
        Act("tile_3_2", "Move");
        Act("tile_6_2", "Move");
        string s = Act("tile_7_2", "Move");
        Assert.DoesNotContain("exit the area", s);
        Assert.False(U("unit_node").isOutOfLevel);

        Act("tile_7_4", "Movetile");
        Assert.True(Key("Energy") && I("B_energy_source").itemDatas.isOperational && end.IsOperational);
        Act("tile_7_1", "Move");
        Assert.Contains("node cannot leave the area before all companions", Act("tile_7_2", "Move"));
        Act("tile_6_2", "Move");
        Assert.Contains("a companion has exit the area", Act("tile_7_2", "Move", "comp_1"));
        Assert.Contains("all companions must be freed or released", Act("tile_7_2", "Move"));
        Assert.Contains("scenes: GameMaster, level_00B", Play("wait 3", "look"));
        Assert.False(U("unit_node").isOutOfLevel);

        Act("tile_6_2", "Move");
        Act("tile_7_4", "Movetile");
        Assert.False(Key("Energy") || I("B_energy_source").itemDatas.isOperational || end.IsOperational);
    }

    [Fact]
    public void TransmutationReleasesTheCompanionThenTheEndPortalEndsTheGame()
    {
        TeamDatas team = SaveManager.Sm.saveGameData.teamDatas;
        team.collectedPlugins.Add(new PluginCollectedItem(ItemBlueprint.BlueprintType.repair, "comp_1"));
        StartInB("men", "comp_1");
        Unit c = U("comp_1");
        c.unitDatas.pluginsActive[0] = ItemBlueprint.BlueprintType.repair;
        Act("tile_3_2", "Move");
        Act("tile_6_2", "Move");
        Act("tile_5_0", "Move", "comp_1");
        Play("click tile_5_0", "down tile_6_0", "enter Option_Move", "up", "wait 1.5", "look");
        Assert.True(On(I("B_transmutation_portal").GetComponent<ItemTransmutationPortal>(), "transmutEffect"));
        Assert.Contains("you released a companion from his vessel", Play("wait 1", "look"));
        SkipMessages();
        Assert.Contains("a companion has been released", Play("wait 1", "look"));
        Assert.True(c.isOutOfLevel);
        Assert.Same(GameManager.Gm.companionsStasis.transform, c.transform.parent);
        Assert.Contains(c, GameManager.Gm.companionsStasis.unitsInStasis);
        Assert.False(UnitsManager.Um.unitListGlobal.ContainsKey("comp_1") || TeamManager.Tm.unitDictPlayer.ContainsKey("comp_1"));
        Assert.Null(T("tile_6_0").UnitId);
        Assert.Equal(ItemBlueprint.BlueprintType.none, c.unitDatas.pluginsActive[0]);
        Assert.Null(Assert.Single(TeamManager.Tm.teamDatas.collectedPlugins).unitId);

        Act("tile_7_2", "Move");
        Assert.Contains("scenes: gameended", Play("wait 2", "look"));
    }
}
