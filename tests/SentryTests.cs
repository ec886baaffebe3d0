using System.Linq;
using UnityEngine;
using Xunit;
using BT = ItemBlueprint.BlueprintType;

// Sentries act on their own; damage, loss, defence in numbers, decoys and pause.
public class SentryTests : GameTest
{
    static int Hp(Unit u) { return u.unitDatas.structureCur; }

    // The companion met beyond the door: the node walks to tile_6_3, out of the sentry's view, the companion after it.
    void East(BT plugin)
    {
        Companion(plugin);
        foreach (string t in new[] { "tile_2_2", "tile_4_2", "tile_6_3" }) Walk(t);
    }

    // Friends within two tiles lift defence (the protect plugin the more) above the sentry's attack and disrupt
    // strength: its shots are shielded; alone, the node is hit.
    [Fact]
    public void FriendsAroundAUnitTurnTheSentryAway()
    {
        East(BT.protect);
        Walk("tile_7_2", "unit_errand_A1");
        Walk("tile_7_3", "unit_node");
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
        Assert.Equal(3, Hp(Node));

        Act("tile_7_2", "Disband", null, 0.1f);
        Assert.Equal(1f, Node.DefenseStrength);
        Play("wait 3.2");
        Assert.Equal(2, Hp(Node));
        Assert.True(Said("302"));
    }

    // Two tiles from the node the companion holds; at three, alone in the sentry's view, it is disrupted back to a
    // free vessel (the node binds it again) or shot, until lost: it leaves the team.
    [Fact]
    public void ALoneCompanionIsDisruptedOrShotUntilLost()
    {
        East(BT.hack);
        Walk("tile_8_3", "unit_errand_A1");
        Assert.Equal(2f, Comp.DefenseStrength);
        Play("wait 4");
        Assert.True(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_errand_A1") && Hp(Comp) == 2);

        Walk("tile_9_3");
        Assert.Equal(1f, Comp.DefenseStrength);
        Unit comp = Comp;
        for (int i = 0; i < 600 && comp != null; i++)
        {
            if (comp.unitDatas.unitFaction == Unit.UnitFaction.neutral)
            {
                Assert.True(Said("310"));
                Assert.Null(TeamManager.Tm.teamDatas.collectedPlugins.Find(p => p.type == BT.hack).unitId);
                Assert.Same(Node, GameManager.Gm.selectedUnit);
                Act(comp.Tile.name, "Convert");
            }
            SkipMessages();
            Play("wait 0.1");
        }
        Assert.True(comp == null && Comp == null && Said("306"));
        Assert.False(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_errand_A1"));
        Assert.Null(T("tile_9_3").UnitId);
        Assert.Contains(SaveManager.Sm.curSavedLevel.levelUnitsLost, d => d.unitId == "unit_errand_A1" && d.unitFaction == Unit.UnitFaction.ally);
        Assert.Single((GameObject[])Wire.Get(Node.unitUI, "shieldRows"), g => g.activeSelf);
        Assert.Same(Node, GameManager.Gm.selectedUnit);
    }

    // The lone node in the sentry's view is hit each down time, but not while the game is paused through the menu
    // nor in non-aggressive mode.
    [Fact]
    public void PauseAndNonAggressiveModeHoldTheSentry()
    {
        NewGame();
        foreach (string t in new[] { "tile_2_2", "tile_3_3", "tile_4_2", "tile_7_3" }) Walk(t);
        Assert.Equal(2, Hp(Node));
        Play("key escape", "wait 5");
        Assert.True(GameManager.Gm.gameIsPaused);
        Assert.Equal(2, Hp(Node));
        Play("key escape", "wait 3.2");
        Assert.Equal(1, Hp(Node));

        RootManager.Rm.debugNonAggressiveMode = true;
        Play("wait 4");
        Assert.Equal(1, Hp(Node));
    }

    // A decoy dropped beyond the wall draws the sentry off its base; once it goes and no one is in view, the
    // sentry walks back.
    [Fact]
    public void SentryFollowsADecoyThenGoesBackToItsBase()
    {
        Companion(BT.decoy);
        Walk("tile_2_2");
        Play("key 2");
        Act("tile_6_3", "Decoy");
        Assert.Equal(new[] { "tile_6_3" }, Sentry.unitDatas.attractionTiles);
        Walk("tile_3_0");
        Play("wait 3");
        Assert.Same(T("tile_6_3"), Sentry.Tile);
        Play("wait 20");
        Assert.Empty(Sentry.unitDatas.attractionTiles);
        Assert.Null(T("tile_6_3").GetTileItem());
        Play("wait 5");
        Assert.Same(T("tile_9_5"), Sentry.Tile);
    }
}
