/*
 * Builds the GameMaster scene: the play managers under "Managers", an event system, the camera
 * rig, the HUD canvas with its panels and dialog box, the cursor canvas, and the prefabs that
 * managers instantiate, each made by Host.BuildPrefab from a build lambda. Objects are created
 * first and then wired into manager fields, private ones by name through Set and public ones by
 * assignment, so a component must exist before it is set. MasterManager comes after the canvas so
 * its fader and menu buttons can be wired, and GameManager comes last. UnitBody builds the unit
 * prefab and is shared with the level units.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using TMPro;
using static Wire;

// The GameMaster scene: the managers of play, the HUD canvas with its panels and prefabs, the
// pointers, the camera rig, and the unit, shot and decoy prefabs.
public static partial class Scenes
{
    static void GameMaster()
    {
        // Every manager but the camera rig, canvas manager and pointer manager is a child of this
        // object.
        GameObject managers = Go("Managers");
        Add<MapManager>("MapManager", managers.transform);
        Add<ItemsManager>("ItemsManager", managers.transform);
        Add<UnitsManager>("UnitsManager", managers.transform);
        Add<TeamManager>("TeamManager", managers.transform);
        GameObject inputs = Go("InputManager", managers.transform);
        inputs.Add<MainInputsManager>();
        // Both input components share one object.
        inputs.Add<InputManager>();
        Add<EventSystem>("EventSystem");

        // camera rig: the main vcam rides it; the camera follows the live vcam (a tower's takes over)
        CameraManager cam = Add<CameraManager>("CameraRig");
        // The rig's virtual camera sits 14 units back along -Z from the rig.
        Add<Cinemachine.CinemachineVirtualCamera>("RigVcam", cam.transform, 0, 0, -14);
        Camera camera = Add<Camera>("CameraMain");
        // The brain on the main camera lets it follow the live virtual camera.
        camera.gameObject.Add<Cinemachine.CinemachineBrain>();
        // AutoFocus is given the main camera's transform, and the rig in turn keeps the AutoFocus.
        AutoFocus focus = cam.gameObject.Add<AutoFocus>().Set("camTranform", camera.transform);
        cam.Set("autoFocus", focus);

        // WarpZone sits at y -100 and the stasis at y -200, far under the tiles, which are at most
        // at height 2.
        Go("WarpZone", null, 0, -100, 0);
        CompanionsStasis stasis = Add<CompanionsStasis>("CompanionsStasis", null, 0, -200, 0);

        // HUD canvas
        Canvas canvas = Canvas("Canvas");
        Transform ui = canvas.transform;
        CanvasManager can = Ui("CanvasManager", ui).Add<CanvasManager>();
        // The HUD parents the team cards, the resources amount and the pause alert.
        CanvasGroup hud = Panel("Hud", ui, 0f, true);
        CanvasGroup cards = Panel("TeamCards", hud.transform);
        UIRessourcesAmount amount = Ui("RessourcesAmount", hud.transform).Add<UIRessourcesAmount>();
        CanvasGroup eGridCur = Panel("eGridCur", amount.transform, 1f);
        // The two slot images are separate prefabs, and eGridCur is wired both as an object and as
        // its CanvasGroup.
        amount.Set("slotItemMax", SlotItem("SlotItemMax")).Set("slotItemCur", SlotItem("SlotItemCur"))
            .Set("eGridCur", eGridCur.gameObject).Set("eGridCurCanvas", eGridCur).Art();
        ((CanvasGroup)Get(amount, "leakAlertCanvas")).gameObject.SetActive(false);
        // Kept for GameManager, which receives it below.
        CanvasGroup pauseAlert = Panel("PauseActiveAlert", hud.transform);

        CanvasGroup config = Panel("ConfigPanel", ui);
        UIRessourcesStats stats = Ui("RessourcesStats", config.transform).Add<UIRessourcesStats>()
            .Set("slotItemMax", SlotItem("StatSlotItemMax")).Set("slotItemCur", SlotItem("StatSlotItemCur")).Art();
        Transform configUnits = Ui("ConfigUnitsCont", config.transform).transform;
        Transform configPlugins = Ui("ConfigPluginsCont", config.transform).transform;
        CanvasGroup mapPanel = Panel("MapPanel", ui);
        CanvasGroup menu = Panel("MenuPanel", ui);
        // Resume looks up CanvasManager.Can when clicked; Help is bound to this manager directly.
        Button("Resume", menu.transform, () => CanvasManager.Can.ChangePanel(CanvasManager.PanelType.None));
        Button("Help", menu.transform, can.ToggleHelpDisplay);
        GameObject help = Ui("HelpBoard", ui);
        // The help text lists the game's keyboard and mouse controls.
        Label("HelpText", help.transform, "[lmb] interact, hold on a tile for actions / [rmb] or arrows: camera / tab, 1-6: select / c config, m map, l logs, esc menu, space skip");
        // Starts hidden; Look reports "(help board)" from this object's activeSelf.
        help.SetActive(false);

        OverActionMenu actionMenu = Ui("OverActionMenu", ui).Add<OverActionMenu>();
        actionMenu.Set("menuCanvasGroup", actionMenu.gameObject.Add<CanvasGroup>())
            .Set("optionPrefab", Host.BuildPrefab("ActionOptionItem", go => { Rect(go); go.Add<Text>(); }));
        // The menu starts invisible and lets clicks through until it is shown.
        actionMenu.GetComponent<CanvasGroup>().alpha = 0f;
        actionMenu.GetComponent<CanvasGroup>().blocksRaycasts = false;

        Transform scanCards = Ui("ScanCardsCont", ui).transform;
        Dialogbox(ui);
        // CanvasManager reads this fader as "screenFader", which is also the field name Look
        // reads.
        CanvasGroup screenFader = Panel("ScreenFader", ui, 1f);
        CanvasGroup levelFader = Panel("LevelFader", ui, 1f, true);

        // Every panel and prefab CanvasManager uses is wired here by field name in one chain; each
        // Set returns the manager so the calls can continue.
        can.Set("configPanel", config).Set("mapPanel", mapPanel).Set("menuPanel", menu)
            .Set("hudCanvasGroup", hud).Set("screenFader", screenFader)
            .Set("teamCardsCanvasGroup", cards).Set("teamCardsCont", cards.transform)
            .Set("teamCardPrefab", TeamCardPrefab()).Set("teamCardEmptyPrefab", Host.BuildPrefab("TeamCardEmpty", go => { Rect(go); go.Add<Image>(); }))
            .Set("configUnitsCont", configUnits).Set("configPluginsCont", configPlugins)
            .Set("configUnitLabelPrefab", Host.BuildPrefab("ConfigUnitLabel", go => { Rect(go); go.Add<Text>(); }))
            .Set("pluginItemPrefab", PluginItemPrefab()).Set("pluginPlaceHolderPrefab", PluginPlaceHolderPrefab())
            .Set("pluginForAssignContPrefab", PluginForAssignContPrefab())
            .Set("scanCardsCont", scanCards).Set("scanCardPrefab", ScanCardPrefab());
        can.helpBoard = help;
        can.overActionMenu = actionMenu;
        can.uiRessourcesAmount = amount;
        can.uiRessourcesStats = stats;

        // MasterManager keeps the level fader under the field name Look reads as
        // "faderCanvasGroup".
        MasterManager mm = Add<MasterManager>("MasterManager", managers.transform).Set("faderCanvasGroup", levelFader);
        // These three menu buttons need MasterManager, so they are added after it exists, below
        // Resume and Help.
        Button("Restart", menu.transform, mm.GameRestart);
        Button("Exit", menu.transform, mm.GameExit);
        Button("Quit", menu.transform, mm.GameQuit);
        Pointers();

        GameManager gm = Add<GameManager>("GameManager", managers.transform);
        // The laser shot and decoy prefabs are private fields wired by name.
        gm.Set("pauseActiveAlert", pauseAlert)
            .Set("pfLaserShot001", Host.BuildPrefab("pfLaserShot001", go => go.Add<Shot001>().Art()))
            .Set("prefabItemDecoy", Host.BuildPrefab("prefabItemDecoy", go => {
                Item item = go.Add<Item>();
                // A decoy prefab is an Item typed as decoy with the id "decoy", plus an ItemDecoy
                // component.
                item.itemDatas = new ItemDatas { itemId = "decoy", itemType = ItemDatas.ItemType.decoy };
                item.Art(1);
                go.Add<ItemDecoy>();
            }));
        gm.uIRessourcesAmount = amount;
        gm.uIAlertEnergy = Ui("AlertEnergy", hud.transform);
        // The energy alert starts hidden under the HUD.
        gm.uIAlertEnergy.SetActive(false);
        gm.companionsStasis = stasis;
        // The unit prefab is a player companion built by the same UnitBody as level units.
        gm.prefab_unit = Host.BuildPrefab("prefab_unit", go => UnitBody(go, "unit", Unit.UnitFaction.player, Unit.UnitType.companion));
    }

    static GameObject SlotItem(string name)
    {
        // Each slot item prefab holds a RectTransform and an Image.
        return Host.BuildPrefab(name, go => { Rect(go); go.Add<Image>(); });
    }

    static void Dialogbox(Transform ui)
    {
        DialogboxManager dm = Ui("DialogboxManager", ui).Add<DialogboxManager>();
        CanvasGroup message = Panel("MessageCanvas", ui);
        GameObject veil = Ui("MessageVeil", message.transform);
        GameObject box = Ui("MessageBox", message.transform);
        // The message text and close text each get a typewriter component.
        Text text = Label("MessageText", box.transform);
        text.gameObject.Add<UITypeWriter>();
        Text close = Label("CloseAlertText", box.transform);
        close.gameObject.Add<UITypeWriter>();
        Text title = Label("TitleText", message.transform);
        // The veil, box and title start hidden; Look prints the title only once it is active.
        veil.SetActive(false);
        box.SetActive(false);
        title.gameObject.SetActive(false);

        CanvasGroup logs = Panel("LogsBox", ui);
        Text logsText = Label("LogsText", logs.transform);
        GameObject prompt = Ui("PromptBox", ui);
        GameObject promptCont = Ui("PromptBoxCont", prompt.transform);
        // Each prompt card holds a typewriter label, linked as mText; Look reads that text for its
        // prompt lines.
        GameObject card = Host.BuildPrefab("PromptCard", go => {
            Rect(go);
            Text t = Label("PromptText", go.transform);
            t.gameObject.Add<UITypeWriter>();
            go.Add<UIPromptCard>().mText = t;
        });
        // The dialog manager's objects are wired by their private field names, which Look also
        // reads.
        dm.Set("messageveil", veil).Set("messageCanvasGp", message).Set("messagebox", box)
            .Set("titleboxtext", title).Set("messageboxText", text).Set("closeAlertText", close)
            .Set("logsbox", logs.gameObject).Set("logsboxText", logsText)
            .Set("promptbox", prompt).Set("promptBoxCont", promptCont).Set("promptCardPrefab", card);
        dm.logsCanvasGroup = logs;
        // The logs box RectTransform comes from Rect on its object.
        dm.logsRectTransform = Rect(logs.gameObject);
    }

    // Cursor images over everything, kept across loads by PointersManager.
    static void Pointers()
    {
        Canvas canvas = Canvas("Pointers");
        // The cursor manager sits on its own canvas, apart from the HUD canvas.
        PointersManager pm = canvas.gameObject.Add<PointersManager>();
        PointerNeutral neutral = Ui("PointerNeutral", canvas.transform).Add<PointerNeutral>();
        neutral.Set("thisRectTransform", neutral.GetComponent<RectTransform>()).Art();
        PointerText text = Ui("PointerText", canvas.transform).Add<PointerText>();
        UIPointerMovingLoop loop = Ui("MovingLoop", text.transform).Add<UIPointerMovingLoop>().Art();
        // The moving loop is a child of the text pointer and is wired into it.
        text.Set("thisRectTransform", text.GetComponent<RectTransform>()).Set("movingLoop", loop).Art();
        pm.Set("pointerNeutral", neutral).Set("thisRectTransform", canvas.GetComponent<RectTransform>());
        // pointerNeutral is private and set by name, pointerText is public and assigned; Look
        // reads both.
        pm.pointerText = text;
    }

    static GameObject TeamCardPrefab()
    {
        // A team card holds two plugin slots, each with an add button; that is the path
        // "TeamCards/#0/Slot0/AddButton" that Session.Find resolves.
        return Host.BuildPrefab("TeamCard", go => {
            Rect(go);
            TeamUnitCard card = go.Add<TeamUnitCard>();
            UITeamUnitCardPlugin[] slots = new UITeamUnitCardPlugin[2];
            for (int i = 0; i < 2; i++)
            {
                slots[i] = Ui("Slot" + i, go.transform).Add<UITeamUnitCardPlugin>();
                Button add = Button("AddButton", slots[i].transform, slots[i].AddPlugin);
                add.gameObject.Add<CanvasGroup>();
                add.gameObject.Add<BlinkAlert>();
                slots[i].Set("addButton", add.gameObject).Art();
                // Each slot keeps a link back to its card.
                slots[i].card = card;
            }
            card.Set("pluginSlots", slots).Art();
        });
    }

    static GameObject PluginItemPrefab()
    {
        return Host.BuildPrefab("PluginItem", go => {
            Rect(go);
            go.Add<Image>();
            UIPluginItem item = go.Add<UIPluginItem>();
            // The label and the two remove buttons are public fields set after creation.
            item.label = Label("Label", go.transform);
            item.delBtn = RemoveButton("DelBtn", go.transform, item, "Del");
            item.comfirmDelBtn = RemoveButton("ConfirmDelBtn", go.transform, item, "Confirm");
            // The abort button is a child of the confirm button, so both appear together.
            RemoveButton("AbordBtn", item.comfirmDelBtn.transform, item, "Abord");
            // The confirm button starts hidden under each plugin item.
            item.comfirmDelBtn.SetActive(false);
        });
    }

    static GameObject RemoveButton(string name, Transform parent, UIPluginItem item, string type)
    {
        GameObject go = Ui(name, parent);
        // These buttons are tagged "Button".
        go.tag = "Button";
        go.Add<Image>();
        go.Add<UIPluginItemRemoveBtn>().Set("bntType", type).Set("pluginItem", item);
        return go;
    }

    static GameObject PluginPlaceHolderPrefab()
    {
        GameObject toAssign = Host.BuildPrefab("PluginToAssign", go => {
            Rect(go);
            go.Add<Image>();
            UIPluginToAssign p = go.Add<UIPluginToAssign>().Set("thisCanvasGroup", go.Add<CanvasGroup>());
            // Default and hover colors are set for the arrow background, the label and the label
            // background.
            p.Set("arrowBgDefaultColor", new Color32(223, 222, 218, 255)).Set("arrowBgOverColor", new Color32(80, 227, 194, 255))
                .Set("labelDefaultColor", new Color32(223, 222, 218, 255)).Set("labelOverColor", new Color32(80, 227, 194, 255))
                .Set("labelBgDefaultColor", new Color32(0, 0, 0, 0)).Set("labelBgOverColor", new Color32(0, 0, 0, 255)).Art();
            // Each entry starts fully transparent.
            go.GetComponent<CanvasGroup>().alpha = 0f;
        });
        return Host.BuildPrefab("PluginPlaceHolder", go => {
            Rect(go);
            go.Add<Image>();
            go.tag = "Button";
            UIPluginPlaceHolder holder = go.Add<UIPluginPlaceHolder>();
            GameObject ico = Ui("Ico", go.transform);
            ico.Add<Image>();
            GameObject list = Ui("PluginToAssignCont", go.transform);
            UIPluginToAssignCont cont = list.Add<UIPluginToAssignCont>()
                .Set("thisCanvasGroup", list.Add<CanvasGroup>()).Set("pluginToAssignPrefab", toAssign);
            // The list starts invisible and inactive.
            list.GetComponent<CanvasGroup>().alpha = 0f;
            list.SetActive(false);
            holder.Set("ico", ico);
            // The placeholder keeps its icon in a private field and its list in a public one.
            holder.uiPluginToAssignCont = cont;
        });
    }

    static GameObject PluginForAssignContPrefab()
    {
        GameObject entry = Host.BuildPrefab("PluginForAssign", go => {
            Rect(go);
            go.Add<Image>();
            go.tag = "Button";
            // Each entry's label is a child created in place.
            go.Add<UIPluginForAssign>().Set("label", Label("Label", go.transform));
        });
        return Host.BuildPrefab("PluginForAssignCont", go => {
            Rect(go);
            go.Add<Image>();
            go.tag = "Button";
            GameObject list = Ui("PluginForAssignList", go.transform);
            // The entry list starts inactive.
            list.SetActive(false);
            go.Add<UIPluginForAssignCont>().Set("label", Label("Label", go.transform))
                .Set("pluginForAssignList", list).Set("pluginForAssignPrefab", entry);
        });
    }

    static GameObject ScanCardPrefab()
    {
        GameObject pict = Host.BuildPrefab("AttackPict", go => { Rect(go); go.Add<Image>(); });
        return Host.BuildPrefab("ScanCard", go => {
            CanvasGroup g = Rect(go).gameObject.Add<CanvasGroup>();
            // Scan cards start at zero alpha, so Look.Shown treats them as not shown until their
            // alpha rises.
            g.alpha = 0f;
            ScanCard card = go.Add<ScanCard>().Set("thisCanvasGroup", g).Set("attackPictPrefab", pict);
            // The RectTransform is assigned to a public field.
            card.thisRectTransform = go.GetComponent<RectTransform>();
            card.Art();
        });
    }

    // A vessel: the unit and its parts, its mesh points, sounds and the UI above it.
    static Unit UnitBody(GameObject go, string name, Unit.UnitFaction faction, Unit.UnitType type)
    {
        Unit u = go.Add<Unit>();
        // Every unit starts with structure 2 of 2; its id and name are both the name argument
        // until a caller replaces the id.
        u.unitDatas = new UnitDatas { unitId = name, unitName = name, unitFaction = faction, unitType = type, structureCur = 2, structureMax = 2 };
        go.Add<UnitMovement>();
        go.Add<UnitAI>();
        go.Add<UnitConvert>();
        go.Add<UnitInteract>();
        go.Add<UnitAudio>().Art();
        u.unitMesh = Add<UnitMesh>("Mesh", go.transform).Art();
        u.unitMesh.gameObject.Add<Animator>();
        // The mesh's Animator is added on the mesh object and wired into UnitMesh.
        u.unitMesh.Set("unitAnimator", u.unitMesh.GetComponent<Animator>());

        Canvas canvas = Canvas("UnitCanvas", go.transform);
        canvas.gameObject.Add<UnitUiFaceCam>();
        u.unitUI = canvas.gameObject.Add<UnitUI>().Art(4);
        u.unitUI.numsCanvasGroup = canvas.gameObject.Add<CanvasGroup>();
        u.unitUI.numsList = new System.Collections.Generic.List<GameObject>();
        // Six labels read "1" to "6" and are named Num1 to Num6.
        for (int i = 0; i < 6; i++) u.unitUI.numsList.Add(Label("Num" + (i + 1), canvas.transform, (i + 1).ToString()).gameObject);
        // All six number labels start hidden.
        u.unitUI.numsList.ForEach(n => n.SetActive(false));
        // The top panel keeps a reference to the unit's object.
        Label("TopPanel", canvas.transform).gameObject.Add<UnitUiTopPanel>().unit = go;
        u.behaviourImage = Ui("BehaviourImage", canvas.transform).Add<Image>();
        // The behaviour image starts fully transparent, which keeps the unit out of Look's link
        // alert line.
        u.behaviourImage.color = new Color32(0, 0, 0, 0);
        u.Art();
        // The over marker and charging particles start hidden, after Art.
        u.overMarker.SetActive(false);
        u.chargingParticules.SetActive(false);
        ((GameObject)Get(u, "convertEffect")).SetActive(false);
        return u;
    }
}
