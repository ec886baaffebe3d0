using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class GameOverManager : MonoBehaviour
{
    // the main canvas var
    [SerializeField]
    private Canvas mainCanvas;

    // the main canvas scaler var
    [SerializeField]
    private CanvasScaler mainCanvasScaler;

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

    public bool uiStarted = false;

    // Start is called before the first frame update
    private void Start()
    {
        // The default is read from the scene position here, so the inspector value is overwritten
        // before the first pan.
        panVcamDefaultPosition = panVcam.transform.position;
        AudioManager.Am.PlayGameOverMusic();
    }

    // Update is called once per frame
    private void Update()
    {
        if (!panVcam.activeSelf && uiStarted) { panVcam.SetActive(true); }
        if (panVcam.activeSelf)
        {
            // Mouse pixels over the screen size in pixels gives 0..1 across the screen;
            // subtracting 0.5 centres it, so the camera sits at its default when the mouse is
            // mid-screen.
            xDist = Mouse.current.position.ReadValue().x / Screen.width;
            yDist = Mouse.current.position.ReadValue().y / Screen.height;
            xDist -= 0.5f;
            yDist -= 0.5f;

            // Offset ranges from -amplitude/2 to +amplitude/2; with amplitude 1 and the mouse at
            // the right edge, x ends 0.5 right of default. Z is never panned.
            panVcamTargetPosition = new Vector3(panVcamDefaultPosition.x + (xDist * panVacmAmplitude), panVcamDefaultPosition.y + (yDist * panVacmAmplitude), panVcamDefaultPosition.z);

            if (!Mathf.Approximately(panVcam.transform.position.x, panVcamTargetPosition.x) || (!Mathf.Approximately(panVcam.transform.position.y, panVcamTargetPosition.y)))
            {
                // Moving half the remaining gap each frame eases in: a 1 unit gap becomes 0.5,
                // then 0.25, until Approximately stops the updates.
                panVcam.transform.position = Vector3.Lerp(panVcam.transform.position, panVcamTargetPosition, 0.5f);
            }

        }
    }
    //##############################################


    // all click methods -------------------

    public void GameRestart()
    {
        // Loops are stopped before reloading so looping sounds do not carry into the reloaded
        // save; quitting the app skips this.
        AudioManager.Am.StopAllLoops();
        RootManager.Rm.LoadSave();
    }
    public void GameExit()
    {
        AudioManager.Am.StopAllLoops();
        RootManager.Rm.ExitGame();
    }

    public void GameQuit()
    {
        RootManager.Rm.QuitApp();
    }
}
