using System;

// Game-wide events: aborting the current action and selecting a unit.
public static class EventManager
{
    public static event Action OnAbordAction;
    public static event Action<Unit> OnSelectUnit;

    public static void SelectUnit (Unit unit) {
        OnSelectUnit?.Invoke(unit);
    }

    public static void AbordAction () {
        OnAbordAction?.Invoke();
    }
}
