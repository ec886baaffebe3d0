/*
 * Keeps an item's saved state and derives from it whether the item blocks, its three scan texts
 * and what is drawn. UseItem sets isUsed at once and runs the state animations now or after a
 * delay. SetRenderState reads the same flag, so a used key, blueprint or cell stays hidden
 * whatever visibility is asked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Any object standing on a tile: its saved datas, its tile, scan texts, use and render state.
/// </summary>
public class Item : MonoBehaviour {
    public ItemDatas itemDatas;
    public Tile tile;
    public bool isAlwaysVisible;
    public bool isLive;

    [SerializeField] bool blocking;
    [SerializeField] List<GameObject> renderObjs = new List<GameObject>();

    public bool IsBlocking {
        // Only a used door stops blocking; any other used item with blocking set still blocks.
        get { return blocking && !(itemDatas.itemType == ItemDatas.ItemType.door && itemDatas.isUsed); }
    }

    public string GetItemScanLabel() {
        // A door gives "_door".
        return "_" + itemDatas.itemType.ToString();
    }

    public string GetItemScanId() {
        return "id.." + itemDatas.itemId;
    }

    public string GetItemScanNote() {
        switch (itemDatas.itemType) {
            case ItemDatas.ItemType.door:
                return itemDatas.isUsed ? "opened" : "locked";
            case ItemDatas.ItemType.portal:
            case ItemDatas.ItemType.energysource:
            case ItemDatas.ItemType.entropysource:
                return itemDatas.isOperational ? "operational" : "not operational";
            case ItemDatas.ItemType.ressource:
                // Rounded up: 2.3 energy shows as "energy..3"; ressource items must carry
                // ItemRessources.
                return "energy.." + Mathf.Ceil(GetComponent<ItemRessources>().energyAmount);
            case ItemDatas.ItemType.blueprint:
                // Blueprint items must carry ItemBlueprint.
                return itemDatas.isUsed ? "collected" : GetComponent<ItemBlueprint>().blueprintType.ToString();
            default:
                return itemDatas.isUsed ? "used" : "active";
        }
    }

    /// <summary>
    /// isUsed changes even when the animation waits, so scan notes and blocking update before the
    /// visuals.
    /// </summary>
    public void UseItem(bool used, float delay) {
        itemDatas.isUsed = used;
        if (delay > 0) {
            StartCoroutine(DelayedStateAnim(delay));
        } else {
            ActiveStateAnim();
        }
    }

    IEnumerator DelayedStateAnim(float delay) {
        yield return new WaitForSeconds(delay);
        ActiveStateAnim();
    }

    /// <summary>
    /// The memory path animates on both states; every step after the early return runs only for a
    /// used item.
    /// </summary>
    void ActiveStateAnim() {
        ItemMemoryPath memoryPath = GetComponent<ItemMemoryPath>();
        if (memoryPath != null) {
            memoryPath.ActiveStateAnim(itemDatas.isUsed);
        }
        if (itemDatas.isUsed == false) {
            return;
        }
        ItemKey key = GetComponent<ItemKey>();
        if (key != null) {
            // A used key opens its door and hides itself.
            key.ActiveStateAnim();
            key.door.OpenDoor();
            SetRenderState(false);
        }
        ItemDoor door = GetComponent<ItemDoor>();
        if (door != null) {
            door.ActiveStateAnim();
        }
        ItemFlower flower = GetComponent<ItemFlower>();
        if (flower != null) {
            flower.ActiveStateAnim();
        }
    }

    public void SetRenderState(bool visible) {
        // Picked-up items (keys, blueprints, cells) stay hidden once used; an opened door stays open.
        bool pickedUp = itemDatas.isUsed && (itemDatas.itemType == ItemDatas.ItemType.key || itemDatas.itemType == ItemDatas.ItemType.blueprint || itemDatas.itemType == ItemDatas.ItemType.cell);
        foreach (GameObject obj in renderObjs) {
            obj.SetActive(visible && !pickedUp);
        }
        ItemDoor door = GetComponent<ItemDoor>();
        // Replaying the door animation on each render refresh keeps a used door in its sunk
        // position.
        if (door != null && itemDatas.isUsed) {
            door.ActiveStateAnim();
        }
    }
}
