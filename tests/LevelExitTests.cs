/*
 * Plays through level exits: portals that carry the node and companions between level_00A and
 * level_00B, the contents of the save file afterwards, level_00B's memory, entropy and energy
 * puzzles, the transmutation portal and the end screen. Tests share the ToPortalWithCompanion
 * setup, check global keys through the save manager, and parse the written savegame.json directly.
 * Each puzzle's Movetile toggles a tile, so repeating it undoes the effect, and the portal checks
 * depend on companions leaving before the node.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Leaving a level by its portals, saving between levels, the towers and sources of level_00B, the end.
public class LevelExitTests : GameTest
{
    /// <summary>
    /// Whether the global data item named "mainKeyActive" plus k is active; the names used are
    /// Memory, Entropy and Energy.
    /// </summary>
    static bool Key(string k) { return SaveManager.Sm.GetGlobalDataItem("mainKeyActive" + k).isActive; }
    /// <summary>
    /// Reads activeSelf of a GameObject field, which ignores the state of its parents.
    /// </summary>
    static bool On(object c, string field) { return ((GameObject)Wire.Get(c, field)).activeSelf; }

    // The node and its companion (fitted with the hack plugin) from the west of level_00A to beside its portal,
    // the energy filled at the resource point on the way.
    void ToPortalWithCompanion()
    {
        Companion(ItemBlueprint.BlueprintType.hack);
        Walk("tile_2_2");
        Walk("tile_3_3");
        // Waits 6 s at the resource point so the energy fills.
        Play("wait 6");
        foreach (string t in new[] { "tile_4_2", "tile_6_2", "tile_8_1" }) Walk(t);
    }

    [Fact]
    public void PortalTakesCompanionsFirstThenTheNodeLeavingTheRestBehind()
    {
        ToPortalWithCompanion();
        Unit c = Comp;
        // The companion steps onto the portal first and leaves the level.
        Assert.Contains("a companion has exit the area", Walk("tile_9_1", "unit_errand_A1"));
        Assert.True(c.isOutOfLevel);
        // It is parked at the warp zone and removed from the global units and from its tile, but
        // it stays in the player's team.
        Assert.Equal(GameManager.Gm.warpZone.transform.position, c.transform.position);
        Assert.False(UnitsManager.Um.unitListGlobal.ContainsKey("unit_errand_A1"));
        Assert.Null(T("tile_9_1").UnitId);
        Assert.Same(c, TeamManager.Tm.unitDictPlayer["unit_errand_A1"]);
        // out of the level, it is passed over by Tab and its number key
        Play("key tab", "key 2");
        Assert.Same(Node, GameManager.Gm.selectedUnit);

        ItemPortal portal = I("A_portal_to_B").GetComponent<ItemPortal>();
        // The node onto the portal; its effect plays before the node leaves.
        Play("down tile_9_1", "enter Option_Move", "up", "wait 1.5");
        Assert.True(On(portal, "portalEffect"));
        Assert.Contains("node have exit the area", Play("wait 0.5", "look"));
        Play("wait 1");
        Assert.Empty(T("tile_8_2").tileActions);
        // Level_00B loads 6 s later, with the companion placed next to the node.
        Assert.Contains("scenes: GameMaster, level_00B", Play("wait 6", "look"));
        SkipMessages();
        Assert.Contains(Comp.Tile, Node.Tile.neighbours);
        Assert.False(Comp.isOutOfLevel);

        // back through level_00B's portal, the companion left behind
        Play("down tile_0_0", "enter Option_Move", "up", "wait 2");
        // Leaving through tile_0_0 without the companion turns it into an ally and records it in
        // the level's lost list.
        Assert.Contains("area left leaving companion behind", Play("wait 0.5", "look"));
        Assert.Equal(Unit.UnitFaction.ally, Comp.unitDatas.unitFaction);
        Assert.Equal("unit_errand_A1", Assert.Single(SaveManager.Sm.curSavedLevel.levelUnitsLost).unitId);
        Assert.False(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_errand_A1"));

        // the box left open while the level changes still closes in the next one
        Assert.Contains("scenes: GameMaster, level_00A", Play("wait 6", "look"));
        // Two spaces, with pauses, close the box carried over from the other level.
        Play("key space", "wait 0.3", "key space", "wait 0.5");
        Assert.False(DialogboxManager.Dm.messageBoxIsOn);
        Assert.False(GameManager.Gm.gameIsPaused);
        // The node comes back next to level_00A's portal.
        Assert.Same(T("tile_8_2"), Node.Tile);

        // Reads the save file written on the way back.
        SaveGameData save = JsonUtility.FromJson<SaveGameData>(File.ReadAllText(Path.Combine(saveDir, "savegame.json")));
        Assert.Equal("level_00A", save.lastActiveLevel);
        Assert.Equal("level_00B", save.previousLevel);
        Assert.Equal(new[] { "unit_node" }, save.teamDatas.unitsDatas.ConvertAll(u => u.unitId));
        SaveLevel b = save.savedLevels.Find(l => l.levelName == "level_00B");
        Assert.Equal(Unit.UnitFaction.ally, Assert.Single(b.levelUnitsLost).unitFaction);
        Assert.Equal("unit_errand_B1", Assert.Single(b.levelUnits).unitId);
        Assert.Contains(b.levelItems, i => i.itemId == "B_portal_to_A" && i.isOperational);
        // All 48 of level_00B's tiles are saved.
        Assert.Equal(48, b.levelTiles.Count);
    }

    // The errand vessel of level_00B bound and left behind with a tile moved; Continue takes the save up there.
    [Fact]
    public void ALevelEnteredAgainKeepsItsStateAndContinueGoesThere()
    {
        NewGame();
        Walk("tile_1_4");
        ToLevelB();
        // Binds B1 and moves tile_2_1 before leaving.
        Act("tile_2_2", "Convert");
        Act("tile_2_1", "Movetile");
        Walk("tile_0_4");
        Walk("tile_0_1");
        Assert.Contains("area left leaving companion behind", Walk("tile_0_0"));
        Play("wait 6");
        SkipMessages();
        Assert.Equal(new[] { "unit_node" }, new List<string>(TeamManager.Tm.unitDictPlayer.Keys));
        Walk("tile_9_1");
        Play("wait 6");

        // Checked once on arrival, and again after a restart and a load.
        for (int run = 0; run < 2; run++)
        {
            Assert.Contains("scenes: GameMaster, level_00B", Play("look"));
            Assert.Same(T("tile_0_2"), Node.Tile);
            Assert.Equal(new[] { "unit_node" }, new List<string>(UnitsManager.Um.unitListGlobal.Keys));
            Assert.Null(GameObject.Find("unit_errand_B1"));
            Assert.Equal(0f, T("tile_2_1").tileDatas.Y);
            Assert.Equal(0f, T("tile_2_1").transform.position.y);
            Assert.Equal(Tile.TileType.BLUE, T("tile_2_1").tileDatas.tileType);
            Assert.True(I("B_cell").itemDatas.isUsed);
            Assert.True(I("B_entropy_source_0").itemDatas.isOperational);
            Assert.Equal(24f, TeamManager.Tm.EnergyCap);
            Restart();
            Play("wait 1", "click Load", "wait 5");
        }
        // After the loads, no box is open and the fader is clear, so it lets clicks through.
        Assert.False(DialogboxManager.Dm.messageBoxIsOn);
        CanvasGroup fader = (CanvasGroup)Wire.Get(MasterManager.Mm, "faderCanvasGroup");
        Assert.True(fader.alpha == 0f && !fader.blocksRaycasts);
    }

    [Fact]
    public void MemoryTowerLightsWhileItsPathsStandLevel()
    {
        NewGame();
        ToLevelB();
        ItemMemoryTower tower = I("B_memory_tower").GetComponent<ItemMemoryTower>();
        // i=0 checks the start; i=1 follows one Movetile that brings tile_2_4 to 0.5, level with
        // its paths; i=2 lowers it again. Only i=1 lights the tower.
        for (int i = 0; i < 3; i++)
        {
            bool level = i == 1;
            if (i > 0) Act("tile_2_4", "Movetile");
            Assert.Equal(level ? 0.5f : 0f, T("tile_2_4").tileDatas.Y);
            Assert.Equal(level, Key("Memory"));
            Assert.Equal(level, On(tower, "rotatingLightOn") && On(tower, "topLight") && !On(tower, "rotatingLightOff"));
        }
        // Both path items stay marked used after the tile is lowered.
        Assert.True(I("B_memory_path_0").itemDatas.isUsed && I("B_memory_path_1").itemDatas.isUsed);
    }

    [Fact]
    public void EntropyTowerLightsOnExactlyTwoActivePaths()
    {
        NewGame();
        ToLevelB();
        ItemEntropyTower tower = I("B_entropy_tower").GetComponent<ItemEntropyTower>();
        List<GameObject> lights = (List<GameObject>)Wire.Get(tower, "pathLight");
        // Raising tile_2_1 runs source 0 and lights path 0 only, which is not enough to light the
        // tower.
        Act("tile_2_1", "Movetile");
        Assert.True(I("B_entropy_source_0").itemDatas.isOperational);
        Assert.True(lights[0].activeSelf && !lights[2].activeSelf);
        Assert.False(Key("Entropy") || On(tower, "topLight") || I("B_entropy_tower").itemDatas.isUsed);

        Walk("tile_3_2");
        // The second source, through tile_4_1, lights path 2; two lit paths light the tower and
        // set the Entropy key.
        Act("tile_4_1", "Movetile");
        Assert.True(lights[0].activeSelf && lights[2].activeSelf);
        Assert.True(Key("Entropy") && On(tower, "topLight") && I("B_entropy_tower").itemDatas.isUsed);

        // Lowering tile_4_1 again stops source 1 and undoes the key and the tower.
        Act("tile_4_1", "Movetile");
        Assert.False(I("B_entropy_source_1").itemDatas.isOperational);
        Assert.False(Key("Entropy") || On(tower, "topLight") || I("B_entropy_tower").itemDatas.isUsed);
        Assert.True(lights[0].activeSelf && !lights[2].activeSelf);
    }

    // Alone the energy key leaves the end portal shut.
    [Fact]
    public void EnergySourceRunsWhileItsPathStandsLevel()
    {
        NewGame();
        ToLevelB();
        Walk("tile_3_2");
        Walk("tile_6_3");
        // Raising tile_7_4 runs the energy source and sets its key.
        Act("tile_7_4", "Movetile");
        Assert.True(Key("Energy") && I("B_energy_source").itemDatas.isOperational);
        Assert.False(I("B_portal_end").GetComponent<ItemPortal>().IsOperational);
        // tile_7_2 is the end portal; while it is shut, walking there does not leave the level.
        Assert.DoesNotContain("exit the area", Walk("tile_7_2"));
        Assert.False(Node.isOutOfLevel);
        Act("tile_7_4", "Movetile");
        Assert.False(Key("Energy") || I("B_energy_source").itemDatas.isOperational);
    }

    // The three puzzles of level_00B solved by play open the end portal, which refuses the node while a companion
    // stays in the level; the transmutation portal releases the companion and frees its plugin.
    [Fact]
    public void TransmutationReleasesTheCompanionThenTheEndPortalEndsTheGame()
    {
        ToPortalWithCompanion();
        Walk("tile_9_1", "unit_errand_A1");
        Walk("tile_9_1");
        Play("wait 6");
        SkipMessages();
        // Solves the entropy, memory and energy puzzles in turn.
        Act("tile_2_1", "Movetile");
        Walk("tile_3_2");
        Act("tile_4_1", "Movetile");
        Act("tile_2_4", "Movetile");
        Walk("tile_6_3");
        Act("tile_7_4", "Movetile");
        Assert.True(Key("Memory") && Key("Entropy") && Key("Energy") && I("B_portal_end").GetComponent<ItemPortal>().IsOperational);
        // The end portal refuses the node while the companion is still in the level.
        Assert.Contains("node cannot leave the area before all companions", Walk("tile_7_2"));

        Unit c = Comp;
        // Selects the companion and moves it to tile_6_0, where the transmutation portal fires.
        Play("click " + c.Tile.name, "down tile_6_0", "enter Option_Move", "up", "wait 1.5");
        Assert.True(On(I("B_transmutation_portal").GetComponent<ItemTransmutationPortal>(), "transmutEffect"));
        Assert.Contains("you released a companion from his vessel", Play("wait 1", "look"));
        SkipMessages();
        Assert.True(c.isOutOfLevel);
        // The companion is parked in stasis, out of both unit lists, with its slot emptied and
        // every collected plugin unassigned.
        Assert.Same(GameManager.Gm.companionsStasis.transform, c.transform.parent);
        Assert.Contains(c, GameManager.Gm.companionsStasis.unitsInStasis);
        Assert.False(UnitsManager.Um.unitListGlobal.ContainsKey("unit_errand_A1") || TeamManager.Tm.unitDictPlayer.ContainsKey("unit_errand_A1"));
        Assert.Null(T("tile_6_0").UnitId);
        Assert.Equal(ItemBlueprint.BlueprintType.none, c.unitDatas.pluginsActive[0]);
        Assert.DoesNotContain(TeamManager.Tm.teamDatas.collectedPlugins, p => p.unitId != null);

        // The node reaches the end portal by way of tile_7_1.
        Walk("tile_7_1");
        Walk("tile_7_2");
        Assert.Contains("scenes: gameended", Play("wait 2", "look"));
        EndScreenFollowsTheMouse<GameEndedManager>();
        Assert.Contains("scenes: landing", Play("click Exit", "wait 1", "look"));

        // a new game over that save starts afresh in the opening level, with the intro
        Play("click NewGame", "type second", "key enter", "wait 4");
        // The new game opens level_00A with the intro box up and no saved levels.
        Assert.Contains("scenes: GameMaster, level_00A", Play("look"));
        Assert.True(DialogboxManager.Dm.messageBoxIsOn);
        Assert.Empty(SaveManager.Sm.saveGameData.savedLevels);
    }
}
