/*
 * Shows energy and cell counts as text and as grids of cells, one cell per two units. Each setter
 * compares the grid's child count with the cells needed and instantiates or destroys only the
 * difference. Of the two energy setters, only the maximum one also writes its number to text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIRessourcesStats : MonoBehaviour
{
    [SerializeField]private Text eText;
    [SerializeField]private GameObject eGridMax;
    [SerializeField]private GameObject eGridCur;
    [SerializeField]private Text cText;
    [SerializeField]private GameObject cGridCur;
    [SerializeField]private GameObject slotItemMax;
    [SerializeField]private GameObject slotItemCur;
    

    public void SetRessourcesUIMax(float val) {
        //change grid display
        int currentCount = eGridMax.transform.childCount;
        // val / 2 is a float division before rounding, so 5 gives 2.5, which Mathf.RoundToInt
        // rounds to the even 2.
        int requiredCount = Mathf.RoundToInt(val / 2);
        if (requiredCount > currentCount){
            for(int i = requiredCount - currentCount; i > 0; i--){
                GameObject go = Instantiate(slotItemMax);
                go.transform.SetParent(eGridMax.transform, false);
            }
        } else if (requiredCount < currentCount){
            // Destroy is deferred, so childCount does not drop inside this loop, and the surplus
            // cells at the end are the ones removed.
            for(int i = currentCount - requiredCount; i > 0; i--){
                Destroy(eGridMax.transform.GetChild(eGridMax.transform.childCount - i).gameObject);
            }
        }
       
        // update number
        eText.text = val.ToString();
    }

     public void SetRessourcesUICur(float val) {
        int currentCount = eGridCur.transform.childCount;
        int requiredCount = Mathf.RoundToInt(val / 2);
        if (requiredCount > currentCount){
            for(int i = requiredCount - currentCount; i > 0; i--){
                GameObject go = Instantiate(slotItemCur);
                go.transform.SetParent(eGridCur.transform, false);
            }
        } else if (requiredCount < currentCount){
            for(int i = currentCount - requiredCount; i > 0; i--){
                Destroy(eGridCur.transform.GetChild(eGridCur.transform.childCount - i).gameObject);
            }
        }
    }

    public void SetCellsUICur(int val) {
        //change grid display
        int currentCount = cGridCur.transform.childCount;
        // Here val is an int, so val / 2 already drops the remainder. Seven gives 3 cells, where
        // the float setters would give 4.
        int requiredCount = Mathf.RoundToInt(val / 2);
        if (requiredCount > currentCount){
            for(int i = requiredCount - currentCount; i > 0; i--){
                // Cell entries reuse the maximum-cell prefab.
                GameObject go = Instantiate(slotItemMax);
                go.transform.SetParent(cGridCur.transform, false);
            }
        } else if (requiredCount < currentCount){
            for(int i = currentCount - requiredCount; i > 0; i--){
                Destroy(cGridCur.transform.GetChild(cGridCur.transform.childCount - i).gameObject);
            }
        }
       
        // update number
        cText.text = val.ToString();
    }

}
