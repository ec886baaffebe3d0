/*
 * Builds the scenes that surround play in code, handing each builder to Host.RegisterScene under
 * its scene name. Root creates the managers that other scenes read, such as RootManager.Rm.
 * Landing and both ending scenes start from MenuFrame's camera, virtual camera and canvas. They
 * then add panels and buttons wired to their manager's methods through Wire's Set, Button and
 * Slider, and close by adding an EventSystem so the UI receives input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.StandIn;
using static Wire;

// The scenes outside play: root (kept managers), landing, gameover, gameended.
public static partial class Scenes
{
    // Registration order is the build index: root 0, landing 1, GameMaster 2, level_00A 3,
    // level_00B 4, gameover 5, gameended 6.
    public static void Register()
    {
        Host.RegisterScene("root", Root);
        Host.RegisterScene("landing", Landing);
        Host.RegisterScene("GameMaster", GameMaster);
        Host.RegisterScene("level_00A", Level00A);
        Host.RegisterScene("level_00B", Level00B);
        // The two ending scenes differ only in manager type and title. Each passes its manager's
        // restart, exit and quit methods, whose target is a scene object, so Button adds them as
        // persistent listeners.
        Host.RegisterScene("gameover", () => {
            GameOverManager m = Add<GameOverManager>("GameOverManager");
            Ending(m, "node lost", m.GameRestart, m.GameExit, m.GameQuit);
        });
        Host.RegisterScene("gameended", () => {
            GameEndedManager m = Add<GameEndedManager>("GameEndedManager");
            Ending(m, "the journey ends", m.GameRestart, m.GameExit, m.GameQuit);
        });
    }

    static void Root()
    {
        // Set writes the field by reflection, so openingLevel may be private; its value must match
        // the level_00A name registered above.
        Add<RootManager>("RootManager").Set("openingLevel", "level_00A");
        Add<SaveManager>("SaveManager");
        // Art gives the manager's empty AudioSource fields and lists child objects, each with a
        // one-minute clip. This way musics, ambiances and unitSel each hold two sources, which
        // later indexing relies on.
        AudioManager am = Add<AudioManager>("AudioManager").Art();
        // Art names list children after their field plus an index (unitSel0, unitSel1). So every
        // source loops except the unit-selection ones.
        foreach (AudioSource a in am.GetComponentsInChildren<AudioSource>()) a.loop = !a.name.StartsWith("unitSel");
    }

    // A camera looking at a target, a pan camera and the canvas with its fader: the common frame
    // of the menu screens.
    static Transform MenuFrame(out Canvas canvas, out GameObject panVcam, out Transform target, out Transform cam)
    {
        // The camera sits at z -10, level with the target at height 1; the brain lets the virtual
        // camera drive it.
        cam = Add<Camera>("CameraMain", null, 0, 1, -10).transform;
        cam.gameObject.Add<Cinemachine.CinemachineBrain>();
        target = Go("CameraTarget", null, 0, 1, 0).transform;
        panVcam = Add<Cinemachine.CinemachineVirtualCamera>("PanVcam", null, 0, 1, -10).gameObject;
        // With no parent the canvas is centred on the screen, as Wire.Canvas places root canvases.
        canvas = Canvas("Canvas");
        return canvas.transform;
    }

    static void Landing()
    {
        Transform ui = MenuFrame(out Canvas canvas, out GameObject panVcam, out Transform target, out Transform cam);
        LandingManager lm = Add<LandingManager>("LandingManager");

        // The profile exists only in memory, holding a single DepthOfField setting, and the volume
        // and LandingManager share this same instance.
        PostProcessProfile profile = ScriptableObject.CreateInstance<PostProcessProfile>();
        profile.AddSettings<DepthOfField>();
        PostProcessVolume volume = Add<PostProcessVolume>("PostProcessVolume");
        volume.sharedProfile = profile;
        // AutoFocus receives the camera through its field named camTranform.
        Add<AutoFocus>("AutoFocus", null, 0, 1, 0).Set("camTranform", cam);

        CanvasGroup saveNameForm = Panel("SaveNameForm", ui);
        // The name form starts inactive and, by Panel's defaults, at alpha 0, until the NewGame
        // button's Show call activates it and makes it opaque.
        saveNameForm.gameObject.SetActive(false);
        InputField nameField = Input("SaveNameField", saveNameForm.transform);
        saveNameForm.gameObject.Add<UISaveNameForm>().Set("saveNameField", nameField)
            .Set("enterNote", Label("EnterNote", saveNameForm.transform, "press [enter]").gameObject);
        // The cancel lambda's target is a closure object rather than a scene object, so Button
        // adds it as a runtime listener.
        Button("SaveNameCancel", saveNameForm.transform, () => saveNameForm.gameObject.SetActive(false));

        // The sliders set RootManager's settings (kept from the root scene).
        CanvasGroup prefs = Panel("PrefsMenu", ui);
        // Each slider starts from the current setting and writes back through RootManager.Rm on
        // every change, within Slider's 0.1 to 3 range.
        RootManager rm = RootManager.Rm;
        Slider("MouseSensitivity", prefs.transform, rm.MouseSensitivity, v => RootManager.Rm.MouseSensitivity = v);
        Slider("KeyboardSensitivity", prefs.transform, rm.KeyboardSensitivity, v => RootManager.Rm.KeyboardSensitivity = v);
        Slider("PadSensitivity", prefs.transform, rm.PadSensitivity, v => RootManager.Rm.PadSensitivity = v);
        Button("PrefsClose", prefs.transform, lm.HidePrefsMenu);

        CanvasGroup credits = Panel("CreditsPanel", ui);
        Label("CreditsText", credits.transform, "a hex-tile tactics game");
        Button("CreditsClose", credits.transform, lm.HideCredits);

        Transform menu = Ui("MainMenu", ui, -600f).transform;
        // The menu buttons are spaced 50 units apart from y 100 down to -100; Prefs keeps Ui's
        // default 0. NewGame adds three actions: GameNew and InitNewGameField as persistent
        // listeners, and the Show lambda as a runtime one.
        Button("NewGame", menu, lm.GameNew, () => Show(saveNameForm), lm.InitNewGameField).transform.localPosition = new Vector3(0, 100, 0);
        Button("Load", menu, lm.GameLoad).transform.localPosition = new Vector3(0, 50, 0);
        Button("Prefs", menu, lm.DisplayPrefsMenu);
        Button("Credits", menu, lm.DisplayCredits).transform.localPosition = new Vector3(0, -50, 0);
        Button("Quit", menu, lm.GameQuit).transform.localPosition = new Vector3(0, -100, 0);

        // Created last, the fader is the canvas's final child, so it draws over the other panels;
        // it starts opaque and blocking input.
        CanvasGroup fader = Panel("Fader", ui, 1f, true);
        // Field names are checked only at run time, and a misspelling throws MissingFieldException
        // from Wire.Field. If landingScreenMode is an enum, Set parses "START" into it.
        lm.Set("landingVolume", volume).Set("processProfile", profile)
            .Set("cameraTransform", cam).Set("cameraTargetTransform", target)
            .Set("mainCanvas", canvas).Set("mainCanvasScaler", canvas.GetComponent<CanvasScaler>())
            .Set("newGameInputField", nameField).Set("panVcam", panVcam)
            .Set("landingScreenMode", "START");
        // These fields are assigned directly rather than through Set, so the code only compiles
        // while they are accessible on LandingManager.
        lm.faderCanvasGroup = fader;
        lm.saveNameForm = saveNameForm;
        lm.prefsMenu = prefs;
        lm.credits = credits;
        lm.uiStarted = true;
        EventSystemObject();
    }

    static void Ending(MonoBehaviour m, string title, UnityAction restart, UnityAction exit, UnityAction quit)
    {
        // The fields are set by name on the runtime type of m. Each ending manager passed in must
        // therefore declare mainCanvas, mainCanvasScaler, panVcam and uiStarted.
        Transform ui = MenuFrame(out Canvas canvas, out GameObject panVcam, out Transform target, out Transform cam);
        m.Set("mainCanvas", canvas).Set("mainCanvasScaler", canvas.GetComponent<CanvasScaler>())
            .Set("panVcam", panVcam).Set("uiStarted", true);
        Label("Title", ui, title);
        Transform menu = Ui("Menu", ui, -600f).transform;
        // Restart, Exit and Quit sit at y 50, 0 and -50 inside the menu, which is shifted 600
        // units left of centre.
        Button("Restart", menu, restart).transform.localPosition = new Vector3(0, 50, 0);
        Button("Exit", menu, exit);
        Button("Quit", menu, quit).transform.localPosition = new Vector3(0, -50, 0);
        EventSystemObject();
    }

    static UnityEngine.EventSystems.EventSystem EventSystemObject()
    {
        return Add<UnityEngine.EventSystems.EventSystem>("EventSystem");
    }
}
