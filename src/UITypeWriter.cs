/*
 * Prints a string into a UI Text a little more each frame, with a trailing underscore cursor,
 * while the prompt sound plays. Setting InputText, directly or through Init, restarts printing.
 * Update grows the shown prefix each frame and keeps any color tag balanced. EndPrint shows the
 * whole text and stops the sound. For the main prompt, it also clears the dialog box printing flag
 * and sets the pointer text to Waiting.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITypeWriter : MonoBehaviour
{
    private Text UIText;
    /// <summary>
    /// Together with lengthFactor this sets the speed to 0.02 seconds per character, so a
    /// 50-character text takes one second.
    /// </summary>
    private float timeToType = 0.2f;
    private float lengthFactor = 10;
    private float textPercentage;
    private string inputText;
    private bool printing;
    public bool isMainPrompt;

    public string InputText
    {
        get { return inputText; }
        set { 
                textPercentage = 0;
                inputText = value;
                AudioManager.Am.PlayTextPrompt(); 
                printing = true; 
            }
    }

    public void Init(string s, bool b = false){
        isMainPrompt = b;
        InputText = s;
    }

    public void EndPrint(){
        UIText.text = inputText;
        printing = false;
        AudioManager.Am.StopTextPrompt();
        if (isMainPrompt){
            DialogboxManager.Dm.promptIsPrinting = false;
            PointersManager.Pm.pointerText.SetState(PointerText.DisplayStates.Waiting);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        UIText = gameObject.GetComponent<Text>();
    }

    // A typewriter gone while printing stops the sound its EndPrint would have stopped.
    void OnDestroy()
    {
        if (printing)
        {
            AudioManager.Am.StopTextPrompt();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(printing)
        {
            int textLength = (int) (inputText.Length * textPercentage);
            string currentText = inputText.Substring(0, textLength);
            //CHECK COLOR :
            bool hasColor = false;
            int index1 = -1;
            int index2 = -1;
            int index3 = -1;
            string col = "";

            //check if has color in text
            for(int i = 0; i < currentText.Length; i++){
                if (currentText[i] == '<' && index1 == -1) {
                    hasColor = true;
                    index1 = i;
                } else if (index1 >= 0 && currentText[i] == '>' && index2 == -1){
                    index2 = i;
                } else if (currentText[i] == '<' && index3 == -1){
                    index3 = i;
                } else if (index3 >= 0 && currentText[i] == '>'){
                    hasColor = false;
                    index1 = -1;
                    index2 = -1;
                    index3 = -1;
                }
            }
            
            //if color 
            if (hasColor) {
                //if color not end
                if (index2 == -1){
                    // The prefix stops inside an opening tag, so it is cut back to before the '<'.
                    // For a<color=red>bc</color>d, the prefix a<col shows as a.
                    currentText = inputText.Substring(0, index1); 
                } else {
                    int closeTagStart = index2;
                    int endIndex = index2;
                    //search end of color char
                    for(int i = index2 + 1; i < inputText.Length; i++){
                        if (inputText[i] == '<'){
                            closeTagStart = i;
                        }
                        if (inputText[i] == '>'){
                            endIndex = i;
                            break;
                        }
                    }
                    // If no closing tag is typed yet, the whole tag is appended, so the prefix
                    // a<color=red>b becomes a<color=red>b</color>. If it is half typed, the part
                    // from its '<' is replaced by the whole tag.
                    if (index3 == -1){
                        col = inputText.Substring(closeTagStart, endIndex - closeTagStart + 1); 
                        currentText += col;
                    }else{
                        col = inputText.Substring(index3, endIndex - index3 + 1);
                        currentText = inputText.Substring(0, index3) + col;
                    }
                }
            } 
            
            // Uses unscaled time, so printing goes on while the time scale is zero.
            textPercentage += Time.unscaledDeltaTime / timeToType / (inputText.Length / lengthFactor);
            textPercentage = Mathf.Min(1f, textPercentage);
            // On the frame the percentage reaches 1, EndPrint shows the full text without the
            // cursor.
            if(textPercentage == 1f)
            {
                EndPrint();
            }
            else 
            {
                UIText.text = currentText + " _"; 
            }
        }
    }
}
