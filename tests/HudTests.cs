/*
 * Drives the game through scripted input and checks the HUD: the intro box and its typing, unique
 * messages and prompt cards, panel keys and the escape menu, team cards, plugin configuration,
 * resource grids and pointer states. Most tests start a game and then read private fields through
 * Wire.Get, often through the three helpers below. The waits are timed so that fades, typing and
 * blinking have moved far enough before each assertion. Shortening a wait can therefore break a
 * check that follows it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using BT = ItemBlueprint.BlueprintType;

// Messages, panels, team cards, plugin config, resource displays and cursors.
public class HudTests : GameTest
{
    /// <summary>
    /// Casts the named field of o to a CanvasGroup and returns its alpha. The tests read 1 as faded
    /// fully in and 0 as fully out.
    /// </summary>
    static float Alpha(object o, string f) { return ((CanvasGroup)Wire.Get(o, f)).alpha; }
    /// <summary>
    /// Reads the text a named Text field of the dialog box manager currently shows, part-typed text
    /// included.
    /// </summary>
    static string Shown(string f) { return ((Text)Wire.Get(DialogboxManager.Dm, f)).text; }
    /// <summary>
    /// Uses activeInHierarchy rather than activeSelf, so an object counts as off when any parent is
    /// inactive.
    /// </summary>
    static bool On(string path) { return Session.Find(path).activeInHierarchy; }

    [Fact]
    public void FreezerMessagesTypeSkipLogAndResume()
    {
        // A new game named explorer; 4 s later the intro box is up over a hidden HUD.
        Play("click NewGame", "type explorer", "key enter", "wait 4");
        DialogboxManager dm = DialogboxManager.Dm;
        Assert.True(dm.messageBoxIsOn && GameManager.Gm.gameIsPaused);
        Assert.Equal(0f, Alpha(CanvasManager.Can, "hudCanvasGroup"));
        // the title waits for the intro, not fading the box out from under it
        Assert.Equal(1f, Alpha(dm, "messageCanvasGp"));
        // No level title has been shown yet; it is set only once the intro messages are skipped.
        Assert.Equal("", dm.lastLevelTitle);

        // A space, then 0.1 s: the line is still typing, so it is short and ends in a " _" mark.
        Play("key space", "wait 0.1");
        Assert.EndsWith(" _", Shown("messageboxText"));
        Assert.InRange(Shown("messageboxText").Length, 3, 20);
        // A second space prints the whole line at once.
        Play("key space");
        Assert.EndsWith("explorer vessel - node", Shown("messageboxText"));
        // Only the completed line is in the log so far.
        Assert.Single(dm.currentLogs);
        // With no further input for 6.8 s, the box shows how to close it.
        Play("wait 6.8");
        Assert.Equal("click [lmb] or press [space]", Shown("closeAlertText"));
        // A click moves on to the next message, adds it to the log and clears the hint.
        Play("click MessageBox");
        Assert.Equal(2, dm.currentLogs.Count);
        Assert.Equal("", Shown("closeAlertText"));

        SkipMessages();
        Assert.False(GameManager.Gm.gameIsPaused || GameManager.Gm.gameHasMessageOn);
        // 0.6 s after the intro closes, the HUD has faded fully back in.
        Play("wait 0.6");
        Assert.Equal(1f, Alpha(CanvasManager.Can, "hudCanvasGroup"));
        Assert.Equal("level_00A", dm.lastLevelTitle);
        // The level title is gone 3.5 s after that.
        Play("wait 3.5");
        Assert.False(Session.Find("MessageCanvas/TitleText").activeSelf);

        // the colour tags of a typed message stay whole
        Play("down tile_1_2", "enter Option_Move", "up");
        // Polls every 0.05 s, for at most 150 steps (7.5 s), until the box is up and has finished
        // printing. Each visible state must hold as many "<color" as "</color>".
        for (int i = 0; i < 150 && !(dm.messageBoxIsOn && !dm.promptIsPrinting); i++)
        {
            string t = Shown("messageboxText");
            // Once whole colour tags are stripped, no "<" may be left, so no half-typed tag ever
            // shows.
            Assert.DoesNotContain("<", Regex.Replace(t, "</?color[^>]*>", ""));
            Assert.Equal(Regex.Matches(t, "<color").Count, Regex.Matches(t, "</color>").Count);
            Play("wait 0.05");
        }
        // Proves the loop ended because the message finished, not because it ran out of steps.
        Assert.Contains("gather resources", Shown("messageboxText"));
    }

    // The action menu released off its options tells how to use it: a unique message, shown once in the game. Its
    // box shows though it opens while the intro's box still fades out.
    [Fact]
    public void PromptCardsAndUniqueMessagesAcrossLevelsAndReloads()
    {
        Play("click NewGame", "type explorer", "key enter", "wait 4");
        // Presses space until the intro boxes are closed, at most 60 times.
        for (int i = 0; i < 60 && DialogboxManager.Dm.messageBoxIsOn; i++) Play("key space", "wait 0.05");
        // A press and release on tile_1_1 without choosing an option.
        Play("down tile_1_1", "up", "wait 4");
        Assert.True(Said("106"));
        Assert.True(On("MessageBox") && Alpha(DialogboxManager.Dm, "messageCanvasGp") > 0.9f);
        SkipMessages();
        // the resource point's box opens during the title, which it ends
        Play("down tile_2_2", "enter Option_Move", "up", "wait 4");
        Assert.True(On("MessageBox") && Alpha(DialogboxManager.Dm, "messageCanvasGp") > 0.9f);
        Assert.False(Session.Find("MessageCanvas/TitleText").activeSelf);
        // The text SkipMessages returns includes the resource point's message.
        Assert.Contains("resources point", SkipMessages());
        Play("wait 0.7");
        // Once the box is gone, the gathering prompt card is listed by look.
        Assert.Contains("prompt: ._ collecting energy /.", Play("look"));
        // The card is kept so its fade and removal can be checked.
        UIPromptCard card = Session.Find("PromptBoxCont").GetComponentInChildren<UIPromptCard>();
        Play("wait 4.2");
        Assert.True(card.mText.canvasRenderer.GetAlpha() < 1f);
        Play("wait 1");
        // A second later the card is destroyed; Unity's overloaded == makes a destroyed component
        // compare equal to null.
        Assert.True(card == null);
        // The resource point's unique message does not come back on a later walk.
        Assert.DoesNotContain("resources point", Walk("tile_1_2"));

        ToLevelB();
        // The save written on the way to level_00B is loaded after a restart.
        Restart();
        Play("wait 1", "click Load", "wait 5", "down tile_1_2");
        // The loaded level's title already counts as shown.
        Assert.Equal("level_00B", DialogboxManager.Dm.lastLevelTitle);
        Assert.True(CanvasManager.Can.overActionMenu.isDisplayed);
        // Released off the options again after the reload, the menu opens no box, because the
        // message was already seen in the saved game.
        Play("up", "wait 0.5");
        Assert.False(DialogboxManager.Dm.messageBoxIsOn);
    }

    [Fact]
    public void PanelKeysEscapeMenuAndLogs()
    {
        NewGame();
        CanvasManager can = CanvasManager.Can;
        // c opens the config panel.
        Play("key c", "wait 0.5");
        Assert.Equal(CanvasManager.PanelType.Config, can.currentPanelType);
        Assert.Equal(1f, Alpha(can, "configPanel"));
        // m switches to the map panel.
        Play("key m", "wait 0.5");
        Assert.Equal(1f, Alpha(can, "mapPanel"));
        // m, c and then escape: escape closes the open panel, and the game is not paused.
        Play("key m", "key c", "key escape", "wait 0.5");
        Assert.Equal(CanvasManager.PanelType.None, can.currentPanelType);
        Assert.False(GameManager.Gm.gameIsPaused);

        // With no panel open, escape pauses the game and shows the menu.
        Play("key escape", "wait 0.7");
        Assert.True(GameManager.Gm.gameIsPaused);
        Assert.Equal(1f, Alpha(can, "menuPanel"));
        Assert.Equal(1f, Alpha(GameManager.Gm, "pauseActiveAlert"));
        Play("click Help");
        Assert.True(can.helpBoard.activeSelf);
        // The first escape closes only the help board; the second resumes the game.
        Play("key escape");
        Assert.False(can.helpBoard.activeSelf);
        Assert.Equal(CanvasManager.PanelType.Menu, can.currentPanelType);
        Play("key escape", "wait 0.5");
        Assert.False(GameManager.Gm.gameIsPaused);
        Assert.Equal(0f, Alpha(GameManager.Gm, "pauseActiveAlert"));

        // l toggles the logs box. Its text starts with the controls and ends with the last logged
        // line.
        Play("key l", "wait 0.5");
        Assert.Equal(1f, DialogboxManager.Dm.logsCanvasGroup.alpha);
        Assert.StartsWith(".controls", Shown("logsboxText"));
        Assert.EndsWith(".... connection /.\n", Shown("logsboxText"));
        Play("key l", "wait 0.5");
        Assert.Equal(0f, DialogboxManager.Dm.logsCanvasGroup.alpha);

        // Restart from the menu reloads the level, and its messages are skipped again.
        Play("key escape", "click Restart", "wait 5");
        SkipMessages();
        Assert.False(GameManager.Gm.gameIsPaused);
        // Exit returns to the landing scene.
        Assert.Contains("scenes: landing", Play("key escape", "click Exit", "wait 1", "look"));
        // Load, and then Quit from the menu, ends the session.
        Play("click Load", "wait 5", "key escape", "click Quit");
        Assert.True(session.Ended);
    }

    // A free slot shows an empty card; a companion's empty slots blink while a plugin waits to be fitted.
    [Fact]
    public void TeamCardsEmptySlotsAndBlinkingAddButtons()
    {
        NewGame();
        // The container whose children are the team cards, in order.
        Transform cards = (Transform)Wire.Get(CanvasManager.Can, "teamCardsCont");
        // Maps each child to its number label and unit name, or to "empty" when it has no
        // TeamUnitCard.
        string[] Cards() { return cards.Cast<Transform>().Select(t => t.GetComponent<TeamUnitCard>() is TeamUnitCard c ? ((TMPro.TMP_Text)Wire.Get(c, "numLabel")).text + " " + c.unit.name : "empty").ToArray(); }
        // Walking onto tile_1_2 gives the team its one companion slot.
        Walk("tile_1_2");
        Assert.Equal(new[] { "1 unit_node", "empty" }, Cards());
        Walk("tile_1_1");
        // Converting the errand on tile_3_1 fills that slot with card 2.
        Act("tile_3_1", "Convert");
        Assert.Equal(new[] { "1 unit_node", "2 unit_errand_A1" }, Cards());
        Assert.False(On("TeamCards/#0/Slot0") || On("TeamCards/#1/Slot0/AddButton"));
        // The attack plugin lies on tile_2_1; once it is collected, the companion's empty slots
        // offer it.
        Walk("tile_2_1");
        CanvasGroup add = Session.Find("TeamCards/#1/Slot1/AddButton").GetComponent<CanvasGroup>();
        float min = 1f;
        // Samples the alpha every 0.1 s for 1.2 s; a dip below 0.5 shows that the button blinks.
        for (int i = 0; i < 12; i++) { Play("wait 0.1"); min = Mathf.Min(min, add.alpha); }
        Assert.True(min < 0.5f);

        // The add button opens the config panel.
        Play("click TeamCards/#1/Slot0/AddButton", "wait 0.5");
        Assert.Equal(1f, Alpha(CanvasManager.Can, "configPanel"));
        // Fits the first listed plugin. Slot0 turns active, and with no plugin left waiting,
        // Slot1's add button goes.
        Play("enter PluginPlaceHolder(Clone)", "click PluginPlaceHolder(Clone)/PluginToAssignCont/#0", "wait 0.3");
        Assert.True(On("TeamCards/#1/Slot0/activeLabel"));
        Assert.False(On("TeamCards/#1/Slot1/AddButton"));
    }

    [Fact]
    public void PluginConfigFitsRemovesAndListsCompanions()
    {
        Companion();
        // c opens the config panel, and hovering the placeholder lists the plugins that can be
        // fitted; entry #1 is protect.
        Play("key c", "enter PluginPlaceHolder(Clone)", "wait 0.5");
        Assert.Contains("clickable: PluginToAssignCont/#1 'protect'", Play("look"));
        // left and entered again while it fades out, the list takes clicks again
        Play("exit PluginPlaceHolder(Clone)", "wait 0.2", "enter PluginPlaceHolder(Clone)", "wait 0.5");
        CanvasGroup list = Session.Find("PluginPlaceHolder(Clone)/PluginToAssignCont").GetComponent<CanvasGroup>();
        // After the re-entry the list is fully shown and takes clicks and raycasts.
        Assert.True(list.interactable && list.blocksRaycasts && list.alpha == 1f);
        Play("enter PluginPlaceHolder(Clone)/PluginToAssignCont/#0", "wait 1");
        Assert.True(On("PluginPlaceHolder(Clone)/PluginToAssignCont/#0"));
        // Fits scout into the first slot, which raises the companion's move distance from 3 to 5.
        Play("click PluginPlaceHolder(Clone)/PluginToAssignCont/#0");
        Assert.Equal(new[] { BT.scout, BT.none }, Comp.unitDatas.pluginsActive);
        Assert.Equal(5, Comp.MoveDistance);
        // The delete confirmation stays hidden until delete is pressed.
        Assert.False(On("PluginItem(Clone)/ConfirmDelBtn"));

        // Delete and then abort: the plugin stays fitted and the delete button comes back.
        Play("enter PluginItem(Clone)", "enter PluginItem(Clone)/DelBtn", "click PluginItem(Clone)/DelBtn", "click PluginItem(Clone)/ConfirmDelBtn/AbordBtn");
        Assert.True(On("PluginItem(Clone)/DelBtn"));
        Assert.Equal(BT.scout, Comp.unitDatas.pluginsActive[0]);
        // Delete and confirm: the slot is emptied, the move distance falls back to 3, and the
        // available count reads 5.
        Play("click PluginItem(Clone)/DelBtn", "click PluginItem(Clone)/ConfirmDelBtn");
        Assert.Equal(BT.none, Comp.unitDatas.pluginsActive[0]);
        Assert.Equal(3, Comp.MoveDistance);
        Assert.Equal(5, TeamManager.Tm.GetAvailableCollectedItem());

        // a plugin's entry lists the companions with a free slot, not the node
        UIPluginForAssign[] List() { return Session.Find("PluginForAssignCont(Clone)/PluginForAssignList").GetComponentsInChildren<UIPluginForAssign>(); }
        // Opening a plugin's entry lists only the errand, since the node is never offered.
        Play("click PluginForAssignCont(Clone)");
        Assert.Equal("errand", Assert.Single(List()).UnitItem.unitDatas.unitName);
        // Opens the list and picks the errand twice, filling its two slots with scout and then
        // protect.
        for (int i = 0; i < 2; i++) Play("click PluginForAssignCont(Clone)", "click PluginForAssignCont(Clone)/PluginForAssignList/#0", "wait 0.1");
        Assert.Equal(new[] { BT.scout, BT.protect }, Comp.unitDatas.pluginsActive);
        Play("click PluginForAssignCont(Clone)");
        // With both slots full, no unit is listed.
        Assert.Empty(List());
    }

    // The grid blinks while charging (the message box up or not) and stops when the node leaves; the grids follow
    // the energy, its maximum and the cells.
    [Fact]
    public void ResourceGridsFollowEnergyAndCellsAndBlinkWhileCharging()
    {
        NewGame();
        UIRessourcesAmount hud = CanvasManager.Can.uiRessourcesAmount;
        UIRessourcesStats stats = CanvasManager.Can.uiRessourcesStats;
        // Counts the children of a named GameObject field, which are the cells drawn in that grid.
        int N(object o, string f) { return ((GameObject)Wire.Get(o, f)).transform.childCount; }
        CanvasGroup cur = (CanvasGroup)Wire.Get(hud, "eGridCurCanvas");
        foreach (string t in new[] { "tile_0_1", "tile_1_1", "tile_0_1", "tile_1_1" }) Walk(t);
        // Move onto the resource point; its box comes up and charging starts.
        Play("down tile_2_2", "enter Option_Move", "up", "wait 2.5");
        float min = 1f;
        // Samples the current-energy grid for 1 s while the box is still up; a dip below 0.5 means
        // it blinks.
        for (int i = 0; i < 10; i++) { Play("wait 0.1"); min = Mathf.Min(min, cur.alpha); }
        Assert.True(min < 0.5f);
        SkipMessages();
        Play("wait 0.6");
        // Once the messages are closed and the node leaves the point, charging stops and the grid
        // stays at full alpha.
        Walk("tile_1_1");
        Assert.Equal(1f, cur.alpha);

        ToLevelB();
        Walk("tile_0_4");
        // After tile_0_4 in level_00B, the HUD and the stats both draw a maximum grid of 12 cells
        // and a current grid of 8, and the stats show one cell.
        Assert.Equal(new[] { 12, 8, 12, 8, 1 }, new[] { N(hud, "eGridMax"), N(hud, "eGridCur"), N(stats, "eGridMax"), N(stats, "eGridCur"), N(stats, "cGridCur") });
    }

    [Fact]
    public void CursorsForButtonsClicksAndTypedMessages()
    {
        // The space arrives while the first line is still typing.
        Play("click NewGame", "type explorer", "key enter", "wait 4", "key space");
        PointersManager pm = PointersManager.Pm;
        PointerNeutral neutral = (PointerNeutral)Wire.Get(pm, "pointerNeutral");
        Assert.Equal(PointerText.DisplayStates.Looping, pm.pointerText.currentState);
        // The icon of the pointer's moving loop; its alpha falling below 1 shows that the loop
        // animates.
        CanvasGroup icon = (CanvasGroup)Wire.Get(Wire.Get(pm.pointerText, "movingLoop"), "iconCanvasGroup");
        Play("wait 0.2");
        Assert.True(icon.alpha < 1f);
        Play("key space");
        // Once the line is complete, the text pointer switches to Waiting.
        Assert.Equal(PointerText.DisplayStates.Waiting, pm.pointerText.currentState);
        SkipMessages();
        Assert.Equal(PointerNeutral.DisplayStates.Default, neutral.currentState);

        // Hovering Resume in the pause menu gives the button pointer; the bare panel gives the
        // default one.
        Play("key escape", "wait 0.5", "enter Resume");
        Assert.Equal(PointerNeutral.DisplayStates.Button, neutral.currentState);
        Play("enter MenuPanel");
        Assert.Equal(PointerNeutral.DisplayStates.Default, neutral.currentState);
        Play("enter Help", "click Help");
        // A click sets buttonClicked and the click pointer.
        Assert.True(pm.buttonClicked);
        Assert.Equal(PointerNeutral.DisplayStates.ButtonClick, neutral.currentState);
        // Within 0.3 s both are cleared, and the pointer returns to the button state while Help is
        // still hovered.
        Play("wait 0.3");
        Assert.False(pm.buttonClicked);
        Assert.Equal(PointerNeutral.DisplayStates.Button, neutral.currentState);
    }
}
