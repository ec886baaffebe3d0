/*
 * Holds a fromLevelID string and draws a green half-unit sphere gizmo at its position in the
 * editor.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {
    public string fromLevelID;

	private void OnDrawGizmos () {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
