/*
 * Checks items through play: the key and the door, blueprints and node upgrades, resource points
 * and their gathering rates, the respawn terminal, cells, scan cards, and used items after a save
 * is reloaded. Assertions combine the text that Walk, Act and Play return with private fields read
 * through Wire.Get. Level_00B is reached through ToLevelB, and the counts of slots, cells and
 * energy depend on which tiles were walked before.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// What a unit meets on or next to an item's tile, energy gathering, respawn, triggers, scan cards, item reload.
public class ItemTests : GameTest
{
    /// <summary>
    /// True only when every render object of the item is active; an item hidden after use gives
    /// false. TrueForAll on an empty list gives true.
    /// </summary>
    static bool Shown(Item i) { return ((List<GameObject>)Wire.Get(i, "renderObjs")).TrueForAll(g => g.activeSelf); }
    /// <summary>
    /// Reads the text of a named UI Text field, here the stats' energy and cell numbers.
    /// </summary>
    static string Text(object o, string f) { return ((UnityEngine.UI.Text)Wire.Get(o, f)).text; }

    [Fact]
    public void KeyOpensDoorAndLightsThePath()
    {
        NewGame();
        Assert.True(T("tile_5_2").blocking);
        // Picking up the key on tile_2_2 also marks the door used and unblocks its tile.
        Assert.Contains("key picked up", Walk("tile_2_2"));
        Assert.True(I("A_key").itemDatas.isUsed);
        Assert.False(Shown(I("A_key")));
        Assert.True(I("A_door").itemDatas.isUsed);
        Assert.False(T("tile_5_2").blocking);
        // Only tile_4_2 becomes the lit door path.
        Assert.Equal(new[] { "tile_4_2" }, MapManager.Map.mapTiles.FindAll(t => t.tileDatas.doorPathActive).ConvertAll(t => t.name));
    }

    [Fact]
    public void BlueprintsGiveAPluginOrAnUpgradeAndTriggerPlaysOnce()
    {
        NewGame();
        // tile_1_2 holds the convert upgrade; one walk brings three messages and gives one
        // companion slot.
        string seen = Walk("tile_1_2");
        Assert.Contains("energy</color> limitation", seen);
        Assert.Contains("node upgrade picked up", seen);
        Assert.Contains("ability to control companions", seen);
        Assert.Equal(1, TeamManager.Tm.CompanionSlots);
        Assert.Equal(1, TeamManager.Tm.teamDatas.nodeUpgradeConvert);
        Assert.True(I("A_upgrade_convert").itemDatas.isUsed);
        Assert.False(Shown(I("A_upgrade_convert")));

        // tile_2_1 holds the attack plugin, which becomes the only collected plugin.
        seen = Walk("tile_2_1");
        Assert.Contains("companion plugin picked up", seen);
        Assert.Contains("'attack' configuration", seen);
        Assert.Equal(ItemBlueprint.BlueprintType.attack, Assert.Single(TeamManager.Tm.teamDatas.collectedPlugins).type);
        Assert.False(Shown(I("A_plugin_attack")));

        // Walking back onto the used blueprint repeats no message and adds no slot.
        Assert.DoesNotContain("limitation", Walk("tile_1_2"));
        Assert.Equal(1, TeamManager.Tm.CompanionSlots);
    }

    // The movetile upgrade lies in level_00A, the slot, structure and energy upgrades in level_00B.
    [Fact]
    public void NodeUpgradesSlotStructureEnergyMoveTile()
    {
        NewGame();
        ToLevelB();
        // Visits the three level_00B upgrade tiles; messages 101, 103, 109 and 110 are all said.
        foreach (string t in new[] { "tile_0_4", "tile_3_3", "tile_5_4" }) Walk(t);
        Assert.True(Said("101") && Said("103") && Said("109") && Said("110"));
        Assert.Equal(1, TeamManager.Tm.CompanionSlots);
        Assert.Equal(4, Node.unitDatas.structureMax);
        Assert.Equal(4, Node.unitDatas.structureCur);
        Assert.Equal(24f, TeamManager.Tm.EnergyCap);
        // The stats label follows the new energy cap.
        Assert.Equal("24", Text(CanvasManager.Can.uiRessourcesStats, "eText"));
        Assert.Equal(1, TeamManager.Tm.teamDatas.nodeUpgradeMoveTile);
    }

    // A companion fitted with the gather plugin gathers at twice the rate.
    [Fact]
    public void GatherPluginDoublesTheRate()
    {
        Companion(ItemBlueprint.BlueprintType.gather);
        // The companion, not the node, is moved onto the point.
        Walk("tile_2_2", "unit_errand_A1");
        // The point's gatherRate reads 2 for a unit carrying the gather plugin.
        Assert.Equal(2f, (float)Wire.Get(I("A_ressource").GetComponent<ItemRessources>(), "gatherRate"));
    }

    [Fact]
    public void GatheringFillsEnergyAndStopsWhenLeaving()
    {
        NewGame();
        ItemRessources res = I("A_ressource").GetComponent<ItemRessources>();
        Walk("tile_1_1");
        Assert.Contains("resources point", Walk("tile_2_2"));
        // The point records the unit gathering from it.
        Assert.Same(Node, res.unit);
        // After 1 s the energy is full at 20, and the point holds 18.
        string seen = Play("wait 1", "look");
        Assert.Contains("collecting energy", seen);
        Assert.Contains("energy full", seen);
        Assert.Equal(20f, TeamManager.Tm.EnergyCur);
        Assert.Equal(18f, res.energyAmount);

        // Leaving clears the point's unit; over the next 2 s without gathering the energy drops
        // from 20 to 19.
        Walk("tile_1_1");
        Assert.Null(res.unit);
        Play("wait 2");
        Assert.Equal(19f, TeamManager.Tm.EnergyCur);
    }

    // The sentry at its base, 3 tiles from the east point, slows it to a factor 0.75: a tick each 0.4 s.
    // The node lifts and lowers a blue tile from there until the point runs dry.
    [Fact]
    public void GatheringIsSlowedBySentriesAndEndsWhenEmpty()
    {
        NewGame();
        foreach (string t in new[] { "tile_2_2", "tile_3_3", "tile_4_2", "tile_6_3" }) Walk(t);
        ItemRessources res = I("A_ressource_east").GetComponent<ItemRessources>();
        Assert.Same(Node, res.unit);
        // The sentry nearby sets the point's factor to 0.75.
        Assert.Equal(0.75f, (float)Wire.Get(res, "surroundingFactor"));
        // Movetile on tile_4_1 spends energy; 0.7 s later it reads 19.
        Play("down tile_4_1", "enter Option_Movetile", "up", "wait 0.7");
        Assert.Equal(19f, TeamManager.Tm.EnergyCur);
        Play("wait 1");
        // Eight more Movetile actions, with gathering in between, empty the point, and message 304
        // is said.
        for (int i = 0; i < 8; i++) Act("tile_4_1", "Movetile");
        Assert.Equal(0f, res.energyAmount);
        Assert.True(Said("304"));
        // One more Movetile with the point dry leaves the energy at 18.
        Act("tile_4_1", "Movetile");
        Assert.Equal(18f, TeamManager.Tm.EnergyCur);
    }

    // The companion bound in level_00A and one bound in level_00B are left behind by the node; the terminal
    // brings back the one of its own level first.
    [Fact]
    public void RespawnTerminalWithoutCellOrEchoAndFromAnotherLevel()
    {
        Companion();
        float e = TeamManager.Tm.EnergyCur;
        // Without a cell, Respawn refuses and costs no energy.
        Assert.Contains("no cell available", Act("tile_0_0", "Respawn"));
        Assert.Equal(e, TeamManager.Tm.EnergyCur);
        Walk("tile_3_3");
        Walk("tile_1_1");
        // With the cell from tile_3_3 but nobody lost, Respawn has nothing to bring back, and the
        // cell is kept.
        Assert.Contains("no echo waiting", Act("tile_0_0", "Respawn"));
        Assert.Equal(1, TeamManager.Tm.teamDatas.cells);

        ToLevelB();
        // Binds level_00B's errand, which is then left behind at the portal.
        Act("tile_2_2", "Convert");
        foreach (string t in new[] { "tile_0_4", "tile_0_1", "tile_0_0" }) Walk(t);
        Play("wait 6");
        SkipMessages();
        foreach (string t in new[] { "tile_6_2", "tile_4_2", "tile_2_2" }) Walk(t);
        Play("wait 10");
        Walk("tile_1_1");
        e = TeamManager.Tm.EnergyCur;
        // The first Respawn brings back level_00A's companion on tile_1_0, neutral again, for 4
        // energy, and the cell is kept.
        Assert.Contains("echo transferred", Act("tile_0_0", "Respawn"));
        Assert.Same(T("tile_1_0"), Comp.Tile);
        Assert.Equal(Unit.UnitFaction.neutral, Comp.unitDatas.unitFaction);
        Assert.Equal(Unit.UnitType.errand, Comp.unitDatas.unitType);
        Assert.Empty(SaveManager.Sm.curSavedLevel.levelUnitsLost);
        Assert.Equal(1, TeamManager.Tm.teamDatas.cells);
        Assert.Equal(e - 4f, TeamManager.Tm.EnergyCur);
        // B1 is not in this scene yet.
        Assert.Null(U("unit_errand_B1"));

        // The second Respawn fetches B1 from level_00B; that level's lost list is emptied and the
        // cell is spent.
        Act("tile_0_0", "Respawn");
        Assert.NotNull(U("unit_errand_B1"));
        Assert.Empty(SaveManager.Sm.saveGameData.savedLevels.Find(l => l.levelName == "level_00B").levelUnitsLost);
        Assert.Equal(0, TeamManager.Tm.teamDatas.cells);
        Assert.Equal("0", Text(CanvasManager.Can.uiRessourcesStats, "cText"));
    }

    [Fact]
    public void CellIsPickedUp()
    {
        NewGame();
        // tile_3_3 holds the cell.
        Assert.Contains("cell picked up", Walk("tile_3_3"));
        Assert.Equal(1, TeamManager.Tm.teamDatas.cells);
        Assert.False(Shown(I("A_cell")));
        Assert.Equal("1", Text(CanvasManager.Can.uiRessourcesStats, "cText"));
    }

    [Fact]
    public void ScanCardsShowWhatATileHolds()
    {
        NewGame();
        Walk("tile_2_1");
        // The canvas keeps one scan card per item; the door's card is taken from it.
        ScanCard door = ((Dictionary<Item, ScanCard>)Wire.Get(CanvasManager.Can, "itemScanCards"))[I("A_door")];
        // Hovering the door's tile for 1 s displays and selects its card.
        Play("enter tile_5_2", "wait 1");
        Assert.True(door.isDisplayed && door.isSelected);
        Assert.Equal(ScanCard.ScanStatus.Red, door.scanStatus);
        Assert.Equal("_door id..A_door locked", string.Join(" ", new[] { "textLabel", "textId", "textNote" }.Select(f => ((TMPro.TextMeshProUGUI)Wire.Get(door, f)).text)));
        // On leaving, the card is deselected but stays displayed for at least 2 s, and it is
        // hidden by 5 s.
        Play("exit tile_5_2", "wait 2");
        Assert.False(door.isSelected);
        Assert.True(door.isDisplayed);
        Play("wait 3");
        Assert.False(door.isDisplayed);

        // The key on tile_2_2 opens the door, so its card turns green.
        Walk("tile_2_2");
        Play("enter tile_5_2", "wait 1");
        Assert.Equal(ScanCard.ScanStatus.Green, door.scanStatus);
        // Hovering the companion's tile moves the selection to its purple card.
        Play("exit tile_5_2", "enter tile_3_1", "wait 1");
        ScanCard errand = U("unit_errand_A1").scanCard;
        Assert.True(errand.isSelected);
        Assert.False(door.isSelected);
        Assert.Equal(ScanCard.ScanStatus.Purple, errand.scanStatus);

        // a hidden tile shows nothing; the sentry in view shows red
        ScanCard sentry = Sentry.scanCard;
        // tile_9_5 is out of sight from here.
        Play("exit tile_3_1", "enter tile_9_5", "wait 1");
        Assert.False(sentry.isDisplayed);
        Assert.Equal(ScanCard.ScanStatus.Default, sentry.scanStatus);
        foreach (string t in new[] { "tile_3_3", "tile_4_2", "tile_6_3" }) Walk(t);
        // From tile_7_3 the sentry is in view, so hovering it now shows a red card.
        Play("down tile_7_3", "enter Option_Move", "up", "wait 0.8", "enter tile_9_5", "wait 0.3");
        Assert.True(sentry.isDisplayed);
        Assert.Equal(ScanCard.ScanStatus.Red, sentry.scanStatus);
    }

    // The game is saved as the node leaves level_00A; loaded again, it goes back there through level_00B's portal.
    [Fact]
    public void UsedItemsKeepTheirStateWhenTheLevelIsLoadedAgain()
    {
        NewGame();
        // Takes the convert upgrade before leaving.
        Walk("tile_1_2");
        ToLevelB();
        Restart();
        Play("wait 1", "click Load", "wait 5");
        // Back through level_00B's portal into level_00A.
        Walk("tile_0_0");
        Play("wait 6");
        SkipMessages();
        Assert.Contains("scenes: GameMaster, level_00A", Play("look"));
        Assert.True(I("A_key").itemDatas.isUsed);
        Assert.False(Shown(I("A_key")));
        Assert.False(Shown(I("A_upgrade_convert")));
        Assert.False(Shown(I("A_cell")));
        // The plugin on tile_2_1 was never picked up, so it still shows.
        Assert.True(Shown(I("A_plugin_attack")));
        Assert.True(I("A_door").itemDatas.isUsed);
        Assert.False(T("tile_5_2").blocking);
        // The door is restored at its lowered height of -2.
        Assert.Equal(-2f, ((Transform)Wire.Get(I("A_door").GetComponent<ItemDoor>(), "doorTransform")).localPosition.y);
        Assert.True(T("tile_4_2").tileDatas.doorPathActive);
    }
}
