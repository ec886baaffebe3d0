/*
 * Shows a text prompt that removes itself. On Start it plays the prompt sound, then after four
 * seconds fades the text out. It waits one more second, stops the sound and destroys its
 * GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPromptCard : MonoBehaviour
{
    public Text mText;

    void Start()
    {
        StartCoroutine(autoDestruct());
        AudioManager.Am.PlayTextPrompt();
    }

    IEnumerator autoDestruct()
    {
        yield return new WaitForSeconds(4f);

        mText.CrossFadeAlpha(0.0f, 0.3f, true);
        yield return new WaitForSeconds(1f);
        AudioManager.Am.StopTextPrompt();
        Destroy(this.gameObject);
    }
}
