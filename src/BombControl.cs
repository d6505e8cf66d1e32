/*
 * Marks its bomb once, by a click or by the Action or pad A button, and hands the GameObject to
 * GameControl.bombToExplode.
 */
using UnityEngine;

public class BombControl : MonoBehaviour {

	bool exploded;

	void OnMouseDown() {
		if (!exploded) {
			exploded = true;
			// The exploded flag stops the same bomb from being handed over twice.
			GameControl.bombToExplode = gameObject;
		}
	}

	void Update() {
		if (InputManager.padSet) {
			// With a pad set, every bomb reacts to the same press, and each assignment overwrites
			// the one before it.
			if (Input.GetButtonDown ("Action") || InputManager.GetButtonDown ("A", 1)) {
				if (!exploded) {
					exploded = true;
					GameControl.bombToExplode = gameObject;
				}
			}
		}
	}
}
