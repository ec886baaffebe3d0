using System.Collections.Generic;
using UnityEngine;
using Xunit;
using AT = UnitAction.ActionType;
using BT = ItemBlueprint.BlueprintType;

// The player's actions other than Move, offered per tile and chosen in the over action menu.
public class ActionTests : GameTest
{
    static float Energy { get { return TeamManager.Tm.EnergyCur; } }

    // The node picks the movetile upgrade (energy filled at the resource point beside) and moves the blue tiles
    // until the energy left is the cost: then refused.
    [Fact]
    public void MovetileLiftsOrLowersABlueTileAndWhatStandsOnItWhileTheEnergyLasts()
    {
        NewGame();
        Walk("tile_3_3");
        Walk("tile_2_1");
        float e = Energy;
        Assert.Equal("1", T("tile_4_1").moveTileValue);
        Assert.Equal("0", T("tile_4_0").moveTileValue);
        Assert.DoesNotContain(AT.Movetile, T("tile_3_0").tileActions);

        Play("down tile_4_1", "enter Option_Movetile", "up");
        Assert.Equal(0.5f, T("tile_4_1").tileDatas.Y);
        Assert.Equal(e - 2f, Energy);
        Assert.True(Node.actionActive);
        Assert.Empty(T("tile_4_0").tileActions);
        Play("wait 1");
        Assert.Equal(0.5f, T("tile_4_1").transform.position.y, 2);
        Assert.Equal("0", T("tile_4_1").moveTileValue);

        Walk("tile_4_1");
        Act("tile_4_1", "Movetile");
        Assert.Equal(1f, T("tile_4_1").tileDatas.Y);
        Assert.Equal(1f, Node.transform.position.y, 2);

        while (Energy > 2f) Act("tile_4_0", "Movetile");
        float y = T("tile_4_0").tileDatas.Y;
        Act("tile_4_0", "Movetile");
        Assert.True(Said("309"));
        Assert.Equal(y, T("tile_4_0").tileDatas.Y);
        Assert.Equal(2f, Energy);
    }

    // In level_00B the errand vessel bound there is fitted with the two plugins picked beside tile_1_2; a flatten
    // beside the memory paths puts them level and lights the tower.
    [Fact]
    public void SwaptileAndFlattenWithTheirPlugins()
    {
        NewGame();
        Walk("tile_1_4");
        ToLevelB();
        Walk("tile_1_2");
        Act("tile_2_2", "Convert");
        Fit(BT.swaptile);
        Fit(BT.leveltiles);
        Play("key 2");
        Act("tile_3_3", "Swaptile");
        Assert.Equal(Tile.TileType.BLUE, T("tile_3_3").tileDatas.tileType);
        Act("tile_3_3", "Swaptile");
        Assert.Equal(Tile.TileType.WHITE, T("tile_3_3").tileDatas.tileType);

        Assert.False(SaveManager.Sm.GetGlobalDataItem("mainKeyActiveMemory").isActive);
        Act("tile_3_4", "Flatten");
        Assert.Equal(0f, T("tile_4_4").tileDatas.Y);
        Assert.True(SaveManager.Sm.GetGlobalDataItem("mainKeyActiveMemory").isActive);
    }

    // The one slot taken, the errand vessel of level_00B is refused ("113"); the companion disbanded there frees it.
    [Fact]
    public void ConvertBindsAnErrandVesselWhileASlotIsFreeAndDisbandFreesIt()
    {
        NewGame();
        Walk("tile_1_4");
        Walk("tile_1_1");
        Unit errand = U("unit_errand_A1");
        Play("down tile_3_1", "enter Option_Convert", "up");
        Assert.Equal(Unit.UnitFaction.player, errand.unitDatas.unitFaction);
        Assert.Equal(Unit.UnitType.companion, errand.unitDatas.unitType);
        Assert.Same(errand, TeamManager.Tm.unitDictPlayer["unit_errand_A1"]);
        Assert.True(((Dictionary<string, TeamUnitCard>)Wire.Get(CanvasManager.Can, "teamCards")).ContainsKey("unit_errand_A1"));
        Assert.Empty(SaveManager.Sm.curSavedLevel.levelUnits);
        Assert.Equal(14f, Energy);
        foreach (string id in new[] { "303", "115", "107", "112" }) Assert.True(Said(id), id);

        SkipMessages();
        foreach (string t in new[] { "tile_2_2", "tile_4_2", "tile_6_2", "tile_8_1" }) Walk(t);
        Walk("tile_9_1", "unit_errand_A1");
        Walk("tile_9_1", "unit_node");
        Play("wait 6");
        SkipMessages();
        Walk("tile_0_1");
        Assert.True(Said("113"));
        Assert.DoesNotContain(AT.Convert, T("tile_2_2").tileActions);

        SkipMessages();
        Act(Comp.Tile.name, "Disband");
        Assert.Equal(Unit.UnitFaction.neutral, Comp.unitDatas.unitFaction);
        Assert.Equal(Unit.UnitType.errand, Comp.unitDatas.unitType);
        Assert.False(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_errand_A1"));
        Assert.True(Said("310"));
        Assert.Contains(AT.Convert, Comp.Tile.tileActions);
        Assert.Contains(AT.Convert, T("tile_2_2").tileActions);
    }

    // The team met beyond the door: the companion, the node beside it, shoots the sentry at its base, freezes it
    // (20 s), then destroys it.
    [Fact]
    public void AttackHurtsThenDestroysTheSentryAndHackFreezesIt()
    {
        Companion(BT.attack, BT.hack);
        foreach (string t in new[] { "tile_2_2", "tile_4_2", "tile_6_3" }) Walk(t);
        Walk("tile_7_3", "unit_errand_A1");
        Assert.Contains(AT.Attack, T("tile_9_5").tileActions);
        Assert.Contains(AT.Hack, T("tile_9_5").tileActions);
        float e = Energy;
        Play("down tile_9_5", "enter Option_Attack", "up");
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

        Act("tile_9_5", "Hack");
        Assert.True(Sentry.IsFrozen);
        Assert.False(Sentry.actionActive);
        Play("wait 15");
        Assert.False(Sentry.actionActive);
        Play("wait 2");
        Assert.True(Sentry.actionActive);

        Unit sentry = Sentry;
        Act("tile_9_5", "Attack");
        Assert.True(sentry == null && Sentry == null);
        Assert.Null(T("tile_9_5").UnitId);
    }

    // The node, shot once by the sentry on its way to level_00B, is mended there by the errand vessel bound and
    // fitted with the repair plugin picked beside tile_4_3.
    [Fact]
    public void RepairRestoresAFriendUpToTheMaximum()
    {
        NewGame();
        foreach (string t in new[] { "tile_1_4", "tile_2_2", "tile_3_3", "tile_4_2", "tile_7_3", "tile_9_1" }) Walk(t);
        Play("wait 6");
        SkipMessages();
        foreach (string t in new[] { "tile_3_2", "tile_4_3" }) Walk(t);
        Act("tile_2_2", "Convert");
        Fit(BT.repair);
        Play("key 2");
        Assert.Equal(2, Node.unitDatas.structureCur);
        Act("tile_4_3", "Repair");
        Assert.Equal(3, Node.unitDatas.structureCur);
        Assert.DoesNotContain(AT.Repair, T("tile_4_3").tileActions);
    }

    // A decoy dropped on a free tile; the companion following the node or not, alone or with all.
    [Fact]
    public void DecoyAndFollow()
    {
        Companion(BT.decoy);
        Play("key 2");
        Assert.DoesNotContain(AT.Decoy, T("tile_3_2").tileActions);
        Act("tile_3_0", "Decoy");
        Item decoy = T("tile_3_0").GetTileItem();
        Assert.Equal(ItemDatas.ItemType.decoy, decoy.itemDatas.itemType);
        Assert.Same(decoy, I("decoytile_3_0"));

        Act(Comp.Tile.name, "Unfollow");
        Assert.False(Comp.StickyAi);
        Tile compTile = Comp.Tile;
        Walk("tile_2_2", "unit_node");
        Assert.Same(compTile, Comp.Tile);
        Act("tile_2_2", "FollowAll");
        Assert.True(Comp.StickyAi);
        Walk("tile_3_3");
        Assert.NotSame(compTile, Comp.Tile);
        Act("tile_3_3", "UnfollowAll");
        Assert.False(Comp.StickyAi);
        Play("key 2");
        Act(Comp.Tile.name, "Follow");
        Assert.True(Comp.StickyAi);
    }
}
