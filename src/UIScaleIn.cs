using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shrinks the object slowly from its scale at Start to 0.8 on x and y.
/// </summary>
public class UIScaleIn : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine("ScaleObject");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator ScaleObject()
    {
        // t goes up by deltaTime/30 each frame, so the shrink takes 30 s of scaled time and stops
        // on a pause.
        float scaleDuration = 30f;
        Vector3 actualScale = transform.localScale;
        Vector3 targetScale = new Vector3(0.8f, 0.8f, 1);
        float t = 0;
  
        while (t < 1f)
        {
            transform.localScale = Vector3.Lerp(actualScale, targetScale, t);
            yield return null;
            // The loop ends as soon as t reaches 1 without one more Lerp, so the final scale may
            // stop just short of 0.8.
            t += Time.deltaTime / scaleDuration;
        }
    }

}
