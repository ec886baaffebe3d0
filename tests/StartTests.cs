/*
 * Runs the game from its landing scene and checks the fader, the mouse-driven camera, the new-game
 * naming flow and intro logs, the game-over buttons, preferences kept across a restart, and
 * credits, load, exit and quit. Each test drives input through Play strings and reads the "look"
 * output or manager fields; several end by checking that the session has ended.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartReachesLandingWithItsMusic()
    {
        Assert.Contains("scenes: landing", Play("wait 1", "look"));
        // The landing counts as having music when at least one audio source under the audio
        // manager is playing.
        Assert.Contains(AudioManager.Am.GetComponentsInChildren<UnityEngine.AudioSource>(), a => a.isPlaying);
    }

    [Fact]
    public void LandingFadesInAndItsCameraFollowsTheMouse()
    {
        LandingManager lm = LandingManager.Lm;
        // The fader starts opaque and blocks clicks; it is half faded after 1 s and fully clear,
        // letting clicks through, after 2.2 s.
        Assert.True(lm.faderCanvasGroup.alpha > 0.9f && lm.faderCanvasGroup.blocksRaycasts);
        Play("wait 1");
        Assert.InRange(lm.faderCanvasGroup.alpha, 0.3f, 0.7f);
        Play("wait 1.2");
        Assert.Equal(0f, lm.faderCanvasGroup.alpha);
        Assert.False(lm.faderCanvasGroup.blocksRaycasts);

        Transform pan = ((GameObject)Wire.Get(lm, "panVcam")).transform;
        Vector3 home = pan.position;
        // Hovering Quit moves the mouse more than 10 pixels off centre, and the pan camera must
        // shift the same way on both axes.
        Play("enter Quit", "wait 0.5");
        Vector2 mouse = Mouse.current.position.ReadValue() - new Vector2(Screen.width / 2f, Screen.height / 2f);
        Assert.True(mouse.magnitude > 10f);
        Assert.Equal(System.Math.Sign(mouse.x), System.Math.Sign(pan.position.x - home.x));
        Assert.Equal(System.Math.Sign(mouse.y), System.Math.Sign(pan.position.y - home.y));
        Transform cam = (Transform)Wire.Get(lm, "cameraTransform"), target = (Transform)Wire.Get(lm, "cameraTargetTransform");
        Assert.Equal(pan.position, cam.position);
        ((PostProcessVolume)Wire.Get(lm, "landingVolume")).profile.TryGetSettings(out DepthOfField dof);
        // Depth-of-field focus tracks the camera-to-target distance, checked to 3 decimals.
        Assert.Equal(Vector3.Distance(cam.position, target.position), dof.focusDistance.value, 3);
    }

    [Fact]
    public void NewGameNamesTheSaveAndPlaysTheIntro()
    {
        Assert.Contains("focus: SaveNameField ''", Play("click NewGame", "look"));
        // Before any name is given, the save data already holds a single unit, the node.
        Assert.Equal("unit_node", Assert.Single(SaveManager.Sm.saveGameData.teamDatas.unitsDatas).unitId);
        GameObject note = Session.Find("EnterNote");
        Assert.False(note.activeSelf);
        TextWriter stdout = Console.Out;
        StringWriter log = new StringWriter();
        // Console output is captured to check the empty-field message; finally puts the old writer
        // back even if Play throws.
        Console.SetOut(log);
        try { Play("key enter", "wait 1"); } finally { Console.SetOut(stdout); }
        Assert.Contains("textfield is empty", log.ToString());
        // Enter with an empty name keeps the game on the landing screen.
        Assert.Contains("scenes: landing", Play("look"));

        Play("click SaveNameField", "type explorer");
        Assert.True(note.activeSelf);
        Play("key enter", "wait 4");
        Assert.Contains("scenes: GameMaster, level_00A", Play("look"));
        Assert.Equal("explorer", SaveManager.Sm.saveGameData.saveName);
        Assert.Contains("\"explorer\"", File.ReadAllText(Path.Combine(saveDir, "savegame.json")));
        SkipMessages();
        List<string> logs = DialogboxManager.Dm.currentLogs;
        // The intro writes five log lines, checked in order.
        Assert.Equal(5, logs.Count);
        Assert.StartsWith("... connection", logs[0]);
        Assert.Contains("instantiating explorer vessel", logs[1]);
        Assert.StartsWith("memory", logs[2]);
        Assert.StartsWith("objective", logs[3]);
        Assert.StartsWith("controls", logs[4]);
    }

    // The lone node walks into the sentry's view beyond the door: a hit each down time (3 s) until game over.
    // The game-over scene's Restart takes the save up again, Exit goes to the landing screen, Quit ends the program.
    [Fact]
    public void TheSentryShootsTheLoneNodeEachDownTimeUntilGameOver()
    {
        NewGame();
        // Loses the level once per button; Restart and Exit lead back into the level for the next
        // round, and Quit breaks out.
        foreach (string button in new[] { "Restart", "Exit", "Quit" })
        {
            foreach (string t in new[] { "tile_2_2", "tile_3_3", "tile_4_2" }) Walk(t);
            Play("down tile_7_3", "enter Option_Move", "up", "wait 0.9");
            // Each round is 0.6 + 2.4 = 3 s, one down time, and the hit is expected within the
            // first 0.6 s. The final hit, at 1 point, ends the game, so it is not checked here.
            for (int hp = 3; hp > 0; hp--)
            {
                Assert.Equal(hp, Node.unitDatas.structureCur);
                Play("wait 0.6");
                if (hp > 1) Assert.True(Node.unitDatas.structureCur == hp - 1 && Said("302"));
                Play("wait 2.4");
            }
            Assert.Contains("scenes: gameover", Play("look"));
            EndScreenFollowsTheMouse<GameOverManager>();
            Assert.False(((AudioSource)Wire.Get(AudioManager.Am, "textPrompt")).isPlaying);

            string s = Play("click " + button, "wait 2", "look");
            if (button == "Quit") break;
            Assert.Contains(button == "Restart" ? "scenes: GameMaster, level_00A" : "scenes: landing", s);
            // Exit lands on the landing screen, so Load is clicked to re-enter the level.
            if (button == "Exit") Play("click Load");
            Play("wait 3");
            SkipMessages();
            Play("wait 2");
        }
        Assert.True(session.Ended);
    }

    [Fact]
    public void PreferencesAreKeptForTheNextStart()
    {
        Assert.Contains("landing: PrefsMenu", Play("wait 2", "click Prefs", "wait 1", "look"));
        Play("slide MouseSensitivity 0.5", "slide KeyboardSensitivity 2.5", "slide PadSensitivity 2", "click PrefsClose", "wait 1");
        Assert.DoesNotContain("PrefsMenu", Play("look"));
        Assert.Equal(2.5f, RootManager.Rm.KeyboardSensitivity);
        // After the restart the slider values read back are the ones set before it.
        Restart();
        Assert.Contains("KeyboardSensitivity 2.5", Play("wait 1", "look"));
        Assert.Equal(0.5f, RootManager.Rm.MouseSensitivity);
        Assert.Equal(2.5f, RootManager.Rm.KeyboardSensitivity);
        Assert.Equal(2f, RootManager.Rm.PadSensitivity);
    }

    [Fact]
    public void CreditsAndQuitAndExit()
    {
        Assert.Contains("landing: CreditsPanel", Play("wait 2", "click Credits", "wait 1", "look"));
        Assert.DoesNotContain("CreditsPanel", Play("click CreditsClose", "wait 1", "look"));
        // Load on a fresh save starts the opening level with the node
        Assert.Contains("scenes: GameMaster, level_00A", Play("click Load", "wait 4", "look"));
        Assert.Equal("unit_node", GameManager.Gm.selectedUnit.unitDatas.unitId);
        SkipMessages();
        // Escape opens the in-game menu, whose Exit returns to the landing screen.
        Assert.Contains("scenes: landing", Play("key escape", "wait 1", "click Exit", "wait 1", "look"));
        Play("click Quit");
        Assert.True(session.Ended);
    }
}
