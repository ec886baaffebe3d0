using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MasterManager : MonoBehaviour
{

	
	private static MasterManager _mm;
	public static MasterManager Mm {
		get {
			return _mm;
		}
	}

	// level loader
	[SerializeField]private float fadeDuration = 2f;                                                   // To set in the Inspector.
    [SerializeField]private CanvasGroup faderCanvasGroup;                                              // To set in the Inspector.
	private bool isFading;                      // Used as a flag to prevent new fades starting while one is already in progress.
	[SerializeField]private string startLevel;   
	private string currentLevel;
	
	void Awake () {
		if (_mm != null && _mm != this) {
			Destroy (gameObject);
		}
		else
		{
			_mm = this;
		}
		
		DG.Tweening.DOTween.Init();
	}
	
    IEnumerator Start ()
    {
		startLevel = RootManager.Rm.startLevel;

		// Wait for the level to be loaded asynchronously.
		yield return StartCoroutine (LoadSceneAndSetActive (startLevel));

		// Fade in the scene.
		StartCoroutine (Fade (0f));

	}

	/// <summary>
	/// A call made while a fade or a switch is running is dropped rather than queued.
	/// </summary>
	public void FadeAndLoadScene (string sceneName) {
        if (!isFading)
        {
            StartCoroutine(FadeAndSwitchScenes(sceneName));
        }
	}

	/// <summary>
	/// Order matters: save happens while the old scene is still loaded, and unloading before
	/// loading keeps a single level scene active.
	/// </summary>
	IEnumerator FadeAndSwitchScenes (string sceneName) {
		
		// Wait for the screen to fade out.
		yield return StartCoroutine (Fade (1f));
		// Still switching until the fade in ends, so a second call is dropped.
		isFading = true;

		// before unloading the current level, save level data
		BeforeSceneUnload (sceneName); 

		// Unload the current active scene.
		yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
		
		// Start loading the given scene and wait for it to finish.
		yield return StartCoroutine(LoadSceneAndSetActive(sceneName));

		// Wait for the screen to fade (in).
		yield return StartCoroutine (Fade (0f));

	}

	 IEnumerator LoadSceneAndSetActive(string sceneName) {

		currentLevel = sceneName;

        // Start loading the scene asynchronously and wait for it to finish.
        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        // Set the newly loaded scene as the active scene (this marks it as the one to be unloaded next).
        SceneManager.SetActiveScene(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));


		// load level data
		if (sceneName.Length > 5) {
			if (sceneName.Substring (0, 5) == "level") {
				GameManager.Gm.Init ();
				StartCoroutine (SaveManager.Sm.LoadLevelDatas (sceneName));
			}
		}
    }

	IEnumerator Fade (float finalAlpha) {

		isFading = true;
            
		// Make sure the CanvasGroup blocks raycasts into the scene so no more input can be accepted.
		faderCanvasGroup.blocksRaycasts = true;

		// Calculate how fast the CanvasGroup should fade based on it's current alpha, it's final alpha and how long it has to change between the two.
		float fadeSpeed = Mathf.Abs(faderCanvasGroup.alpha - finalAlpha) / fadeDuration;

		// While the CanvasGroup hasn't reached the final alpha yet...
		while (!Mathf.Approximately(faderCanvasGroup.alpha, finalAlpha))
		{
			// ... move the alpha towards it's target alpha.
			faderCanvasGroup.alpha = Mathf.MoveTowards(faderCanvasGroup.alpha, finalAlpha,
				fadeSpeed * Time.deltaTime);

			// Wait for a frame then continue.
			yield return null;
		}

		// Set isFading to false to stop this being called multiple times.
		isFading = false;

		// Make sure the CanvasGroup no longer block raycasts.
		faderCanvasGroup.blocksRaycasts = false;
	}

	void BeforeSceneUnload (string nextLevel) {

		GameManager.Gm.ClearBeforeLeaveLevel();
		SaveManager.Sm.SaveGame(currentLevel, nextLevel);
		
	}

	public void GotoLevel(string levelName) {
		Debug.Log ("GotoLevel : " + levelName);
		StartCoroutine (DoGotoLevel (levelName));
	}
	IEnumerator DoGotoLevel(string levelName) {
		yield return new WaitForSeconds (2f);
		FadeAndLoadScene (levelName);
	}

	
	
    public void GameOver() {
        AudioManager.Am.StopAllLoops();
        RootManager.Rm.GameOver();
    }

    public void GameEnded() {
        StartCoroutine(DoGameEnded());
    }
	IEnumerator DoGameEnded() {
		yield return new WaitForSeconds (2f);
        AudioManager.Am.StopAllLoops();
        RootManager.Rm.GameEnded();
	}

    public void GameRestart() {
        AudioManager.Am.StopAllLoops();
        RootManager.Rm.LoadSave();
    }

     public void GameExit () {
        AudioManager.Am.StopAllLoops();
        RootManager.Rm.ExitGame();
  
    }

    public void GameQuit () {
        RootManager.Rm.QuitApp();
  
    }

     
}
