/*
 * Spins the object by speed degrees per second around each local axis.
 */
using UnityEngine;

public class StdRotation : MonoBehaviour {

    [SerializeField]
    private Vector3 speed;

    void Update () {
        transform.Rotate(speed * Time.deltaTime);
    }
}
