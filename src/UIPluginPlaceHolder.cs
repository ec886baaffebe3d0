/*
 * Marks an empty plugin slot whose hover opens a list of plugins that can be assigned to it.
 * Entering highlights and grows the icon, then calls DisplayList on the linked container. Leaving
 * restores the icon and calls HideList, whose default half-second delay lets a quick return reopen
 * the list before it fades.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIPluginPlaceHolder : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField]private GameObject ico;
    public UIPluginToAssignCont uiPluginToAssignCont;
    public bool disabled;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!disabled){
            ico.GetComponent<Image>().color = new Color32(80, 227, 194, 255);
            ico.transform.DOScale(1.05f, 0.2f).SetEase(Ease.OutCubic);
            uiPluginToAssignCont.DisplayList();
        }
    }
    public void OnPointerExit(PointerEventData eventData) 
    {
        if (!disabled){
            ico.GetComponent<Image>().color = new Color32(223, 222, 218, 255);
            ico.transform.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
            uiPluginToAssignCont.HideList();
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
    }

}
