/*
 * One script serves the delete, confirm and abort buttons of a plugin slot. The serialized type
 * picks which UIPluginItem step a click calls. Hovering grows the button to 105% over 0.2 seconds
 * and leaving shrinks it back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIPluginItemRemoveBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] private BtnType bntType;
    [SerializeField] private UIPluginItem pluginItem;
    private enum BtnType{ Del, Confirm, Abord}

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.DOScale(1.05f, 0.2f).SetEase(Ease.OutCubic);
    }
    public void OnPointerExit(PointerEventData eventData) 
    {
        transform.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Each case forwards to the linked item, so pluginItem must be assigned in the Inspector.
        switch (bntType) {
            case BtnType.Del:
                pluginItem.DestroyPluginDel();
                break;
            case BtnType.Confirm:
                pluginItem.DestroyPluginConfirm();
                break;
            case BtnType.Abord:
                pluginItem.DestroyPluginAbord();
                break;
        }
            
    }
}
