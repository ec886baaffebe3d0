/*
 * Measures each frame how far the focus target is from the camera transform. It passes that
 * distance to UpdateCamDistance only once it has moved more than one unit from the last value
 * passed.
 */
using UnityEngine;

public class AutoFocus : MonoBehaviour {

    [SerializeField]
    private Transform camTranform;

    [SerializeField]
    private float camDistancePrev;
    [SerializeField]
    private float camDistanceCurr;

    [SerializeField]
    private Transform dofTransformTarget;

    /// <summary>
    /// Defaults the focus target to this object until SetDofTransformTarget picks another.
    /// </summary>
    void Awake () {
        dofTransformTarget = this.transform;
    }

    void Start () {
    }
	
	void Update () {
        camDistanceCurr = Vector3.Distance(dofTransformTarget.position, camTranform.position);
        // For example, with a last value of 10, a distance of 10.8 is skipped, while 11.2 is
        // stored and passed on.
        if (Mathf.Abs(camDistanceCurr - camDistancePrev) > 1f) {
            camDistancePrev = camDistanceCurr;
            UpdateCamDistance(camDistanceCurr);
        }
    }

    public void UpdateCamDistance(float distance) {
    }

    public void SetDofTransformTarget (Transform t = null) {
        dofTransformTarget = (t != null) ? t : this.transform;
    }
}
