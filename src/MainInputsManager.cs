/*
 * Builds one GlobalInputsControls, enables it in Awake and exposes it through the static Mim for
 * other components to poll.
 */
using UnityEngine;

// management of inputs sequence
public class MainInputsManager : MonoBehaviour
{
    // all inputs values and sequences
    // ===========================================
    private static MainInputsManager _mim;
    public static MainInputsManager Mim { get { return _mim; } }
    public GlobalInputsControls globalInputsControls;

    // automated methods
    // ===========================================
    private void Awake()
    {
        if (_mim != null && _mim != this) { Destroy(gameObject); }
        else { _mim = this; }
        // A duplicate still builds and enables its own controls here, because Destroy takes effect
        // later.
        globalInputsControls = new GlobalInputsControls();
        globalInputsControls.Enable();
    }
}
