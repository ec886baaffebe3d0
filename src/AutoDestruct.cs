/*
 * Destroys this GameObject delayBeforeDetroy seconds after it is enabled, using a coroutine
 * started in OnEnable.
 */
using UnityEngine;
using System.Collections;

public class AutoDestruct : MonoBehaviour {

    [SerializeField]
    private float delayBeforeDetroy = 4f;

    void OnEnable () {
        StartCoroutine(WaitForDestroy());
    }

    private IEnumerator WaitForDestroy() {
        yield return new WaitForSeconds(delayBeforeDetroy);
        Destroy(gameObject);
    }
}
