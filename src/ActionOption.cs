// One choice of an action menu: the action type and the label shown for it.
[System.Serializable]
public class ActionOption
{
    public UnitAction.ActionType actionType;
    public string label;
}
