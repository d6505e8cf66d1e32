/*
 * While the shared static flag is set, every object with this component eases its z toward 0 and
 * leaves x and y unchanged.
 */
using UnityEngine;

public class BackToOrigin : MonoBehaviour {

	public static bool goback;

	void Update () {

		if (goback == true) {
			// Each frame covers 2×deltaTime of the remaining distance; at 60 fps, z=10 becomes
			// about 9.67.
			transform.position = new Vector3 (transform.position.x, transform.position.y, Mathf.Lerp (transform.position.z, 0.0f, Time.deltaTime * 2.0f));
		}

	}
}
