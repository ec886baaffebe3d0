/*
 * Each frame, yaws the object toward the object named CameraMain by looking at the camera's
 * position at its own height. It then turns 180 degrees so its forward axis points away from the
 * camera.
 */
using UnityEngine;

public class UnitUiFaceCam : MonoBehaviour {

    private Camera cameraToLookAt;

    void Start () {
        cameraToLookAt = GameObject.Find("CameraMain").GetComponent<Camera>();
    }
	
	void Update () {
        var v = cameraToLookAt.transform.position - transform.position;
        v.x = v.z = 0.0f;
        transform.LookAt(cameraToLookAt.transform.position - v);
        transform.Rotate(0, 180, 0);
    }
}
