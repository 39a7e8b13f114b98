/*
 * Records an object's starting transform and, when it has a Rigidbody2D, its velocities, so that
 * reset can restore them later.
 */
using UnityEngine;

public class ObstacleResetter : MonoBehaviour {
	 private Vector3 ori_position;
	 private Quaternion ori_rotation;
	 private Vector2 ori_velocity;
	 private float ori_angularVelocity;
	 
     /// <summary>
     /// Stores copies of the starting pose and motion, so reset puts them back.
     /// </summary>
     public void Start() {
         ori_position = transform.position;
         ori_rotation = transform.rotation;
		 // Objects without a Rigidbody2D leave the velocity fields at zero, and reset skips them
		 // too.
		 if(GetComponent(typeof(Rigidbody2D))) {
			ori_velocity = rigidbody2D.velocity;
			ori_angularVelocity = rigidbody2D.angularVelocity;
		 }
     }
     
     /// <summary>
     /// This relies on Start having already filled the saved fields.
     /// </summary>
     public void reset() {
         transform.position = ori_position;
         transform.rotation = ori_rotation;
		 if(GetComponent(typeof(Rigidbody2D))) {
			rigidbody2D.velocity = ori_velocity;
			rigidbody2D.angularVelocity = ori_angularVelocity;
		 }
     }
 }
