/*
 * Shows one collected plugin as a row labelled with its type and, on click, lists the player's
 * units that can still take it. DisplayList rebuilds the list from TeamManager's player units each
 * time it runs. Each entry receives its unit and this row's plugin type, so the entry itself can
 * do the assignment. Leaving the row hides the list again. PluginItem must be set before
 * DisplayList runs, because every entry reads its type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIPluginForAssignCont : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField]private GameObject pluginForAssignPrefab;
    [SerializeField]private GameObject pluginForAssignList;
    [SerializeField]private Text label;
    private PluginCollectedItem pluginItem;

    /// <summary>
    /// Setting the item also refreshes the label, so a null value would throw here.
    /// </summary>
    public PluginCollectedItem PluginItem {
        get {return pluginItem;}
        set { 
            pluginItem = value;

            label.text = value.type.ToString();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.GetComponent<Image>().color = new Color32(80, 227, 194, 255);
    }
    public void OnPointerExit(PointerEventData eventData) 
    {
        transform.GetComponent<Image>().color = new Color32(223, 222, 218, 255);
        // The list is hidden on every exit, not only after a click.
        pluginForAssignList.SetActive(false);
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        DisplayList();
    }

    public void DisplayList(){

        //clean list
        foreach (Transform child in pluginForAssignList.transform) {
            // Destroy takes effect at the end of the frame, so old entries still count as children
            // until then, but each rebuild starts from an emptied list.
            Destroy(child.gameObject);
        }

        //display units with a free plugin slot
        foreach (KeyValuePair<string, Unit> unitPair in TeamManager.Tm.unitDictPlayer) {
            Debug.Log(unitPair.Value.unitDatas.unitName);
            Debug.Log(unitPair.Value.unitDatas.pluginsActive[0]);
            Debug.Log(unitPair.Value.unitDatas.pluginsActive[1]);
            // The unit whose key equals the team's unitNodeId is skipped. Any other unit qualifies
            // when either of its two slots holds none.
            if (unitPair.Key != TeamManager.Tm.teamDatas.unitNodeId){
                if (unitPair.Value.unitDatas.pluginsActive[0] == ItemBlueprint.BlueprintType.none || unitPair.Value.unitDatas.pluginsActive[1] == ItemBlueprint.BlueprintType.none){
                    GameObject go = Instantiate(pluginForAssignPrefab);
                    go.transform.SetParent(pluginForAssignList.transform, false);
                    go.GetComponent<UIPluginForAssign>().UnitItem = unitPair.Value;
                    go.GetComponent<UIPluginForAssign>().pluginType = PluginItem.type;
                }
            }
        }

        pluginForAssignList.SetActive(true);
    }
}
