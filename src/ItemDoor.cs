using UnityEngine;
using DG.Tweening;

/// <summary>
/// Door opened by its key: once used its tile no longer blocks.
/// </summary>
public class ItemDoor : MonoBehaviour {
    public Item thisItem;

    [SerializeField] Transform doorTransform;

    void Awake() {
        thisItem = gameObject.GetComponent<Item>();
    }

    public void OpenDoor() {
        thisItem.UseItem(true, 0);
        thisItem.tile.blocking = false;
    }

    public void ActiveStateAnim() {
        // The door panel sinks two units over two seconds.
        doorTransform.DOLocalMove(new Vector3(0, -2, 0), 2).SetEase(Ease.OutCubic);
    }
}
