/*
 * Shows one plugin slot on a team unit card, either as a label over a background for a plugged
 * plugin or as an add button. The add button opens the Config panel. Clearing the slot brings the
 * button back, blinking, only when TeamManager reports collected items still available.
 */
using UnityEngine;
using TMPro;

public class UITeamUnitCardPlugin : MonoBehaviour
{
  
    [SerializeField]private TextMeshProUGUI activeLabel;
    [SerializeField]private GameObject activeBg;
    [SerializeField]private GameObject addButton;
    [SerializeField]private bool slotIsEmpty = true;
    public TeamUnitCard card;

    public void AddPlugin(){
        CanvasManager.Can.ChangePanel(CanvasManager.PanelType.Config);
    }
    public void SetupPlugin(string plugLabel){
         // A slot not marked empty keeps its current label and only logs.
         if (slotIsEmpty){
            activeLabel.text = plugLabel;
            activeLabel.gameObject.SetActive(true);
            activeBg.SetActive(true);
            addButton.SetActive(false);
        } else {
            Debug.Log("plugin allready affected");
        }
    }


    public void ActivateAddButton(bool addNew = false){
        addButton.SetActive(true);
        addButton.GetComponent<BlinkAlert>().InitBlinkAlert();
    }
    public void ClearPlugin(bool addBtnCheck = true){
        activeLabel.gameObject.SetActive(false);
        activeBg.SetActive(false);
        if (TeamManager.Tm.GetAvailableCollectedItem() > 0 & addBtnCheck){
            ActivateAddButton();
        } else {
            addButton.SetActive(false);
        }
        
    }
   

}
