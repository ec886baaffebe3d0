/*
 * Bobs the object along local Y between botOffset and topOffset by reversing the sign of speed at
 * each bound.
 */
using UnityEngine;
using DG.Tweening;

public class BouncingItem : MonoBehaviour {

    [SerializeField]
    private float topOffset = 0.6f;
    [SerializeField]
    private float botOffset = 0.3f;
    [SerializeField]
    private float speed = 0.02f;

    private Vector3 position;
    private bool goingUp = true;
	
	void Update () {
        // The goingUp check keeps the sign from flipping back on frames where the object is still
        // past the bound.
        if (transform.localPosition.y >= topOffset && goingUp) {
            goingUp = false;
            speed = -speed;
        } else if (transform.localPosition.y <= botOffset && !goingUp){
            goingUp = true;
            speed = -speed;
        }
        transform.localPosition += Vector3.up * speed * Time.deltaTime;
    }
}
