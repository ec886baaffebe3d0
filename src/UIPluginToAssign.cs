/*
 * Represents one unassigned plugin in the list built by UIPluginToAssignCont. That container sets
 * unitId, slotIndex and PluginItem, then calls Display with a stagger delay. Clicking asks
 * TeamManager to plug this plugin type into that unit's slot. Hovering slides the arrow and tints
 * its background through DOTween.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.EventSystems;


public class UIPluginToAssign : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]private CanvasGroup thisCanvasGroup;
    [SerializeField]private TextMeshProUGUI label;
    [SerializeField]private Transform arrowTransform;
    [SerializeField]private float arrowTransformYori;
    [SerializeField]private Image arrowBgImage;
    [SerializeField]private Color32 arrowBgDefaultColor;
    [SerializeField]private Color32 arrowBgOverColor;
    [SerializeField]private Color32 labelDefaultColor;
    [SerializeField]private Color32 labelOverColor;
    [SerializeField]private Image labelBgImage;
    [SerializeField]private Color32 labelBgDefaultColor;
    [SerializeField]private Color32 labelBgOverColor;
    
    public string unitId;
    public int slotIndex;
    private PluginCollectedItem pluginItem;

    
    /// <summary>
    /// The setter writes the type name into the label, so a null item would throw here.
    /// </summary>
    public PluginCollectedItem PluginItem {
        get {return pluginItem;}
        set { 
            pluginItem = value;

            label.text = value.type.ToString();
        }
    }

    void Start()
    {
        // Records the arrow's starting world-space Y once, on Start.
        arrowTransformYori = arrowTransform.position.y;
    }

    public void Display(float delay){
        
        // The fade to full opacity starts only after the given delay, so entries built in sequence
        // appear one after another.
        thisCanvasGroup.DOFade(1, 0.3f).SetEase(Ease.InOutBounce).SetDelay(delay);
        
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Uses the unitId and slotIndex copied from the container when this entry was built.
        TeamManager.Tm.PlugUnit(unitId, pluginItem.type, slotIndex);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SetOverState(true);
    }

    public void OnPointerExit(PointerEventData eventData) 
    {
        SetOverState(false);
    }

    private void SetOverState(bool isOver){
        // The arrow moves to local Y -2 on hover and back to -4 on exit, both over 0.2 seconds.
        if (isOver) {
            arrowTransform.DOLocalMoveY(-2f, 0.2f, false).SetEase(Ease.OutCubic);
            arrowBgImage.DOColor(arrowBgOverColor, 0.2f).SetEase(Ease.OutCubic);
        } else {
            arrowTransform.DOLocalMoveY(-4f, 0.2f, false).SetEase(Ease.InCubic);
            arrowBgImage.DOColor(arrowBgDefaultColor, 0.2f).SetEase(Ease.InCubic);
        }
    }
}
