/*
 * Decides whether a portal works from global save flags and shows that state.
 * CheckOperationalState sets IsOperational true only when every flag named in
 * conditionalGlobalDatas is active, and towers call it after changing their flags. A change
 * toggles operationalObjs and recolours the destination label, which pulses while the portal is
 * shut. TriggerPortalEffect shows the effect object for 3 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class ItemPortal : MonoBehaviour {
    public Item thisItem;
    public string portalId;
    public string toLevel;

    public bool isLastPortal;
    public bool isEndOfGame;

    [SerializeField] List<string> conditionalGlobalDatas = new List<string>();

    [SerializeField] List<GameObject> operationalObjs;

    [SerializeField] CanvasGroup toLevelDisplayNameCanvasGroup;
    [SerializeField] Text toLevelDisplayName;
    [SerializeField] bool toLevelDisplayNamePulse;
    Tweener pulseTween;
    [SerializeField] GameObject portalEffect;

    /// <summary>
    /// The setter acts only on a change, so repeated checks do not restart the visuals.
    /// </summary>
    public bool IsOperational {
        get { return thisItem.itemDatas.isOperational; }
        set {
            if (thisItem.itemDatas.isOperational != value) {
                thisItem.itemDatas.isOperational = value;
                SetOperationalState();
            }
        }
    }

    void Awake() {
        thisItem = gameObject.GetComponent<Item>();
    }

    /// <summary>
    /// SetOperationalState is called directly because the setter skips it when the stored value
    /// already matches the check.
    /// </summary>
    void Start() {
        CheckOperationalState();
        SetOperationalState();
    }

    /// <summary>
    /// An empty condition list leaves the portal operational.
    /// </summary>
    public void CheckOperationalState() {
        bool cond = true;
        foreach (string condition in conditionalGlobalDatas) {
            if (SaveManager.Sm.GetGlobalDataItem(condition).isActive == false) {
                cond = false;
                break;
            }
        }
        IsOperational = cond;
    }

    void SetOperationalState() {
        for (int i = 0; i < operationalObjs.Count; i++) {
            operationalObjs[i].SetActive(IsOperational);
        }
        if (toLevelDisplayName != null) {
            if (IsOperational) {
                toLevelDisplayNamePulse = false;
                toLevelDisplayName.color = new Color(0.31f, 0.89f, 0.76f, 1);
            } else {
                toLevelDisplayNamePulse = true;
                toLevelDisplayName.color = new Color(1, 0.18f, 0.37f, 1);
                InitPulse();
            }
            
        }
    }

    void InitPulse() {
        if (toLevelDisplayNamePulse) {
            // One loop at a time: a loop started before is ended here.
            pulseTween.Kill();
            pulseTween = toLevelDisplayNameCanvasGroup.DOFade(0.2f, 0.2f).SetEase(Ease.OutCubic).OnComplete(UnPulse);
        }
    }

    /// <summary>
    /// Fading back up ends by calling InitPulse, which loops only while toLevelDisplayNamePulse is
    /// true. Once the portal opens, the current cycle finishes at full alpha and stops.
    /// </summary>
    void UnPulse() {
        pulseTween = toLevelDisplayNameCanvasGroup.DOFade(1f, 0.4f).SetEase(Ease.OutCubic).OnComplete(InitPulse);
    }

    /// <summary>
    /// Hiding the effect first and restarting the timeline makes a repeated trigger show the effect
    /// for a fresh 3 s.
    /// </summary>
    public void TriggerPortalEffect() {
        portalEffect.SetActive(false);
        StopCoroutine("PortalEffetTimeline");
        StartCoroutine("PortalEffetTimeline");
    }

    IEnumerator PortalEffetTimeline() {
        portalEffect.SetActive(true);
        yield return new WaitForSeconds(3f);
        portalEffect.SetActive(false);
    }
}
