using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using AT = UnitAction.ActionType;
using BT = ItemBlueprint.BlueprintType;

// Issue 5: the player's actions other than Move, offered per tile and chosen in the over action menu.
public class ActionTests : GameTest
{
    static Tile T(string id) { return MapManager.Map.mapTiles.Find(t => t.name == id); }
    static Unit U(string id) { return UnitsManager.Um.unitListGlobal[id]; }
    static Unit Node { get { return U("unit_node"); } }
    static Unit Comp { get { return U("unit_comp"); } }
    static Unit Sentry { get { return U("unit_sentry_A1"); } }
    static float Energy { get { return TeamManager.Tm.EnergyCur; } }

    static bool Said(string id)
    {
        string m = ((Dictionary<string, DialogMessage>)Wire.Get(DialogboxManager.Dm, "messageList"))[id].message;
        return DialogboxManager.Dm.currentLogs.Contains(m) || DialogboxManager.Dm.messageStack.Exists(d => d.message == m);
    }

    // A new game whose save then holds a companion with these plugins beside the node, and the node upgrades.
    void Begin(params BT[] plugins)
    {
        NewGame();
        TeamDatas team = SaveManager.Sm.saveGameData.teamDatas;
        team.companionSlots = 1;
        team.nodeUpgradeConvert = team.nodeUpgradeMoveTile = 1;
        BT[] slots = { BT.none, BT.none };
        plugins.CopyTo(slots, 0);
        team.unitsDatas.Add(new UnitDatas { unitId = "unit_comp", unitName = "comp", unitFaction = Unit.UnitFaction.player, unitType = Unit.UnitType.companion, pluginsActive = slots });
        foreach (BT p in plugins) team.collectedPlugins.Add(new PluginCollectedItem(p, "unit_comp"));
        Play("key escape", "click Restart", "wait 5");
        SkipMessages();
        Play("wait 1");
    }

    void Act(string tile, string option, float wait = 1f)
    {
        Play("down " + tile, "enter Option_" + option, "up", "wait " + wait);
        Settle();
    }

    // Messages read, and the down time of the last action over.
    void Settle()
    {
        SkipMessages();
        Play("wait 0.7");
    }

    // The sentry is put on a tile near the team (and stays there as its base).
    static void SentryTo(string tile)
    {
        Sentry.Tile = T(tile);
        Sentry.transform.position = T(tile).transform.position;
        Sentry.unitDatas.baseTile = tile;
        GameManager.Gm.UpdateUnitsRelations();
    }

    [Fact]
    public void MovetileLiftsOrLowersABlueTileAndWhatStandsOnIt()
    {
        NewGame();
        TeamManager.Tm.teamDatas.nodeUpgradeMoveTile = 1;
        Act("tile_2_1", "Move", 2f);
        Assert.Equal("1", T("tile_4_1").moveTileValue);
        Assert.Equal("0", T("tile_4_0").moveTileValue);
        Assert.DoesNotContain(AT.Movetile, T("tile_3_0").tileActions);

        float e = Energy;
        Play("down tile_4_1", "enter Option_Movetile", "up");
        Assert.Equal(0.5f, T("tile_4_1").tileDatas.Y);
        Assert.Equal(e - 2f, Energy);
        Assert.True(Node.actionActive);
        Assert.Empty(T("tile_4_0").tileActions);
        Play("wait 1");
        Assert.Equal(0.5f, T("tile_4_1").transform.position.y, 2);
        Assert.Equal("0", T("tile_4_1").moveTileValue);

        Act("tile_4_1", "Move", 2f);
        Act("tile_4_1", "Movetile");
        Assert.Equal(1f, T("tile_4_1").tileDatas.Y);
        Assert.Equal(1f, Node.transform.position.y, 2);
    }

    [Fact]
    public void SwaptileAndFlattenWithTheirPlugins()
    {
        Begin(BT.swaptile, BT.leveltiles);
        Assert.DoesNotContain(AT.Swaptile, T("tile_0_4").tileActions);
        Play("key 2");
        Act("tile_0_4", "Swaptile");
        Assert.Equal(Tile.TileType.BLUE, T("tile_0_4").tileDatas.tileType);
        Play("key 1");
        Act("tile_0_4", "Movetile");
        Assert.Equal(0.5f, T("tile_0_4").tileDatas.Y);

        Play("key 2");
        Act("tile_0_5", "Flatten");
        Assert.Equal(0f, T("tile_0_4").tileDatas.Y);
        Act("tile_0_4", "Swaptile");
        Assert.Equal(Tile.TileType.WHITE, T("tile_0_4").tileDatas.tileType);
    }

    [Fact]
    public void ConvertBindsAnErrandVesselAndDisbandFreesIt()
    {
        NewGame();
        TeamManager.Tm.teamDatas.nodeUpgradeConvert = 1;
        TeamManager.Tm.CompanionSlots = 1;
        SaveManager.Sm.curSavedLevel.levelUnits.Add(U("unit_errand_A1").unitDatas.Clone());
        Play("key 1");
        Unit errand = U("unit_errand_A1");
        float e = Energy;
        Play("down tile_3_1", "enter Option_Convert", "up");
        Assert.Equal(Unit.UnitFaction.player, errand.unitDatas.unitFaction);
        Assert.Equal(Unit.UnitType.companion, errand.unitDatas.unitType);
        Assert.Same(errand, TeamManager.Tm.unitDictPlayer["unit_errand_A1"]);
        Assert.True(((Dictionary<string, TeamUnitCard>)Wire.Get(CanvasManager.Can, "teamCards")).ContainsKey("unit_errand_A1"));
        Assert.Empty(SaveManager.Sm.curSavedLevel.levelUnits);
        Assert.Equal(e - 4f, Energy);
        foreach (string id in new[] { "303", "115", "107", "112" }) Assert.True(Said(id), id);

        Settle();
        Act("tile_3_1", "Disband");
        Assert.Equal(Unit.UnitFaction.neutral, errand.unitDatas.unitFaction);
        Assert.Equal(Unit.UnitType.errand, errand.unitDatas.unitType);
        Assert.False(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_errand_A1"));
        Assert.True(Said("310"));
        Assert.Contains(AT.Convert, T("tile_3_1").tileActions);
    }

    [Fact]
    public void AttackHurtsTheSentryAndHackFreezesIt()
    {
        Begin(BT.attack, BT.hack);
        SentryTo("tile_2_4");
        Play("key 2");
        Assert.Contains(AT.Attack, T("tile_2_4").tileActions);
        Assert.Contains(AT.Hack, T("tile_2_4").tileActions);
        float e = Energy;
        Play("down tile_2_4", "enter Option_Attack", "up");
        GameObject shot = GameObject.Find("pfLaserShot001(Clone)");
        Assert.True(Vector3.Distance(Comp.unitMesh.firePoint.position, shot.transform.position) < 0.1f);
        Assert.Equal(1, Sentry.unitDatas.structureCur);
        Assert.True(Said("302"));
        Assert.Equal(e - 2f, Energy);
        Play("wait 0.5");
        Assert.Equal(Sentry.unitMesh.impactPoint.position, shot.transform.position);
        Assert.True(Comp.actionActive);
        Play("wait 1.2");
        Assert.True(shot == null);
        Assert.False(Comp.actionActive);

        Act("tile_2_4", "Hack", 3f);
        Assert.True(Sentry.IsFrozen);
        Assert.False(Sentry.actionActive);
        Play("wait 15");
        Assert.False(Sentry.actionActive);
        Play("wait 2");
        Assert.True(Sentry.actionActive);
    }

    // The sentry's shots on the node are shielded while a protected companion stands beside it.
    [Fact]
    public void DefenceCountsTheFriendlyNeighbours()
    {
        Begin(BT.protect);
        SentryTo("tile_0_1");
        Assert.Equal(5f, Comp.DefenseStrength);
        Assert.Equal(3f, Node.DefenseStrength);
        Assert.Equal(3, ((GameObject[])Wire.Get(Node.unitUI, "shieldRows")).Count(g => g.activeSelf));
        bool shielded = false;
        for (int i = 0; i < 90 && !shielded; i++)
        {
            GameObject shot = GameObject.Find("pfLaserShot001(Clone)");
            shielded = shot != null && ((GameObject)Wire.Get(shot.GetComponent<Shot001>(), "shieldHit")).activeSelf;
            Play("wait 0.05");
        }
        Assert.True(shielded);
        Assert.Equal(3, Node.unitDatas.structureCur);
        Act(Comp.Tile.name, "Disband", 0.1f);
        Assert.Equal(1f, Node.DefenseStrength);
        Play("wait 4");
        Assert.Equal(2, Node.unitDatas.structureCur);
        Assert.True(Said("302"));
    }

    [Fact]
    public void RepairRestoresAFriendOrItselfUpToTheMaximum()
    {
        Begin(BT.repair, BT.repair);
        Node.unitDatas.structureCur = 1;
        Play("key 2");
        Assert.DoesNotContain(AT.Repair, Comp.Tile.tileActions);
        Act("tile_0_2", "Repair");
        Assert.Equal(3, Node.unitDatas.structureCur);
        Assert.DoesNotContain(AT.Repair, T("tile_0_2").tileActions);
        Comp.unitDatas.structureCur = 1;
        Play("key 2");
        Act(Comp.Tile.name, "Repair");
        Assert.Equal(2, Comp.unitDatas.structureCur);
    }

    [Fact]
    public void RespawnDecoyAndFollow()
    {
        Begin(BT.decoy);
        float e = Energy;
        Act("tile_0_0", "Respawn");
        Assert.True(Said("409"));
        Assert.Equal(e, Energy);

        Play("key 2");
        Assert.DoesNotContain(AT.Decoy, T("tile_1_3").tileActions);
        Act("tile_0_4", "Decoy");
        Item decoy = T("tile_0_4").GetTileItem();
        Assert.Equal(ItemDatas.ItemType.decoy, decoy.itemDatas.itemType);
        Assert.Same(decoy, GameManager.Gm.itemList["decoytile_0_4"]);
        Play("wait 22");
        Assert.NotNull(T("tile_0_4").GetTileItem());
        Play("wait 2");
        Assert.Null(T("tile_0_4").GetTileItem());
        Assert.True(decoy == null);

        Act(Comp.Tile.name, "Follow");
        Assert.True(Comp.StickyAi);
        Play("key 1");
        Tile compTile = Comp.Tile;
        Act("tile_2_2", "Move", 2f);
        Assert.NotSame(compTile, Comp.Tile);
        Act("tile_2_2", "UnfollowAll");
        Assert.False(Comp.StickyAi);
        compTile = Comp.Tile;
        Act("tile_3_3", "Move", 2f);
        Assert.Same(compTile, Comp.Tile);
        Act("tile_3_3", "FollowAll");
        Assert.True(Comp.StickyAi);
        Play("key 2");
        Act(Comp.Tile.name, "Unfollow");
        Assert.False(Comp.StickyAi);
    }

    // Respawn costs 4 to start (the terminal spends it); with the one slot taken the errand cannot be bound.
    [Fact]
    public void AnActionNeedsMoreEnergyThanItsCostAndBindingAFreeSlot()
    {
        Begin();
        TeamManager.Tm.EnergyCur = 4f;
        Act("tile_0_0", "Respawn");
        Assert.True(Said("309"));
        Assert.False(Said("409"));
        TeamManager.Tm.EnergyCur = 4.5f;
        Act("tile_0_0", "Respawn");
        Assert.True(Said("409"));

        Act("tile_1_1", "Move");
        Assert.DoesNotContain(AT.Convert, T("tile_3_1").tileActions);
        Assert.True(Said("113"));
    }
}
