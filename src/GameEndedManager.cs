using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using DG.Tweening;
using TMPro;

public class GameEndedManager : MonoBehaviour
{


    [SerializeField]
    Canvas mainCanvas;
    [SerializeField]
    CanvasScaler mainCanvasScaler;
    [SerializeField]
    GameObject panVcam;
    [SerializeField]
    Vector3 panVcamDefaultPosition;
    [SerializeField]
    Vector3 panVcamTargetPosition;
    [SerializeField]
    float panVacmAmplitude = 1f;
    float xDist;
    float yDist;
    public bool uiStarted;


    // Start is called before the first frame update
    void Start()
    {
        panVcamDefaultPosition = panVcam.transform.position;
        AudioManager.Am.PlayGameOverMusic();
    }

    // Update is called once per frame
    void Update()
    {
        // The panning camera turns on once uiStarted is set, and is never turned off here.
        if (!panVcam.activeSelf && uiStarted)
        {
            panVcam.SetActive(true);
        }

        if (panVcam.activeSelf)
        {
            // The mouse position divided by the screen size gives 0 to 1 across the screen;
            // subtracting 0.5 centres it. With amplitude 1, the mouse at the right edge
            // gives +0.5 on x.
            xDist = (Mouse.current.position.ReadValue().x / Screen.width) - 0.5f;
            yDist = (Mouse.current.position.ReadValue().y / Screen.height) - 0.5f;
            panVcamTargetPosition = new Vector3(panVcamDefaultPosition.x + (xDist) * panVacmAmplitude, panVcamDefaultPosition.y + (yDist) * panVacmAmplitude, panVcamDefaultPosition.z);


            // Approximately stops the per-frame writes once the camera has settled.
            if (!Mathf.Approximately(panVcam.transform.position.x, panVcamTargetPosition.x) || !Mathf.Approximately(panVcam.transform.position.y, panVcamTargetPosition.y))
            {
                // Each frame covers half the remaining distance, for example 1.0 then 0.5 then
                // 0.25, so the speed depends on the frame rate.
                panVcam.transform.position = Vector3.Lerp(panVcam.transform.position, panVcamTargetPosition, 0.5f);
            }
        }
        
    }

    /// <summary>
    /// Loops are stopped before the save is reloaded so that no game-over audio keeps playing.
    /// </summary>
    public void GameRestart()
    {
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
