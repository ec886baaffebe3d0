using UnityEngine;
using Xunit;

// Issue 4: level set-up, selection, moves, link preview, visibility and camera in level_00A.
public class LevelTests : GameTest
{
    static Tile T(string id) { return MapManager.Map.mapTiles.Find(t => t.name == id); }
    static Unit Node { get { return TeamManager.Tm.unitDictPlayer["unit_node"]; } }
    static Unit Comp { get { return UnitsManager.Um.unitListGlobal["unit_comp"]; } }
    static bool Marked(string id) { return ((GameObject)Wire.Get(T(id).tileInteract, "reachableMarker")).activeSelf; }
    static bool Red(Unit u) { return u.behaviourImage.color.r > 0.9f; }
    static int Num(Unit u) { return u.unitUI.numsList.FindIndex(g => g.activeSelf); }

    // A new game whose save then holds a companion beside the node, taken up again by the menu's Restart.
    void NewGameWithCompanion()
    {
        NewGame();
        TeamDatas team = SaveManager.Sm.saveGameData.teamDatas;
        team.companionSlots = 1;
        team.unitsDatas.Add(new UnitDatas { unitId = "unit_comp", unitName = "comp", unitFaction = Unit.UnitFaction.player, unitType = Unit.UnitType.companion });
        Play("key escape", "click Restart", "wait 5");
        SkipMessages();
        Play("wait 1");
    }

    string Act(string tile, string option)
    {
        return Play("down " + tile, "look", "enter Option_" + option, "up");
    }

    [Fact]
    public void LevelSetUpLinksTilesPlacesTeamAndShowsReach()
    {
        Play("click NewGame", "type explorer", "key enter", "wait 1.5");
        CanvasGroup fader = (CanvasGroup)Wire.Get(CanvasManager.Can, "screenFader");
        Assert.True(fader.alpha > 0.9f);
        SkipMessages();
        Play("wait 3");
        Assert.Equal(0f, fader.alpha);

        Assert.Equal(new[] { "tile_0_1", "tile_0_2", "tile_1_2", "tile_2_2", "tile_2_1", "tile_1_0" }, T("tile_1_1").neighbours.ConvertAll(t => t.name));
        Assert.Equal(2, T("tile_0_0").neighbours.Count);
        Assert.Same(T("tile_3_2"), GameManager.Gm.itemList["A_key"].tile);
        Assert.Equal("A_key", T("tile_3_2").GetTileItem().itemDatas.itemId);
        Assert.True(T("tile_3_2").blocking);
        Assert.Equal("step0", Assert.Single(T("tile_1_2").GetTileTriggers()).label);

        Assert.Same(T("tile_0_2"), Node.Tile);
        Assert.Equal("unit_node", T("tile_0_2").UnitId);
        Assert.Equal(0, Num(Node));
        Assert.Equal("20", ((TMPro.TextMeshProUGUI)Wire.Get(CanvasManager.Can.uiRessourcesAmount, "totalResource")).text);
        foreach (Unit u in UnitsManager.Um.unitListGlobal.Values) Assert.NotNull(u.scanCard);
        Assert.Same(Node, GameManager.Gm.selectedUnit);
        Assert.True(Vector3.Distance(CameraManager.Cam.transform.position, Node.transform.position) < 0.05f);

        Assert.Contains(UnitAction.ActionType.Move, T("tile_2_2").tileActions);
        Assert.True(Marked("tile_2_2"));
        Assert.False(Marked("tile_4_2"));
        Assert.False(Marked("tile_0_2"));
        Assert.Contains("tile_2_2", Play("look"));
    }

    [Fact]
    public void SelectByTileTabAndNumberKeys()
    {
        NewGameWithCompanion();
        Assert.Equal(2, TeamManager.Tm.unitDictPlayer.Count);
        Assert.Contains(Comp.Tile, Node.Tile.neighbours);
        Assert.Equal(1, Num(Comp));

        System.Collections.Generic.List<AudioSource> sel = (System.Collections.Generic.List<AudioSource>)Wire.Get(AudioManager.Am, "unitSel");
        Assert.DoesNotContain(sel, a => a.isPlaying);
        Play("key 2");
        Assert.Same(Comp, GameManager.Gm.selectedUnit);
        Assert.Contains(sel, a => a.isPlaying);
        Assert.Contains(T("tile_2_5"), GameManager.Gm.curReachabledTiles);

        Play("key tab");
        Assert.Same(Node, GameManager.Gm.selectedUnit);
        Assert.DoesNotContain(T("tile_2_5"), GameManager.Gm.curReachabledTiles);
        Play("click " + Comp.Tile.name);
        Assert.Same(Comp, GameManager.Gm.selectedUnit);
        Play("key 3");
        Assert.Same(Comp, GameManager.Gm.selectedUnit);
        Play("click " + Node.Tile.name);
        Assert.Same(Node, GameManager.Gm.selectedUnit);

        Comp.isOutOfLevel = true;
        Play("key tab");
        Assert.Same(Node, GameManager.Gm.selectedUnit);
        Play("key 2");
        Assert.Same(Node, GameManager.Gm.selectedUnit);
    }

    [Fact]
    public void MoveWalksItsPathSpendsEnergyAndReleaseElsewhereAborts()
    {
        NewGame();
        TeamManager.Tm.teamDatas.energyCur = 1f;
        Act("tile_2_2", "Move");
        Assert.Same(T("tile_0_2"), Node.Tile);
        Assert.Contains("not enough resources", Play("wait 3", "look"));
        SkipMessages();
        TeamManager.Tm.teamDatas.energyCur = 20f;

        Assert.Contains("action menu on tile_2_2: Option_Move", Act("tile_2_2", "Move"));
        Assert.Same(T("tile_2_2"), Node.Tile);
        Assert.Equal("unit_node", T("tile_2_2").UnitId);
        Assert.Null(T("tile_0_2").UnitId);
        Assert.Equal(19f, TeamManager.Tm.EnergyCur);
        Vector3 start = Node.transform.position;
        Play("wait 0.3");
        Assert.NotEqual(start, Node.transform.position);
        Assert.NotEqual(T("tile_2_2").transform.position, Node.transform.position);
        Play("wait 2");
        SkipMessages();
        Play("wait 1");
        Assert.Equal(T("tile_2_2").transform.position, Node.transform.position);

        Play("down tile_2_1", "up");
        Assert.Same(T("tile_2_2"), Node.Tile);
        Assert.Null(GameManager.Gm.currentUnitAction);
        Assert.Contains("cursor menu", Play("wait 3", "look"));
    }

    [Fact]
    public void NodeMoveDrawsTheCompanionAfterItOrDisbandsIt()
    {
        NewGameWithCompanion();
        Tile compStart = Comp.Tile;
        Assert.Contains("action menu on tile_3_0: Option_Move", Act("tile_3_0", "Move"));
        Assert.NotSame(compStart, Comp.Tile);
        Assert.True(MapManager.Map.GetTilesDistance(Comp.Tile, Comp.ViewDistance, Node.Tile) > 0);
        Assert.Same(Node.gameObject, Comp.unitDatas.linkTarget);
        Play("wait 3");
        SkipMessages();
        Play("wait 1");
        Assert.Equal(Comp.Tile.transform.position, Comp.transform.position);

        Comp.Tile = T("tile_0_5");
        Act("tile_4_0", "Move");
        Assert.False(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_comp"));
        Assert.Equal(Unit.UnitFaction.neutral, Comp.unitDatas.unitFaction);
        Assert.Equal(Unit.UnitType.errand, Comp.unitDatas.unitType);
        Assert.Equal(-1, Num(Comp));
    }

    [Fact]
    public void HoverOnAMoveShowsTheCompanionsItWouldCutOff()
    {
        NewGameWithCompanion();
        Play("enter tile_0_4");
        Assert.False(Red(Comp));
        Play("enter tile_3_0");
        Assert.True(Red(Comp));
        Play("exit tile_3_0");
        Assert.False(Red(Comp));
    }

    [Fact]
    public void OnlyTilesInViewShowAndMovingRevealsMore()
    {
        NewGame();
        Unit sentry = UnitsManager.Um.unitListGlobal["unit_sentry_A1"];
        Assert.Equal(29, T("tile_9_5").gameObject.layer);
        Assert.Equal(31, sentry.gameObject.layer);
        Assert.Equal(11, T("tile_0_2").gameObject.layer);
        Assert.Equal(2, Node.gameObject.layer);
        Item cell = GameManager.Gm.itemList["A_cell"];
        Assert.False(T("tile_4_3").visible);
        Assert.Equal(31, cell.gameObject.layer);

        Act("tile_2_2", "Move");
        Assert.True(T("tile_4_3").visible);
        Assert.Equal(11, T("tile_4_3").gameObject.layer);
        Assert.Equal(2, cell.gameObject.layer);
        Assert.Equal(29, T("tile_9_5").gameObject.layer);
    }

    [Fact]
    public void CameraEasesToTheSelectedUnitAndTurnsWithKeysAndDrag()
    {
        NewGameWithCompanion();
        Transform cam = CameraManager.Cam.transform;
        Play("key 2");
        float before = Vector3.Distance(cam.position, Comp.transform.position);
        Assert.True(before > 0.1f);
        Play("wait 3");
        Assert.True(Vector3.Distance(cam.position, Comp.transform.position) < 0.05f);

        float y = cam.eulerAngles.y, x = cam.eulerAngles.x;
        Play("key leftArrow");
        Assert.Equal(y + 3f, cam.eulerAngles.y, 3);
        RootManager.Rm.KeyboardSensitivity = 2f;
        Play("key upArrow");
        Assert.Equal(x + 6f, cam.eulerAngles.x, 3);
        RootManager.Rm.MouseSensitivity = 2f;
        Play("drag 10 5");
        Assert.Equal(y + 9f, cam.eulerAngles.y, 3);
        Assert.Equal(x + 3f, cam.eulerAngles.x, 3);
    }
}
