/*
 * For the unit on the same GameObject, AllTileActionInRange empties every map tile's action list,
 * then refills tiles within the larger of view and move distance: Move after a path check,
 * Movetile for a node, plugin and item actions, and through AddUnitActions what the unit standing
 * there allows. Move targets also go into GameManager.newReachabledTiles, which
 * UpdateReachabledTiles then shows. For an enemy, Update calls SentryAct on each frame it is live,
 * idle and unfrozen while play runs. Every path through SentryAct sets a down time, directly or
 * through UnitMovement.MoveUnitTo.
 */
using System.Collections.Generic;
using UnityEngine;

// Stores what the selected unit can do on each tile; makes enemy sentries act on their own.
public class UnitAI : MonoBehaviour
{
    public enum ActionDelayType { NONE, ATTACK }

    Unit unit;
    /// <summary>
    /// Filled in Awake with the only two keys it ever holds. UnitMovement reads NONE after each
    /// walk or refused move, and SentryAct reads ATTACK.
    /// </summary>
    public Dictionary<ActionDelayType, float> actionDelayValue = new Dictionary<ActionDelayType, float>();
    [SerializeField]
    private float delayNone = 0.5f;
    [SerializeField]
    private float delayAttack = 1.5f;
    /// <summary>
    /// Added to the ATTACK delay after each sentry attack or disrupt, and used alone as the down
    /// time when a sentry has nothing to do.
    /// </summary>
    [SerializeField]
    private float sentryDelay = 1.5f;
    /// <summary>
    /// A blue tile already at this level is offered one step down instead of up.
    /// </summary>
    [SerializeField]
    private int tileLevelMax = 4;
    // an errand vessel in view could not be converted for want of a slot (message "113")
    public bool convertRefused;

    private void Awake()
    {
        unit = GetComponent<Unit>();
        actionDelayValue[ActionDelayType.NONE] = delayNone;
        actionDelayValue[ActionDelayType.ATTACK] = delayAttack;
    }

    private void Update()
    {
        if (unit.unitDatas.unitFaction == Unit.UnitFaction.enemy && unit.isLive && !unit.actionActive && !unit.IsFrozen
            && !GameManager.Gm.gameIsPaused && !RootManager.Rm.debugNonAggressiveMode)
        {
            SentryAct();
        }
    }

    #region Player
    /// <summary>
    /// Tiles out of range end with no actions, and so does every tile while this unit is busy or
    /// out of the level; the reachable display is still refreshed then.
    /// </summary>
    public void AllTileActionInRange()
    {
        foreach (Tile tile in MapManager.Map.mapTiles)
        {
            tile.tileActions.Clear();
        }
        GameManager.Gm.newReachabledTiles.Clear();
        convertRefused = false;

        if (!unit.actionActive && !unit.isOutOfLevel)
        {
            TeamDatas team = TeamManager.Tm.teamDatas;
            // With view 3 and move 5, tiles at distance 4 or 5 can get Move but skip everything
            // after the view check.
            foreach (MapManager.DistTileItem dti in MapManager.Map.GetTilesFromPointsByDistance(unit.Tile, Mathf.Max(unit.ViewDistance, unit.MoveDistance)))
            {
                Tile tile = dti.tile;
                List<UnitAction.ActionType> actions = tile.tileActions;
                Unit other = string.IsNullOrEmpty(tile.UnitId) ? null : UnitsManager.Um.unitListGlobal[tile.UnitId];

                if (other == null && !tile.blocking && dti.dist <= unit.MoveDistance)
                {
                    List<MapManager.GraphItem> path = MapManager.Map.GetUnitPathTo(unit, tile);
                    // The path must end on the tile, and the distance at its end must fit
                    // MoveDistance. So a tile at distance 3 whose path detours to 6 gets no Move
                    // with MoveDistance 5.
                    MapManager.GraphItem last = path[path.Count - 1];
                    if (path.Count > 1 && last.tile == tile && last.dist <= unit.MoveDistance)
                    {
                        actions.Add(UnitAction.ActionType.Move);
                        GameManager.Gm.newReachabledTiles.Add(tile);
                    }
                }

                if (dti.dist > unit.ViewDistance)
                {
                    continue;
                }

                // A blue tile, with what stands on it, goes one step up when not above the node, else one step down.
                if (unit.UnitIsNode && team.nodeUpgradeMoveTile > 0 && tile.tileDatas.tileType == Tile.TileType.BLUE && !tile.blocking)
                {
                    // Levels count tile steps. With tileStep 0.5, a tile at Y 1.0 is level 2 and a
                    // node at Y 1.5 is level 3, so 2 ≤ 3 and 2 < 4 give target 3; a tile above the
                    // node, or at tileLevelMax, gets level − 1.
                    int level = Mathf.RoundToInt(tile.tileDatas.Y / MapManager.Map.tileStep);
                    int nodeLevel = Mathf.RoundToInt(unit.Tile.tileDatas.Y / MapManager.Map.tileStep);
                    int targetLevel = (level <= nodeLevel && level < tileLevelMax) ? level + 1 : level - 1;
                    if (targetLevel >= 0)
                    {
                        actions.Add(UnitAction.ActionType.Movetile);
                        tile.moveTileValue = targetLevel.ToString();
                    }
                }

                // The unit's own tile also arrives here, with other == unit.
                if (other != null)
                {
                    AddUnitActions(actions, other, team);
                }

                if (unit.HasPlugin(ItemBlueprint.BlueprintType.swaptile) && !tile.blocking)
                {
                    actions.Add(UnitAction.ActionType.Swaptile);
                }
                if (unit.HasPlugin(ItemBlueprint.BlueprintType.leveltiles) && !tile.blocking)
                {
                    actions.Add(UnitAction.ActionType.Flatten);
                }
                Item item = tile.GetTileItem();
                if (unit.HasPlugin(ItemBlueprint.BlueprintType.decoy) && other == null && !tile.blocking && item == null)
                {
                    actions.Add(UnitAction.ActionType.Decoy);
                }
                // Respawn depends only on the item, so blocking or occupied terminals get it too.
                if (item != null && item.itemDatas.itemType == ItemDatas.ItemType.respawnTerminal)
                {
                    actions.Add(UnitAction.ActionType.Respawn);
                }
            }
        }

        GameManager.Gm.UpdateReachabledTiles();
    }

    void AddUnitActions(List<UnitAction.ActionType> actions, Unit other, TeamDatas team)
    {
        Unit.UnitFaction faction = other.unitDatas.unitFaction;

        if (other == unit)
        {
            // Each companion still in the level adds FollowAll or UnfollowAll by its StickyAi,
            // each at most once, so a team with one sticky and one free companion gets both.
            if (unit.UnitIsNode)
            {
                foreach (Unit u in TeamManager.Tm.UnitListPlayer)
                {
                    if (!u.UnitIsNode && !u.isOutOfLevel)
                    {
                        UnitAction.ActionType followType = u.StickyAi ? UnitAction.ActionType.UnfollowAll : UnitAction.ActionType.FollowAll;
                        if (!actions.Contains(followType))
                        {
                            actions.Add(followType);
                        }
                    }
                }
            }
            else
            {
                actions.Add(unit.StickyAi ? UnitAction.ActionType.Unfollow : UnitAction.ActionType.Follow);
            }
        }

        if (unit.UnitIsNode && team.nodeUpgradeConvert > 0 && faction == Unit.UnitFaction.neutral && other.unitDatas.unitType == Unit.UnitType.errand)
        {
            // A companion joins only while the team has a free slot.
            if (TeamManager.Tm.unitDictPlayer.Count - 1 < TeamManager.Tm.CompanionSlots)
            {
                actions.Add(UnitAction.ActionType.Convert);
            }
            else
            {
                // With CompanionSlots 2, a unitDictPlayer of 3 units gives 2 < 2 and lands here,
                // while one of 2 units gives 1 < 2 and allows Convert.
                convertRefused = true;
            }
        }

        if (unit.UnitIsNode && faction == Unit.UnitFaction.player && other != unit)
        {
            actions.Add(UnitAction.ActionType.Disband);
        }

        if (faction == Unit.UnitFaction.enemy)
        {
            if (unit.AttackStrength > 0)
            {
                actions.Add(UnitAction.ActionType.Attack);
            }
            if (unit.HackStrength > 0)
            {
                actions.Add(UnitAction.ActionType.Hack);
            }
        }

        // There is no other != unit check here, so a damaged healer can repair itself.
        if (faction == Unit.UnitFaction.player && unit.HealStrength > 0 && other.unitDatas.structureCur < other.unitDatas.structureMax)
        {
            actions.Add(UnitAction.ActionType.Repair);
        }
    }
    #endregion Player

    #region Enemy
    // Attack or disrupt a player unit in view (nearest first, ties at random), else go to a decoy, else back to base.
    void SentryAct()
    {
        // One option per available action on each player unit in view, with its tile distance as
        // priority; a node can be attacked but not disrupted.
        List<UnitActionInRange> options = new List<UnitActionInRange>();
        foreach (MapManager.DistTileItem dti in MapManager.Map.GetTilesFromPointsByDistance(unit.Tile, unit.ViewDistance))
        {
            if (string.IsNullOrEmpty(dti.tile.UnitId))
            {
                continue;
            }
            Unit target = UnitsManager.Um.unitListGlobal[dti.tile.UnitId];
            if (target.unitDatas.unitFaction != Unit.UnitFaction.player)
            {
                continue;
            }
            if (unit.AttackStrength > 0)
            {
                options.Add(new UnitActionInRange(dti.tile, dti.dist, dti.dist, UnitActionInRange.ActionType.Attack));
            }
            if (!target.UnitIsNode && unit.DisruptStrength > 0)
            {
                options.Add(new UnitActionInRange(dti.tile, dti.dist, dti.dist, UnitActionInRange.ActionType.Disrupt));
            }
        }

        // Standing on the goal already, or finding no free reachable step toward it, adds no
        // option.
        if (options.Count == 0)
        {
            int attractions = unit.unitDatas.attractionTiles.Count;
            Tile goal = FindTile(attractions > 0 ? unit.unitDatas.attractionTiles[attractions - 1] : unit.unitDatas.baseTile);
            Tile next = goal == unit.Tile ? null : GetMoveTile(goal);
            if (next != null)
            {
                options.Add(new UnitActionInRange(next, 0f, 0f, attractions > 0 ? UnitActionInRange.ActionType.DecoyAttraction : UnitActionInRange.ActionType.Move));
            }
        }

        if (options.Count == 0)
        {
            unit.InitiateDownTime(sentryDelay);
            return;
        }

        // With Attack and Disrupt on one unit at distance 2, Attack on another at 2 and one more
        // at 3, each of the three options at 2 has a 1/3 chance. Random.Range with ints excludes
        // its upper bound, so the index stays in range.
        float minDist = Mathf.Infinity;
        foreach (UnitActionInRange o in options)
        {
            minDist = Mathf.Min(minDist, o.distance);
        }
        List<UnitActionInRange> nearest = options.FindAll(o => o.distance == minDist);
        UnitActionInRange option = nearest[Random.Range(0, nearest.Count)];
        Unit defender = string.IsNullOrEmpty(option.tile.UnitId) ? null : UnitsManager.Um.unitListGlobal[option.tile.UnitId];

        switch (option.action)
        {
            case UnitActionInRange.ActionType.Attack:
                unit.unitMovement.FaceAction(option.tile);
                GameManager.Gm.ResolveAttack(unit, defender);
                // With the field defaults the sentry waits 1.5 + 1.5 = 3 s.
                unit.InitiateDownTime(actionDelayValue[ActionDelayType.ATTACK] + sentryDelay);
                break;
            case UnitActionInRange.ActionType.Disrupt:
                unit.unitMovement.FaceAction(option.tile);
                GameManager.Gm.ResolveDisrupt(unit, defender);
                unit.InitiateDownTime(actionDelayValue[ActionDelayType.ATTACK] + sentryDelay);
                break;
            default:
                unit.unitDatas.targetTile = option.tile.tileDatas.tileId;
                unit.unitMovement.MoveUnitTo(option.tile, 0f);
                break;
        }
    }

    Tile FindTile(string tileId)
    {
        return MapManager.Map.mapTiles.Find(t => t.tileDatas.tileId == tileId);
    }

    // The furthest free tile of the path toward goal that this turn's move reaches.
    Tile GetMoveTile(Tile goal)
    {
        // Returns null when the goal is unreachable. Otherwise it returns the first entry,
        // counting back from the goal, that is within MoveDistance and holds no unit, and never
        // path[0]. Distances 0,1,2,3,4 with MoveDistance 2 and the entry at 2 occupied give the
        // entry at 1.
        List<MapManager.GraphItem> path = MapManager.Map.GetUnitPathTo(unit, goal, true);
        if (path[path.Count - 1].tile != goal)
        {
            return null;
        }
        for (int i = path.Count - 1; i > 0; i--)
        {
            if (path[i].dist <= unit.MoveDistance && string.IsNullOrEmpty(path[i].tile.UnitId))
            {
                return path[i].tile;
            }
        }
        return null;
    }
    #endregion Enemy
}
