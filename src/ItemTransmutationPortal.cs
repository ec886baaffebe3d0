using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Plays the transmutation effect for three seconds.
/// </summary>
public class ItemTransmutationPortal : MonoBehaviour {
    [SerializeField] GameObject transmutEffect;

    public void TriggerTransmutEffect() {
        transmutEffect.SetActive(false);
        // Started by name, so renaming the coroutine breaks this call without a compile error. The
        // timeline of an earlier trigger is stopped, else it would end the new effect early.
        StopCoroutine("TransmutEffetTimeline");
        StartCoroutine("TransmutEffetTimeline");
    }

    IEnumerator TransmutEffetTimeline() {
        transmutEffect.SetActive(true);
        yield return new WaitForSeconds(3f);
        transmutEffect.SetActive(false);
    }
}
