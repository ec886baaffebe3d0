/*
 * Opens a flower item: the petals tilt open while the flower rises one local unit.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class ItemFlower : MonoBehaviour {
    Item item;

    [SerializeField] List<Transform> petalTransforms;
    [SerializeField] float targetY;

    public void Awake() {
        item = gameObject.GetComponent<Item>();
    }

    void Start() {
        // Taken in local Y, as DOLocalMoveY applies it.
        targetY = transform.localPosition.y + 1;
    }

    /// <summary>
    /// Each petal rotates to 45° on local X and the flower moves to targetY, both over 0.8 s with
    /// an ease-out.
    /// </summary>
    public void ActiveStateAnim() {
        foreach(Transform tr in petalTransforms) {
            tr.DOLocalRotate(new Vector3(45, 0, 0), 0.8f, RotateMode.Fast).SetEase(Ease.OutCubic);
        }
        transform.DOLocalMoveY(targetY, 0.8f).SetEase(Ease.OutCubic);
    }
}
