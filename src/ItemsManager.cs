using System.Collections.Generic;
using UnityEngine;

// management of items according to their datas. Items are the objects the player can collect or read for improved gameplay
public class ItemsManager : MonoBehaviour
{
    // all keys and initial values
    // ===========================================
    private static ItemsManager _im;
    public static ItemsManager Im { get { return _im; } }

    // the items datas for the current level
    [SerializeField]
    private List<ItemDatas> currentLevelItemsDatas = new List<ItemDatas>();

    // automated methods
    // ===========================================
    private void Awake()
    {
        // A second instance destroys its whole GameObject, so nothing else should share that
        // object with this manager.
        if (_im != null && _im != this) { Destroy(gameObject); }
        else { _im = this; }
    }

    // receive all datas of all items in the scene
    public List<ItemDatas> ItemsSaveDatas()
    {
        // A fresh list each save, so items are never listed twice across saves.
        currentLevelItemsDatas = new List<ItemDatas>();
        // Requires an object named "ItemsCont" whose every direct child has an Item component.
        foreach (Transform child in GameObject.Find("ItemsCont").transform)
        {
            currentLevelItemsDatas.Add(child.GetComponent<Item>().itemDatas);
        }
        return currentLevelItemsDatas;
    }

    // receive all datas of all items in the scene and adapt current items
    public void ItemsLoadData(List<ItemDatas> levelItemsDatas)
    {
        currentLevelItemsDatas = levelItemsDatas;
        Item item;

        foreach (Transform child in GameObject.Find("ItemsCont").transform)
        {
            item = child.gameObject.GetComponent<Item>();
            foreach (ItemDatas datas in levelItemsDatas)
            {
                // Items with no matching id keep their scene data and render state; matched items
                // get a cloned copy and are made visible. The first match wins on duplicate ids.
                if (item.itemDatas.itemId == datas.itemId) { item.itemDatas = datas.Clone(); item.SetRenderState(true); break; }
            }
        }
    }
}
