using System.Collections.Generic;
using UnityEngine;
using Xunit;
using BT = ItemBlueprint.BlueprintType;

// Issue 6: sentries act on their own; damage, loss, defence in numbers, freeze and pause.
public class SentryTests : GameTest
{
    static Tile T(string id) { return MapManager.Map.mapTiles.Find(t => t.name == id); }
    static Unit U(string id) { return UnitsManager.Um.unitListGlobal.GetValueOrDefault(id); }
    static Unit Node { get { return U("unit_node"); } }
    static Unit Comp { get { return U("unit_comp"); } }
    static Unit Sentry { get { return U("unit_sentry_A1"); } }
    static int Hp(Unit u) { return u.unitDatas.structureCur; }

    static bool Said(string id)
    {
        string m = ((Dictionary<string, DialogMessage>)Wire.Get(DialogboxManager.Dm, "messageList"))[id].message;
        return DialogboxManager.Dm.currentLogs.Contains(m) || DialogboxManager.Dm.messageStack.Exists(d => d.message == m);
    }

    // The sentry stands on the tile as the scene would have put it there: its base.
    static void SentryTo(string tile)
    {
        Sentry.unitDatas.baseTile = tile;
        Sentry.Tile = T(tile);
        Sentry.transform.position = T(tile).transform.position;
    }

    // A new game whose save then holds a companion (on tile_0_3, beside the node) with this plugin.
    void Begin(BT plugin)
    {
        NewGame();
        TeamDatas team = SaveManager.Sm.saveGameData.teamDatas;
        team.companionSlots = 1;
        team.unitsDatas.Add(new UnitDatas { unitId = "unit_comp", unitName = "comp", unitFaction = Unit.UnitFaction.player, unitType = Unit.UnitType.companion, pluginsActive = new[] { plugin, BT.none } });
        if (plugin != BT.none) team.collectedPlugins.Add(new PluginCollectedItem(plugin, "unit_comp"));
        Play("key escape", "click Restart", "wait 5");
        SkipMessages();
        Play("wait 1");
    }

    void Act(string tile, string option)
    {
        Play("down " + tile, "enter Option_" + option, "up");
    }

    void Walk(string tile)
    {
        Act(tile, "Move");
        Play("wait 3");
        SkipMessages();
        Play("wait 1");
    }

    [Fact]
    public void SentryMetBeyondTheDoorHitsTheLoneNodeEachDownTimeUntilGameOver()
    {
        NewGame();
        Walk("tile_2_2");
        Walk("tile_4_3");
        Walk("tile_6_3");
        Assert.Equal(3, Hp(Node));
        Act("tile_7_4", "Move");
        // the sentry's idle down time (1.5 s) ends, it sees the node and shoots
        for (int i = 0; i < 20 && Hp(Node) == 3; i++) Play("wait 0.1");
        Assert.Equal(2, Hp(Node));
        Assert.True(Sentry.actionActive);
        Assert.Contains((List<AudioSource>)Wire.Get(Node.unitAudio, "damaged"), a => a.isPlaying);
        Assert.True(Said("302"));
        Play("wait 2.8");
        Assert.Equal(2, Hp(Node));
        Play("wait 0.4");
        Assert.Equal(1, Hp(Node));
        Assert.Contains("scenes: gameover", Play("wait 3.5", "look"));
    }

    // Friends within two tiles lift defence to the sentry's attack and disrupt strength: no harm; alone, the node is hit.
    [Fact]
    public void FriendsAroundAUnitTurnTheSentryAway()
    {
        Begin(BT.none);
        SentryTo("tile_2_4");
        Play("wait 4");
        Assert.Equal(2f, Node.DefenseStrength);
        Assert.Equal(2f, Comp.DefenseStrength);
        Assert.True(Hp(Node) == 3 && Hp(Comp) == 2);
        Assert.True(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_comp"));

        Act("tile_0_3", "Disband");
        Assert.Equal(1f, Node.DefenseStrength);
        Play("wait 3.2");
        Assert.Equal(2, Hp(Node));
        Assert.Equal(2, Hp(Comp));
    }

    // The companion's attack (3) beats the sentry's defence (2): two hits destroy it.
    [Fact]
    public void ShotsDestroyTheSentryAndALostCompanionLeavesTheTeam()
    {
        Begin(BT.attack);
        RootManager.Rm.debugNonAggressiveMode = true;
        SentryTo("tile_2_4");
        Play("key 2");
        Act("tile_2_4", "Attack");
        Assert.Equal(1, Hp(Sentry));
        Play("wait 1.6");
        Unit sentry = Sentry;
        Act("tile_2_4", "Attack");
        Play("wait 0.1");
        Assert.True(sentry == null && U("unit_sentry_A1") == null);
        Assert.Null(T("tile_2_4").UnitId);
        Assert.Equal(16f, TeamManager.Tm.EnergyCur);

        // two points lost: the companion is gone, its plugin freed, the node alone again
        Unit comp = Comp;
        comp.HurtUnit();
        Assert.Equal(1, Hp(comp));
        Assert.False(Said("306"));
        comp.HurtUnit();
        Play("wait 0.1");
        Assert.True(comp == null && Comp == null && Said("306"));
        Assert.False(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_comp"));
        Assert.Null(T("tile_0_3").UnitId);
        Assert.Null(TeamManager.Tm.teamDatas.collectedPlugins[0].unitId);
        Assert.Contains(SaveManager.Sm.curSavedLevel.levelUnitsLost, d => d.unitId == "unit_comp" && d.unitFaction == Unit.UnitFaction.ally);
        Assert.Equal(1f, Node.DefenseStrength);
        Assert.Single((GameObject[])Wire.Get(Node.unitUI, "shieldRows"), g => g.activeSelf);
        Assert.Same(Node, GameManager.Gm.selectedUnit);
    }

    // Two tiles from the node the companion still holds; at three, alone, a disrupt frees it and its plugin.
    [Fact]
    public void ALoneCompanionIsDisruptedBackToAFreeVessel()
    {
        Begin(BT.repair);
        RootManager.Rm.debugNonAggressiveMode = true;
        SentryTo("tile_2_4");
        Play("key 2");
        Walk("tile_0_4");
        Assert.Equal(2f, Comp.DefenseStrength);
        GameManager.Gm.ResolveDisrupt(Sentry, Comp);
        Assert.True(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_comp"));

        Walk("tile_0_5");
        Assert.Equal(1f, Comp.DefenseStrength);
        GameManager.Gm.ResolveDisrupt(Sentry, Comp);
        Assert.False(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_comp"));
        Assert.Equal(Unit.UnitFaction.neutral, Comp.unitDatas.unitFaction);
        Assert.Null(TeamManager.Tm.teamDatas.collectedPlugins[0].unitId);
        Assert.Same(Node, GameManager.Gm.selectedUnit);
        Assert.True(Said("310"));
    }

    // Hacked (20 s), then paused through the menu, then in non-aggressive mode, the sentry spares the lone node.
    [Fact]
    public void FreezePauseAndNonAggressiveModeHoldTheSentry()
    {
        Begin(BT.hack);
        SentryTo("tile_2_4");
        Play("key 2");
        Act("tile_2_4", "Hack");
        Assert.True(Sentry.IsFrozen);
        Play("key 1");
        Act("tile_0_3", "Disband");
        Play("wait 18");
        Assert.Equal(3, Hp(Node));
        Play("wait 3");
        Assert.Equal(2, Hp(Node));

        Play("key escape", "wait 5");
        Assert.True(GameManager.Gm.gameIsPaused);
        Assert.Equal(2, Hp(Node));
        Play("key escape", "wait 2.5");
        Assert.Equal(1, Hp(Node));

        RootManager.Rm.debugNonAggressiveMode = true;
        Play("wait 4");
        Assert.Equal(1, Hp(Node));
    }

    // A decoy draws the sentry off its base; once it goes and no one is in view, the sentry walks back.
    [Fact]
    public void SentryFollowsADecoyThenGoesBackToItsBase()
    {
        Begin(BT.decoy);
        SentryTo("tile_4_4");
        Play("wait 2");
        Assert.Same(T("tile_4_4"), Sentry.Tile);
        Play("key 2");
        Act("tile_2_4", "Decoy");
        Assert.Equal(new List<string> { "tile_2_4" }, Sentry.unitDatas.attractionTiles);
        Play("wait 3");
        Assert.Same(T("tile_2_4"), Sentry.Tile);
        Play("wait 23");
        Assert.Empty(Sentry.unitDatas.attractionTiles);
        Assert.Null(T("tile_2_4").GetTileItem());
        Play("key 1");
        Walk("tile_0_1");
        Play("key 2");
        Walk("tile_1_0");
        Play("wait 4");
        Assert.Same(T("tile_4_4"), Sentry.Tile);
    }
}
