/*
 * Singleton camera rig. Each Update turns arrow keys and right-button drag into two Euler angles,
 * clamps the pitch, rotates the rig, then eases its position toward externalTarget. Update reads
 * sensitivities from RootManager.Rm every frame, so that manager must exist before this rig
 * updates. SetExternalTarget moves the goal, and ResetCamAxis restores the default angles at once.
 */
using UnityEngine;
using UnityEngine.InputSystem;

// Camera rig: eases to its external target and turns with the arrow keys or a right-button drag.
public class CameraManager : MonoBehaviour {

	private static CameraManager _cam;
	public static CameraManager Cam {
		get {
			return _cam;
		}
	}

	[SerializeField] private AutoFocus autoFocus;
	[SerializeField] private Vector3 externalTarget;
	[SerializeField] private float followSpeed = 4f;
	[SerializeField] private float defaultAxisX = 40f;
	[SerializeField] private float defaultAxisY = 0f;
	[SerializeField] private float minAxisX = 10f;
	[SerializeField] private float maxAxisX = 80f;
	[SerializeField] private float keyboardSpeed = 90f;
	[SerializeField] private float mouseSpeed = 0.3f;
	[SerializeField] private float axisX;
	[SerializeField] private float axisY;

	// unity events
	void Awake () {
		// Unlike AudioManager, the surviving instance is not marked DontDestroyOnLoad, so it lasts
		// only for its scene.
		if (_cam != null && _cam != this) {
			Destroy (gameObject);
			return;
		}
		else
		{
			_cam = this;
		}
		// Starting the target at the current position keeps the rig still until SetExternalTarget
		// gives it a goal.
		externalTarget = transform.position;
		ResetCamAxis ();
	}

	void Update () {
		// Keys turn in degrees per second, the drag in degrees per pixel, each scaled by its setting.
		float keyTurn = keyboardSpeed * RootManager.Rm.KeyboardSensitivity * Time.deltaTime;
		if (Keyboard.current.leftArrowKey.isPressed) { axisY += keyTurn; }
		if (Keyboard.current.rightArrowKey.isPressed) { axisY -= keyTurn; }
		if (Keyboard.current.upArrowKey.isPressed) { axisX += keyTurn; }
		if (Keyboard.current.downArrowKey.isPressed) { axisX -= keyTurn; }
		if (Mouse.current.rightButton.isPressed) {
			Vector2 delta = Mouse.current.delta.ReadValue ();
			axisY += delta.x * mouseSpeed * RootManager.Rm.MouseSensitivity;
			// Positive delta.y (dragging up) lowers axisX, so the view tilts toward horizontal.
			axisX -= delta.y * mouseSpeed * RootManager.Rm.MouseSensitivity;
		}
		// Only pitch is clamped, to 10 to 80 degrees; yaw grows without bound.
		axisX = Mathf.Clamp (axisX, minAxisX, maxAxisX);
		transform.rotation = Quaternion.Euler (axisX, axisY, 0f);
		// The rig covers a fixed share of the remaining distance each frame: at 60 fps with
		// followSpeed 4, about 6.7%.
		transform.position = Vector3.Lerp (transform.position, externalTarget, followSpeed * Time.deltaTime);
	}

	public void SetExternalTarget (Vector3 target) {
		externalTarget = target;
	}

	public void ResetCamAxis () {
		axisX = defaultAxisX;
		axisY = defaultAxisY;
		transform.rotation = Quaternion.Euler (axisX, axisY, 0f);
	}

	public void SetDofTransformTarget (Transform t) {
		// Requires autoFocus to be assigned, since the call is made without a null check.
		autoFocus.SetDofTransformTarget (t);
	}
}
