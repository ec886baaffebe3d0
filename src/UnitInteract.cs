/*
 * Caches the sibling Unit on Awake and toggles its hover marker. If the marker is null or
 * destroyed, it logs an error instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitInteract : MonoBehaviour
{
    public ActionOption[] optionsAction;
    public ActionOption[] optionsConvert;
    List<ActionOption> options;
    Unit unit;

    private void Awake()
    {
        unit = this.transform.GetComponent<Unit>();
    }

    public void SetOverActive(bool b)
    {
        if (unit.overMarker != null)
        {
            unit.overMarker.SetActive(b);
        }
        else
        {
            Debug.Log("Error : unit.overMarker destroyed or null");
        }
    }
}
