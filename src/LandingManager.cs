/*
 * Runs the landing screen scene. On Start it fades an overlay from opaque to clear and picks music
 * by the serialized mode. Each frame it drifts a pan camera toward the mouse and refocuses depth
 * of field on the distance between two transforms. The click methods pass scene changes to
 * RootManager and fade the preferences and credits panels in or out with DOTween. The static Lm
 * keeps the first instance, and a later duplicate destroys its GameObject.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.InputSystem;

// management of landing samples during scene containing the landing screen
public class LandingManager : MonoBehaviour
{
    // the landing state acording to configuration
    private enum LandingScreenMode { START, GAMEOVER, GAMEENDED }

    // all keys and initial values
    // ===========================================
    private static LandingManager _lm;
    public static LandingManager Lm { get { return _lm; } }

    // get the landing post process volume
    [SerializeField]
    private PostProcessVolume landingVolume;
    [SerializeField]
    private PostProcessProfile processProfile;

    // all camera values
    [SerializeField]
    private Transform cameraTransform;
    [SerializeField]
    private Transform cameraTargetTransform;
    [SerializeField]
    private float cameraTargetDistance;
    private DepthOfField cameraDepthOfField;

    // fadedValues
    [SerializeField]
    private float fadeDuration = 2f;

    // all canvas ui items
    [SerializeField]
    private Canvas mainCanvas;
    [SerializeField]
    private CanvasScaler mainCanvasScaler;
    /// <summary>
    /// Fader overlay: Start sets its alpha to 1 so the scene opens covered, then Fade(0) clears it.
    /// </summary>
    public CanvasGroup faderCanvasGroup;
    public CanvasGroup saveNameForm;
    [SerializeField]
    private InputField newGameInputField;
    public CanvasGroup prefsMenu;
    public CanvasGroup credits;

    // all pan vcam values
    [SerializeField]
    private GameObject panVcam;
    [SerializeField]
    private Vector3 panVcamDefaultPosition;
    [SerializeField]
    private Vector3 panVcamTargetPosition;
    [SerializeField]
    private float panVacmAmplitude = 1f;

    private float xDist;
    private float yDist;

    /// <summary>
    /// Public so it can be set from outside; once true, Update activates panVcam, and nothing here
    /// turns it off again.
    /// </summary>
    public bool uiStarted = false;

    // special global values
    [SerializeField]
    private LandingScreenMode landingScreenMode;

    // automated methods
    // ===========================================
    private void Awake()
    {
        if (_lm != null && _lm != this) { Destroy(gameObject); }
        else { _lm = this; }
    }

    // Start is called before the first frame update
    private void Start()
    {
        // The position at Start becomes the centre of the pan, so the camera must already rest
        // where it should sit when the mouse is mid-screen.
        panVcamDefaultPosition = panVcam.transform.position;
        // The inspector scaler is replaced by the one on mainCanvas.
        mainCanvasScaler = mainCanvas.GetComponent<CanvasScaler>();
        faderCanvasGroup.alpha = 1f;
        StartCoroutine(Fade(0f));

        // GAMEENDED falls to the default branch and starts no music here.
        switch (landingScreenMode)
        {
            case LandingScreenMode.START:
                AudioManager.Am.PlayMusic(0);
                break;
            case LandingScreenMode.GAMEOVER:
                AudioManager.Am.PlayGameOverMusic();
                break;
            default:
                break;
        }

        processProfile = landingVolume.sharedProfile;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!panVcam.activeSelf && uiStarted) { panVcam.SetActive(true); }
        if (panVcam.activeSelf)
        {
            // Example: with amplitude 1 on a 1920-pixel-wide screen, a mouse at x = 1440 gives
            // 0.75 - 0.5 = 0.25, so the target sits 0.25 units right of the default. The screen
            // edges reach plus or minus 0.5 times the amplitude.
            xDist = Mouse.current.position.ReadValue().x / Screen.width;
            yDist = Mouse.current.position.ReadValue().y / Screen.height;
            xDist -= 0.5f;
            yDist -= 0.5f;

            panVcamTargetPosition = new Vector3(panVcamDefaultPosition.x + (xDist * panVacmAmplitude), panVcamDefaultPosition.y + (yDist * panVacmAmplitude), panVcamDefaultPosition.z);

            // Each frame closes half of the remaining gap, counted per frame rather than per
            // second: 0.4 units away becomes 0.2, then 0.1. Writes stop once both x and y are
            // within float tolerance.
            if (!Mathf.Approximately(panVcam.transform.position.x, panVcamTargetPosition.x) || (!Mathf.Approximately(panVcam.transform.position.y, panVcamTargetPosition.y)))
            {
                panVcam.transform.position = Vector3.Lerp(panVcam.transform.position, panVcamTargetPosition, 0.5f);
            }
        }
        // Runs every frame, whether or not the pan camera is active.
        SetCamDof();
    }
    //##############################################

    // set the deep of field according to camera degree
    private void SetCamDof()
    {
        // The profile is expected to hold a DepthOfField effect. Its focus distance is overridden
        // with the straight-line camera-to-target distance, so transforms 3 units apart give a
        // focus of 3.
        cameraTargetDistance = Vector3.Distance(cameraTransform.position, cameraTargetTransform.position);
        landingVolume.profile.TryGetSettings(out DepthOfField depthOfField);
        depthOfField.focusDistance.Override(cameraTargetDistance);
    }

    // animate the fader
    private IEnumerator Fade(float finalAlpha)
    {
        // Clicks are blocked for the whole fade and released only after the loop reaches the
        // target alpha.
        faderCanvasGroup.blocksRaycasts = true;
        // The speed is computed once from the starting gap, so any fade lasts fadeDuration
        // seconds: from 1 to 0 with a duration of 2, alpha drops 0.5 per second.
        float fadeSpeed = Mathf.Abs(faderCanvasGroup.alpha - finalAlpha) / fadeDuration;
        // MoveTowards lands exactly on finalAlpha, which ends the loop; each step waits one frame.
        while (!Mathf.Approximately(faderCanvasGroup.alpha, finalAlpha))
        {
            faderCanvasGroup.alpha = Mathf.MoveTowards(faderCanvasGroup.alpha, finalAlpha, fadeSpeed * Time.deltaTime);
            yield return null;
        }
        faderCanvasGroup.blocksRaycasts = false;
    }

    // all click methods -------------------
    //##############################################
    public void GameNew()
    {
        RootManager.Rm.NewGame();
    }
    public void InitNewGameField()
    {
        // Focuses the name field so typing goes into it without a click.
        EventSystem.current.SetSelectedGameObject(newGameInputField.gameObject);
    }

    public void GotoLanding()
    {
        RootManager.Rm.DisplayLandingScreen();
    }

    public void GameList()
    {
        // Only logs; no list is loaded.
        Debug.Log("get exiting games list");
    }

    public void GameLoad()
    {
        Debug.Log("Click => load last state of actual save");
        RootManager.Rm.LoadSave();
    }

    public void GameQuit()
    {
        RootManager.Rm.QuitApp();
    }

    public void GameExit()
    {
        AudioManager.Am.StopAllLoops();
        // Loops are stopped before leaving; GameQuit calls QuitApp without this step.
        RootManager.Rm.ExitGame();
    }

    public void DisplayPrefsMenu()
    {
        prefsMenu.DOFade(1f, 0.4f).SetEase(Ease.OutCubic);
        prefsMenu.interactable = true;
        prefsMenu.blocksRaycasts = true;
    }
    public void HidePrefsMenu()
    {
        // Interactivity and raycast blocking switch off at once, so the panel stops taking input
        // while its alpha still tweens out over 0.2 s. Showing it tweens in over 0.4 s, and the
        // credits panel below uses the same timings.
        prefsMenu.DOFade(0f, 0.2f).SetEase(Ease.OutCubic);
        prefsMenu.interactable = false;
        prefsMenu.blocksRaycasts = false;
    }

    // display credits
    public void DisplayCredits()
    {
        credits.DOFade(1f, 0.4f).SetEase(Ease.OutCubic);
        credits.interactable = true;
        credits.blocksRaycasts = true;
    }
    // hide credits
    public void HideCredits()
    {
        credits.DOFade(0f, 0.2f).SetEase(Ease.OutCubic);
        credits.interactable = false;
        credits.blocksRaycasts = false;
    }
}
