using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// One of the three removal buttons; bntType picks which step of the owning UIPluginItem it calls.
/// </summary>
public class UIPluginItemRemoveBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] private UIPluginItemRemoveBtn.BntType bntType;
    [SerializeField] private UIPluginItem pluginItem;
    private enum BntType{ Del, Confirm, Abord}

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Each hover starts a new scale tween without killing the previous one, so quick in/out
        // moves can overlap.
        transform.DOScale(1.05f, 0.2f).SetEase(Ease.OutCubic);
    }
    public void OnPointerExit(PointerEventData eventData) 
    {
        transform.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Any value outside the three cases does nothing on click.
        switch (bntType) {
            case UIPluginItemRemoveBtn.BntType.Del:
                pluginItem.DestroyPluginDel();
                break;
            case UIPluginItemRemoveBtn.BntType.Confirm:
                pluginItem.DestroyPluginConfirm();
                break;
            case UIPluginItemRemoveBtn.BntType.Abord:
                pluginItem.DestroyPluginAbord();
                break;
        }
            
    }
}
