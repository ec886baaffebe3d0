/*
 * A key item that, when picked up, is marked used, queues a dialog message and passes itself to
 * MapManager.HlPathKeyDoor.
 */
using UnityEngine;
using DG.Tweening;

public class ItemKey : MonoBehaviour {
    public string keyId;
    public ItemDoor door;
    public Item thisItem;

    [SerializeField] Transform glassTransform;

    void Awake() {
        thisItem = gameObject.GetComponent<Item>();
    }

    public void PickupKey() {
        thisItem.UseItem(true, 0);
        string[] msg = { "105" };
        DialogboxManager.Dm.AddMessageStack(msg);
        MapManager.Map.HlPathKeyDoor(this);
    }

    public void ActiveStateAnim() {
        // The glass slides to local (0, -2, 0) over 2 s.
        glassTransform.DOLocalMove(new Vector3(0, -2, 0), 2).SetEase(Ease.OutCubic);
    }
}
