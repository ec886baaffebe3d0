/*
 * Holds a unit model's attachment transforms and sets the Animator bool isMoving, doing nothing
 * when no Animator is assigned.
 */
using UnityEngine;

public class UnitMesh : MonoBehaviour {

	public Transform effectContainer;

	public Transform firePoint;
	public Transform impactPoint;
	public Transform plugSlotLeft;
	public Transform plugSlotRight;

	[SerializeField]
	private Animator unitAnimator;

	public void SetAnimationState (bool isMoving) {
		if (unitAnimator == null) { return; }
		unitAnimator.SetBool("isMoving", isMoving);
	}
}
