/*
 * Exposes inspector fields named for dynamic resolution: a minimum, a step, slow and fast
 * thresholds, and frame counts. It declares no methods.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Scripting.APIUpdating;

public class DynamicResolution : MonoBehaviour {
    [Range(0.1f, 1f)]
    public float Minimum = 0.8f;
    [Range(0f, 1f)]
    public float Step = 0.05f;
    [Range(1f, 100f)]
    public double SlowThreshold = 0.016f;
    [Range(1f, 100f)]
    public double FastThreshold = 0.016f;
    public int FastFramesToStepUp = 10;
    public int SlowFramesToStepDown = 2;
}
