/*
 * Turns the entropy tower on when exactly two paths are active and off when the count leaves two.
 * UpdateActivePaths stores one path's state, recounts, lights the path lamps by count, and on a
 * change of state flips the tower lights, writes the global flag mainKeyActiveEntropy and makes
 * the exit portal re-evaluate. Turning on also uses the entropy column item and plays a camera and
 * picture animation, which is stopped on disable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;

public class ItemEntropyTower : MonoBehaviour {
    // REFS
    [Header("Refs")]
    [SerializeField] GameObject topLight;
    [SerializeField] List<GameObject> pathLight = new List<GameObject>();
    [SerializeField] GameObject rotatingLightOff;
    [SerializeField] GameObject rotatingLightOn;
    [SerializeField] CanvasGroup elementPictCanvasGroup;
    [SerializeField] RectTransform elementPictRectTransform;
    [SerializeField] CinemachineVirtualCamera vCam;
    [SerializeField] Transform vCamTarget;
    [SerializeField] Item entropyColumn;

    // SETTINGS
    [Header("Settings")]
    [SerializeField] ItemPortal exitPortal;

    // READ ONLY
    [Header("ReadOnly")]
    [SerializeField] int totalActivePaths;
    [SerializeField] List<bool> pathActive = new List<bool>();
    [SerializeField] bool towerIsActive = false;

    // COROUTINES
    IEnumerator activationCoroutine;

    void OnDisable() {
        if (activationCoroutine != null) {
            StopCoroutine(activationCoroutine);
        }
    }

    /// <summary>
    /// pathId indexes pathActive, so that list needs one entry per path, and pathLight needs at
    /// least four. The total is recounted from scratch, so repeating an update never double counts.
    /// Example: states true and false give 1, lighting lamps 0 and 1 only; both true give 2,
    /// lighting all four.
    /// </summary>
    public void UpdateActivePaths(int pathId, bool isActive) {
        Debug.Log("UpdateActivePaths :: " + pathId + " : " + isActive);
        pathActive[pathId] = isActive;
        totalActivePaths = 0;
        foreach (bool pa in pathActive) {
            if (pa) {
                totalActivePaths++;
            }
        }
        pathLight[0].SetActive(totalActivePaths >= 1);
        pathLight[1].SetActive(totalActivePaths >= 1);
        pathLight[2].SetActive(totalActivePaths == 2);
        pathLight[3].SetActive(totalActivePaths == 2);
        // The towerIsActive check lets only a change of state act, so a further update at two
        // paths does not restart the animation.
        if (towerIsActive == false && totalActivePaths == 2) {
            rotatingLightOff.SetActive(false);
            rotatingLightOn.SetActive(true);
            towerIsActive = true;
            topLight.SetActive(true);
            // The flag is written before the portal check, since the portal reads global flags to
            // decide whether it works.
            SaveManager.Sm.GetGlobalDataItem("mainKeyActiveEntropy").isActive = true;
            exitPortal.CheckOperationalState();
            if (activationCoroutine != null) {
                StopCoroutine(activationCoroutine);
            }
            activationCoroutine = ActiveStateAnim();
            StartCoroutine(activationCoroutine);
            entropyColumn.UseItem(true, 0);
        } else if (towerIsActive == true && totalActivePaths != 2) {
            entropyColumn.UseItem(false, 0);
            rotatingLightOff.SetActive(true);
            rotatingLightOn.SetActive(false);
            towerIsActive = false;
            topLight.SetActive(false);
            SaveManager.Sm.GetGlobalDataItem("mainKeyActiveEntropy").isActive = false;
            exitPortal.CheckOperationalState();
        }
    }

    public IEnumerator ActiveStateAnim() {
        vCam.Priority = 11;
        CameraManager.Cam.SetDofTransformTarget(vCamTarget);
        elementPictCanvasGroup.alpha = 0;
        elementPictRectTransform.DOScale(0.5f, 0);
        yield return new WaitForSeconds(2.0f);
        elementPictCanvasGroup.DOFade(1, 0.8f).SetEase(Ease.OutCubic);
        elementPictRectTransform.DOScale(1, 0.8f).SetEase(Ease.InCubic);
        yield return new WaitForSeconds(1.2f);
        CameraManager.Cam.SetDofTransformTarget(null);
        vCam.Priority = 0;
    }
}
