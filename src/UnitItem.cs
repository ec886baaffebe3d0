/*
 * A plain pair of strings for an item's type and id, set by the constructor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Playables;

public class UnitItem
{
    public string type;
    public string itemId;

    public UnitItem(string _type, string _itemId)
    {
        this.type = _type;
        this.itemId = _itemId;
    }
}
