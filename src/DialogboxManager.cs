/*
 * Queues in-game messages by id and shows each one in one of two ways: as a blocking message box
 * that pauses the game, or as a short prompt card. Every shown message is also added to a
 * scrolling log. Callers pass ids to AddMessageStack, either directly or through the labels in
 * ExecuteTriggerMessage, and ids marked unique are recorded in the save data so they play once.
 * DisplayNextMessage always works on the head of messageStack: a freezer message stays there until
 * a click sends it through LogMessage, while any other message is logged at once. LogMessage calls
 * DisplayNextMessage again, so the queue drains until it reaches a freezer message or empties. The
 * same canvas group also fades level titles in and out, and DisplayLogs slides the log panel in or
 * out with DOTween.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Scene singleton reached through the static Dm property; its message text is built once in Awake
/// from the save name and the textColor fields.
/// </summary>
public class DialogboxManager : MonoBehaviour
{


    static DialogboxManager _dm;
    /// <summary>
    /// Returns the instance registered in Awake; it is null until some DialogboxManager has run
    /// Awake.
    /// </summary>
    public static DialogboxManager Dm
    {
        get
        {
            return _dm;
        }
    }



    [Header("Message box")]
    [SerializeField]
    GameObject messageveil;
    [SerializeField]
    CanvasGroup messageCanvasGp;
    [SerializeField]
    GameObject messagebox;
    [SerializeField]
    Text titleboxtext;
    [SerializeField]
    Text messageboxText;
    [SerializeField]
    Text closeAlertText;
    /// <summary>
    /// True from the first freezer message until CloseMessageBox runs. It stops the canvas from
    /// fading in twice and lets ClickPrompt tell whether a click should advance the queue.
    /// </summary>
    public bool messageBoxIsOn;

    /// <summary>
    /// Last title passed to DisplayTitle, kept so a repeat call with the same title is skipped.
    /// </summary>
    public string lastLevelTitle;


    [Header("Logs panel")]
    [SerializeField]
    GameObject logsbox;
    [SerializeField]
    Text logsboxText;
    public CanvasGroup logsCanvasGroup;
    public RectTransform logsRectTransform;
    /// <summary>
    /// Current show or hide tween of the log panel; it is killed before each new one so two
    /// animations never drive the panel at once.
    /// </summary>
    Sequence displayPanelSeq;
    /// <summary>
    /// Resting x of the log panel, captured in Start; the show animation starts 100 units to the
    /// right of it and slides back.
    /// </summary>
    float logsXposition;

    [SerializeField]
    AnimationCurve displayCurvePosition;
    [SerializeField]
    AnimationCurve displayCurveAlpha;
    [SerializeField]
    AnimationCurve hideCurveAlpha;



    [Header("Prompt box")]
    [SerializeField]
    GameObject promptbox;
    [SerializeField]
    GameObject promptBoxCont;
    [SerializeField]
    GameObject promptCardPrefab;
    /// <summary>
    /// Set true in DisplayMessageBox; while it is true, ClickPrompt finishes the typing instead of
    /// advancing the queue.
    /// </summary>
    public bool promptIsPrinting;


    /// <summary>
    /// Every known message, keyed by a three-digit id string and filled once in InitMessageList.
    /// AddMessageStack indexes it directly, so an id missing here throws KeyNotFoundException.
    /// </summary>
    Dictionary<string, DialogMessage> messageList = new Dictionary<string, DialogMessage>();
    /// <summary>
    /// First-in, first-out queue of messages waiting to be shown; index 0 is the one on screen or
    /// about to be.
    /// </summary>
    public List<DialogMessage> messageStack = new List<DialogMessage>();

    /// <summary>
    /// Shown messages, oldest first, capped at maxLogs by dropping the oldest.
    /// </summary>
    public List<string> currentLogs = new List<string>();
    [SerializeField]
    int maxLogs=100;


    // COLORS
    string textColor_0 = "#52AEBCFF";
    string textColor_1 = "#50E3C2FF";
    string textColor_2 = "#FF6F00FF";
    string textColor_3 = "#FF2E5FFF";
    string textColor_4 = "#C13CADff";
    string textColor_5 = "#F9F8F4ff";
    string textColor_6 = "#A6C4E7ff";



    /// <summary>
    /// Keeps the first instance as the singleton and destroys the GameObject of any later one.
    /// </summary>
    private void Awake()
    {

        if ((_dm != null) && (_dm != this))
        {
            Destroy(gameObject);
        }
        else
        {
            _dm = this;
        }



        // Message text is built here, so SaveManager.Sm and its saveGameData must already exist
        // when this Awake runs. The save name is baked into messages 002 and 009 at this point, so
        // a later change to it does not reach them.
        InitMessageList();
    }

    // Start is called before the first frame update
    void Start()
    {
        // DisplayLogs relies on this value, and it stays 0 until Start has run.
        logsXposition = logsRectTransform.localPosition.x;

        
    }

    /// <summary>
    /// Registers each message with its text and the two boolean flags passed to the DialogMessage
    /// constructor. Each key is added once, since Dictionary.Add throws on a duplicate key, and the
    /// text may contain Unity rich-text color tags built from the textColor fields.
    /// </summary>
    void InitMessageList()
    {
        messageList.Add("000", new DialogMessage("Error...", false, false));
        messageList.Add("001", new DialogMessage("... connection", true, true) );
        messageList.Add("002", new DialogMessage("loading data ...[\n...........................\n..........................]\ninstantiating " + SaveManager.Sm.saveGameData.saveName + " vessel - node", true, true));
        messageList.Add("003", new DialogMessage("memory...none\nawareness...none\ncognition...ok\nshell...ok", true, true));
        messageList.Add("005", new DialogMessage("objective..: explore _ survive _ exit.\nprocess..: upgrading _ binding.", true, true));
        messageList.Add("006",new DialogMessage("controls..:\n[left mouse button] - interact.\n[right mouse button] or [arrow keys] - orient the camera.", true, true));
        messageList.Add("007", new DialogMessage("warning !\n<color="+ textColor_6 + ">_ energy</color> limitation... \n\nsub-objective..: gather resources.\n\nwarning !\ndo not reach 0 value\n\ndata..: instructions execution consume different amount of <color=" + textColor_6 + ">_ energy</color>", true, true));
        messageList.Add("008", new DialogMessage("_ transmission...\n.\n.\n... ..\n... ... .\n... oraeaokeawudalandineawvenssely.\n... nerepdewoehylu.\n... moecdasdnufni.\n... .\n_ end of transmission /", true, true));
        messageList.Add("009", new DialogMessage("_ transmission...\n.\n.\n... " + SaveManager.Sm.saveGameData.saveName + "\n... do you read ?\n... .\n... ..\n... ... .\n... find your way.\n... don't stay alone.\n... other vessels are out here... use/control them.\n... binding fills the void... it's the key.\n... ..\n... .\n_ end of transmission /", true, true));
        messageList.Add("010", new DialogMessage(".\n.\n... you're here! good.\n... .\n... ..\n... we need you. \n... ... \n... but first you have to move forward.\n... be careful, sentry are conscienceless, \n... keep your distance and do not approach them alone.\n... .\n... ..\n... and\n... ... .\n... nevermind... \n... .\n_ end of transmission /", true, true));
        messageList.Add("011", new DialogMessage(".\n.\n... that's it!\n... .\n... the core. \n... ..\n... this is where we must be released from our vessel \n... \n... waiting to become a whole again.\n... \n..", true, true));
        messageList.Add("012", new DialogMessage(".\n..\n... the primary elements must be reunited \n... ...\n... you have to choose your own path, but this is where it will end! \n... .\n_ end of transmission /", true, true));

        messageList.Add("014", new DialogMessage(".\n..\n... the chamber of energy. \n..\n.", true, false));
        messageList.Add("015", new DialogMessage(".\n..\n... matter is cause and effect, connected sources \n... ...\n... you need to reactivate the <color=" + textColor_4 + ">energy core</color> to bring us motion and consistency \n...\n..\n_ end of transmission /", true, true));

        messageList.Add("017", new DialogMessage(".\n..\n... the chamber of entropy. \n..\n.", true, false));
        messageList.Add("018", new DialogMessage(".\n..\n... Chaos and time extend endlessly \n... ...\n... you need to reactivate the <color=" + textColor_4 + ">entropy core</color> to bring us mutation and evolution \n...\n..\n_ end of transmission /", true, true));

        messageList.Add("020", new DialogMessage(".\n..\n... the chamber of memory. \n..\n.", true, false));
        messageList.Add("021", new DialogMessage(".\n..\n... reproduced patterns bring understanding and transmission \n... ...\n... you need to reactivate the <color=" + textColor_4 + ">memory core</color> to bring us past and future \n...\n..\n_ end of transmission /", true, true));

        messageList.Add("023", new DialogMessage(".\n..\n... the chamber of empathy. \n..\n.", true, false));
        messageList.Add("024", new DialogMessage(".\n..\n... cohesion is the acceptance of alterity \n... ...\n... you need to reactivate the <color=" + textColor_4 + ">empathy core</color> to bring us connection and awareness \n...\n..\n_ end of transmission /", true, true));

        messageList.Add("026", new DialogMessage(".\n.\n... .\n_ end of transmission /", true, false));
        messageList.Add("027", new DialogMessage(".\n.\n... .\n_ end of transmission /", true, false));

        messageList.Add("100", new DialogMessage("_ companion plugin picked up.", true, false));
        messageList.Add("101", new DialogMessage("_ node upgrade..: +1 companion slot.", true, false));
        messageList.Add("102", new DialogMessage("_ node upgrade..: ability to control companions.\nturns <color=" + textColor_4 + ">non-aggressive vessels</color> into companion.", true, false));
        messageList.Add("103", new DialogMessage("_ node upgrade..: ability to lift <color=" + textColor_0 + ">blue tiles</color> up and down.", true, false));
        messageList.Add("104", new DialogMessage("_ resources point.\ndata..: automatically recharges energy stack while standing still...", true, true));
        messageList.Add("105", new DialogMessage("_ key picked up... trigger activated. \ndata..: door opened ", true, false));
        messageList.Add("106", new DialogMessage("controls..: use the <color=" + textColor_5 + ">cursor menu</color> to use abilities on a tile.\n\nto use an ability <color=" + textColor_5 + ">hold [left mouse button]</color>, drag over the desired action and then release", true, true));
        messageList.Add("107", new DialogMessage("_ new companion linked...", true, false));
        messageList.Add("108", new DialogMessage("_ node upgrade picked up.", true, false));
        messageList.Add("109", new DialogMessage("_ node upgrade..: add 1 point to the structure of node.", true, false));
        messageList.Add("110", new DialogMessage("_ node upgrade..: add 4 points to the maximum of energy .", true, false));

        messageList.Add("112", new DialogMessage("controls..: click on the companion tile or hit [tab] to select it\n\ndata..: companion vessels have to keep a chain of sight to node, otherwise the connection will be lost", true, true));
        messageList.Add("113", new DialogMessage("data..: no vessel in range\nor not enough slots available\nto link a new companion.", true, true));
        messageList.Add("114", new DialogMessage("data..: to plug a ability on a companion, open the <color=" + textColor_5 + ">vessels.config</color> menu\n\nselect one of the two slots under the companion name", true, true));
        messageList.Add("115", new DialogMessage("data..: upgrade companion by plugin abilities you collect.\nif available, in the <color=" + textColor_5 + ">vessels.config panel</color>\nselect one of the two slots under the companion name", true, true));
        messageList.Add("116", new DialogMessage("_ one core element has been activated!\nunlock all four of them to free yourself and your companions", true, false));
        messageList.Add("117", new DialogMessage("_ cell picked up...\ndata..: to be kept until it is usable", true, false));


        messageList.Add("200", new DialogMessage("data..: 'attack' configuration for a companion\nvessel can fire", true, false));
        messageList.Add("201", new DialogMessage("data..: 'scout' configuration for a companion\nvessel can go further and higher", true, false));
        messageList.Add("202", new DialogMessage("data..: 'repair' configuration for a companion\nvessel can restore structure point on itself and other vessels", true, false));
        messageList.Add("203", new DialogMessage("_ node upgrade..: +1 structure point", true, false));
        messageList.Add("204", new DialogMessage("data..: 'protect' configuration for a companion\nvessel has a better shield, so the surrounding ones", true, false));
        messageList.Add("205", new DialogMessage("data..: 'gather' configuration for a companion\nvessel gather resources faster", true, false));
        messageList.Add("206", new DialogMessage("data..: 'swap tile' configuration for a companion\nvessel can swap blue and white tiles", true, false));
        messageList.Add("207", new DialogMessage("data..: 'hack' configuration for a companion\nvessel can disable sentry for a while", true, false));
        messageList.Add("208", new DialogMessage("data..: 'level tiles' configuration for a companion\nvessel can level the surrounding tiles of a selected tile", true, false));
        messageList.Add("209", new DialogMessage("data..: 'decoy' configuration for a companion\nvessel can drop a decoy that will attract enemy units for a limited time", true, false));


        messageList.Add("300", new DialogMessage("_ collecting energy", false, false));

        messageList.Add("301", new DialogMessage("_ collecting material", false, false));
        messageList.Add("302", new DialogMessage("_ <color=" + textColor_3 + ">vessel damaged</color>", false, false));
        messageList.Add("303", new DialogMessage("_ <color=" + textColor_0 + ">vessel converted into companion</color>", false, false));
        messageList.Add("304", new DialogMessage("_ <color=" + textColor_2 + ">energy resources exhausted</color>", false, false));
        messageList.Add("305", new DialogMessage("_ <color=" + textColor_2 + ">material resources exhausted</color>", false, false));
        messageList.Add("306", new DialogMessage("_ <color=" + textColor_3 + ">you lost a companion</color>", false, false));
        messageList.Add("307", new DialogMessage("_ <color=" + textColor_1 + ">energy full</color>", false, false));
        messageList.Add("308", new DialogMessage("_ <color=" + textColor_1 + ">material full</color>", false, false));
        messageList.Add("309", new DialogMessage("_ warning !\n<color=" + textColor_3 + ">not enough resources to perform this action</color>", true, false));
        messageList.Add("310", new DialogMessage("_ <color=" + textColor_2 + ">control interrupted</color>\ncompanion setting back to free vessel",false, false));


        messageList.Add("400", new DialogMessage("_ <color=" + textColor_1 + ">node have exit the area</color>", false, false));
        messageList.Add("401", new DialogMessage("_ <color=" + textColor_1 + ">a companion has exit the area</color>", false, false));
        messageList.Add("402", new DialogMessage("_ <color=" + textColor_3 + ">area left leaving companion behind</color>", true, false));
        messageList.Add("403", new DialogMessage("_ <color=" + textColor_3 + ">area left leaving companions behind</color>", true, false));
        messageList.Add("404", new DialogMessage("_ warning !\nall companions must leave the area <color=" + textColor_1 + ">before node</color>.\notherwise they will be <color=" + textColor_3 + ">left behind</color>.\nfor the time being...", true, false));

        messageList.Add("405", new DialogMessage("you released a companion from his vessel\nhe is now waiting in stasis for his final embodiment...\n \nall his abilities are unplugged and available for reuse", true, true));
        messageList.Add("406", new DialogMessage("a companion has been released from his vessel\nhe is now waiting in stasis...", false, false));
        messageList.Add("407", new DialogMessage("no echo waiting for a vessel", false, false));
        messageList.Add("408", new DialogMessage("_ <color=" + textColor_0 + ">echo transferred to a new vessel.</color>", false, false));
        messageList.Add("409", new DialogMessage("_ <color=" + textColor_2 + ">no cell available for echo transfer</color>", false, false));

        messageList.Add("410", new DialogMessage("_ <color=" + textColor_2 + ">node cannot leave the area before all companions</color>", true, false));
        messageList.Add("411", new DialogMessage("_ <color=" + textColor_2 + ">all companions must be freed or released before</color> <color=" + textColor_1 + ">node</color> <color=" + textColor_2 + ">can reach the final stage of his journey.</color>", true, false));

    }

    /// <summary>
    /// Queues the given ids in order, skipping any id already recorded in a saved level or in the
    /// current level. A unique id is recorded in the current level as it is queued, so a repeat
    /// later in the same array is skipped too; non-unique ids are never recorded and queue every
    /// time. Example: if 011 is already in a saved level, passing {"011","012"} queues only 012.
    /// DisplayNextMessage runs even when nothing was queued.
    /// </summary>
    public void AddMessageStack(string[] idMessages)
    {
        bool added = false;
        foreach (string id in idMessages)
        {
            // Reset for each id; true means the id was found in a save and must be skipped.
            added = false;

            //verif dans toutes les sauvegardes de niveau
            foreach (SaveLevel sl in SaveManager.Sm.saveGameData.savedLevels)
            {
                // The first match is enough, so the search over saved levels stops there.
                if (sl.uniqueMessages.Contains(id))
                {
                    added = true;
                    break;
                }
            }

            if (!added)
            {
                added = SaveManager.Sm.curSavedLevel.uniqueMessages.Contains(id);
            }


            if (!added)
            {
                // Recorded at queue time, so the id counts as seen even if the player never clicks
                // the message through.
                if (messageList[id].isUnique)
                {
                    SaveManager.Sm.curSavedLevel.uniqueMessages.Add(id);
                }

                messageStack.Add(messageList[id]);
            }
        }

        DisplayNextMessage();

    }

    /// <summary>
    /// Shows the head of messageStack without removing it; only LogMessage removes it. A pending
    /// close hint is first stopped and cleared so it cannot appear over the next message.
    /// </summary>
    void DisplayNextMessage()
    {
        if (waitCloseAlertText != null)
        {
            StopCoroutine(waitCloseAlertText);
        }
        closeAlertText.text = "";

        if (messageStack.Count > 0)
        {
            // A freezer message opens the blocking box and stays at the head until ClickPrompt
            // logs it.
            if (messageStack[0].isFreezer)
            {
                DisplayMessageBox(messageStack[0].message);
            }
            else
            {
                // While the log panel is the current panel, no prompt card is made, and the
                // message only reaches the log text through LogMessage.
                if(CanvasManager.Can.currentPanelType != CanvasManager.PanelType.Log)
                {
                    DisplayPrompt(messageStack[0].message);
                }
                // Non-freezer messages are logged at once; LogMessage removes the head and calls
                // back here, so a run of them is shown in one pass.
                LogMessage();
            }
        }
        else
        {
            // The queue is empty, so the box is closed if a freezer message had opened it.
            if (messageBoxIsOn)
            {
                CloseMessageBox();
            }
        }
        
    }


    /// <summary>
    /// Fades the canvas in only when the box is not already up, so consecutive freezer messages
    /// reuse the open box.
    /// </summary>
    void DisplayMessageBox(string message)
    {
        

        if (!messageBoxIsOn)
        {
            messageBoxIsOn = true;
            FadeMessageCanvasIn();
        }

        CanvasManager.Can.overActionMenu.DisplayMenu(false);
        GameManager.Gm.gameHasMessageOn = true;


        // Pause is requested only when the game is not already paused.
        if (!GameManager.Gm.gameIsPaused)
        {
            GameManager.Gm.SetActivePause(true);
        }


        promptIsPrinting = true;

        messageboxText.GetComponent<UITypeWriter>().Init(message,true);

        // The enumerator is kept in a field so DisplayNextMessage can stop it when the next
        // message comes. If it is not stopped, the click hint is typed in after 6 seconds.
        waitCloseAlertText = WaitCloseAlertText();
        StartCoroutine(waitCloseAlertText);


        PointersManager.Pm.UpdateCursorDisplay(PointersManager.CursorType.Text);

    }

    /// <summary>
    /// Running close-hint coroutine; it is null until the first message box opens.
    /// </summary>
    IEnumerator waitCloseAlertText;
    

    IEnumerator WaitCloseAlertText()
    {
        yield return new WaitForSeconds(6f);
        closeAlertText.GetComponent<UITypeWriter>().Init("click [lmb] or press [space]", true);
    }


    /// <summary>
    /// Reverses DisplayMessageBox: it stops the text sound, clears the game flag and the pause,
    /// empties the text and fades out. The box and veil are deactivated only when the fade
    /// finishes.
    /// </summary>
    public void CloseMessageBox()
    {
        AudioManager.Am.StopTextPrompt();

        GameManager.Gm.gameHasMessageOn = false;

        if (GameManager.Gm.gameIsPaused)
        {
            GameManager.Gm.SetActivePause(false);
        }

        messageboxText.text = "";

        FadeMessageCanvasOut();
        // Cleared straight away, before the fade ends, so a new freezer message during the fade
        // fades the canvas in again; FadeMessageCanvasIn kills the running fade.
        messageBoxIsOn = false;


        PointersManager.Pm.UpdateCursorDisplay(PointersManager.CursorType.Default);
    }



    /// <summary>
    /// Moves the head of messageStack into currentLogs and rebuilds the whole log text. The stack
    /// must not be empty, since [0] and RemoveAt(0) throw on an empty list.
    /// </summary>
    public void LogMessage()
    {


        currentLogs.Add(messageStack[0].message);
        messageStack.RemoveAt(0);

        // One entry is added per call, so dropping one oldest entry holds the count at maxLogs:
        // with maxLogs at 100, the 101st entry pushes out the first.
        if(currentLogs.Count > maxLogs)
        {
            currentLogs.RemoveAt(0);
        }


        string _curLogText = "";

        // Builds the text newest first, so logs {"a","b"} give ".b /.\n.a /.\n".
        for (int i = currentLogs.Count-1; i >= 0; i--)
        {
            _curLogText += "." + currentLogs[i] + " /.\n";
        }

        logsboxText.text = _curLogText;

        // Continues the queue; this is how a click on a freezer message moves on to the next
        // message.
        DisplayNextMessage();
    }



    /// <summary>
    /// A click while the text is typing completes it; the next click, with the box up, logs the
    /// current freezer message and shows the next one. This relies on a freezer message sitting at
    /// the head whenever messageBoxIsOn is true, which holds because DisplayNextMessage closes the
    /// box once the queue empties.
    /// </summary>
    public void ClickPrompt()
    {
        if (promptIsPrinting)
        {
            messageboxText.GetComponent<UITypeWriter>().EndPrint();
        }
        else
        {
            if (!promptIsPrinting && messageBoxIsOn)
            {
                LogMessage();
            }
           
        }
    }





    /// <summary>
    /// Shows or hides the log panel with a 0.4 s DOTween sequence and, either way, clears the
    /// prompt cards.
    /// </summary>
    public void DisplayLogs(bool displayIt)
    {
        if (displayIt)
        {
            // The previous sequence is killed so a show and a hide cannot run at the same time.
            displayPanelSeq.Kill();

            displayPanelSeq = DOTween.Sequence();



            // Zero-duration steps snap the panel 100 units to the right and to a scale of 1.01
            // before the visible animation starts.
            displayPanelSeq.Append(logsRectTransform.DOLocalMoveX(logsXposition + 100, 0f));
            displayPanelSeq.Join(logsRectTransform.DOScale(1.01f, 0f));

            // The fade, the slide back to logsXposition and the scale to 1 run together over 0.4
            // s, because Join starts each one with the appended fade.
            displayPanelSeq.Append(logsCanvasGroup.DOFade(1f, 0.4f).SetEase(displayCurveAlpha));
            displayPanelSeq.Join(logsRectTransform.DOLocalMoveX(logsXposition, 0.4f).SetEase(displayCurvePosition));
            displayPanelSeq.Join(logsRectTransform.DOScale(1f, 0.4f).SetEase(Ease.OutExpo));


            // Input is enabled only after the panel has fully arrived.
            displayPanelSeq.OnComplete(() =>
            {
                logsCanvasGroup.interactable = true;
                logsCanvasGroup.blocksRaycasts = true;
            });

        }
        else
        {
            displayPanelSeq.Kill();
            
            displayPanelSeq = DOTween.Sequence();

            // Fades out while growing back to a scale of 1.01; input is cut only when the sequence
            // ends.
            displayPanelSeq.Append(logsCanvasGroup.DOFade(0f, 0.4f).SetEase(hideCurveAlpha));
            displayPanelSeq.Join(logsRectTransform.DOScale(1.01f, 0.4f).SetEase(Ease.OutExpo));
            displayPanelSeq.OnComplete(() =>
            {
                logsCanvasGroup.interactable = false;
                logsCanvasGroup.blocksRaycasts = false;
            });
           
        }



        // The prompt box is shown and hidden with the log panel, and its cards are destroyed
        // either way. Destroy is deferred to the end of the frame, so removing children while
        // looping over the transform works.
        promptbox.SetActive(displayIt);
        foreach (Transform child in promptBoxCont.transform)
        {
            Destroy(child.gameObject);
        }
    }





    /// <summary>
    /// Adds a typed prompt card for a non-freezer message, wrapped in the same "." and " /."
    /// markers the log uses.
    /// </summary>
    void DisplayPrompt(string message)
    {
        promptbox.SetActive(true);

        GameObject newPromptCard = Instantiate(promptCardPrefab);
        newPromptCard.GetComponent<UIPromptCard>().mText.GetComponent<UITypeWriter>().Init( "." + message + " /.", false);
        // With worldPositionStays set to false, the card keeps the prefab's local layout inside
        // the container.
        newPromptCard.transform.SetParent(promptBoxCont.transform, false);
        // Putting the card first among its siblings places the newest card first, matching the
        // newest-first log.
        newPromptCard.transform.SetAsFirstSibling();
    }




    #region canvas animation methods


    void FadeMessageCanvasIn()
    {
        // A fade-out or a title still running on the shared canvas would hide the new box: both end here.
        messageCanvasGp.DOKill();
        titleboxtext.gameObject.SetActive(false);
        CanvasManager.Can.FadeHud(true);

        // The box and veil are activated before the fade so they are visible as alpha rises.
        messagebox.SetActive(true);
        messageveil.SetActive(true);

        // Turned back on because DisplayTitle turns raycast blocking off, and a killed title chain
        // never reaches TitleFadeOut to restore it.
        messageCanvasGp.blocksRaycasts = true;

        messageCanvasGp.DOFade(1f, 0.3f).SetEase(Ease.OutExpo);
    }


    /// <summary>
    /// The box is deactivated only in FadeMessageCompleted, while the HUD fade and the other calls
    /// below happen at the start of the fade.
    /// </summary>
    void FadeMessageCanvasOut()
    {

        messageCanvasGp.DOFade(0f, 0.3f).SetEase(Ease.OutExpo).OnComplete(FadeMessageCompleted);
        CanvasManager.Can.FadeHud(false);
        GameManager.Gm.StoreAllTileActions();
        CanvasManager.Can.UpdateTeamCardPlugin(true);


    } 

    void FadeMessageCompleted()
    {
        messagebox.SetActive(false);
        messageveil.SetActive(false);
    }


    /// <summary>
    /// Shows a level title on the message canvas: a 1.6 s fade in, a 1.2 s hold and a 0.3 s fade
    /// out, about 3.1 s in all. A repeat of the last title does nothing.
    /// </summary>
    public void DisplayTitle(string title)
    {
        if (lastLevelTitle == title)
        {
            return;
        }

        lastLevelTitle = title;

        titleboxtext.text = title;
        titleboxtext.gameObject.SetActive(true);
        messageveil.SetActive(true);

        // Raycasts are off so the title does not catch clicks while it is on screen.
        messageCanvasGp.blocksRaycasts = false;
        messageCanvasGp.DOFade(1f, 1.6f).SetEase(Ease.OutExpo).OnComplete(TitleFadeIn);
    }

    void TitleFadeIn()
    {
        // SetDelay provides the 1.2 s hold before the fade out.
        messageCanvasGp.DOFade(0f, 0.3f).SetDelay(1.2f).SetEase(Ease.OutExpo).OnComplete(TitleFadeOut);
    }

    void TitleFadeOut()
    {

        // Restores raycast blocking for the next message box.
        messageCanvasGp.blocksRaycasts = true;

        titleboxtext.gameObject.SetActive(false);

        messageveil.SetActive(false);
    }

    #endregion



    /// <summary>
    /// Maps trigger labels to message ids. The ids in one array are queued in order, and an unknown
    /// label queues nothing.
    /// </summary>
    public void ExecuteTriggerMessage(string label)
    {
        switch (label)
        {
            case "step0":
                AddMessageStack(new string[] { "007" });
                break;
            case "step1":
                AddMessageStack(new string[] { "008" });
                break;
            case "step2":
                AddMessageStack(new string[] { "009" });
                break;
            case "step3":
                AddMessageStack(new string[] { "010" });
                break;
            case "step4":
                AddMessageStack(new string[] { "011", "012" });
                break;
            case "step5":
                AddMessageStack(new string[] { "014", "015" });
                break;
            case "step6":
                AddMessageStack(new string[] { "017", "018" });
                break;
            case "step7":
                AddMessageStack(new string[] { "020", "021" });
                break;
            case "step8":
                AddMessageStack(new string[] { "023", "024" });
                break;
            case "step9":
                AddMessageStack(new string[] { "026" });
                break;
            case "step10":
                AddMessageStack(new string[] { "027" });
                break;
            case "alert_left_behind":
                AddMessageStack(new string[] { "404" });
                break;

        }
    }
}
