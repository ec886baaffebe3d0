/*
 * Session turns text lines into simulated input and steps the game in fixed frames of 1/30 s. The
 * constructor prepares the save folder, resets Host, centres the mouse, registers the scenes,
 * loads "root" and runs three frames before any line is read. Run splits a line into a command and
 * its argument, and Do dispatches on the command; most commands run one frame so the game reacts
 * before the next line. The fields pressed and over carry the pointer state between lines, so "up"
 * and "exit" act on what earlier lines pressed or entered. An exception from a handler comes back
 * as text rather than ending the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;

// One game run driven by input lines (wait, key, type, click, down, up, enter, exit, slide, drag, look);
// Run returns the text the line prints.
public class Session
{
    /// <summary>
    /// Sets the step for every frame and the seconds-to-frames conversion in "wait": wait 1 gives 1
    /// / (1/30) = 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    /// <summary>
    /// pressed is the object of the last "down" and is cleared by "up"; over is the object PointAt
    /// last pointed at. Both go into every PointerEventData that Send builds.
    /// </summary>
    GameObject pressed, over;

    /// <summary>
    /// Program stops reading lines once this turns true.
    /// </summary>
    public bool Ended { get { return Host.QuitRequested; } }

    public Session(string saveDir)
    {
        Directory.CreateDirectory(saveDir);
        Host.Reset();
        // The folder is created before its full path is taken, so a relative folder resolves
        // against the current working directory.
        Host.PersistentDataPath = Path.GetFullPath(saveDir);
        Devices.SetMousePosition(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Scenes.Register();
        Host.LoadFirstScene("root");
        // Three frames run before the first line, so the first scene's start-up code has run by
        // then.
        Frames(3);
    }

    public void Frames(int n)
    {
        // The loop stops early once quit is requested, so no frame follows a quit; n of zero or
        // less runs none.
        for (int i = 0; i < n && !Host.QuitRequested; i++) Host.Frame(FrameTime);
    }

    public string Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with "#" print nothing and run no frame.
        if (line.Length == 0 || line.StartsWith("#")) return "";
        // The split is at the first space only: "slide Music Volume 0.5" gives cmd "slide" and arg
        // "Music Volume 0.5".
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        try
        {
            return Do(line, cmd, arg);
        }
        catch (Exception e)
        {
            // As Unity logs an exception thrown by a handler and goes on.
            Exception inner = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            // The result is the exception type, its message and the first stack line only, ending
            // in a newline so the next output starts on its own line.
            return inner.GetType().Name + ": " + inner.Message + "\n" + (inner.StackTrace ?? "").Split('\n')[0].Trim() + "\n";
        }
    }

    string Do(string line, string cmd, string arg)
    {
        GameObject go = null;
        // These four commands name an object, so it is resolved before the switch; an unknown name
        // returns a message and runs no frame.
        if (cmd == "click" || cmd == "down" || cmd == "enter" || cmd == "exit")
        {
            go = Find(arg);
            if (go == null) return "no object named '" + arg + "'\n";
        }
        switch (cmd)
        {
            case "wait":
                // The frame count is rounded and held to at least 1: wait 0.01 gives 0.3, which
                // rounds to 0 and is raised to 1.
                Frames(Math.Max(1, (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime)));
                return "";
            case "key":
                Devices.PressKey(arg);
                Frames(1);
                return "";
            case "type":
                // When no input field takes the text, the message comes back and no frame runs.
                if (!Devices.TypeText(arg)) return "no input field has the focus\n";
                Frames(1);
                return "";
            case "click":
                // A click moves the pointer, presses the left button on the device and sends the
                // click event directly, then runs a single frame.
                PointAt(go);
                Devices.PressKey("leftButton");
                Send(go, ExecuteEvents.pointerClickHandler);
                Frames(1);
                return "";
            case "down":
                PointAt(go);
                // The press is recorded so a later "up" reaches this object even after the pointer
                // has moved to another one.
                pressed = go;
                Devices.SetMouseButton("leftButton", true);
                Send(go, ExecuteEvents.pointerDownHandler);
                Frames(1);
                return "";
            case "up":
                // As Unity: the release goes to the object that got the press.
                GameObject target = pressed != null ? pressed : over;
                Devices.SetMouseButton("leftButton", false);
                if (target != null) Send(target, ExecuteEvents.pointerUpHandler);
                pressed = null;
                Frames(1);
                return "";
            case "enter":
                Hover(go);
                Frames(1);
                return "";
            case "exit":
                // Exiting the hovered object goes through Hover(null), which exits up its
                // hierarchy and clears over; any other object gets a single exit event, bubbled up
                // by Send.
                if (over == go) Hover(null); else Send(go, ExecuteEvents.pointerExitHandler);
                Frames(1);
                return "";
            case "slide":
                // The object name may hold spaces, so the value follows the last space; with no
                // space at all the whole argument is reported as the name.
                int cut = arg.LastIndexOf(' ');
                GameObject sgo = cut < 0 ? null : Find(arg.Substring(0, cut));
                Slider slider = sgo != null ? sgo.GetComponent<Slider>() : null;
                if (slider == null) return "no slider named '" + (cut < 0 ? arg : arg.Substring(0, cut)) + "'\n";
                // The value is set on the slider directly, with no pointer events.
                slider.value = float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture);
                Frames(1);
                return "";
            case "drag":
                // Holds the right button with a delta for one frame, then releases it for a second
                // frame; fewer than two numbers throw, and Run turns that into text.
                string[] d = arg.Split(' ');
                Devices.SetMouseButton("rightButton", true);
                Devices.SetMouseDelta(new Vector2(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture)));
                Frames(1);
                Devices.SetMouseButton("rightButton", false);
                Frames(1);
                return "";
            case "look":
                // "look" only reads the state and runs no frame.
                return Look.Screen();
            default:
                return "unknown line '" + line + "' (wait S, key K, type TEXT, click/down/enter/exit NAME, up, slide NAME V, drag DX DY, look)\n";
        }
    }

    // The pointer onto the object; onto its place on the screen when it is a UI object.
    void PointAt(GameObject go)
    {
        over = go;
        // Only UI objects move the mouse, to their transform position; other objects are just
        // marked as under the pointer.
        if (go != null && go.transform is RectTransform) Devices.SetMousePosition(go.transform.position);
        Devices.SetPointerOver(go);
    }

    // As Unity's event system: exit to the objects the pointer left, enter to those it reached, up to their common parent.
    void Hover(GameObject go)
    {
        // over is read before PointAt replaces it. From old A/B/C to new A/B/D, exit goes to C
        // only (B holds D) and enter goes to D only; each goes to that object alone, without
        // bubbling.
        GameObject old = over;
        PointAt(go);
        for (Transform t = old != null ? old.transform : null; t != null && !Holds(t, go); t = t.parent) Send(t.gameObject, ExecuteEvents.pointerExitHandler, false);
        for (Transform t = go != null ? go.transform : null; t != null && !Holds(t, old); t = t.parent) Send(t.gameObject, ExecuteEvents.pointerEnterHandler, false);
    }

    static bool Holds(Transform t, GameObject go)
    {
        // True when t is go itself or one of its ancestors; a null go gives false, so Hover(null)
        // exits every ancestor of the old object.
        for (Transform p = go != null ? go.transform : null; p != null; p = p.parent) if (p == t) return true;
        return false;
    }

    // As Unity's event system: the nearest object up the hierarchy with a handler gets the event (or the object alone).
    void Send<T>(GameObject go, ExecuteEvents.EventFunction<T> f, bool up = true) where T : class, IEventSystemHandler
    {
        // The event carries the current mouse position and the pressed and hovered objects, so
        // handlers see the same state the fields hold.
        PointerEventData e = new PointerEventData(EventSystem.current)
        {
            button = PointerEventData.InputButton.Left,
            position = Mouse.current.position.ReadValue(),
            pointerEnter = over,
            pointerPress = pressed
        };
        // ExecuteHierarchy walks up to the first object with a handler; Execute tries only the
        // object given.
        if (up) ExecuteEvents.ExecuteHierarchy(go, e, f); else ExecuteEvents.Execute(go, e, f);
    }

    // An object by name, or by a path of names or child indexes ("TeamCards/#0/Slot0/AddButton").
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        // The first part is looked up by Host.FindAny; each later part is searched only among the
        // direct children of the previous result.
        GameObject go = Host.FindAny(parts[0]);
        for (int i = 1; i < parts.Length && go != null; i++)
        {
            Transform c = null;
            // "#k" is read as a child index only when k is in range; "#9" on a node with three
            // children falls through and is matched as a name.
            int index = parts[i].StartsWith("#") && int.TryParse(parts[i].Substring(1), out int k) ? k : -1;
            if (index >= 0 && index < go.transform.childCount) c = go.transform.GetChild(index);
            else foreach (Transform t in go.transform) if (t.name == parts[i]) { c = t; break; }
            // A missing part yields null, which ends the loop and makes the whole lookup null.
            go = c != null ? c.gameObject : null;
        }
        return go;
    }
}
