/*
 * Drives the opening level through scripted input and checks its state on the managers, tiles and
 * units. The Play strings click, type, hover, press keys and wait. SkipMessages clears the dialog
 * between steps, and Walk, NewGame and Companion set up each case. Each test checks a different
 * part: level set-up, selection and camera turning, moves and path cost, the link alert with the
 * companion following, and what is in view. Private members are read through Wire.Get by field
 * name.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Level set-up, selection, moves, link preview, visibility and camera in level_00A.
public class LevelTests : GameTest
{
    /// <summary>
    /// Reads whether a tile's reachable marker object is active, which is how the reach overlay is
    /// checked.
    /// </summary>
    static bool Marked(string id) { return ((GameObject)Wire.Get(T(id).tileInteract, "reachableMarker")).activeSelf; }
    /// <summary>
    /// Treats a unit as shown in red when its behaviour image's red channel is above 0.9, the tint
    /// the link alert gives.
    /// </summary>
    static bool Red(Unit u) { return u.behaviourImage.color.r > 0.9f; }
    /// <summary>
    /// Index of the one active number object in the unit's UI, or -1 when none is active: 0 for the
    /// node, 1 for the companion, -1 for the sentry.
    /// </summary>
    static int Num(Unit u) { return u.unitUI.numsList.FindIndex(g => g.activeSelf); }

    [Fact]
    public void LevelSetUpLinksTilesPlacesTeamAndShowsReach()
    {
        // At 1.5 s the screen fader is still nearly opaque; it reaches 0 only after the messages
        // are skipped and 3 s more have passed.
        Play("click NewGame", "type explorer", "key enter", "wait 1.5");
        CanvasGroup fader = (CanvasGroup)Wire.Get(CanvasManager.Can, "screenFader");
        Assert.True(fader.alpha > 0.9f);
        SkipMessages();
        Play("wait 3");
        Assert.Equal(0f, fader.alpha);

        // Assert.Equal compares the sequence, so the six neighbours must come in exactly this
        // order.
        Assert.Equal(new[] { "tile_0_1", "tile_0_2", "tile_1_2", "tile_2_2", "tile_2_1", "tile_1_0" }, T("tile_1_1").neighbours.ConvertAll(t => t.name));
        // A corner tile has only two neighbours.
        Assert.Equal(2, T("tile_0_0").neighbours.Count);
        Assert.Same(T("tile_3_2"), I("A_key").tile);
        Assert.Equal("A_key", T("tile_3_2").GetTileItem().itemDatas.itemId);
        // The tile holding the key item counts as blocking.
        Assert.True(T("tile_3_2").blocking);
        Assert.Equal("step0", Assert.Single(T("tile_1_2").GetTileTriggers()).label);

        Assert.Same(T("tile_0_2"), Node.Tile);
        Assert.Equal("unit_node", T("tile_0_2").UnitId);
        Assert.Equal(0, Num(Node));
        Assert.Equal(-1, Num(Sentry));
        Assert.Equal("20", ((TMPro.TextMeshProUGUI)Wire.Get(CanvasManager.Can.uiRessourcesAmount, "totalResource")).text);
        foreach (Unit u in UnitsManager.Um.unitListGlobal.Values) Assert.NotNull(u.scanCard);
        Assert.Same(Node, GameManager.Gm.selectedUnit);
        Assert.True(Vector3.Distance(CameraManager.Cam.transform.position, Node.transform.position) < 0.05f);

        // Tile_2_2 is reachable and marked, tile_4_2 is out of reach, and the node's own tile gets
        // no marker.
        Assert.Contains(UnitAction.ActionType.Move, T("tile_2_2").tileActions);
        Assert.True(Marked("tile_2_2"));
        Assert.False(Marked("tile_4_2"));
        Assert.False(Marked("tile_0_2"));
        Assert.Contains("tile_2_2", Play("look"));
    }

    // The turns are set to twice the default in the landing's preferences.
    [Fact]
    public void SelectByTileTabAndNumberKeysTheCameraEasingThereAndTurning()
    {
        Play("wait 2", "click Prefs", "wait 1", "slide KeyboardSensitivity 2", "slide MouseSensitivity 2", "click PrefsClose", "wait 1");
        Companion();
        Assert.Equal(2, TeamManager.Tm.unitDictPlayer.Count);
        // The companion shows number 1, which is why key 2 selects it.
        Assert.Equal(1, Num(Comp));

        List<AudioSource> sel = (List<AudioSource>)Wire.Get(AudioManager.Am, "unitSel");
        Assert.DoesNotContain(sel, a => a.isPlaying);
        Transform cam = CameraManager.Cam.transform;
        Play("key 2");
        Assert.Same(Comp, GameManager.Gm.selectedUnit);
        Assert.Contains(sel, a => a.isPlaying);
        Assert.Contains(T("tile_4_4"), GameManager.Gm.curReachabledTiles);
        // Right after selection the camera is still more than 0.1 away; it eases in and is within
        // 0.05 after 3 s.
        Assert.True(Vector3.Distance(cam.position, Comp.transform.position) > 0.1f);
        Play("wait 3");
        Assert.True(Vector3.Distance(cam.position, Comp.transform.position) < 0.05f);

        float y = cam.eulerAngles.y, x = cam.eulerAngles.x;
        Play("key leftArrow");
        // At the doubled sensitivity each arrow key turns 6 degrees. Dragging 10 by 5 adds 6 to
        // yaw and 3 to pitch, so 0.6 degrees per unit of drag.
        Assert.Equal(y + 6f, cam.eulerAngles.y, 3);
        Play("key upArrow");
        Assert.Equal(x + 6f, cam.eulerAngles.x, 3);
        Play("drag 10 5");
        Assert.Equal(y + 12f, cam.eulerAngles.y, 3);
        Assert.Equal(x + 3f, cam.eulerAngles.x, 3);

        Play("key tab");
        Assert.Same(Node, GameManager.Gm.selectedUnit);
        // Tab moves the selection back to the node, and the reach is worked out again for it, so
        // tile_4_4 drops out.
        Assert.DoesNotContain(T("tile_4_4"), GameManager.Gm.curReachabledTiles);
        Play("click " + Comp.Tile.name);
        Assert.Same(Comp, GameManager.Gm.selectedUnit);
        // With only two team members, key 3 leaves the selection where it is.
        Play("key 3");
        Assert.Same(Comp, GameManager.Gm.selectedUnit);
        Play("click " + Node.Tile.name);
        Assert.Same(Node, GameManager.Gm.selectedUnit);
    }

    [Fact]
    public void MoveWalksItsPathSpendsEnergyAndReleaseElsewhereAborts()
    {
        NewGame();
        Assert.Contains("action menu on tile_2_2: Option_Move", Play("down tile_2_2", "look", "enter Option_Move", "up"));
        // The tile occupancy and the energy (down to 19) change as soon as the move is confirmed,
        // while the unit is still walking.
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
        // the path found is the cheapest, climbs counted
        List<MapManager.GraphItem> path = MapManager.Map.GetUnitPathTo(Node, T("tile_6_0"), true);
        // The last path entry holds the total cost to the target, 7 here.
        Assert.Equal(7f, path[path.Count - 1].dist);

        // A press and release on a tile without entering a menu option leaves no action and the
        // node stays put.
        Play("down tile_2_1", "up");
        Assert.Same(T("tile_2_2"), Node.Tile);
        Assert.Null(GameManager.Gm.currentUnitAction);
        Assert.Contains("cursor menu", Play("wait 3", "look"));
    }

    // A move out of the companion's view shows it would cut it off; the companion then walks after the node.
    [Fact]
    public void HoverOnAMoveShowsTheCompanionsItWouldCutOffAndTheMoveDrawsThemAfter()
    {
        Companion();
        Assert.DoesNotContain("link alert", Play("enter tile_2_2", "look"));
        Assert.False(Red(Comp));
        // Only the move to tile_0_4 raises the alert naming the companion, and the companion stays
        // red just while that tile is hovered.
        Assert.Contains("link alert: unit_errand_A1", Play("exit tile_2_2", "enter tile_0_4", "look"));
        Assert.True(Red(Comp));
        Play("exit tile_0_4");
        Assert.False(Red(Comp));

        Play("down tile_0_4", "enter Option_Move", "up", "wait 1");
        Assert.NotSame(T("tile_3_1"), Comp.Tile);
        Assert.True(MapManager.Map.GetTilesDistance(Comp.Tile, Comp.ViewDistance, Node.Tile) > 0);
        // After the move the companion is linked to the node and walks toward it.
        Assert.Same(Node.gameObject, Comp.unitDatas.linkTarget);
        Play("wait 3");
        SkipMessages();
        Play("wait 1");
        Assert.Equal(Comp.Tile.transform.position, Comp.transform.position);

        // a companion out of reach (no map of these levels strands one) is disbanded
        Comp.Tile = T("tile_4_0");
        Walk("tile_1_5");
        // Once the companion is cut off it leaves the team, turns neutral and loses its number.
        Assert.False(TeamManager.Tm.unitDictPlayer.ContainsKey("unit_errand_A1"));
        Assert.Equal(Unit.UnitFaction.neutral, Comp.unitDatas.unitFaction);
        Assert.Equal(-1, Num(Comp));
    }

    [Fact]
    public void OnlyTilesInViewShowAndMovingRevealsMore()
    {
        NewGame();
        // Visibility is read from object layers. After the walk, tile_4_3 and the cell item change
        // layer, while tile_9_5 keeps its layer.
        Assert.Equal(29, T("tile_9_5").gameObject.layer);
        Assert.Equal(31, Sentry.gameObject.layer);
        Assert.Equal(11, T("tile_0_2").gameObject.layer);
        Assert.Equal(2, Node.gameObject.layer);
        Item cell = I("A_cell");
        Assert.False(T("tile_4_3").visible);
        Assert.Equal(31, cell.gameObject.layer);

        Walk("tile_2_2");
        Assert.True(T("tile_4_3").visible);
        Assert.Equal(11, T("tile_4_3").gameObject.layer);
        Assert.Equal(2, cell.gameObject.layer);
        Assert.Equal(29, T("tile_9_5").gameObject.layer);
    }
}
