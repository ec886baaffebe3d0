/*
 * Each frame, aims the light at rotationTarget on the horizontal plane, then pitches it by xAngle
 * degrees about its local X axis.
 */
using UnityEngine;

public class CamDirectionalLight : MonoBehaviour {

    [SerializeField]
    private Transform rotationTarget;

    [SerializeField]
    private float xAngle = 60f;

    void Update() {
        transform.LookAt(new Vector3(rotationTarget.position.x, transform.position.y, rotationTarget.position.z));
        transform.Rotate(xAngle, 0, 0);
    }

}
