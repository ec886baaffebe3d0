/*
 * Toggles child GameObjects to show shield and attack levels as rows of objects, and to show one
 * chosen number object.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitUI : MonoBehaviour {

    [SerializeField]
    private GameObject[] shieldRows;

    [SerializeField]
    private GameObject[] attackStrengthRows;

    public CanvasGroup numsCanvasGroup;
    public List<GameObject> numsList;

    public void UpdateShieldRows(int level) {
        // Level 2 with five rows shows rows 0 and 1; zero or a negative level hides all rows, and
        // a level above the count shows them all.
        for (int i = 0; i < shieldRows.Length; i++) { shieldRows[i].SetActive(i < level); }
    }
    public void UpdateAttackStrengthRows(int level) {
        for (int i = 0; i < attackStrengthRows.Length; i++) { attackStrengthRows[i].SetActive(i < level); }
    }
    public void SetNum(int index) {
        for (int i = 0; i < numsList.Count; i++) { numsList[i].SetActive(i == index); }
    }
}
