using UnityEngine;

public class ObstacleResetter : MonoBehaviour {
	 private Transform ori_transform;
	 private Rigidbody2D ori_rigidBody;
	 
     /// <summary>
     /// Stores the Transform reference itself, not a copy, so reset reads the current pose rather
     /// than the starting one.
     /// </summary>
     public void Start() {
         ori_transform = transform;
		 if(GetComponent(typeof(Rigidbody2D))) 
			ori_rigidBody = (Rigidbody2D) GetComponent(typeof(Rigidbody2D));
     }
     
     public void reset() {
         transform.position = ori_transform.position;
         transform.rotation = ori_transform.rotation;
		 if(GetComponent(typeof(Rigidbody2D))) {
			rigidbody2D.velocity = ori_rigidBody.velocity;
			rigidbody2D.angularVelocity = ori_rigidBody.angularVelocity;
		 }
     }
 }
