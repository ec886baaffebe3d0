/*
 * Drives the delete flow of one plugin slot already plugged into a unit. Hovering reveals the
 * delete button, whose click, routed through UIPluginItemRemoveBtn, calls DestroyPluginDel to swap
 * it for a confirm button. The confirm button calls DestroyPluginConfirm, which unplugs the plugin
 * through TeamManager using unitId, pluginType and slotIndex. The abort button returns to the
 * delete step, and leaving the row hides both buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIPluginItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public GameObject delBtn;
    public GameObject comfirmDelBtn;
    public Text label;
    /// <summary>
    /// While true, the hover and click handlers leave the buttons untouched.
    /// </summary>
    public bool disabled;
    private bool confirmState;
    public string unitId;
    public ItemBlueprint.BlueprintType pluginType;
    public int slotIndex;

    void Awake(){
        delBtn.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!disabled){
            delBtn.SetActive(true);
            comfirmDelBtn.SetActive(false);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!disabled){
            delBtn.SetActive(false);
            comfirmDelBtn.SetActive(false);
            confirmState = false;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!disabled){
            if (!confirmState){
                delBtn.SetActive(false);
            }
        }
    }

    public void DestroyPluginDel(){
        delBtn.SetActive(false);
        comfirmDelBtn.SetActive(true);
    }

    public void DestroyPluginConfirm(){
        delBtn.SetActive(false);
        comfirmDelBtn.SetActive(false);
        TeamManager.Tm.UnplugUnit(unitId, pluginType, slotIndex);
    }
    public void DestroyPluginAbord(){
        delBtn.SetActive(true);
        comfirmDelBtn.SetActive(false);
        confirmState = false;
    }
}
