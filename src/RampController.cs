/*
 * Pushes the rigidbody of any collider entering this 3D trigger.
 */
using UnityEngine;

public class RampController : MonoBehaviour {
	
	public void OnTriggerEnter (Collider other) {
		other.rigidbody.AddForce(5, 40, 0);
	}
}
