/*
 * Holds the game's keyboard and mouse button actions, each built in DefaultActions with a default
 * binding and reached through Default. A new InputAction starts disabled, so none of them fires
 * until Enable turns on every action of the map in one pass.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, as the Input System generates them from its actions asset: one map,
/// Default.
/// </summary>
public class GlobalInputsControls
{
    /// <summary>
    /// Each GlobalInputsControls instance has its own set of actions.
    /// </summary>
    public DefaultActions Default { get; } = new DefaultActions();

    /// <summary>
    /// Must run before any of the actions reports input.
    /// </summary>
    public void Enable()
    {
        Default.Enable();
    }

    public class DefaultActions
    {
        public InputAction Skip { get; } = new InputAction("Skip", InputActionType.Button, "<Keyboard>/space");
        public InputAction VesselConfig { get; } = new InputAction("VesselConfig", InputActionType.Button, "<Keyboard>/c");
        public InputAction MapDisplay { get; } = new InputAction("MapDisplay", InputActionType.Button, "<Keyboard>/m");
        public InputAction LogDisplay { get; } = new InputAction("LogDisplay", InputActionType.Button, "<Keyboard>/l");
        public InputAction Escape { get; } = new InputAction("Escape", InputActionType.Button, "<Keyboard>/escape");
        public InputAction SelectNextUnit { get; } = new InputAction("SelectNextUnit", InputActionType.Button, "<Keyboard>/tab");
        /// <summary>
        /// Keys 1 to 6 match the 1-based numbers CanvasManager gives team cards.
        /// </summary>
        public InputAction SelectUnit1 { get; } = new InputAction("SelectUnit1", InputActionType.Button, "<Keyboard>/1");
        public InputAction SelectUnit2 { get; } = new InputAction("SelectUnit2", InputActionType.Button, "<Keyboard>/2");
        public InputAction SelectUnit3 { get; } = new InputAction("SelectUnit3", InputActionType.Button, "<Keyboard>/3");
        public InputAction SelectUnit4 { get; } = new InputAction("SelectUnit4", InputActionType.Button, "<Keyboard>/4");
        public InputAction SelectUnit5 { get; } = new InputAction("SelectUnit5", InputActionType.Button, "<Keyboard>/5");
        public InputAction SelectUnit6 { get; } = new InputAction("SelectUnit6", InputActionType.Button, "<Keyboard>/6");

        public DefaultActions()
        {
            // Skip fires on either the space bar or a left mouse click.
            Skip.AddBinding("<Mouse>/leftButton");
        }

        public void Enable()
        {
            // An action declared above but left out of this array stays disabled.
            foreach (InputAction action in new InputAction[] { Skip, VesselConfig, MapDisplay, LogDisplay, Escape, SelectNextUnit, SelectUnit1, SelectUnit2, SelectUnit3, SelectUnit4, SelectUnit5, SelectUnit6 })
            {
                action.Enable();
            }
        }
    }
}
