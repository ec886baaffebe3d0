/*
 * Displays the team's resource total as text and as two grids of cells, one for the maximum and
 * one for the current amount, at one cell per two units. Both setters grow or shrink their grid by
 * instantiating or destroying only the difference. ChargingAnimation makes the current grid blink,
 * and ActiveLeakAlert shows or hides a leak warning.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UIRessourcesAmount : MonoBehaviour
{    
    [SerializeField]private GameObject eGridMax;
    [SerializeField]private GameObject eGridCur;
    [SerializeField]private GameObject slotItemMax;
    [SerializeField]private GameObject slotItemCur;
    [SerializeField]private TextMeshProUGUI totalResource;
    [SerializeField]private CanvasGroup leakAlertCanvas;
    [SerializeField]private CanvasGroup eGridCurCanvas;

    private float totResourceValue;
    private float curResourceValue;
    /// <summary>
    /// Units per grid cell. Mathf.RoundToInt rounds halves to even, so 5 gives 2 cells and 7 gives
    /// 4.
    /// </summary>
    private float itemNbFactor = 2;

    private Tweener percentUpdateTween;
    private Tweener chargingTween;

    public void SetRessourcesUIMax(float val) {
        totResourceValue = val;
        totalResource.text = totResourceValue.ToString();
        //change grid display
        int currentCount = eGridMax.transform.childCount;
        int requiredCount = Mathf.RoundToInt(totResourceValue / itemNbFactor);
        if (requiredCount > currentCount){
            for(int i = requiredCount - currentCount; i > 0; i--){
                GameObject go = Instantiate(slotItemMax);
                go.transform.SetParent(eGridMax.transform, false);
            }
        } else if (requiredCount < currentCount){
            // Destroy takes effect at the end of the frame, so childCount stays fixed in this loop
            // and childCount - i walks over the last cells. Going from 6 children to 4, i = 2
            // removes index 4 and i = 1 removes index 5.
            for(int i = currentCount - requiredCount; i > 0; i--){
                Destroy(eGridMax.transform.GetChild(eGridMax.transform.childCount - i).gameObject);
            }
        }
    }

     public void SetRessourcesUICur(float val) {
        curResourceValue = val;
        int currentCount = eGridCur.transform.childCount;
        int requiredCount = Mathf.RoundToInt(curResourceValue / itemNbFactor);
        if (requiredCount > currentCount){
            for(int i = requiredCount - currentCount; i > 0; i--){
                GameObject go = Instantiate(slotItemCur);
                // Current cells are tinted light blue as they are created.
                go.GetComponent<Image>().color = new Color(0.4f, 0.78f, 1, 1);
                go.transform.SetParent(eGridCur.transform, false);
            }
        } else if (requiredCount < currentCount){
            for(int i = currentCount - requiredCount; i > 0; i--){
                Destroy(eGridCur.transform.GetChild(eGridCur.transform.childCount - i).gameObject);
            }
        }
    }

    public void ChargingAnimation(bool play){
        // Killing first keeps a single fade on the current grid. Play loops it between its alpha
        // and 0, and stop fades it back to 1 over 0.3 seconds.
        chargingTween.Kill();
        if (play){
            chargingTween = eGridCurCanvas.DOFade(0, 0.4f).SetEase(Ease.OutCubic).SetLoops(-1, LoopType.Yoyo);
        } else {
            chargingTween = eGridCurCanvas.DOFade(1, 0.3f).SetEase(Ease.OutCubic);
        }
        
    }

    public void ActiveLeakAlert(bool b){
        leakAlertCanvas.gameObject.SetActive(b);

    }
}
