/*
 * Caches its Item in Awake; the respawn terminal places revived units on that item's tile.
 */
using UnityEngine;

public class ItemRespawnCapsule : MonoBehaviour {
    [Header("read only")]
    public Item thisItem;

    void Awake() {
        thisItem = gameObject.GetComponent<Item>();
    }

    public void SpawnUnitEffect() {

    }
}
