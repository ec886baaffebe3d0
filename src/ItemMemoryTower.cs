/*
 * Turns the memory tower on when every pair of memory paths stands at matching tile heights, and
 * off when any pair stops matching. Paths call CheckSymmetry after moving. On the change to on, it
 * lights the tower, uses every path item with a per-pair offset, sets the global flag
 * mainKeyActiveMemory, makes the exit portal re-evaluate and plays a camera and picture animation.
 * On the change to off, it reverses the lights and the flag but leaves the path items as they are.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;

/// <summary>
/// Two paths whose tiles must share the same Y for the tower to count as symmetric.
/// </summary>
[System.Serializable]
public class PairSibling {
    public ItemMemoryPath[] siblingArr = new ItemMemoryPath[2];
}

public class ItemMemoryTower : MonoBehaviour {
    // REFS
    [Header("Refs")]
    [SerializeField] GameObject topLight;
    [SerializeField] List<PairSibling> siblingList = new List<PairSibling>();
    [SerializeField] List<GameObject> lights = new List<GameObject>();
    [SerializeField] List<GameObject> pathLight = new List<GameObject>();
    [SerializeField] GameObject rotatingLightOff;
    [SerializeField] GameObject rotatingLightOn;
    [SerializeField] CanvasGroup elementPictCanvasGroup;
    [SerializeField] RectTransform elementPictRectTransform;
    [SerializeField] CinemachineVirtualCamera vCam;
    [SerializeField] Transform vCamTarget;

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
    /// Compares the Y stored in each pair's tile data with Mathf.Approximately and stops at the
    /// first mismatch. An empty siblingList leaves hasSymmetry true, so the tower turns on.
    /// </summary>
    public void CheckSymmetry() {
        bool hasSymmetry = true;
        Debug.Log("CheckSymmetry");
        foreach (PairSibling ps in siblingList) {
            if (Mathf.Approximately(ps.siblingArr[0].thisItem.tile.tileDatas.Y, ps.siblingArr[1].thisItem.tile.tileDatas.Y) == false) {
                hasSymmetry = false;
                break;
            }
        }

        if (towerIsActive == false && hasSymmetry) {
            rotatingLightOff.SetActive(false);
            rotatingLightOn.SetActive(true);
            towerIsActive = true;
            topLight.SetActive(true);
            foreach (GameObject lgt in lights) {
                lgt.SetActive(true);
            }
            // UseItem's second argument grows by 0.2 per pair and is shared within a pair. For
            // example, three pairs get 0, 0.2 and 0.4.
            float decal = 0;
            foreach (PairSibling ps in siblingList) {
                foreach (ItemMemoryPath imp in ps.siblingArr) {
                    imp.thisItem.UseItem(true, decal);
                }
                decal += 0.2f;
            }
            // The flag is set first, then the portal check runs, so the portal sees the new value.
            SaveManager.Sm.GetGlobalDataItem("mainKeyActiveMemory").isActive = true;
            exitPortal.CheckOperationalState();
            // Stops a run still in progress, so two camera sequences never overlap.
            if (activationCoroutine != null) {
                StopCoroutine(activationCoroutine);
            }
            activationCoroutine = ActiveStateAnim();
            StartCoroutine(activationCoroutine);
        } else if (towerIsActive == true && hasSymmetry == false) {
            rotatingLightOff.SetActive(true);
            rotatingLightOn.SetActive(false);
            towerIsActive = false;
            topLight.SetActive(false);
            foreach (GameObject lgt in lights) {
                lgt.SetActive(false);
            }
            SaveManager.Sm.GetGlobalDataItem("mainKeyActiveMemory").isActive = false;
            exitPortal.CheckOperationalState();
        }
    }

    /// <summary>
    /// Lasts 3.2 s. The camera takes priority and the picture is hidden at half scale; after 2 s it
    /// fades in and grows to full size over 0.8 s; 1.2 s later, focus and priority are released.
    /// </summary>
    public IEnumerator ActiveStateAnim() {
        // Priority 11 lets Cinemachine switch to this camera unless another live camera ranks
        // higher; resetting it to 0 hands control back.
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
