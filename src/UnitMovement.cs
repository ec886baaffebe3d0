/*
 * MoveUnitTo checks that a path reaches the target, stops any gathering, claims the target tile at
 * once and starts the Walk coroutine, replacing a walk already running. Walk moves the transform
 * step by step and then sets UnitAI's NONE down time. For a player unit it then runs MeetTile,
 * which plays the tile's triggers and meets the items on the tile and on its neighbours; other
 * units only refresh actions and visibility. MeetItem dispatches by item type, and both kinds of
 * portal take the unit off the map through LeaveLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

// Walks a unit along its path from tile to tile, then applies what it meets where it stops.
public class UnitMovement : MonoBehaviour
{
    Unit unit;
    [SerializeField]
    private float moveSpeed = 4f;
    [SerializeField]
    private float faceDuration = 0.3f;
    private IEnumerator walk;
    /// <summary>
    /// The one resource point being gathered, or null; LeaveRessource releases it before every
    /// move.
    /// </summary>
    private ItemRessources collecting;

    private void Awake()
    {
        unit = GetComponent<Unit>();
    }

    public void MoveUnitTo(Tile targetTile, float delay)
    {
        List<MapManager.GraphItem> path = MapManager.Map.GetUnitPathTo(unit, targetTile, true);
        // Fewer than two entries means there is nowhere to go, and a path ending elsewhere means
        // the target is unreachable. Either way the unit stays put with the short NONE down time.
        if (path.Count < 2 || path[path.Count - 1].tile != targetTile)
        {
            unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
            return;
        }

        LeaveRessource();
        // Busy while walking: the down time starts once the unit stops.
        unit.InitiateDownTime(0f);
        // The tile is taken at once, so that paths and links computed meanwhile see the unit there.
        unit.Tile = targetTile;

        // Only one walk runs at a time. Because Walk moves from wherever the transform stands, a
        // replacing walk picks up mid-step.
        if (walk != null)
        {
            StopCoroutine(walk);
        }
        walk = Walk(path, delay);
        StartCoroutine(walk);
    }

    IEnumerator Walk(List<MapManager.GraphItem> path, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        unit.unitAudio.PlayMove();
        unit.unitMesh.SetAnimationState(true);

        foreach (MapManager.GraphItem step in path)
        {
            Transform stepTransform = step.tile.transform;
            if (transform.position != stepTransform.position)
            {
                transform.LookAt(new Vector3(stepTransform.position.x, transform.position.y, stepTransform.position.z));
            }
            // Exact equality ends the loop because Vector3.MoveTowards returns the target once it
            // is within the step. At moveSpeed 4 and 60 frames a second, each step is about 0.067
            // units.
            while (transform.position != stepTransform.position)
            {
                transform.position = Vector3.MoveTowards(transform.position, stepTransform.position, moveSpeed * Time.deltaTime);
                yield return null;
            }
        }

        walk = null;
        unit.unitAudio.StopMove();
        unit.unitMesh.SetAnimationState(false);
        // The down time runs from arrival, not from when the move was ordered.
        unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);

        if (unit.unitDatas.unitFaction == Unit.UnitFaction.player)
        {
            MeetTile(unit.Tile);
        }
        else
        {
            GameManager.Gm.UpdateActionAndVisibility();
        }
    }

    /// <summary>
    /// Turns about Y only, over faceDuration; no turn is made toward the unit's own tile.
    /// </summary>
    public void FaceAction(Tile tile)
    {
        if (tile != unit.Tile)
        {
            transform.DOLookAt(new Vector3(tile.transform.position.x, transform.position.y, tile.transform.position.z), faceDuration, AxisConstraint.Y);
        }
    }

    public void LeaveRessource()
    {
        if (collecting != null)
        {
            collecting.StopCollect();
            // Clearing the back reference frees the point, since MeetItem lets a unit gather only
            // from a point with no unit.
            collecting.unit = null;
            collecting = null;
        }
    }

    #region Items
    // Items are met on the tile where the unit stops; keys, blueprints, cells and resource points next to it too.
    void MeetTile(Tile tile)
    {
        foreach (EventTrigger trigger in tile.GetTileTriggers())
        {
            trigger.PlayTrigger(unit);
        }

        // Only the stop tile counts as onTile, so portals act only there.
        MeetItem(tile.GetTileItem(), true);
        foreach (Tile neighbour in tile.neighbours)
        {
            MeetItem(neighbour.GetTileItem(), false);
        }
    }

    void MeetItem(Item item, bool onTile)
    {
        // After a transmutation or a companion's portal on the stop tile, isOutOfLevel is set, so
        // items on the neighbours are ignored.
        if (item == null || unit.isOutOfLevel)
        {
            return;
        }

        switch (item.itemDatas.itemType)
        {
            case ItemDatas.ItemType.key:
                if (!item.itemDatas.isUsed)
                {
                    item.GetComponent<ItemKey>().PickupKey();
                }
                break;
            case ItemDatas.ItemType.blueprint:
                if (!item.itemDatas.isUsed)
                {
                    item.GetComponent<ItemBlueprint>().PickupBlueprint();
                }
                break;
            case ItemDatas.ItemType.cell:
                if (!item.itemDatas.isUsed)
                {
                    item.UseItem(true, 0);
                    item.SetRenderState(false);
                    TeamManager.Tm.teamDatas.cells += 1;
                    TeamManager.Tm.UpdateRessourcesDisplay();
                    DialogboxManager.Dm.AddMessageStack(new string[] { "117" });
                }
                break;
            case ItemDatas.ItemType.ressource:
                ItemRessources ressources = item.GetComponent<ItemRessources>();
                // A unit gathers from at most one point at a time. With two free points around the
                // stop, only the first one met is gathered: the own tile first, then neighbours in
                // list order.
                if (ressources.unit == null && collecting == null)
                {
                    collecting = ressources;
                    ressources.unit = unit;
                    ressources.StartCollect(gameObject, unit.GatherStrength);
                    DialogboxManager.Dm.AddMessageStack(new string[] { "104" });
                }
                break;
            case ItemDatas.ItemType.portal:
                if (onTile)
                {
                    EnterPortal(item.GetComponent<ItemPortal>());
                }
                break;
            case ItemDatas.ItemType.transmutationPortal:
                if (onTile && !unit.UnitIsNode)
                {
                    Transmute(item.GetComponent<ItemTransmutationPortal>());
                }
                break;
        }
    }

    void EnterPortal(ItemPortal portal)
    {
        if (!portal.IsOperational)
        {
            return;
        }

        if (!unit.UnitIsNode)
        {
            LeaveLevel();
            transform.position = GameManager.Gm.warpZone.transform.position;
            DialogboxManager.Dm.AddMessageStack(new string[] { "401" });
            GameManager.Gm.UpdateUnitsRelations();
            return;
        }

        List<Unit> companionsInLevel = new List<Unit>();
        foreach (Unit u in TeamManager.Tm.UnitListPlayer)
        {
            if (!u.UnitIsNode && !u.isOutOfLevel)
            {
                companionsInLevel.Add(u);
            }
        }

        // The last portal waits until no companion is left in the level. The end portal waits
        // until unitDictPlayer holds a single unit, counting companions already out of the level.
        if (portal.isLastPortal && companionsInLevel.Count > 0)
        {
            DialogboxManager.Dm.AddMessageStack(new string[] { "410" });
            return;
        }
        if (portal.isEndOfGame && TeamManager.Tm.unitDictPlayer.Count > 1)
        {
            DialogboxManager.Dm.AddMessageStack(new string[] { "411" });
            return;
        }

        unit.isLive = false;
        DialogboxManager.Dm.AddMessageStack(new string[] { "400" });
        // Companions still in the level are lost; those already gone through a portal stay in the
        // team.
        foreach (Unit u in companionsInLevel)
        {
            TeamManager.Tm.LoseUnit(u);
        }
        if (companionsInLevel.Count > 0)
        {
            DialogboxManager.Dm.AddMessageStack(new string[] { companionsInLevel.Count == 1 ? "402" : "403" });
        }

        portal.TriggerPortalEffect();
        if (portal.isEndOfGame)
        {
            MasterManager.Mm.GameEnded();
        }
        else
        {
            MasterManager.Mm.GotoLevel(portal.toLevel);
        }
    }

    void Transmute(ItemTransmutationPortal transmutationPortal)
    {
        TeamManager.Tm.DisbandUnit(unit, false);
        LeaveLevel();
        GameManager.Gm.companionsStasis.AddUnit(unit);
        transmutationPortal.TriggerTransmutEffect();
        DialogboxManager.Dm.AddMessageStack(new string[] { "405", "406" });
        GameManager.Gm.UpdateUnitsRelations();
    }

    // Off the map: no tile, no longer listed in the level; a companion stays in the team.
    void LeaveLevel()
    {
        unit.isOutOfLevel = true;
        UnitsManager.Um.unitListGlobal.Remove(unit.unitDatas.unitId);
        unit.Tile = null;
        // A selected unit that leaves hands the selection to the node.
        if (GameManager.Gm.selectedUnit == unit)
        {
            GameManager.Gm.SelectNode();
        }
    }
    #endregion Items
}
