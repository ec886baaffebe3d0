/*
 * Rewrites the Text on this object every frame with the attack and defense strengths read from the
 * Unit component on unit, for example "A 3/ D 2".
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitUiTopPanel : MonoBehaviour {

    private Text textOutput;
    public GameObject unit;
    public string inputType;

    void Awake () {
        textOutput = GetComponent<Text>();
    }

	void Update () {
        textOutput.text = "A " + unit.GetComponent<Unit>().AttackStrength.ToString() + "/ D " + unit.GetComponent<Unit>().DefenseStrength.ToString();
    }
}
