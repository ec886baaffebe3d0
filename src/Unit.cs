/*
 * A unit holds its saved UnitDatas and derives its live stats from them. SetParam resets every
 * stat to the base values, applies its type's changes and then each fitted plugin, so it runs
 * again whenever type or plugins change. InitUnit places the unit on its start tile, registers it
 * in UnitsManager's list and runs SetParam. Update counts down the freeze time and the down time
 * after an action while the unit is live and the game is not paused. HurtUnit takes one structure
 * point and, at zero, ends the game for the node or removes any other unit, passing a companion to
 * TeamManager.LoseUnit first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A vessel on the map: its datas, its tile, its stats from type and fitted plugins, its down and freeze times.
public class Unit : MonoBehaviour
{
    public enum UnitFaction { player, enemy, neutral, ally }
    public enum UnitType { node, companion, errand, sentry }

    public UnitDatas unitDatas;
    /// <summary>
    /// Backing field; it is set through the Tile property so the tile's UnitId follows.
    /// </summary>
    private Tile tile;

    public bool isLive;
    public bool isOutOfLevel;
    public bool actionActive;
    public float distToNode;
    public float distanceToClosest;
    public Unit closestUnit;
    public int linkToNode;

    [Header("Parts")]
    public UnitMovement unitMovement;
    public UnitAI unitAI;
    public UnitConvert unitConvert;
    public UnitAudio unitAudio;
    public UnitMesh unitMesh;
    public UnitUI unitUI;
    public ScanCard scanCard;
    public GameObject overMarker;
    public Image behaviourImage;
    public GameObject chargingParticules;
    [SerializeField]
    private GameObject convertEffect;

    [Header("Read only")]
    [SerializeField]
    private float downTimer;
    [SerializeField]
    private float freezeTimer;

    /// <summary>
    /// Energy cost of each action type, rebuilt by SetParam.
    /// </summary>
    public Dictionary<UnitAction.ActionType, float> energyCost = new Dictionary<UnitAction.ActionType, float>();

    public int ViewDistance { get; private set; }
    public float MoveDistance { get; private set; }
    public float MoveStrength { get; private set; }
    public float AttackStrength { get; private set; }
    public float DefenseStrengthBase { get; private set; }
    public float DefenseModifier { get; set; }
    /// <summary>
    /// The modifier is set from outside and SetParam does not reset it, unlike the base.
    /// </summary>
    public float DefenseStrength { get { return DefenseStrengthBase + DefenseModifier; } }
    public float DisruptStrength { get; private set; }
    public float HealStrength { get; private set; }
    public float HackStrength { get; private set; }
    public float TechStrength { get; private set; }
    public float GatherStrength { get; private set; }

    public Tile Tile
    {
        get { return tile; }
        set
        {
            // The old tile is cleared only if it still names this unit, so another unit that took
            // it keeps its claim.
            if (tile != null && tile.UnitId == unitDatas.unitId)
            {
                tile.UnitId = null;
            }
            tile = value;
            if (tile != null)
            {
                tile.UnitId = unitDatas.unitId;
            }
        }
    }

    public bool UnitIsNode { get { return unitDatas.unitType == UnitType.node; } }
    /// <summary>
    /// Update lowers the timer, and the unit counts as frozen while it stays above zero.
    /// </summary>
    public bool IsFrozen { get { return freezeTimer > 0; } }

    public bool StickyAi
    {
        get { return unitDatas.stickyAi; }
        set { unitDatas.stickyAi = value; }
    }

    private void Awake()
    {
        unitMovement = GetComponent<UnitMovement>();
        unitAI = GetComponent<UnitAI>();
        unitConvert = GetComponent<UnitConvert>();
        unitAudio = GetComponent<UnitAudio>();
    }

    private void Update()
    {
        // Both timers stop while the unit is not live or the game is paused.
        if (!isLive || GameManager.Gm.gameIsPaused)
        {
            return;
        }

        if (freezeTimer > 0)
        {
            freezeTimer -= Time.deltaTime;
        }

        // The down time ends the action; the selected unit then gets its options back.
        if (actionActive && downTimer > 0)
        {
            // The down time runs only while an action is active: a 1.5 s down time ends after 1.5
            // s of unpaused frames.
            downTimer -= Time.deltaTime;
            if (downTimer <= 0)
            {
                actionActive = false;
                if (GameManager.Gm.selectedUnit == this)
                {
                    GameManager.Gm.StoreAllTileActions();
                    if (unitAI.convertRefused)
                    {
                        DialogboxManager.Dm.AddMessageStack(new string[] { "113" });
                    }
                }
            }
        }
    }

    #region Init
    public void InitUnit()
    {
        // Units other than the team's come back to their base tile; the others stand where they were put.
        Tile startTile = null;
        if (unitDatas.unitFaction != UnitFaction.player && !string.IsNullOrEmpty(unitDatas.baseTile))
        {
            // No tile with that id gives null, and the position lookup below is used.
            startTile = MapManager.Map.mapTiles.Find(t => t.tileDatas.tileId == unitDatas.baseTile);
        }
        if (startTile == null)
        {
            // The position lookup uses x and z only.
            startTile = MapManager.Map.GetTileAt(transform.position.x, transform.position.z);
        }
        if (unitDatas.unitFaction != UnitFaction.player)
        {
            // A non-player unit keeps this tile as its base for the next InitUnit.
            unitDatas.baseTile = startTile.tileDatas.tileId;
        }

        unitDatas.attractionTiles.Clear();
        Tile = startTile;
        transform.position = startTile.transform.position;
        gameObject.name = unitDatas.unitId;
        // The indexer replaces any earlier entry, so a second init adds no duplicate.
        UnitsManager.Um.unitListGlobal[unitDatas.unitId] = this;

        SetParam();
        // A unit with no structure left comes back whole: a record at 0/2 gives 2/2.
        if (unitDatas.structureCur <= 0)
        {
            unitDatas.structureCur = unitDatas.structureMax;
        }
    }

    public void SetParam()
    {
        // Base values before type and plugins; an errand gets 2 view and 2 move, and a companion
        // with a scout plugin gets 4 view, 5 move and twice the tile step as move strength.
        ViewDistance = 3;
        MoveDistance = 3f;
        MoveStrength = MapManager.Map.tileStep;
        AttackStrength = 0f;
        DefenseStrengthBase = 1f;
        DisruptStrength = 0f;
        HealStrength = 0f;
        HackStrength = 0f;
        TechStrength = 0f;
        GatherStrength = 1f;

        if (unitDatas.unitType == UnitType.errand)
        {
            ViewDistance = 2;
            MoveDistance = 2f;
        }
        else if (unitDatas.unitType == UnitType.sentry)
        {
            MoveDistance = 2f;
            AttackStrength = 2f;
            DefenseStrengthBase = 2f;
            DisruptStrength = 2f;
        }

        // Each fitted plugin adds what its message ("200"-"209") tells.
        foreach (ItemBlueprint.BlueprintType plugin in unitDatas.pluginsActive)
        {
            // Types with no case add nothing; two plugins of one type add twice, so two attack
            // plugins give 6.
            switch (plugin)
            {
                case ItemBlueprint.BlueprintType.attack:
                    AttackStrength += 3f;
                    break;
                case ItemBlueprint.BlueprintType.scout:
                    ViewDistance += 1;
                    MoveDistance += 2f;
                    MoveStrength += MapManager.Map.tileStep;
                    break;
                case ItemBlueprint.BlueprintType.repair:
                    HealStrength += 1f;
                    break;
                case ItemBlueprint.BlueprintType.protect:
                    // Enough for the neighbours' share (a third of it, rounded up) to grow too.
                    DefenseStrengthBase += 3f;
                    break;
                case ItemBlueprint.BlueprintType.gather:
                    GatherStrength += 1f;
                    break;
                case ItemBlueprint.BlueprintType.hack:
                    HackStrength += 2f;
                    break;
                case ItemBlueprint.BlueprintType.decoy:
                    TechStrength += 1f;
                    break;
            }
        }

        // The node's structure only grows with its "109" upgrade.
        if (!UnitIsNode)
        {
            // Each call sets a non-node's maximum to 2; the node keeps the maximum in its datas.
            unitDatas.structureMax = 2;
        }
        // The current value is clamped to the maximum: 3 with a maximum of 2 gives 2.
        unitDatas.structureCur = Mathf.Min(unitDatas.structureCur, unitDatas.structureMax);

        energyCost.Clear();
        // Every action type first gets 0, so ConsumeEnergy finds a cost for any type; the listed
        // ones then get their costs.
        foreach (UnitAction.ActionType type in System.Enum.GetValues(typeof(UnitAction.ActionType)))
        {
            energyCost[type] = 0f;
        }
        energyCost[UnitAction.ActionType.Move] = 1f;
        energyCost[UnitAction.ActionType.Movetile] = 2f;
        energyCost[UnitAction.ActionType.Convert] = 4f;
        energyCost[UnitAction.ActionType.Attack] = 2f;
        energyCost[UnitAction.ActionType.Repair] = 2f;
        energyCost[UnitAction.ActionType.Swaptile] = 2f;
        energyCost[UnitAction.ActionType.Hack] = 3f;
        energyCost[UnitAction.ActionType.Flatten] = 3f;
        energyCost[UnitAction.ActionType.Decoy] = 2f;
        energyCost[UnitAction.ActionType.Respawn] = 4f;

        // Shield and attack rows follow the new stats, rounded to whole rows.
        UpdateAggroEffect();
    }
    #endregion Init

    #region Actions
    public void InitiateDownTime(float t)
    {
        actionActive = true;
        // Starts the countdown that Update runs down.
        downTimer = t;
    }

    public void FreezeUnit(float t)
    {
        freezeTimer = t;
    }

    public bool HasPlugin(ItemBlueprint.BlueprintType type)
    {
        // True when any slot holds the type.
        return System.Array.IndexOf(unitDatas.pluginsActive, type) >= 0;
    }

    public void ConsumeEnergy(UnitAction.ActionType type)
    {
        // Goes through the EnergyCur setter, so the energy never drops below 0 and the display is
        // refreshed.
        TeamManager.Tm.EnergyCur -= energyCost[type];
    }

    public void HealUnit(float n)
    {
        // The heal is rounded to an integer and capped: structure 1/2 healed by 1.5 gives min(3,
        // 2) = 2.
        unitDatas.structureCur = Mathf.Min(unitDatas.structureCur + Mathf.RoundToInt(n), unitDatas.structureMax);
        UpdateTeamCard();
    }

    public void HurtUnit()
    {
        // Each hit takes exactly one point.
        unitDatas.structureCur -= 1;
        unitAudio.PlayDamaged();
        if (unitDatas.structureCur > 0)
        {
            UpdateTeamCard();
            return;
        }

        // The node at zero ends the game; its object stays in place.
        if (UnitIsNode)
        {
            isLive = false;
            MasterManager.Mm.GameOver();
            return;
        }

        // Read before LoseUnit, which changes the faction to ally.
        bool wasCompanion = unitDatas.unitFaction == UnitFaction.player;
        if (wasCompanion)
        {
            TeamManager.Tm.LoseUnit(this);
        }

        // The unit leaves the level for good.
        isLive = false;
        unitMovement.LeaveRessource();
        // The unit leaves the global list and its tile before Destroy, so the relations update
        // below no longer sees it.
        UnitsManager.Um.unitListGlobal.Remove(unitDatas.unitId);
        Tile = null;
        Destroy(gameObject);

        if (wasCompanion)
        {
            DialogboxManager.Dm.AddMessageStack(new string[] { "306" });
        }
        GameManager.Gm.UpdateUnitsRelations();
    }

    private void UpdateTeamCard()
    {
        // Only team members have a card to refresh.
        if (TeamManager.Tm.unitDictPlayer.ContainsKey(unitDatas.unitId))
        {
            CanvasManager.Can.UpdateTeamCard(gameObject);
        }
    }

    public void UpdateAggroEffect()
    {
        unitUI.UpdateShieldRows(Mathf.RoundToInt(DefenseStrength));
        unitUI.UpdateAttackStrengthRows(Mathf.RoundToInt(AttackStrength));
    }

    public IEnumerator DisplayConvertEffect()
    {
        convertEffect.SetActive(true);
        // Shown for 2 s; the caller has to run it as a coroutine.
        yield return new WaitForSeconds(2f);
        convertEffect.SetActive(false);
    }
    #endregion Actions

    #region Scan
    public string GetUnitScanLabel()
    {
        switch (unitDatas.unitType)
        {
            case UnitType.node:
                return "_vessel - node";
            case UnitType.companion:
                return "_vessel - companion";
            case UnitType.sentry:
                return "_sentry";
            default:
                return "_vessel";
        }
    }

    public string GetUnitScanId()
    {
        // A unit with id "unit_node" gives "id..unit_node".
        return "id.." + unitDatas.unitId;
    }

    public string GetUnitScanNote()
    {
        if (unitDatas.unitType == UnitType.errand)
        {
            return unitDatas.hasBeenCompanion ? "former companion" : "non-aggressive";
        }
        // Every type but errand shows its structure, as in "structure..1/2".
        return "structure.." + unitDatas.structureCur + "/" + unitDatas.structureMax;
    }
    #endregion Scan
}
