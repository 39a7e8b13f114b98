/*
 * Spins an icon 3 degrees about the back axis each physics step.
 */
using UnityEngine;

public class skipIntroIconRotate : MonoBehaviour {
	public void FixedUpdate () {
		transform.Rotate(Vector3.back, 3);
	}
}
