/*
 * Look.Screen builds a multi-line text report of the current state: loaded scenes, the landing
 * menu, focus, sliders, clickable objects, audio, faders and cursor, and, when the GameMaster
 * scene is loaded, the play state. Each section is appended only when its manager or object
 * exists, so the report shrinks to what is loaded. Private fields of the managers are read by name
 * through Wire.Get. Clickable objects are listed with the path Session.Find resolves, so a listed
 * path can be used as the name in a "click" line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.StandIn;

// The `look` line: what the screen shows, read from the scene objects and the game's managers.
public static class Look
{
    public static string Screen()
    {
        StringBuilder s = new StringBuilder();
        List<string> scenes = new List<string>();
        // Scene names are listed in load order.
        for (int i = 0; i < SceneManager.sceneCount; i++) scenes.Add(SceneManager.GetSceneAt(i).name);
        s.Append("scenes: ").Append(string.Join(", ", scenes)).Append('\n');

        LandingManager lm = LandingManager.Lm;
        // Each form counts as open when active and above half alpha; with none open the line reads
        // "menu".
        if (lm != null && scenes.Contains("landing"))
        {
            IEnumerable<string> open = new[] { lm.saveNameForm, lm.prefsMenu, lm.credits }
                .Where(g => g.gameObject.activeInHierarchy && g.alpha > 0.5f).Select(g => g.name);
            s.Append("landing: ").Append(open.Any() ? string.Join(" ", open) : "menu").Append('\n');
        }
        // The focused object's name is shown, with its text quoted when it is an input field.
        GameObject sel = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        if (sel != null)
        {
            InputField f = sel.GetComponent<InputField>();
            s.Append("focus: ").Append(sel.name).Append(f != null ? " '" + f.text + "'" : "").Append('\n');
        }
        // Values print with at most two decimals: 0.333 gives "0.33" and 1 gives "1".
        IEnumerable<Slider> sliders = Host.AllObjects().Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Slider>()).Where(o => o != null);
        if (sliders.Any()) s.Append("sliders: ").Append(string.Join(", ", sliders.Select(o => o.name + " " + o.value.ToString("0.##")))).Append('\n');
        // An object is listed when it is active, no CanvasGroup above it is under half alpha, and
        // a component handles clicks; TileInteract handlers are left out of the list.
        foreach (GameObject o in Host.AllObjects().Where(o => o.activeInHierarchy && Shown(o)
            && o.GetComponents<Component>().Any(c => c is IPointerClickHandler && !(c is TileInteract))))
            s.Append("clickable: ").Append(Path(o.transform)).Append(Caption(o)).Append('\n');

        AudioManager am = AudioManager.Am;
        if (am != null)
        {
            // Each playing music or ambiance source adds its name after "audio:".
            s.Append("audio:").Append(Playing(am, "curMusic")).Append(Playing(am, "curAmbiance"));
            foreach (MonoBehaviour m in new MonoBehaviour[] { MasterManager.Mm, CanvasManager.Can, LandingManager.Lm }.Where(m => m != null))
            {
                // CanvasManager keeps its fader in a different field name than the other two
                // managers; a fader is listed while active with any alpha above zero.
                CanvasGroup g = (CanvasGroup)Wire.Get(m, m is CanvasManager ? "screenFader" : "faderCanvasGroup");
                if (g.gameObject.activeInHierarchy && g.alpha > 0) s.Append(", fader ").Append(g.name).Append(' ').Append(g.alpha.ToString("0.##"));
            }
            PointersManager pm = PointersManager.Pm;
            // The cursor part shows the current cursor type and the states of the neutral and text
            // pointers.
            if (pm != null) s.Append(", cursor ").Append(pm.currentCursorType).Append(" (neutral ")
                .Append(((PointerNeutral)Wire.Get(pm, "pointerNeutral")).currentState).Append(", text ").Append(pm.pointerText.currentState).Append(')');
            s.Append('\n');
        }
        // The play state is added only when GameManager exists and the GameMaster scene is loaded.
        if (GameManager.Gm != null && scenes.Contains("GameMaster")) Game(s);
        return s.ToString();
    }

    // The shortest name path Session.Find resolves to this object ("#i" for the i-th child).
    static string Path(Transform t)
    {
        // The recursion stops at a root or at an object its name alone finds. Otherwise the
        // parent's path gets the name if unique among siblings, else "#index": two children named
        // "Slot" under "Card" give "Card/#1".
        if (Session.Find(t.name) == t.gameObject || t.parent == null) return t.name;
        int same = 0;
        foreach (Transform c in t.parent) if (c.name == t.name) same++;
        return Path(t.parent) + "/" + (same == 1 ? t.name : "#" + t.GetSiblingIndex());
    }

    static string Caption(GameObject o)
    {
        // A non-empty legacy Text wins over a TMP text; the caption is left out when empty or
        // equal to the object's name.
        Text t = o.GetComponentInChildren<Text>();
        TMPro.TMP_Text m = o.GetComponentInChildren<TMPro.TMP_Text>();
        string c = t != null && t.text != "" ? t.text : m != null ? m.text : "";
        // Newlines become " / " so each entry stays on one line.
        return c == "" || c == o.name ? "" : " '" + c.Replace("\n", " / ") + "'";
    }

    // A button counts as shown when no CanvasGroup above it is faded out.
    static bool Shown(GameObject go)
    {
        // The object itself and every ancestor are checked, so one group under 0.5 alpha anywhere
        // up the chain hides it.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.alpha < 0.5f) return false;
        }
        return true;
    }

    static string Text(object owner, string field)
    {
        // Reads a field by name and takes its text from either text component type; any other
        // value yields an empty string.
        object t = Wire.Get(owner, field);
        return (t is Text x ? x.text : t is TMPro.TMP_Text m ? m.text : "").Replace("\n", " / ");
    }

    static string Playing(AudioManager am, string field)
    {
        // Gives a leading space and the source name only while it plays, so the results can be
        // appended one after another.
        AudioSource a = (AudioSource)Wire.Get(am, field);
        return a != null && a.isPlaying ? " " + a.name : "";
    }

    // UpdateVisibility puts what is out of view on layers 29 to 31.
    static string Hidden(Component c)
    {
        // Layers 29 to 31 are the only ones above 28.
        return c.gameObject.layer > 28 ? " hidden" : "";
    }

    static string Where(Tile t)
    {
        // Coordinates print with up to two decimals: a tile at x 4.5, y 0, z 4.5 gives "tile_3_2
        // (4.5,0,4.5)".
        return t == null ? "-" : t.tileDatas.tileId + " (" + t.tileDatas.X.ToString("0.##") + "," + t.tileDatas.Y.ToString("0.##") + "," + t.tileDatas.Z.ToString("0.##") + ")";
    }

    static void Game(StringBuilder s)
    {
        GameManager gm = GameManager.Gm;
        DialogboxManager dm = DialogboxManager.Dm;
        // The panel line also notes when the help board is active.
        if (CanvasManager.Can != null) s.Append("panel: ").Append(CanvasManager.Can.currentPanelType).Append(CanvasManager.Can.helpBoard.activeSelf ? " (help board)" : "").Append('\n');
        s.Append("paused: ").Append(gm.gameIsPaused).Append('\n');
        if (dm != null)
        {
            // The title line appears only while the title text object is active in the hierarchy.
            if (((Text)Wire.Get(dm, "titleboxtext")).gameObject.activeInHierarchy) s.Append("title: ").Append(Text(dm, "titleboxtext")).Append('\n');
            // Logs are reported only while the Log panel is current.
            if (CanvasManager.Can != null && CanvasManager.Can.currentPanelType == CanvasManager.PanelType.Log)
                s.Append("logs: ").Append(Text(dm, "logsboxText")).Append('\n');
            // The close text is shown in brackets after the message.
            if (dm.messageBoxIsOn) s.Append("message: ").Append(Text(dm, "messageboxText")).Append(" [").Append(Text(dm, "closeAlertText")).Append("]\n");
            GameObject cont = (GameObject)Wire.Get(dm, "promptBoxCont");
            // One "prompt:" line is added per prompt card under the container.
            foreach (UIPromptCard c in cont.GetComponentsInChildren<UIPromptCard>())
                s.Append("prompt: ").Append(c.mText.text.Replace("\n", " / ")).Append('\n');
        }
        s.Append("selected: ").Append(gm.selectedUnit != null ? gm.selectedUnit.unitDatas.unitId : "-").Append('\n');
        // Null entries in the reachable list are skipped.
        s.Append("reachable: ").Append(string.Join(" ", gm.curReachabledTiles.Where(t => t != null).Select(t => t.name))).Append('\n');
        OverActionMenu menu = CanvasManager.Can != null ? CanvasManager.Can.overActionMenu : null;
        // Options are the menu's descendants named "Option_…"; the movetile step is added when the
        // menu's tile offers that action.
        if (menu != null && menu.isDisplayed)
            s.Append("action menu on ").Append(menu.menuTile != null ? menu.menuTile.name : "-").Append(": ")
                .Append(string.Join(" ", menu.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Option_")).Select(t => t.name)))
                .Append(menu.menuTile != null && menu.menuTile.tileActions.Contains(UnitAction.ActionType.Movetile) ? " (movetile to step " + menu.menuTile.moveTileValue + ")" : "").Append('\n');
        // With no UnitsManager this is an empty array, so the alert and camera lines below still
        // work; the query runs again each time it is enumerated.
        IEnumerable<Unit> units = UnitsManager.Um != null ? UnitsManager.Um.unitListGlobal.Values.Where(u => u != null) : new Unit[0];
        foreach (Unit u in units)
        {
            UnitDatas d = u.unitDatas;
            s.Append("unit: ").Append(d.unitId).Append(' ').Append(d.unitFaction).Append(' ').Append(d.unitType)
                .Append(" structure ").Append(d.structureCur).Append('/').Append(d.structureMax)
                .Append(" plugins ").Append(string.Join("+", d.pluginsActive))
                .Append(u.isOutOfLevel ? " out" : " on " + Where(u.Tile)).Append(Hidden(u)).Append('\n');
        }
        // A unit is listed while its behaviour image has any alpha; UnitBody starts it fully
        // transparent.
        IEnumerable<string> alert = units.Where(u => u.behaviourImage.color.a > 0).Select(u => u.unitDatas.unitId);
        if (alert.Any()) s.Append("link alert: ").Append(string.Join(" ", alert)).Append('\n');
        if (TeamManager.Tm != null)
        {
            TeamDatas td = TeamManager.Tm.teamDatas;
            // Energy prints with one decimal: 12.34 gives "12.3".
            s.Append("energy: ").Append(TeamManager.Tm.EnergyCur.ToString("0.#")).Append('/').Append(TeamManager.Tm.EnergyCap.ToString("0.#"))
                .Append(" cells: ").Append(td.cells).Append(" slots: ").Append(td.companionSlots)
                .Append(" convert: ").Append(td.nodeUpgradeConvert).Append(" movetile: ").Append(td.nodeUpgradeMoveTile).Append('\n');
            // Each plugin shows its type, and "@unitId" when it is assigned to a unit.
            s.Append("plugins: ").Append(string.Join(", ", td.collectedPlugins.Select(p => p.type + (string.IsNullOrEmpty(p.unitId) ? "" : "@" + p.unitId)))).Append('\n');
        }
        if (gm.itemList != null)
            foreach (Item i in gm.itemList.Values.Where(i => i != null))
                s.Append("item: ").Append(i.itemDatas.itemId).Append(' ').Append(i.itemDatas.itemType)
                    .Append(i.itemDatas.isUsed ? " used" : "").Append(i.itemDatas.isOperational ? " operational" : "")
                    .Append(" on ").Append(Where(i.tile)).Append(Hidden(i)).Append('\n');
        // The displayed scan cards are read from a private list on CanvasManager, one line per
        // card with four fields split by " | ".
        if (CanvasManager.Can != null)
            foreach (ScanCard c in (List<ScanCard>)Wire.Get(CanvasManager.Can, "displayedScanCards"))
                s.Append("scan card: ").Append(Text(c, "textLabel")).Append(" | ").Append(Text(c, "textId")).Append(" | ")
                    .Append(Text(c, "textNote")).Append(" | ").Append(c.scanStatus).Append('\n');
        CameraManager cam = CameraManager.Cam;
        if (cam != null)
        {
            Vector3 to = (Vector3)Wire.Get(cam, "externalTarget");
            // Positions are compared exactly; when no unit stands at the target, the raw vector is
            // printed instead.
            Unit on = units.FirstOrDefault(u => u.transform.position == to);
            s.Append("camera: to ").Append(on != null ? on.unitDatas.unitId : to.ToString()).Append(" turn ")
                .Append(((float)Wire.Get(cam, "axisX")).ToString("0.#")).Append(',').Append(((float)Wire.Get(cam, "axisY")).ToString("0.#")).Append('\n');
        }
    }
}
