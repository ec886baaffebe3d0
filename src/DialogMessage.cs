// A message of the dialog box: its text, whether it freezes the game in a box, and whether it shows once.
[System.Serializable]
public class DialogMessage
{
    public string message;
    public bool isFreezer;
    public bool isUnique;

    public DialogMessage (string _message, bool _isFreezer, bool _isUnique) {
        message = _message;
        isFreezer = _isFreezer;
        isUnique = _isUnique;
    }
}
