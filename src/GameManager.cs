/*
 * Runs one level of a tile-based game as a scene singleton. Init finds the level containers and
 * resets the item, trigger and global unit dictionaries. SetUp then registers triggers and items
 * on their tiles, sets up units, selects the node unit and computes team relations. Player choices
 * arrive as a UnitAction held in currentUnitAction, and ValidAction resolves it through a switch
 * on its type and charges energy. It then calls UpdateUnitsRelations, which rebuilds the link
 * chain from companions back to the node, moves or disbands companions, and refreshes visibility,
 * defense bonuses and the selected unit's tile actions.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameManager: MonoBehaviour
{
    #region Variables
    //------------------------------Variables--------------------------
    private static GameManager _gm;
    /// <summary>
    /// Static accessor filled in Awake. It stays on the first instance, because any later instance
    /// destroys itself before assigning _gm.
    /// </summary>
    public static GameManager Gm{ get {return _gm;}}
    public bool gameIsPaused;
    public bool gameHasMessageOn;
    /// <summary>
    /// The unit whose tile actions StoreAllTileActions computes. It must be non-null whenever
    /// StoreAllTileActions or UpdateUnitsRelations runs.
    /// </summary>
    public Unit selectedUnit;
    /// <summary>
    /// Pending action chosen in the menu. ValidAction resolves it, and ResetAction sets it back to
    /// null.
    /// </summary>
    public UnitAction currentUnitAction;
    [SerializeField]
    private List<Unit> selectUnitPlayerList = new List<Unit>();
    /// <summary>
    /// Items keyed by itemId, filled by SetUpItems and DecoyDrop. Their Add calls throw on an id
    /// that is already present.
    /// </summary>
    public Dictionary<string, Item> itemList;
    public Dictionary<string, GameObject> triggerList;
    /// <summary>
    /// Tiles currently highlighted as reachable. UpdateReachabledTiles compares this list with
    /// newReachabledTiles, which callers fill before each update.
    /// </summary>
    public List<Tile> curReachabledTiles = new List<Tile>();
    public List<Tile> newReachabledTiles = new List<Tile>();
    public Dictionary<Unit, Tile> occupiedTiles = new Dictionary<Unit, Tile>();
    public Dictionary<Unit, Tile> occupiedTilesVirtual = new Dictionary<Unit, Tile>();
    [SerializeField]
    private List<Unit> updateTeamLinksUnitsListOk = new List<Unit>();
    [SerializeField]
    private List<Unit> updateTeamLinksUnitsListRemaining = new List<Unit>();
    private float updateTeamLinksDist;
    private float updateTeamLinksDistTemp;
    private Tile updateTeamLinksTargetTile;
    private List<Tile> updateTeamLinksMovePathTmp = new List<Tile>();
    private List<Tile> updateTeamLinksMovePath = new List<Tile>();
    private List<Tile> updateTeamLinksMovePathOut = new List<Tile>();
    private Unit updateTeamLinksUnitRef;
    private Tile updateTeamLinksClosestVisitedTile;
    private Tile updateTeamLinksNewClosestVisitedTile;
    private List<Tile> updateTeamLinksVisitedTile = new List<Tile>();
    private List<Tile> updateTeamLinksUnvistedTile = new List<Tile>();
    private int updateTeamLinksLastPathCount;

    public GameObject unitsCont;
    public GameObject itemsCont;
    public GameObject triggerCont;
    public GameObject fxCont;
    public GameObject spawnCont;
    public GameObject warpZone;
    public CompanionsStasis companionsStasis;

    [SerializeField]
    private CanvasGroup pauseActiveAlert;
    [SerializeField]
    private Tweener pauseActiveAlertTweener;
    public UIRessourcesAmount uIRessourcesAmount;

    public GameObject uIAlertEnergy;

    // prefabs
    [Header("Prefabs")]
    [SerializeField]
    private GameObject pfLaserShot001;
    public GameObject prefab_unit;

    [SerializeField]
    GameObject prefabItemDecoy;
    #endregion Variables

    #region Systems
    //------------------------------Systems--------------------------
    private void OnEnable()
    {
        // These subscriptions are paired with the removals in OnDisable, so a disabled manager no
        // longer receives abort or selection events.
        EventManager.OnAbordAction += AbordAction;
        EventManager.OnSelectUnit += SelectUnit;
    }

    private void OnDisable()
    {
        EventManager.OnAbordAction -= AbordAction;
        EventManager.OnSelectUnit -= SelectUnit;
    }

    private void Awake()
    {
        // A second GameManager destroys its whole GameObject and returns before it can overwrite
        // _gm.
        if (_gm != null && _gm != this)
        {
            Destroy(this.gameObject);
            return;
        }

        _gm = this;
    }
    #endregion Systems

    #region Init
    //------------------------------Init Level----------------------------
    public void Init()
    {
        // Must run before SetUp, which reads the containers found here and fills the dictionaries
        // created here.
        CameraManager.Cam.ResetCamAxis();

        AudioManager.Am.StopAllLoops();
        AudioManager.Am.PlayAmbiance(0);

        // GameObject.Find matches by name and returns null when no object has that name.
        // SetUpTrigger and SetUpItems dereference these containers.
        unitsCont = GameObject.Find("UnitsCont");
        itemsCont = GameObject.Find("ItemsCont");
        triggerCont = GameObject.Find("TriggerCont");
        fxCont = GameObject.Find("FxCont");
        spawnCont = GameObject.Find("SpawnCont");
        warpZone = GameObject.Find("WarpZone");

        // A message box still open from the level left (e.g. "402") keeps its pause and its skip.
        gameHasMessageOn = DialogboxManager.Dm.messageBoxIsOn;
        // Pause follows the carried-over message state, while timeScale is reset to 1 regardless,
        // so the Invoke delay in SetUp runs on normal time.
        gameIsPaused = gameHasMessageOn;
        Time.timeScale = 1f;

        // Fresh dictionaries for each level, so ids registered in the previous level cannot
        // collide with the Add calls in SetUpItems.
        triggerList = new Dictionary<string, GameObject>();
        itemList = new Dictionary<string, Item>();

        UnitsManager.Um.unitListGlobal = new Dictionary<string, Unit>();
    }

    public void SetUp()
    {
        // Triggers and items are registered on their tiles before units are set up. The node is
        // passed to EventManager.SelectUnit before UpdateUnitsRelations, whose StoreAllTileActions
        // step reads selectedUnit.
        CanvasManager.Can.ClearScanCards();

        SetUpTrigger();
        SetUpItems();

        UnitsManager.Um.SetUpUnits();
        
        EventManager.SelectUnit(TeamManager.Tm.unitDictPlayer[TeamManager.Tm.teamDatas.unitNodeId]);
        UpdateUnitsRelations();
        
        // The camera uses the global list's "unit_node" key, while selection uses
        // teamDatas.unitNodeId. Either dictionary indexer throws if its key is missing.
        CameraManager.Cam.SetExternalTarget(UnitsManager.Um.unitListGlobal["unit_node"].transform.position);

        // Invoke finds FadeSceneOn by its name as a string after two seconds, so renaming that
        // method silently stops the fade-in.
        Invoke("FadeSceneOn", 2f);

        // First launches outside debug start mode queue the intro message stack. All other starts
        // call FadeHud(false) directly.
        if (SaveManager.Sm.IsFirstLaunch() && !RootManager.Rm.debugStartMode)
        {
            DisplayInitialMessage();
        }
        else
        {
            CanvasManager.Can.FadeHud(false);
        }

        if (RootManager.Rm.debugStartMode)
        {
            // Debug start grants each upgrade only once. It adds a companion slot plus the convert
            // upgrade when nodeUpgradeConvert is 0, and the move-tile upgrade when
            // nodeUpgradeMoveTile is 0. Nonzero values are left as they are.
            if (TeamManager.Tm.teamDatas.nodeUpgradeConvert == 0)
            {
                TeamManager.Tm.CompanionSlots += 1;
                TeamManager.Tm.teamDatas.nodeUpgradeConvert += 1;
            }

            if (TeamManager.Tm.teamDatas.nodeUpgradeMoveTile == 0)
            {
                TeamManager.Tm.teamDatas.nodeUpgradeMoveTile += 1;
            }
        }
    }

    private void FadeSceneOn()
    {
        CanvasManager.Can.FadeScreen(0f,0f);
        CanvasManager.Can.SetCardActive();
    }

    // message and feedbacks
    private void DisplayInitialMessage()
    {
        DialogboxManager.Dm.AddMessageStack(new string[] {"001", "002", "003", "005", "006" });
    }

    private void SetUpTrigger()
    {
        // Each child of triggerCont must carry an EventTrigger. Its id comes from the GameObject's
        // instance id, and it is registered on the tile found at its x/z position.
        foreach (Transform child in triggerCont.transform)
        {
            GameObject trig = child.gameObject;
            EventTrigger trigComp = trig.GetComponent<EventTrigger>();
            trigComp.itemId = "item_" + trig.GetInstanceID().ToString();

            trigComp.tile = MapManager.Map.GetTileAt(trig.transform.position.x, trig.transform.position.z);
            trigComp.tile.AddTrigger(trigComp.itemId);
        }
    }

    private void SetUpItems()
    {
        foreach (Transform child in itemsCont.transform)
        {
            //1. ADD TO LIST
            Item item = child.gameObject.GetComponent<Item>();
            // Add throws if two items share an itemId.
            itemList.Add(item.itemDatas.itemId, item);

            //2. ADD TILE REF
            item.tile = MapManager.Map.GetTileAt(child.position.x, child.position.z);
            item.tile.AddItem(item.itemDatas.itemId);

            //3. SET VISIBILITY IF ALWAYSVISIBLE
            if (item.isAlwaysVisible)
            {
                item.tile.isAlwaysVisible = this.isActiveAndEnabled;
                // Neighbours of an always-visible item's tile are also marked always visible.
                foreach (Tile neighbour in item.tile.neighbours)
                {
                    neighbour.isAlwaysVisible = true;
                }
            }

            //4. STORE INFO ABOUT PATH ENERGY / ENTROPY
            if (item.itemDatas.itemType == ItemDatas.ItemType.energysource)
            {
                // Only energy and entropy sources run CheckPath, and resource items run their own
                // SetUp; other item types skip these steps.
                item.GetComponent<ItemEnergySource>().CheckPath();
            }

            if (item.itemDatas.itemType == ItemDatas.ItemType.entropysource)
            {
                item.GetComponent<ItemEntropySource>().CheckPath();
            }

            //5. SETUP RESOURCES
            if (item.itemDatas.itemType == ItemDatas.ItemType.ressource)
            {
                item.GetComponent<ItemRessources>().SetUp();
            }

            CanvasManager.Can.InitItemScanCards(item);
            // isLive is set last, after the item has its tile, its type-specific setup and its
            // scan card.
            item.isLive = true;
        }
    }
    #endregion Init

    #region Update
    //------------------------------Update----------------------------
    public List<Unit> TestTeamLinks(Unit testedUnit, Tile testedTile)
    {
        // reset list
        List<Unit> unitsListOk = new List<Unit>();
        // Answers which player units would stay in the ok set if testedUnit stood on testedTile,
        // without moving anything. In-level nodes start in the remaining list and every other
        // in-level player unit starts in the ok list. The loop below moves units from ok to
        // remaining until a full pass moves none, and the ok list is returned.
        List<Unit> unitsListRemaining = new List<Unit>();

        //TEST VISIBLE TEAM LINKS
        foreach ( Unit u in TeamManager.Tm.UnitListPlayer)
        {
            if (!u.isOutOfLevel)
            {
                if ( u.unitDatas.unitType == Unit.UnitType.node)
                {
                    unitsListRemaining.Add(u);
                }
                else
                {
                    unitsListOk.Add(u);
                }
            }
        }

        bool otherUnitLinkTest = true;
        while (otherUnitLinkTest)
        {
            otherUnitLinkTest = false;

            for (int i = 0; i < unitsListOk.Count(); i++)
            {
                Tile testedUnitTile = unitsListOk[i].Tile;
                for (int j = 0; j < unitsListRemaining.Count(); j++)
                {
                    Tile testedOtherUnitTile = unitsListRemaining[j].Tile;

                    // Wherever testedUnit appears, on either side of the pair, testedTile replaces
                    // its real tile, so the check uses the hypothetical position.
                    if (unitsListOk[i].unitDatas.unitId == testedUnit.unitDatas.unitId)
                    {
                        testedUnitTile = testedTile;
                    }
                    else
                    {
                        if (unitsListRemaining[j].unitDatas.unitId == testedUnit.unitDatas.unitId)
                        {
                            testedOtherUnitTile = testedTile;
                        }
                    }

                    // When GetTilesDistance, given the ok unit's view distance, returns more than
                    // 0 for any remaining unit, that ok unit moves to the remaining list and
                    // another pass is scheduled. The removal shifts the next unit into index i,
                    // which the increment then skips until the following pass.
                    if (MapManager.Map.GetTilesDistance(testedUnitTile, unitsListOk[i].ViewDistance, testedOtherUnitTile, false) > 0)
                    {
                        otherUnitLinkTest = true;
                        unitsListRemaining.Add(unitsListOk[i]);
                        unitsListOk.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        return unitsListOk;
    }

    public void UpdateUnitsRelations(bool companionFollowNode = false)
    {
        // companionFollowNode is forwarded only to UpdateTeamLinks. ResolveAction sets it to true
        // after the node itself moves.
        UpdateTeamLinks(companionFollowNode);
        UpdateActionAndVisibility();       
    }

    public void UpdateActionAndVisibility()
    {
        // StoreAllTileActions dereferences selectedUnit, so this method needs a selected unit.
        MapManager.Map.DisplayVisibleRadius();
        CheckDefenseFactors();
        StoreAllTileActions(); // storeAction       
    }

    public void UpdateTeamLinks(bool companionFollowNode =false)
    {
        // With fewer than two player units there is no companion to link, and the previous links
        // are left untouched.
        if ( TeamManager.Tm.unitDictPlayer.Count < 2)
        {
            return;
        }

        List<Unit> unitsListOk = new List<Unit>();
        List<Unit> unitsListRemaining = new List<Unit>();
        // Builds links rooted at the node. Nodes start in unitsListOk with their current
        // linkToNode, and companions are sorted by path length to the node and linked in that
        // order in two waves. Any companion still unlinked at the end is disbanded.
        List<Unit> unitsList = new List<Unit>(TeamManager.Tm.unitDictPlayer.Values.ToList());
        // sort Units by distToNode accourding to nodeId

        List<Unit> updateTeamLinksUnitsListSorted = new List<Unit>();
        // Iterates backwards so that RemoveAt(i) does not shift entries still to be visited.
        // Out-of-level units are dropped and nodes become link roots. Every other unit gets
        // distToNode, the tile count of GetAbsPathTo's path to the node's tile.
        for (int i = unitsList.Count() - 1; i >= 0  ; i--)
        {
            Unit unit = unitsList[i];
            if (unit.isOutOfLevel)
            {
                unitsList.Remove(unit);
            }
            else
            {
                if (unit.UnitIsNode)
                {
                    // node prior !!!
                    unitsListOk.Add(unit);
                    unitsList.RemoveAt(i);
                }
                else
                {
                    unit.distToNode = MapManager.Map.GetAbsPathTo(unit.Tile, TeamManager.Tm.unitDictPlayer[TeamManager.Tm.teamDatas.unitNodeId].Tile).Count;
                }       
            }
        }

        // Selection sort by distToNode: each pass removes the smallest, and because the test is
        // <=, a later unit wins a tie. Example: distances 4, 2, 2 yield the later 2 first, then
        // the earlier 2, then 4.
        while (unitsList.Count()>0)
        {
            Unit tempUnit = null;
            float tempDist = Mathf.Infinity;
            foreach (Unit u in unitsList)
            {
                if (u.distToNode <= tempDist)
                {
                    tempUnit = u;
                    tempDist = u.distToNode;
                }
            }

            if (tempUnit != null)
            {
                unitsList.Remove(tempUnit);
                updateTeamLinksUnitsListSorted.Add(tempUnit);
            }
        }

        // test visible links from node (already placed)
        bool otherUnitLinkTest = true;
        // Accumulated across the second wave, so companion moves start one after another.
        float movementDelay = 0f;

        // First wave: links the next companion in sorted order while it can see an already linked
        // unit. It stops at the first companion that fails, leaving that one and all later ones
        // for the second wave.
        while (otherUnitLinkTest && updateTeamLinksUnitsListSorted.Count>0)
        {
            otherUnitLinkTest = false;

            Unit unitCur = updateTeamLinksUnitsListSorted[0];
            unitsListRemaining.Clear();
            float tempDist = Mathf.Infinity;
            int tempDirectLinkDist = 1000;

            //get closest unit to unit
            foreach (Unit u in unitsListOk)
            {
                // Picks the closest linked unit by path length. On equal lengths, the candidate
                // with lower or equal linkToNode wins, so links prefer shorter chains. Example:
                // two candidates at 3 tiles with linkToNode 2 then 1 pick the second, and a later
                // one at 2 tiles overrides both.
                float unitPathLength = MapManager.Map.GetAbsPathTo(unitCur.Tile, u.Tile).Count;

                if (unitPathLength < tempDist)
                {
                    tempDist = unitPathLength;
                    unitCur.distanceToClosest = unitPathLength;
                    unitCur.closestUnit = u;
                    tempDirectLinkDist = u.linkToNode;
                }
                else
                {
                    if (unitPathLength == tempDist)
                    {
                        if (u.linkToNode <= tempDirectLinkDist)
                        {
                            tempDist = unitPathLength;
                            unitCur.distanceToClosest = unitPathLength;
                            unitCur.closestUnit = u;
                            tempDirectLinkDist = u.linkToNode;
                        }
                    }
                }
            }

            // A companion never links in this wave if the team-wide sticky flag or its own
            // StickyAi is set, even when a linked unit is in view. It also does not link when
            // distanceToClosest exceeds ViewDistance.
            if (!TeamManager.Tm.teamDatas.stickyGroupAi && !unitCur.StickyAi && unitCur.distanceToClosest <= unitCur.ViewDistance)
            {
                otherUnitLinkTest = true;
            }

            // get unit with link to node
            // create link
            if (otherUnitLinkTest)
            {
                // linkToNode is one more than the target's value. Example: linking to a unit with
                // linkToNode 1 gives 2.
                unitCur.unitDatas.linkTarget = unitCur.closestUnit.gameObject;
                unitCur.linkToNode = unitCur.closestUnit.linkToNode + 1;
                unitsListOk.Add(unitCur);
                updateTeamLinksUnitsListSorted.RemoveAt(0);
            }
        }

        // second wave
        otherUnitLinkTest = true;

        // Second wave: each remaining companion, in sorted order, is stepped toward its closest
        // linked unit. It is linked whenever GetTileOnPath returns a tile, even its current one,
        // and the wave stops at the first null.
        while (otherUnitLinkTest && updateTeamLinksUnitsListSorted.Count > 0)
        {
            otherUnitLinkTest = false;
            Unit unitCur = updateTeamLinksUnitsListSorted[0];

            unitsListRemaining.Clear();

            float tempDist = Mathf.Infinity;
            int tempDirectLinkDist = 1000;

            //get closest unit to unit
            foreach (Unit u in unitsListOk)
            {
                float unitPathLength = MapManager.Map.GetAbsPathTo(unitCur.Tile, u.Tile).Count;
                
                if (unitPathLength < tempDist)
                {
                    tempDist = unitPathLength;
                    unitCur.distanceToClosest = unitPathLength;
                    unitCur.closestUnit = u;
                    tempDirectLinkDist = u.linkToNode;
                }
                else
                {
                    if (unitPathLength == tempDist)
                    {
                        if (u.linkToNode <= tempDirectLinkDist)
                        {
                            tempDist = unitPathLength;
                            unitCur.distanceToClosest = unitPathLength;
                            unitCur.closestUnit = u;
                            tempDirectLinkDist = u.linkToNode;
                        }
                    }
                }
            }

            // GETMOVE TO
            Tile nextMovingTile = MapManager.Map.GetTileOnPath(unitCur, unitCur.Tile, unitCur.closestUnit.Tile, companionFollowNode && (TeamManager.Tm.teamDatas.stickyGroupAi || unitCur.StickyAi));

            // The last argument passed to GetTileOnPath is true only when the node has just moved
            // and either the team or this unit is sticky.
            if (nextMovingTile!=null)
            {
                if (nextMovingTile!= unitCur.Tile)
                {
                    // The delay grows by a random 0.1–0.3 s only for units that actually change
                    // tile, e.g. two moving units start after about 0.2 s and 0.45 s.
                    movementDelay += Random.Range(0.1f, 0.3f);
                    unitCur.unitMovement.MoveUnitTo(nextMovingTile, movementDelay);
                }
                otherUnitLinkTest = true;
            }

            if (otherUnitLinkTest)
            {
                unitCur.unitDatas.linkTarget = unitCur.closestUnit.gameObject;
                unitCur.linkToNode = unitCur.closestUnit.linkToNode + 1;
                unitsListOk.Add(unitCur);
                updateTeamLinksUnitsListSorted.RemoveAt(0);
            }
        }

        // other units left => freeing them
        for (int i = 0; i < updateTeamLinksUnitsListSorted.Count(); i++)            
        {
            // Companions neither wave could link are disbanded with false as the second argument.
            // Out-of-level units are skipped.
            if (!updateTeamLinksUnitsListSorted[i].isOutOfLevel)
            {
                TeamManager.Tm.DisbandUnit(updateTeamLinksUnitsListSorted[i], false);
            }
        }
    }

    public void ClearAlertTeamLinks()
    {
        // Calls ClearAlertDisbandUnit on every in-level player unit that is not a node.
        foreach (KeyValuePair<string, Unit> ulist in TeamManager.Tm.unitDictPlayer)
        {
            if (!ulist.Value.isOutOfLevel)
            {
                if (ulist.Value.unitDatas.unitType != Unit.UnitType.node)
                {
                    ulist.Value.unitConvert.ClearAlertDisbandUnit();
                }
            }
        }
    }

    private void CheckDefenseFactors()
    {
        // Sums a defense bonus from nearby player units. Each unit one step away adds
        // ceil(base/3), and each unit two steps away adds ceil(base/6). Example: a neighbour with
        // DefenseStrengthBase 4 adds 2 at one step and 1 at two steps.
        float depthFactor = 3f;

        List<Tile> depthTileDone = new List<Tile>();
        List<Tile> depthTileSelected = new List<Tile>();

        // loop foreach friendly unit on map
        foreach ( KeyValuePair <string, Unit> unit in UnitsManager.Um.unitListGlobal)
        {
            // Only player units receive a bonus. The result replaces DefenseModifier rather than
            // adding to it, so each run recomputes the bonus from scratch.
            if (unit.Value.unitDatas.unitFaction == Unit.UnitFaction.player)
            {
                depthTileDone.Clear();
                depthTileSelected.Clear();
                float additionnalDefense = 0;

                // 1. first check 1 tile depth
                foreach (Tile neighbour in unit.Value.Tile.neighbours)
                {
                    // depthTileDone keeps any tile from being counted twice, even if it is listed
                    // more than once.
                    if (!depthTileDone.Contains(neighbour))
                    {
                        depthTileDone.Add(neighbour);
                        additionnalDefense += AddDefenseFactors(unit.Value, neighbour, depthFactor);
                    }
                }

                // 2. prepare depth 2
                depthTileSelected = new List<Tile> (depthTileDone);

                // 3. second check 2 tiles depth
                depthTileDone.Add(unit.Value.Tile);
                // The unit's own tile is marked done before the second ring, so the unit never
                // adds its own defense. First-ring tiles are already done and are not counted
                // again at the wider factor.
                foreach (Tile tile in depthTileSelected)
                {
                    foreach (Tile neighbourDepth2 in tile.neighbours)
                    {
                        if (!depthTileDone.Contains(neighbourDepth2))
                        {
                            depthTileDone.Add(neighbourDepth2);
                            additionnalDefense += AddDefenseFactors(unit.Value, neighbourDepth2, depthFactor*2);
                        }
                    }
                }

                // 4. apply changes
                unit.Value.DefenseModifier = additionnalDefense;
                unit.Value.UpdateAggroEffect();
            }    
        }
    }

    private float AddDefenseFactors(Unit unit, Tile tile, float depthFactor)
    {
        float defenseFactor = 0;
        string unitId = tile.UnitId;
        // Empty tiles, where UnitId is null, add nothing. An occupied tile's id must exist in
        // unitListGlobal, or the indexer throws. Only player occupants of the same faction as the
        // evaluated unit contribute.
        if ( unitId != null)
        {
            if (UnitsManager.Um.unitListGlobal[unitId].unitDatas.unitFaction == Unit.UnitFaction.player)
            {
                if (UnitsManager.Um.unitListGlobal[unitId].unitDatas.unitFaction == unit.unitDatas.unitFaction)
                {
                    defenseFactor += Mathf.Ceil(UnitsManager.Um.unitListGlobal[unitId].DefenseStrengthBase / depthFactor);
                }
            }
        }
        return defenseFactor;
    }
    #endregion Update

    #region Action
    //------------------------------Actions----------------------------
    public void SelectUnit(Unit unit)
    {
        // The selection sound plays only when switching from a different unit, not on the first
        // selection or on reselecting the same unit.
        if (selectedUnit != null && selectedUnit != unit)
        {
            AudioManager.Am.PlayUnitSel();
        }

        selectedUnit = unit;
        CameraManager.Cam.SetExternalTarget(selectedUnit.transform.position);

        // Changing selection drops any pending action, then the tile actions are rebuilt for the
        // new unit.
        if (currentUnitAction != null)
        {
            ResetAction();
        }

        StoreAllTileActions();
    }
    //------------------------------Action Menu----------------------------
    public void SelectNextUnit()
    {
        // Cycles through the player dictionary's enumeration order. With nothing selected it takes
        // the first entry, otherwise the next one, wrapping from the last entry to index 0. A
        // selected unit not found in the list leaves selectedUnitNum at -1, which also gives index
        // 0.
        selectUnitPlayerList.Clear();
        selectUnitPlayerList = TeamManager.Tm.unitDictPlayer.Values.ToList();

        Unit targetUnit = null;
        if (selectedUnit == null)
        {
          targetUnit = selectUnitPlayerList[0];
        }
        else
        {
            // get curSelectNum
            int selectedUnitNum = -1;
            foreach (Unit ul in selectUnitPlayerList)
            {
                if (ul == selectedUnit)
                {
                    selectedUnitNum = selectUnitPlayerList.IndexOf(ul);
                    break;
                }
            }

            // check last num ou pas
            if (selectedUnitNum == selectUnitPlayerList.Count -1)
            {
                targetUnit = selectUnitPlayerList[0];
            }
            else
            {
                targetUnit = selectUnitPlayerList[selectedUnitNum + 1];
            }
        }

        // An out-of-level target is assigned to selectedUnit directly, with the sound, and the
        // method recurses so the search continues from it. Only an in-level unit is passed to
        // EventManager.SelectUnit.
        if (targetUnit.isOutOfLevel)
        {
            AudioManager.Am.PlayUnitSel();
            selectedUnit = targetUnit;
            SelectNextUnit();
        }
        else
        {
            EventManager.SelectUnit(targetUnit);
        }
    }

    public void SelectNode()
    {
        EventManager.SelectUnit(TeamManager.Tm.unitDictPlayer[TeamManager.Tm.teamDatas.unitNodeId]);
    }

    public void SelectUnitByNum(int numIndex)
    {
        selectUnitPlayerList.Clear();
        selectUnitPlayerList = TeamManager.Tm.unitDictPlayer.Values.ToList();

        // Indices at or past the count, and out-of-level units, are ignored, leaving the selection
        // unchanged.
        if (selectUnitPlayerList.Count > numIndex)
        {
            if (!selectUnitPlayerList[numIndex].isOutOfLevel)
            {
                Unit targetUnit = selectUnitPlayerList[numIndex];
                EventManager.SelectUnit(targetUnit);
            }
        }
    }

    //------------------------------CanvasManager----------------------------
    public void SetActivePause(bool pause)
    {
        gameIsPaused = pause;

        if (gameIsPaused)
        {
            // The running fade is killed before a new one starts, so two tweens never compete for
            // the alpha. Showing waits 0.3 s, while hiding starts at once.
            pauseActiveAlertTweener.Kill();
            pauseActiveAlertTweener = pauseActiveAlert.DOFade(1f, 0.3f).SetEase(Ease.OutCubic).SetDelay(0.3f);
        }
        else
        {
            pauseActiveAlertTweener.Kill();
            pauseActiveAlertTweener = pauseActiveAlert.DOFade(0f, 0.3f).SetEase(Ease.OutCubic);
        }
    }

    public void StoreAllTileActions()
    {
        // Requires selectedUnit. It recomputes that unit's actions in range and resets the hover
        // menu.
        selectedUnit.unitAI.AllTileActionInRange();
        CanvasManager.Can.overActionMenu.ResetMenu();
    }

    public void ValidAction()
    {
        // Requires currentUnitAction to be set. The action is cleared only after it has been
        // resolved.
        ResolveAction(currentUnitAction);
        ResetAction();
    }

    private void ResolveAction(UnitAction unitAction)
    {
        // Marks the actor as acting, dispatches on actionType, charges energy, then refreshes
        // relations. needFollow becomes true only when a node moves by Move or Movetile, and it is
        // passed on as companionFollowNode.
        Unit actor = unitAction.actor;
        Tile target = unitAction.tileTarget;

        bool needFollow = false;

        actor.actionActive = true;

        switch (unitAction.actionType)
        {
            case UnitAction.ActionType.Move:
                {
                    if (actor.UnitIsNode)
                    {
                        needFollow = true;
                    }
                    actor.unitMovement.MoveUnitTo(unitAction.tileTarget, 0);
                    break;
                }
            case UnitAction.ActionType.Movetile:
                {
                    if (actor.UnitIsNode)
                    {
                        needFollow = true;
                    }
                    actor.unitMovement.FaceAction(unitAction.tileTarget);

                    // value holds the new step level as text. float.Parse throws on text it cannot
                    // parse.
                    target.SetStepLevel(float.Parse(unitAction.value), false);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.Convert:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    // Target-based cases look up the occupant by target.UnitId, so they need a
                    // unit on the target tile.
                    UnitsManager.Um.unitListGlobal[target.UnitId].unitConvert.ConvertUnit();
                    DialogboxManager.Dm.AddMessageStack(new string[] { "303", "115" });
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.Disband:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    TeamManager.Tm.DisbandUnit(UnitsManager.Um.unitListGlobal[target.UnitId]);
                    DialogboxManager.Dm.AddMessageStack(new string[] { "310" });
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.Attack:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    ResolveAttack(unitAction.actor, UnitsManager.Um.unitListGlobal[target.UnitId]);
                    // Attack is the only case using the ATTACK down-time entry. The other cases
                    // use NONE, except Move, which sets no down time here.
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.ATTACK]);
                    break;
                }
            case UnitAction.ActionType.Repair:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    UnitsManager.Um.unitListGlobal[target.UnitId].HealUnit(actor.HealStrength);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.Hack:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    // The freeze amount is HackStrength times 10, e.g. 3 gives 30.
                    UnitsManager.Um.unitListGlobal[target.UnitId].FreezeUnit(unitAction.actor.HackStrength * 10);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.Swaptile:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    SwapTile(target);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.Flatten:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    FlattenTile(target);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.Decoy:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    DecoyDrop(target,actor);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }            
            case UnitAction.ActionType.Respawn:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    RespawnCall(target);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.FollowAll:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    FollowNode(true);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.UnfollowAll:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    FollowNode(false);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.Follow:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    FollowNode(true, unitAction.actor);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
            case UnitAction.ActionType.Unfollow:
                {
                    actor.unitMovement.FaceAction(unitAction.tileTarget);
                    FollowNode(false, unitAction.actor);
                    actor.InitiateDownTime(actor.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                    break;
                }
        }

        // Energy is charged to player actors for every action type except None and Respawn.
        if ( unitAction.actionType != UnitAction.ActionType.None && unitAction.actionType!=UnitAction.ActionType.Respawn)
        {
            if (actor.unitDatas.unitFaction == Unit.UnitFaction.player)
            {
                actor.ConsumeEnergy(unitAction.actionType);
            }
        }

        // Runs after every resolution, including action types the switch does not handle.
        UpdateUnitsRelations(needFollow);
    }
    
    public void FollowNode(bool follow, Unit target = null)
    {
        // With no target, sets StickyAi on every non-node player unit; with a target, only on that
        // unit. Nodes are never changed. ResolveAction passes the actor itself as the target for
        // Follow and Unfollow.
        foreach (Unit unit in TeamManager.Tm.UnitListPlayer)
        {
            if (!unit.UnitIsNode)
            {
                if (target == unit || target == null)
                {
                    unit.StickyAi = follow;
                }
                
            }
        }
    }

    public bool TestRessourcesEnergy(Unit unit, UnitAction.ActionType actionType)
    {
        // The comparison is strictly less, so a cost of 5 with 5 energy returns false.
        return unit.energyCost[actionType] < TeamManager.Tm.EnergyCur;
    }

    public void ResolveAttack(Unit attacker, Unit defender)
    {
        // The shot is created and fired in every case, and its last argument is true when the
        // attack does not exceed the defense. Damage happens only when AttackStrength is greater,
        // so 4 against 4 only plays the shot.
        Vector3 startCoords = attacker.unitMesh.firePoint.position;
        Vector3 targetCoords = defender.unitMesh.impactPoint.position;
        Vector3 direction = (targetCoords - startCoords ).normalized;

        Quaternion targetRotation = Quaternion.LookRotation(direction);

        GameObject shot001 = Instantiate(pfLaserShot001, (targetCoords - startCoords) / 2, targetRotation);
        shot001.GetComponent<Shot001>().Fire(startCoords, targetCoords, attacker.AttackStrength <= defender.DefenseStrength);

        if (attacker.AttackStrength > defender.DefenseStrength)
        {
            defender.HurtUnit();
            DialogboxManager.Dm.AddMessageStack(new string[] { "302" });
        }
    }

    public void ResolveDisrupt(Unit attacker, Unit defender)
    {
        Vector3 startCoords = attacker.unitMesh.firePoint.position;
        Vector3 targetCoords = defender.unitMesh.impactPoint.position;
        Vector3 direction = (targetCoords - startCoords).normalized;

        Quaternion targetRotation = Quaternion.LookRotation(direction);

        GameObject shot001 = Instantiate(pfLaserShot001, (targetCoords - startCoords) / 2, targetRotation);
        // Always fired with true. The defender is disbanded only when DisruptStrength exceeds its
        // DefenseStrength.
        shot001.GetComponent<Shot001>().Fire(startCoords, targetCoords, true);

        if ( attacker.DisruptStrength > defender.DefenseStrength)
        {
            TeamManager.Tm.DisbandUnit(defender);
            DialogboxManager.Dm.AddMessageStack(new string[] { "310" });
        }     
    }

    /// <summary>
    /// Toggles between BLUE and WHITE. Any type other than BLUE becomes BLUE.
    /// </summary>
    private void SwapTile(Tile tile)
    {
        // if tile is already - enter unliefted
        if (tile.tileDatas.tileType == Tile.TileType.BLUE)
            tile.SwapTileType(Tile.TileType.WHITE);
        else
            // else unliefted -> raise
            tile.SwapTileType(Tile.TileType.BLUE);   
    }

    /// <summary>
    /// Only BLUE neighbours are levelled, and the centre tile is untouched. The centre's height Y
    /// divided by tileStep gives the step level, e.g. Y 1.5 with tileStep 0.5 gives 3.
    /// </summary>
    private void FlattenTile(Tile tile)
    {
        foreach (Tile neighbour in tile.neighbours)
        {
            if ( neighbour.tileDatas.tileType == Tile.TileType.BLUE)
                neighbour.SetStepLevel(tile.tileDatas.Y/MapManager.Map.tileStep, true);
        }
    }

    /// <summary>
    /// The id is "decoy" plus the tile id, so itemList.Add throws while a decoy with that id is
    /// still listed. The steps follow SetUpItems: register, attach to the tile, mark live, then
    /// call Setup with 10 + 15 × TechStrength, e.g. TechStrength 2 gives 40.
    /// </summary>
    private void DecoyDrop(Tile tile, Unit actor)
    {
        // LET DECOY ITEM INITIATE ITSELF

        // 1 instantiate
        GameObject item = Instantiate(prefabItemDecoy, tile.transform.position, Quaternion.identity, itemsCont.transform);
        Item itemComponent = item.GetComponent<Item>();
        // 2 add to list
        itemComponent.itemDatas.itemId = "decoy"+tile.tileDatas.tileId;
        itemList.Add(itemComponent.itemDatas.itemId, itemComponent);

        // 3 set tile
        itemComponent.tile = tile;
        // 3 add to tile
        itemComponent.tile.AddItem(itemComponent.itemDatas.itemId);
       
        // ok this item is ready   
        itemComponent.isLive = true;
        item.GetComponent<ItemDecoy>().Setup(10f+actor.TechStrength * 15f);     
    }

    private void RespawnCall(Tile tile)
    {       
        // Only a respawnTerminal item on the tile is used. A missing item or one of another type
        // is logged, and nothing else happens here.
        Item item = tile.GetTileItem();

        if (item == null)
        {
            Debug.Log("RespawnCall Error : tile item null");
            return;
        }

        if (item.itemDatas.itemType == ItemDatas.ItemType.respawnTerminal)
        {
            item.GetComponent<ItemRespawnTerminal>().UseCell();
        }
        else
        {
            Debug.Log("RespawnCall Error : tile item not typeof respawnTerminal");
        }
    }

    private void AbordAction()
    {
        ResetAction();
    }

    public void ResetAction()
    {
        // Clearing the field is the only effect. Reachable-tile highlights and menus are left as
        // they are.
        if (currentUnitAction != null)
        {
            currentUnitAction = null;
        }
    }

    public void UpdateReachabledTiles()
    {
        // Diffs the two lists so that only changed tiles get a UI call. Example: current {A, B}
        // and new {B, C} turn A off and C on and leave B alone. Current then becomes {B, C}, and
        // new is emptied for the next fill.
        foreach (Tile tile in curReachabledTiles)
        {
            if (!newReachabledTiles.Contains(tile))
            {
                tile.tileInteract.UiReachableTile(false);
            }
        }

        foreach (Tile tile in newReachabledTiles)
        {
            if (!curReachabledTiles.Contains(tile))
            {
                tile.tileInteract.UiReachableTile(true);
            }
        }

        curReachabledTiles = new List<Tile>(newReachabledTiles);
        newReachabledTiles.Clear();
    }

    public void ClearBeforeLeaveLevel()
    {
        // Empties the list without calling UiReachableTile(false), so highlights on those tiles
        // are not switched off here.
        curReachabledTiles.Clear();
        CanvasManager.Can.overActionMenu.ClearOverActionMenu();
    }
    #endregion Action
}
