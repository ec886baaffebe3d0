/*
 * Moves a memory path's pans out or in to match its item's used state, and forwards connection
 * checks to its tower's CheckSymmetry.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class ItemMemoryPath : MonoBehaviour {
    [SerializeField] List<Transform> panList = new List<Transform>();
    public ItemMemoryTower memoryTower;
    public Item thisItem;

    void Start() {
        thisItem = GetComponent<Item>();
    }

    void OnEnable() {
        foreach (Transform tr in panList) {
            // Reads the Item directly because OnEnable runs before Start, when thisItem is still
            // unset on the first enable.
            ActiveStateAnim(GetComponent<Item>().itemDatas.isUsed);
        }
    }

    public void ActiveStateAnim(bool isOpened) {
        foreach (Transform pan in panList) {
            // Opened pans go to local Z 0.2 and closed ones back to 0, over 0.6 s.
            pan.DOLocalMoveZ(isOpened ? 0.2f : 0, 0.6f).SetEase(Ease.OutCubic);
        }
    }

    public void CheckConnection() {
        memoryTower.CheckSymmetry();
    }
}
