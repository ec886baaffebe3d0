/*
 * Builds and shows the list of collected plugins that no unit holds yet, for the unit and slot set
 * in unitId and slotIndex, and fades it out again. DisplayList and HideList share one tweener and
 * the isDisplayed flag. A hide clears the flag only once its fade finishes, so a DisplayList call
 * during that fade kills it and fades back in without rebuilding the entries.
 */
using UnityEngine;
using DG.Tweening;

public class UIPluginToAssignCont : MonoBehaviour
{
    
    [SerializeField]private GameObject pluginToAssignPrefab;
    public string unitId;
    public int slotIndex;
    [SerializeField]private CanvasGroup thisCanvasGroup;
    private Tweener canvasGroupTweener;
    public bool isDisplayed;

    public void DisplayList(){
        
        // Stops any running fade, such as a pending hide, before making the list clickable again.
        canvasGroupTweener.Kill();
        thisCanvasGroup.interactable = true;
        thisCanvasGroup.blocksRaycasts = true;
        
        if (isDisplayed){
            canvasGroupTweener = thisCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic);
            
        } else {
            gameObject.SetActive(true);
            thisCanvasGroup.alpha = 1f;


            foreach (Transform child in gameObject.transform) {
                Destroy(child.gameObject);
            }

            float delay = 0f;
            // Only plugins whose unitId is null are listed. Each entry's fade starts 0.05 seconds
            // after the previous one, so the fourth starts at 0.15 seconds.
            foreach (PluginCollectedItem item in TeamManager.Tm.teamDatas.collectedPlugins) {
                
                if (item.unitId == null) {
                    GameObject go = Instantiate(pluginToAssignPrefab);
                    go.transform.SetParent(gameObject.transform, false);
                    UIPluginToAssign uiPlugin = go.GetComponent<UIPluginToAssign>();
                    uiPlugin.PluginItem = item;
                    uiPlugin.unitId = unitId;
                    uiPlugin.slotIndex = slotIndex;
                    uiPlugin.Display(delay);
                    delay += 0.05f;
                }

                
            }
            
            isDisplayed = true;
        }
    }
    public void HideList(float delay = 0.5f){

        // Input is cut off at once, while the visual fade waits for the delay.
        thisCanvasGroup.interactable = false;
        thisCanvasGroup.blocksRaycasts = false;
        canvasGroupTweener.Kill();
        canvasGroupTweener = thisCanvasGroup.DOFade(0, 0.3f).SetEase(Ease.OutCubic).SetDelay(delay).OnComplete(() => {
                                                                                                                    gameObject.SetActive(false);
                                                                                                                    isDisplayed = false;
                                                                                                                }
            );
    }
}
