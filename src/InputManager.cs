/*
 * Each frame reads the shared input actions held by MainInputsManager and runs at most one
 * command. The if/else-if chain stops at the first action that triggered, so if two keys fire in
 * the same frame, only the one earlier in the chain is handled. Panel keys toggle a CanvasManager
 * panel, Escape closes panels or toggles the menu, and the unit keys select units through
 * GameManager. Update dereferences MainInputsManager.Mim, so that instance must exist before the
 * first frame.
 */
using UnityEngine;
using UnityEngine.InputSystem;

// management of inputs sequence
public class InputManager : MonoBehaviour
{
    // all inputs values and sequences
    // ===========================================
    void Update()
    {
        if (MainInputsManager.Mim.globalInputsControls.Default.Skip.triggered)
        {
            // Skip only advances a dialog while a message is on, but the press still ends the
            // chain, so no other action is checked this frame.
            if (GameManager.Gm.gameHasMessageOn) { DialogboxManager.Dm.ClickPrompt(); }
        }
        // =============================
        else if (MainInputsManager.Mim.globalInputsControls.Default.VesselConfig.triggered)
        {
            // Pressing the key of the panel already open closes it by switching to None; from any
            // other panel it switches straight to Config. The Map and Log keys below follow the
            // same toggle rule.
            if (CanvasManager.Can.currentPanelType == CanvasManager.PanelType.Config) { CanvasManager.Can.ChangePanel(CanvasManager.PanelType.None); }
            else { CanvasManager.Can.ChangePanel(CanvasManager.PanelType.Config); }
        }
        // =============================
        else if (MainInputsManager.Mim.globalInputsControls.Default.MapDisplay.triggered)
        {
            if (CanvasManager.Can.currentPanelType == CanvasManager.PanelType.Map) { CanvasManager.Can.ChangePanel(CanvasManager.PanelType.None); }
            else { CanvasManager.Can.ChangePanel(CanvasManager.PanelType.Map); }
        }
        // =============================
        else if (MainInputsManager.Mim.globalInputsControls.Default.LogDisplay.triggered)
        {
            if (CanvasManager.Can.currentPanelType == CanvasManager.PanelType.Log) { CanvasManager.Can.ChangePanel(CanvasManager.PanelType.None); }
            else { CanvasManager.Can.ChangePanel(CanvasManager.PanelType.Log); }
        }
        // =============================
        else if (MainInputsManager.Mim.globalInputsControls.Default.Escape.triggered)
        {
            // Escape works in priority order: it first closes Config or Map, then turns off an
            // open help board, and only otherwise toggles the Menu. Log is not in the first test,
            // so pressing Escape from Log opens the Menu.
            if ((CanvasManager.Can.currentPanelType == CanvasManager.PanelType.Config) || (CanvasManager.Can.currentPanelType == CanvasManager.PanelType.Map)) { CanvasManager.Can.ChangePanel(CanvasManager.PanelType.None); }
            else if (CanvasManager.Can.helpBoard.activeSelf) { CanvasManager.Can.ToggleHelpDisplay(); }
            else { CanvasManager.Can.ChangePanel(CanvasManager.Can.currentPanelType != CanvasManager.PanelType.Menu ? CanvasManager.PanelType.Menu : CanvasManager.PanelType.None); }
        }
        // =============================
        else if (MainInputsManager.Mim.globalInputsControls.Default.SelectNextUnit.triggered) { GameManager.Gm.SelectNextUnit(); }
        else if (MainInputsManager.Mim.globalInputsControls.Default.SelectUnit1.triggered) { GameManager.Gm.SelectNode(); }
        else if (MainInputsManager.Mim.globalInputsControls.Default.SelectUnit2.triggered) { GameManager.Gm.SelectUnitByNum(1); }
        else if (MainInputsManager.Mim.globalInputsControls.Default.SelectUnit3.triggered) { GameManager.Gm.SelectUnitByNum(2); }
        else if (MainInputsManager.Mim.globalInputsControls.Default.SelectUnit4.triggered) { GameManager.Gm.SelectUnitByNum(3); }
        else if (MainInputsManager.Mim.globalInputsControls.Default.SelectUnit5.triggered) { GameManager.Gm.SelectUnitByNum(4); }
        else if (MainInputsManager.Mim.globalInputsControls.Default.SelectUnit6.triggered) { GameManager.Gm.SelectUnitByNum(5); }
    }
}
