/*
 * Orbits the camera around the target: LateUpdate turns key, pad, mouse and touch input into yaw x
 * and pitch y, then places the camera at a fixed distance from the target. Update eases the target
 * toward the static targetHeight, which is set by a click at the right screen edge or by the
 * scroll wheel outside relax mode, and moves the camera and bplane by the same height.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {
	
	public Transform target;
	public Transform bplane;
	public static float angleLimit = 90.0f;
	private float x = 0.0f;
	private float y = 0.0f;
	private float prevx = 0.0f;
	private float prevy = 0.0f;
	/// <summary>
	/// rate is the number of degrees per unit of mouse axis; krate is degrees per second for keys
	/// and the pad.
	/// </summary>
	private float rate;
	private float krate;
	private float distance;
	public static float targetHeight = 0.0f;
	
	void Start () {
		
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		// The distance is taken from the world origin at start and kept for the whole orbit.
		distance = transform.position.magnitude;
		rate = 3.0f;
		krate = 50f;
		
		// The target starts at height 0 and then eases toward targetHeight.
		target.position = new Vector3 (target.position.x, 0f, 0f);
		
		if (UISettings.relaxMode) {
			targetHeight = 0.0f;
			GetComponent<Camera> ().pixelRect = new Rect (0f, 0f, Screen.width, Screen.height);
		} else {
			targetHeight = -20f;
		}
	}
	
	void Update () {

		if (!UISettings.relaxMode && Input.GetMouseButtonDown (0)) {
            if (Input.mousePosition.x > (Screen.width * 0.9))
            {
				// The click height maps to -25..25 and is clamped to ±20; a click at three
				// quarters of the screen height gives 12.5.
				targetHeight = 50f * Input.mousePosition.y / Screen.height - 25f;
				targetHeight = Mathf.Clamp (targetHeight, -20f, 20f);
			}
		}

        if (!UISettings.relaxMode)
        {
			targetHeight += Input.GetAxis ("Mouse ScrollWheel") * Time.deltaTime * 10;
			targetHeight = Mathf.Clamp (targetHeight, -20f, 20f);
		}

        if (targetHeight != target.position.y) {
			float prev = target.position.y;
			// The camera is raised by the same step so its view of the target keeps its height,
			// even in frames where LateUpdate does not reposition it.
			target.position = new Vector3 (target.position.x, Mathf.Lerp (target.position.y, targetHeight, Time.deltaTime * 1f), target.position.z);
			transform.position = new Vector3 (transform.position.x, transform.position.y + target.position.y - prev, transform.position.z);
			bplane.position = new Vector3 (bplane.position.x, target.position.y, bplane.position.z);
		}

	}
		
	void LateUpdate () {
		
		// Pad sticks count only beyond 0.5; at 50 degrees per second, holding a key for one second
		// turns the camera 50 degrees.
		if (Input.GetKey("up") || InputManager.GetAxis("LY", 1) > 0.5 || InputManager.GetButton("DPU", 1)){
			y = y + krate * Time.deltaTime;
			y = ClampAngle (y, -angleLimit, angleLimit);
		}
		
		if (Input.GetKey("down") || InputManager.GetAxis("LY", 1) < -0.5 || InputManager.GetButton("DPD", 1)){
			y = y - krate * Time.deltaTime;
			y = ClampAngle (y, -angleLimit, angleLimit);
		}
		
		if (Input.GetKey("left") || InputManager.GetAxis("LX", 1) < -0.5 || InputManager.GetButton("DPL", 1)){
			x = x + krate * Time.deltaTime;
			y = ClampAngle (y, -angleLimit, angleLimit);
		}
		
		if (Input.GetKey("right") || InputManager.GetAxis("LX", 1) > 0.5 || InputManager.GetButton("DPR", 1)){
			x = x - krate * Time.deltaTime;
			y = ClampAngle (y, -angleLimit, angleLimit);
		}

		if (PlayIntroSound.mobile == false) {
			if (Input.GetMouseButton (0)) {
				x = x + Input.GetAxis ("Mouse X") * rate;
				y = y - Input.GetAxis ("Mouse Y") * rate;
				y = ClampAngle (y, -angleLimit, angleLimit);
			}
		} else if (Input.touchCount == 1) {
			if (Input.GetTouch (0).phase == TouchPhase.Moved) {
				Vector2 deltaPosition = Input.GetTouch (0).deltaPosition;
				float dvalue = 0.15f;
				if (Application.platform == RuntimePlatform.Android) {
					dvalue = 1.0f;
				}
				x = x + deltaPosition.x * dvalue;
				y = y - deltaPosition.y * dvalue;
				y = ClampAngle (y, -angleLimit, angleLimit);
			}
		}
		
		// The camera is rebuilt only when an angle changed: it is rotated to (y, x) and placed
		// distance units behind the target along its own forward axis.
		if (x != prevx || y != prevy) {
			Quaternion rotation = Quaternion.Euler (y, x, 0);
			Vector3 position = rotation * new Vector3 (0f, 0f, -distance) + target.position;
			transform.rotation = rotation;
			transform.position = position;
		}
		
		prevx = x;
		prevy = y;
		
	}
	
	/// <summary>
	/// Wraps the angle once by 360 and then clamps it; for example, 370 becomes 10, and with a 90
	/// limit, 100 becomes 90.
	/// </summary>
	private static float ClampAngle(float angle, float min, float max) {
		if (angle < -360f)
			angle += 360f;
		if (angle > 360f)
			angle -= 360f;
		return Mathf.Clamp (angle, min, max);
	}
	
}
