using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Issue 7: what a unit meets on or next to an item's tile, energy gathering, respawn, triggers, scan cards, item reload.
public class ItemTests : GameTest
{
    static Tile T(string id) { return MapManager.Map.mapTiles.Find(t => t.name == id); }
    static Item I(string id) { return GameManager.Gm.itemList[id]; }
    static Unit Node { get { return TeamManager.Tm.unitDictPlayer["unit_node"]; } }
    static bool Shown(Item i) { return ((List<GameObject>)Wire.Get(i, "renderObjs")).TrueForAll(g => g.activeSelf); }

    void Move(string tile) { Play("down " + tile, "enter Option_Move", "up", "wait 2.5"); }

    // Reads every message box through, returning what they showed.
    string Read()
    {
        string s = "";
        for (int i = 0; i < 40 && DialogboxManager.Dm.messageBoxIsOn; i++) s += Play("look", "key space", "wait 0.2");
        Play("wait 0.5");
        return s;
    }

    [Fact]
    public void KeyOpensDoorAndLightsThePath()
    {
        NewGame();
        Assert.True(T("tile_5_2").blocking);
        Move("tile_2_2");
        string seen = Read();
        Assert.Contains("key picked up", seen);
        Assert.True(I("A_key").itemDatas.isUsed);
        Assert.False(Shown(I("A_key")));
        Assert.True(I("A_door").itemDatas.isUsed);
        Assert.False(T("tile_5_2").blocking);
        Assert.Equal(new[] { "tile_4_2" }, MapManager.Map.mapTiles.FindAll(t => t.tileDatas.doorPathActive).ConvertAll(t => t.name));
    }

    [Fact]
    public void BlueprintsGiveAPluginOrAnUpgradeAndTriggerPlaysOnce()
    {
        NewGame();
        Move("tile_1_2");
        string seen = Read();
        Assert.Contains("energy</color> limitation", seen);
        Assert.Contains("node upgrade picked up", seen);
        Assert.Contains("ability to control companions", seen);
        Assert.Equal(1, TeamManager.Tm.CompanionSlots);
        Assert.Equal(1, TeamManager.Tm.teamDatas.nodeUpgradeConvert);
        Assert.True(I("A_upgrade_convert").itemDatas.isUsed);
        Assert.False(Shown(I("A_upgrade_convert")));

        Move("tile_2_1");
        seen = Read();
        Assert.Contains("companion plugin picked up", seen);
        Assert.Contains("'attack' configuration", seen);
        Assert.Equal(ItemBlueprint.BlueprintType.attack, Assert.Single(TeamManager.Tm.teamDatas.collectedPlugins).type);
        Assert.False(Shown(I("A_plugin_attack")));

        GameManager.Gm.triggerCont.GetComponentInChildren<EventTrigger>().label = "step9";
        Move("tile_1_2");
        Assert.DoesNotContain("end of transmission", Read());
        Assert.Single(TeamManager.Tm.teamDatas.collectedPlugins);
    }

    [Fact]
    public void NodeUpgradesSlotStructureEnergyMoveTile()
    {
        NewGame();
        ItemBlueprint b = I("A_plugin_attack").GetComponent<ItemBlueprint>();
        int slots = TeamManager.Tm.CompanionSlots;
        foreach (ItemBlueprint.BlueprintType type in new[] { ItemBlueprint.BlueprintType.slot, ItemBlueprint.BlueprintType.structure, ItemBlueprint.BlueprintType.energy, ItemBlueprint.BlueprintType.movetile })
        {
            b.blueprintType = type;
            b.PickupBlueprint();
        }
        string seen = Read();
        Assert.Contains("+1 companion slot", seen);
        Assert.Contains("add 1 point to the structure", seen);
        Assert.Contains("add 4 points", seen);
        Assert.Contains("lift <color", seen);
        Assert.Equal(slots + 1, TeamManager.Tm.CompanionSlots);
        Assert.Equal(4, Node.unitDatas.structureMax);
        Assert.Equal(4, Node.unitDatas.structureCur);
        Assert.Equal(24f, TeamManager.Tm.EnergyCap);
        Assert.Equal("24", ((UnityEngine.UI.Text)Wire.Get(CanvasManager.Can.uiRessourcesStats, "eText")).text);
        Assert.Equal(1, TeamManager.Tm.teamDatas.nodeUpgradeMoveTile);
        Assert.Empty(TeamManager.Tm.teamDatas.collectedPlugins);
    }

    [Fact]
    public void GatheringFillsEnergyAndStopsWhenLeaving()
    {
        NewGame();
        TeamManager.Tm.EnergyCur = 10;
        ItemRessources res = I("A_ressource").GetComponent<ItemRessources>();
        Move("tile_2_2");
        Assert.Same(Node, res.unit);
        string seen = Read();
        Assert.Contains("resources point", seen);
        seen = Play("wait 1", "look", "wait 3", "look");
        Assert.Contains("collecting energy", seen);
        Assert.Contains("energy full", seen);
        Assert.Equal(20f, TeamManager.Tm.EnergyCur);
        Assert.Equal(10, ((GameObject)Wire.Get(CanvasManager.Can.uiRessourcesAmount, "eGridCur")).transform.childCount);
        Assert.Equal(9f, res.energyAmount);

        Move("tile_2_1");
        Assert.Null(res.unit);
        TeamManager.Tm.EnergyCur = 10;
        Play("wait 2");
        Assert.Equal(10f, TeamManager.Tm.EnergyCur);
    }

    [Fact]
    public void GatheringIsSlowedBySentriesAndEndsWhenEmpty()
    {
        NewGame();
        Unit sentry = UnitsManager.Um.unitListGlobal["unit_sentry_A1"];
        sentry.FreezeUnit(100);
        sentry.Tile = T("tile_2_5");
        sentry.transform.position = T("tile_2_5").transform.position;
        ItemRessources res = I("A_ressource").GetComponent<ItemRessources>();
        res.energyAmount = 4;
        TeamManager.Tm.EnergyCur = 10;
        Move("tile_2_2");
        Read();
        float e0 = TeamManager.Tm.EnergyCur;
        Play("wait 1.3");
        Assert.Equal(0.5f, (float)Wire.Get(res, "surroundingFactor"));
        Assert.InRange(TeamManager.Tm.EnergyCur - e0, 1f, 2f);
        string seen = Play("wait 2.5", "look");
        Assert.Equal(13f, TeamManager.Tm.EnergyCur);
        Assert.Contains("energy resources exhausted", seen);
    }

    [Fact]
    public void RespawnTerminalBringsBackALostCompanion()
    {
        NewGame();
        TeamManager.Tm.teamDatas.cells = 1;
        SaveManager.Sm.curSavedLevel.levelUnitsLost.Add(new UnitDatas { unitId = "unit_lost", unitName = "lost", unitFaction = Unit.UnitFaction.ally, unitType = Unit.UnitType.companion, structureMax = 2 });
        Play("down tile_0_0", "enter Option_Respawn", "up", "wait 1");
        Assert.Contains("echo transferred", Play("look"));
        Unit u = UnitsManager.Um.unitListGlobal["unit_lost"];
        Assert.Same(T("tile_1_0"), u.Tile);
        Assert.Equal(Unit.UnitFaction.neutral, u.unitDatas.unitFaction);
        Assert.Equal(Unit.UnitType.errand, u.unitDatas.unitType);
        Assert.Equal(0, TeamManager.Tm.teamDatas.cells);
        Assert.Equal("0", ((UnityEngine.UI.Text)Wire.Get(CanvasManager.Can.uiRessourcesStats, "cText")).text);
        Assert.Equal(16f, TeamManager.Tm.EnergyCur);
        Assert.Empty(SaveManager.Sm.curSavedLevel.levelUnitsLost);
    }

    [Fact]
    public void RespawnTerminalWithoutCellOrEchoAndFromAnotherLevel()
    {
        NewGame();
        SaveLevel other = new SaveLevel { levelName = "level_00B" };
        other.levelUnitsLost.Add(new UnitDatas { unitId = "unit_far", unitFaction = Unit.UnitFaction.ally, unitType = Unit.UnitType.companion, structureMax = 2 });
        SaveManager.Sm.saveGameData.savedLevels.Add(other);
        Play("down tile_0_0", "enter Option_Respawn", "up", "wait 0.5");
        Assert.Contains("no cell available", Play("wait 1", "look"));
        Assert.Equal(20f, TeamManager.Tm.EnergyCur);

        TeamManager.Tm.teamDatas.cells = 2;
        Play("wait 3", "down tile_0_0", "enter Option_Respawn", "up", "wait 0.5");
        Assert.True(UnitsManager.Um.unitListGlobal.ContainsKey("unit_far"));
        Assert.Empty(other.levelUnitsLost);
        Assert.Equal(1, TeamManager.Tm.teamDatas.cells);

        Play("wait 3", "down tile_0_0", "enter Option_Respawn", "up", "wait 1.5");
        Assert.Contains("no echo waiting", Play("look"));
        Assert.Equal(1, TeamManager.Tm.teamDatas.cells);
        Assert.Equal(16f, TeamManager.Tm.EnergyCur);
    }

    [Fact]
    public void CellIsPickedUp()
    {
        NewGame();
        Move("tile_3_3");
        Assert.Contains("cell picked up", Read());
        Assert.Equal(1, TeamManager.Tm.teamDatas.cells);
        Assert.False(Shown(I("A_cell")));
        Assert.Equal("1", ((UnityEngine.UI.Text)Wire.Get(CanvasManager.Can.uiRessourcesStats, "cText")).text);
    }

    [Fact]
    public void ScanCardsShowWhatATileHolds()
    {
        NewGame();
        Move("tile_2_1");
        Read();
        ScanCard door = ((Dictionary<Item, ScanCard>)Wire.Get(CanvasManager.Can, "itemScanCards"))[I("A_door")];
        Play("enter tile_5_2", "wait 1");
        Assert.True(door.isDisplayed && door.isSelected);
        Assert.Equal(ScanCard.ScanStatus.Red, door.scanStatus);
        Assert.Equal("_door id..A_door locked", string.Join(" ", new[] { "textLabel", "textId", "textNote" }.Select(f => ((TMPro.TextMeshProUGUI)Wire.Get(door, f)).text)));
        Play("exit tile_5_2", "wait 2");
        Assert.False(door.isSelected);
        Assert.True(door.isDisplayed);
        Play("wait 3");
        Assert.False(door.isDisplayed);

        Move("tile_2_2");
        Read();
        Play("enter tile_5_2", "wait 1");
        Assert.Equal(ScanCard.ScanStatus.Green, door.scanStatus);
        Play("exit tile_5_2", "enter tile_3_1", "wait 1");
        ScanCard errand = UnitsManager.Um.unitListGlobal["unit_errand_A1"].scanCard;
        Assert.True(errand.isSelected);
        Assert.False(door.isSelected);
        Assert.Equal(ScanCard.ScanStatus.Purple, errand.scanStatus);

        ScanCard sentry = UnitsManager.Um.unitListGlobal["unit_sentry_A1"].scanCard;
        Play("exit tile_3_1", "enter tile_9_5", "wait 1");
        Assert.False(sentry.isDisplayed);
        Assert.Equal(ScanCard.ScanStatus.Default, sentry.scanStatus);
        CanvasManager.Can.DisplayUnitScanCard(sentry.unit, true);
        Assert.Equal(ScanCard.ScanStatus.Red, sentry.scanStatus);
    }

    [Fact]
    public void UsedItemsKeepTheirStateWhenTheLevelIsLoadedAgain()
    {
        NewGame();
        Move("tile_2_2");
        Read();
        Move("tile_1_2");
        Read();
        SaveManager.Sm.SaveGame("level_00A", "level_00A");
        Play("key escape", "click Restart", "wait 5");
        SkipMessages();
        Assert.True(I("A_key").itemDatas.isUsed);
        Assert.False(Shown(I("A_key")));
        Assert.False(Shown(I("A_upgrade_convert")));
        Assert.True(Shown(I("A_plugin_attack")));
        Assert.True(I("A_door").itemDatas.isUsed);
        Assert.False(T("tile_5_2").blocking);
        Assert.Equal(-2f, ((Transform)Wire.Get(I("A_door").GetComponent<ItemDoor>(), "doorTransform")).localPosition.y);
        Assert.True(T("tile_4_2").tileDatas.doorPathActive);
    }
}
