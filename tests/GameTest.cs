using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using BT = ItemBlueprint.BlueprintType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game through the example's host, one fresh save folder a test.
public abstract class GameTest : IDisposable
{
    protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
    protected Session session;

    protected GameTest() { session = new Session(saveDir); }

    protected static Tile T(string id) { return MapManager.Map.mapTiles.Find(t => t.name == id); }
    protected static Item I(string id) { return GameManager.Gm.itemList[id]; }
    // A unit of the team, in the level or not, else one of the level.
    protected static Unit U(string id) { return TeamManager.Tm.unitDictPlayer.GetValueOrDefault(id) ?? UnitsManager.Um.unitListGlobal.GetValueOrDefault(id); }
    protected static Unit Node { get { return U("unit_node"); } }
    // The errand vessel of level_00A, bound by Companion().
    protected static Unit Comp { get { return U("unit_errand_A1"); } }
    protected static Unit Sentry { get { return U("unit_sentry_A1"); } }

    // The message was shown or waits to be.
    protected static bool Said(string id)
    {
        string m = ((Dictionary<string, DialogMessage>)Wire.Get(DialogboxManager.Dm, "messageList"))[id].message;
        return DialogboxManager.Dm.currentLogs.Contains(m) || DialogboxManager.Dm.messageStack.Exists(d => d.message == m);
    }

    // Runs the lines and returns what they print.
    protected string Play(params string[] lines)
    {
        StringBuilder s = new StringBuilder();
        foreach (string line in lines) s.Append(session.Run(line));
        return s.ToString();
    }

    // The program started again on the same save folder.
    protected void Restart() { session = new Session(saveDir); }

    // New game named "explorer" in the opening level, the intro messages read through.
    protected void NewGame()
    {
        Play("click NewGame", "type explorer", "key enter", "wait 4");
        SkipMessages();
        Play("wait 2");
    }

    // Reads every message box through, returning the screens they showed.
    protected string SkipMessages()
    {
        StringBuilder s = new StringBuilder();
        for (int i = 0; i < 60 && DialogboxManager.Dm.messageBoxIsOn; i++) s.Append(Play("look", "key space", "wait 0.2"));
        return s.ToString();
    }

    // The unit (if named) selected by its tile, the option chosen on the tile in the over action menu; returns the
    // screen after the wait and the messages, which are read through, and lets the down time pass.
    protected string Act(string tile, string option, string unit = null, float wait = 2.5f)
    {
        if (unit != null) Play("click " + U(unit).Tile.name);
        string s = Play("down " + tile, "enter Option_" + option, "up", "wait " + wait, "look") + SkipMessages();
        Play("wait 0.7");
        return s;
    }

    protected string Walk(string tile, string unit = null) { return Act(tile, "Move", unit); }

    // A new game played up to a companion: the node picks up the convert upgrade and the five plugins around
    // tile_1_4 (the attack plugin too when asked), binds the errand vessel and fits it through the config panel.
    protected void Companion(params BT[] plugins)
    {
        NewGame();
        Walk("tile_1_4");
        Walk("tile_1_1");
        if (Array.IndexOf(plugins, BT.attack) >= 0) Walk("tile_2_1");
        Act("tile_3_1", "Convert");
        foreach (BT p in plugins) Fit(p);
    }

    // The plugin fitted, through the config panel, to the first companion with a free slot.
    protected void Fit(BT p)
    {
        string entry = "ConfigPluginsCont/#" + TeamManager.Tm.teamDatas.collectedPlugins.FindAll(c => string.IsNullOrEmpty(c.unitId)).FindIndex(c => c.type == p);
        Play("key c", "wait 0.5", "click " + entry, "click " + entry + "/PluginForAssignList/#0", "key escape", "wait 0.5");
    }

    // The node alone from the west of level_00A to level_00B: the key, the movetile upgrade (and the decoy plugin),
    // the cell, the door and the portal.
    protected void ToLevelB()
    {
        foreach (string t in new[] { "tile_2_2", "tile_3_3", "tile_4_2", "tile_6_2", "tile_9_1" }) Walk(t);
        Play("wait 6");
        SkipMessages();
        Play("wait 1");
    }

    // The end screen (game over or game ended) plays its music and its pan camera follows the mouse.
    protected void EndScreenFollowsTheMouse<TManager>() where TManager : MonoBehaviour
    {
        Assert.True(((AudioSource)Wire.Get(AudioManager.Am, "gameOverMusic")).isPlaying);
        Transform pan = ((GameObject)Wire.Get(Session.Find(typeof(TManager).Name).GetComponent<TManager>(), "panVcam")).transform;
        Play("enter Restart", "wait 0.5");
        Vector3 from = pan.position;
        float mouseY = Mouse.current.position.ReadValue().y;
        Play("enter Quit", "wait 0.5");
        Assert.Equal(Math.Sign(Mouse.current.position.ReadValue().y - mouseY), Math.Sign(pan.position.y - from.y));
        Assert.NotEqual(from, pan.position);
    }

    public void Dispose()
    {
        if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
    }
}
