/*
 * Holds app-wide state that survives scene loads: the level to start, debug flags and input
 * sensitivities. The sensitivity setters write each value straight to PlayerPrefs, and Start
 * reloads them before showing the landing scene. The other methods switch whole scenes. LaunchGame
 * loads the GameMaster scene, whose MasterManager reads startLevel on start, so startLevel has to
 * be set first by NewGame or LoadSave.
 */
using UnityEngine;
using UnityEngine.SceneManagement;




public class RootManager : MonoBehaviour
{
	private static RootManager _rm;
	public static RootManager Rm {
		get {
			return _rm;
		}
	}

    public string startLevel;
    /// <summary>
    /// Level that NewGame starts from.
    /// </summary>
    [SerializeField] private string openingLevel = "level_00A";
    public bool debugStartMode;
    public bool debugNonAggressiveMode;

    [Header("Player Prefs")]
    private float mouseSensitivity;
    private float keyboardSensitivity;
    private float padSensitivity;

    /// <summary>
    /// The first instance is kept and carried across scene loads; later ones are destroyed.
    /// </summary>
    void Awake () {
		if (_rm != null && _rm != this) {
			Destroy (gameObject);
		}
		else
		{
			_rm = this;
		}
		DontDestroyOnLoad (gameObject);
    }



    public float MouseSensitivity {
        get {
            return mouseSensitivity;
        }
        set {
            mouseSensitivity = value;
            PlayerPrefs.SetFloat("MouseSensitivity", value);
        }
    }

    public float KeyboardSensitivity {
        get {
            return keyboardSensitivity;
        }
        set {
            keyboardSensitivity = value;
            // Stored under the CamSensitivity key, which Start reads back with the same key.
            PlayerPrefs.SetFloat("CamSensitivity", value);
        }
    }

    public float PadSensitivity {
        get {
            return padSensitivity;
        }
        set {
            padSensitivity = value;
            PlayerPrefs.SetFloat("PadSensitivity", value);
        }
    }

    // unity events
    void Start () {
        // Assigning through the setters writes each loaded value, or the default 1.0 when none is
        // stored, back to PlayerPrefs.
        MouseSensitivity = PlayerPrefs.GetFloat("MouseSensitivity", 1.0f);
        PadSensitivity = PlayerPrefs.GetFloat("PadSensitivity", 1.0f);         
        KeyboardSensitivity = PlayerPrefs.GetFloat("CamSensitivity", 1.0f);
		DisplayLandingScreen ();
    }

	/// <summary>
	/// On macOS only, when the current width exceeds 2560, scans the supported resolutions from the
	/// end of the list. It switches full screen to the first one no wider than 2560.
	/// </summary>
	private void ResetOsxResolution () {
        int maxWidth = 2560;
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
			if (Screen.currentResolution.width > maxWidth) {
                Resolution[] res = Screen.resolutions;
                for (int i = (res.Length - 1); i >= 0; i--) {
                    Debug.Log (res [i].width);
					if (res [i].width <= maxWidth) {
                        Debug.Log ("set to : " + res [i].width.ToString());
                        Screen.SetResolution(res [i].width, res [i].height, true);
						break;
					}
				}
			}
		}
	}

	
    public void DisplayLandingScreen () {
		SceneManager.LoadScene("landing");
    }
    
    /// <summary>
    /// Creates a save and sets the start level but loads no scene.
    /// </summary>
    public void NewGame () {
        SaveManager.Sm.CreateSave ();
        startLevel = openingLevel;
    }

    public void LaunchGame () {
        SceneManager.LoadScene("GameMaster");
    }
    public void ExitGame () {
        Debug.Log ("root : exit game");
        SceneManager.LoadScene("landing");
    }

    public void ContinueGame () {
        LoadSave ();
    }
    public void LoadSave () {
        Debug.Log ("root : loadSave");
        // Resumes from the level the save reports as last active.
        startLevel = SaveManager.Sm.GetLastActiveLevelName ();
        Debug.Log ("root : loadSave : startLevel : " + startLevel);
        LaunchGame ();
    }

    public void GameOver() {
        SceneManager.LoadScene("gameover");
    }

    public void GameEnded () {
        SceneManager.LoadScene("gameended");
    }

    public void QuitApp () {
        Debug.Log ("root : quit app");
        Application.Quit ();
    }
}
