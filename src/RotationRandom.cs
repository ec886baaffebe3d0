/*
 * At Start, picks a random rate within ±randomOffset degrees per second for each axis, then spins
 * the object at that rate every frame.
 */
using UnityEngine;

public class RotationRandom : MonoBehaviour {

    [SerializeField]
    private float randomOffset = 100f;

    private Vector3 rotation;

    void Start () {
        rotation.x = Random.Range(-randomOffset, randomOffset);
        rotation.y = Random.Range(-randomOffset, randomOffset);
        rotation.z = Random.Range(-randomOffset, randomOffset);
    }
	
	void Update () {
        transform.Rotate(rotation * Time.deltaTime);
    }
}
