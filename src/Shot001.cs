/*
 * Plays one laser shot: Fire starts a coroutine that places the shot at start, turns it to the
 * target and tweens it there in distance / speed seconds (10 units at speed 20 takes 0.5 s), then
 * hides the laser, shows the shield hit only when blocked, and destroys the object after
 * hitDuration.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

// Laser shot: flies from the attacker to the target, shows a shield hit when blocked, then goes.
public class Shot001 : MonoBehaviour {

	[SerializeField] private GameObject laser;
	[SerializeField] private GameObject shieldHit;
	[SerializeField] private float speed = 20f;
	[SerializeField] private float hitDuration = 0.6f;

	public void Fire (Vector3 start, Vector3 target, bool blocked) {
		StartCoroutine (FireTimeline (start, target, blocked));
	}

	IEnumerator FireTimeline (Vector3 start, Vector3 target, bool blocked) {
		float flightDuration = Vector3.Distance (start, target) / speed;
		transform.position = start;
		transform.LookAt (target);
		laser.SetActive (true);
		shieldHit.SetActive (false);
		transform.DOLocalMove (target, flightDuration).SetEase (Ease.InCubic);
		yield return new WaitForSeconds (flightDuration);
		laser.SetActive (false);
		shieldHit.SetActive (blocked);
		yield return new WaitForSeconds (hitDuration);
		Destroy (gameObject);
	}
}
