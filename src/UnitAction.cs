/*
 * Holds one unit action: its kind, the acting unit, an optional target tile and a free string
 * value. The resource check passes the actor and action type to
 * GameManager.Gm.TestRessourcesEnergy and returns its answer.
 */
using UnityEngine;

[System.Serializable]
public class UnitAction
{
    public enum ActionType
    {
        Move,
        Movetile,
        Convert,
        Disband,
        Attack,
        Collect,
        Repair,
        Swaptile,
        Hack,
        Flatten,
        Decoy,
        Respawn,

        FollowAll,
        UnfollowAll,
        Follow,
        Unfollow,
        Select,
        SelectCurrent,

        None
    }


    public ActionType actionType;
    public Unit actor;
    public Tile tileTarget;
    public string value;

    /// <summary>
    /// The constructor leaves value null, so it has to be assigned separately.
    /// </summary>
    public UnitAction(ActionType _actionType, Unit _actor, Tile tileTarget = null)
    {
        this.actionType = _actionType;
        this.actor = _actor;
        this.tileTarget = tileTarget;
    }

    public bool HasEnoughRessources
    {
        get
        {
            return GameManager.Gm.TestRessourcesEnergy(this.actor, this.actionType);
        }
    }
}
