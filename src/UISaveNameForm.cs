/*
 * Asks for a save name. The input field takes focus on Start, and a note appears while the field
 * holds text. Pressing Enter passes a non-empty name to SaveManager.SetSaveName and logs an error
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class UISaveNameForm : MonoBehaviour
{
    [SerializeField]private InputField saveNameField;
    [SerializeField]private GameObject enterNote;


    // Start is called before the first frame update
    void Start()
    {
        saveNameField.Select();
        saveNameField.ActivateInputField();
    }

    // Update is called once per frame
    void Update()
    {
        // The activeSelf checks make SetActive run only when the note's state has to change.
        if (saveNameField.text.Length > 0 && !enterNote.activeSelf){
            enterNote.SetActive(true);
        } else if (saveNameField.text.Length == 0 && enterNote.activeSelf) {
            enterNote.SetActive(false);
        }

        if (Keyboard.current.enterKey.wasPressedThisFrame){
            if (saveNameField.text != ""){
                SaveManager.Sm.SetSaveName(saveNameField.text);
            } else {
                Debug.Log("Error :: textfield is empty");
            }
        }
    }
}
