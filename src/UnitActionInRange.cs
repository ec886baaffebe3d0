/*
 * A serializable pairing of a tile with two distance values and the kind of in-range action, held
 * in public fields that the constructor sets.
 */
using UnityEngine;

[System.Serializable]
public class UnitActionInRange
{
    public enum ActionType { None, Move, Attack, Disrupt, DecoyAttraction}

    public Tile tile;
    public float distance;
    public float distanceAbs;
    public ActionType action;

    public UnitActionInRange(Tile _tile, float _distance, float _distanceAbs, ActionType _action)
    {
        this.tile = _tile;
        this.distance = _distance;
        this.distanceAbs = _distanceAbs;
        this.action = _action;
    }
}
