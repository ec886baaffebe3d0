/*
 * Models an energy deposit that a unit drains into the team's energy. SetUp fetches the tiles
 * within influenceDistance and starts per-frame work: Update turns nearby enemies into
 * surroundingFactor and feeds it, with energyAmount, into three particle emission rates.
 * StartCollect runs the CollectingResources coroutine, which moves energy into TeamManager each
 * tick at a speed set by gatherRate and the factor. Collection stops when the deposit is empty or
 * the team is full. Update restarts it once there is energy, an assigned unit and room in the
 * team's energy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class ItemRessources : MonoBehaviour {
    [Header("refs")]
    [SerializeField] Item thisItem;
    [SerializeField] ParticleSystem energyPs;
    [SerializeField] ParticleSystem energyPsGreen;
    [SerializeField] ParticleSystem failedPs;
    [SerializeField] Transform failedPsTransform;
    [SerializeField] AudioSource chargingSound;
    public Unit unit;

    [Header("settings")]
    public float energyAmount;
    [SerializeField] float collectLoopDelay = 0.3f;
    [SerializeField] float collectLoopEnergyAmount = 1.0f;
    [SerializeField] float gatherRate = 1.0f;
    [SerializeField] float influenceDistance = 3.0f;
    [SerializeField] float surroundingFactor = 1;
    [SerializeField] bool collecting;
    [SerializeField] List<MapManager.DistTileItem> surroundingTiles;

    [Header("read only")]
    [SerializeField] bool isLive = false;
    IEnumerator coroutineCollect;
    [SerializeField] Vector3 enemyDirection = Vector3.zero;

    Tweener enemyLookAtTween;

    /// <summary>
    /// Update does nothing until this runs; the tile list is fetched once here and never refreshed.
    /// </summary>
    public void SetUp() {
        GetSurroundingTiles();
        isLive = true;
    }

    void Update() {
        if (isLive) {
            surroundingFactor = GetSurroundingFactor();
            ResetResourcesAmount(0);
        }
    }
    void GetSurroundingTiles() {
        surroundingTiles = MapManager.Map.GetTilesFromPointsByDistance(thisItem.tile, this.influenceDistance);
    }

    /// <summary>
    /// Starts at 1 and multiplies by dist / (influenceDistance + 1) for each tile holding an enemy.
    /// With influenceDistance 3, an enemy at distance 2 gives 0.5, a second at distance 3 brings it
    /// to 0.375, and one at distance 0 gives 0, which holds collection. The failed-particle
    /// transform turns toward the last enemy in range, or straight up when that enemy is closer
    /// than 1.
    /// </summary>
    float GetSurroundingFactor() {
        float factor = 1f;
        enemyDirection = Vector3.zero;
        foreach (MapManager.DistTileItem dti in surroundingTiles) {
            if (string.IsNullOrEmpty(dti.tile.UnitId) == false && UnitsManager.Um.unitListGlobal[dti.tile.UnitId].unitDatas.unitFaction == Unit.UnitFaction.enemy) {
                if (dti.dist < 1) {
                    if (enemyLookAtTween != null) {
                        enemyLookAtTween.Kill();
                    }
                    enemyLookAtTween = failedPsTransform.DOLookAt(failedPsTransform.position + Vector3.up, 0.1f, AxisConstraint.None).SetEase(Ease.InOutSine);
                } else if (dti.dist <= influenceDistance) {
                    if (enemyLookAtTween != null) {
                        enemyLookAtTween.Kill();
                    }
                    enemyLookAtTween = failedPsTransform.DOLookAt(dti.tile.transform.position, 0.1f, AxisConstraint.None).SetEase(Ease.InOutSine);
                }
                factor = factor * dti.dist * (1 / (influenceDistance + 1));
            }
        }
        return factor;
    }

    /// <summary>
    /// energyAmount stays within 0..50. Above a factor of 0.7, both rates use the factor unchanged.
    /// At 0.7 or less, the first halving leaves at most 0.35, so the second step always follows,
    /// giving the main rate factor / 6 and the green rate 0. Example: energy 30 at factor 0.6 gives
    /// rates of 3 and 0, and a failed rate of 30 × 0.9 / 4 = 6.75.
    /// </summary>
    public void ResetResourcesAmount(float eAmount = 0) {
        energyAmount = Mathf.Clamp(energyAmount + eAmount, 0, 50.0f);
        var ea_em = energyPs.emission;
        var eg_em = energyPsGreen.emission;
        var rf_em = failedPs.emission;
        float eaPower = surroundingFactor;
        float egPower = eaPower;
        if (eaPower <= 0.7f) {
            eaPower /= 2;
            egPower = eaPower / 2;
        }
        if (eaPower <= 0.5f) {
            eaPower /= 3f;
            egPower = 0f;
        }
        if (energyAmount > 0 ) {
            ea_em.enabled = true;
            eg_em.enabled = true;
        } else {
            ea_em.enabled = false;
            eg_em.enabled = false;
        }
        ea_em.rateOverTime = energyAmount * eaPower;
        eg_em.rateOverTime = energyAmount * egPower;
        rf_em.rateOverTime = energyAmount * (1.0f - eaPower) / 4;
        // This runs every frame from Update, so an emptied deposit stops collection and a deposit
        // with energy and an assigned unit restarts it without any other call.
        if (energyAmount == 0) {
            if (collecting == true) {
                DialogboxManager.Dm.AddMessageStack(new string[] {"304"});
                StopCollect();
            }
        } else {
            if (energyAmount > 0 && unit != null) {
                if (collecting == false) {
                    StartCollect(unit.gameObject, gatherRate);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing while team energy is at its cap. Update keeps calling it, so collection starts
    /// as soon as there is room.
    /// </summary>
    public void StartCollect(GameObject go, float newGatherRate) {
        if (TeamManager.Tm.EnergyCur < TeamManager.Tm.EnergyCap) {
            gatherRate = newGatherRate;
            collecting = true;
            unit = go.GetComponent<Unit>();
            coroutineCollect = CollectingResources();
            StartCoroutine(coroutineCollect);
            if (energyAmount > 0) {
                unit.chargingParticules.SetActive(true);
                PlayChargingSound();
            }
            CanvasManager.Can.uiRessourcesAmount.ChargingAnimation(true);
        }
    }

    public void StopCollect() {
        collecting = false;
        if (coroutineCollect != null) {
            StopCoroutine(coroutineCollect);
        }
        if (unit != null && unit.chargingParticules != null) {
            unit.chargingParticules.SetActive(false);
        }
        StopChargingSound();
        CanvasManager.Can.uiRessourcesAmount.ChargingAnimation(false);
    }

    // SYSTEM
    IEnumerator CollectingResources() {
        // The prompt flags live in the coroutine, so each new collection run can show each message
        // once.
        bool collectingEnergyHasPrompted = false;
        bool fullEnergyHasPrompted = false;
        bool emptyEnergyHasPrompted = false;
        while (true) {
            // Loop delay shrinks with rate and factor: 0.3/(1×0.5) = 0.6 s. A factor of 0 holds
            // collection until the enemy leaves.
            while (surroundingFactor == 0) { yield return null; }
            yield return new WaitForSeconds(collectLoopDelay / (gatherRate * surroundingFactor));

            if (GameManager.Gm.gameIsPaused == false) {
                float eatenAmount = 0;
                if (energyAmount > 0 && TeamManager.Tm.EnergyCur < TeamManager.Tm.EnergyCap) {
                    // Each tick takes collectLoopEnergyAmount, or less when the deposit holds
                    // less: with 0.4 left, it takes 0.4.
                    eatenAmount = Mathf.Clamp(energyAmount, 0, collectLoopEnergyAmount);
                    TeamManager.Tm.EnergyCur += eatenAmount;
                    if (collectingEnergyHasPrompted == false) {
                        collectingEnergyHasPrompted = true;
                        DialogboxManager.Dm.AddMessageStack(new string[] {"300"} );
                    }
                } else {
                    if (energyAmount <= 0 && emptyEnergyHasPrompted == false) {
                        emptyEnergyHasPrompted = true;
                        DialogboxManager.Dm.AddMessageStack(new string[] {"304"});
                    }
                    if (TeamManager.Tm.EnergyCur >= TeamManager.Tm.EnergyCap) {
                        if (fullEnergyHasPrompted == false) {
                            fullEnergyHasPrompted = true;
                            DialogboxManager.Dm.AddMessageStack(new string[] {"307"});
                            StopCollect();
                        }
                    }
                }
                // Subtracting what was taken can bring energy to 0, which makes
                // ResetResourcesAmount stop collection.
                ResetResourcesAmount(-eatenAmount);
            }
        }
    }

    public void PlayChargingSound() {
        // The pitch varies by up to 5% on each play.
        float randomPitch = Random.Range(0.95f, 1.05f);
        chargingSound.pitch = randomPitch;
        chargingSound.Play();
    }
    public void StopChargingSound() {
        chargingSound.Stop();
    }
}
