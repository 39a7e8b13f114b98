/*
 * Moves a character sideways with the same band wrapping as the other movers. It also pushes its
 * Rigidbody2D back toward its starting height and upright angle, and turns both eye children
 * toward the Melon object when that object is near. Start captures the melon and the height line,
 * and FixedUpdate reads them.
 */
using UnityEngine;

public class MovingJuan : MonoBehaviour {
	private float speed;
	private float height_line;
	
	public GameObject melon;
	
    public void Start() {
		melon = GameObject.Find("Melon");
		// The starting y becomes the height that the vertical forces pull back toward.
		height_line = transform.position.y;
		
		speed = Random.Range(0.01f, 0.03f);
		
		if(Random.Range(0, 2) == 1)
			speed = -speed;
    }
	
    public void FixedUpdate() {
		if(transform.position.x < - (((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).max_width/2) - 15) {
			int new_x = ((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).max_width/2 + 15;
			Vector3 position_temp = transform.position;
			position_temp.x = new_x;
			transform.position = position_temp;
		}
		else if (transform.position.x > ((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).max_width/2 + 15) {
			int new_x = - (((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).max_width/2) - 15;
			Vector3 position_temp = transform.position;
			position_temp.x = new_x;
			transform.position = position_temp;
		}
		else {
			Vector3 position_temp = transform.position;
			position_temp.x -= speed;
			transform.position = position_temp;
		}
		
		// A unit force pushes toward height_line whatever the distance, and at exactly that height
		// neither branch fires.
		if(transform.position.y > height_line) {
			rigidbody2D.AddForce(new Vector2(0, -1));
		}
		
		if(transform.position.y < height_line) {
			rigidbody2D.AddForce(new Vector2(0, 1));
		}
		
		// eulerAngles.z lies in [0, 360), so angles in (0, 180] get negative torque and angles in
		// (180, 360) get positive torque. At exactly 0 no torque is applied.
		if(transform.rotation.eulerAngles.z > 0 && transform.rotation.eulerAngles.z <= 180) {
			rigidbody2D.AddTorque(-1);
		}
		
		if(transform.rotation.eulerAngles.z < 360 && transform.rotation.eulerAngles.z > 180) {
			rigidbody2D.AddTorque(1);
		}
		
		// The eyes track only while the melon is active and less than 10 units away.
		if(melon.activeSelf && (melon.transform.position - transform.position).magnitude < 10) {
		
			// rotate eyes
			float angle_l = Mathf.Atan2(melon.transform.position.y - transform.position.y, melon.transform.position.x - transform.position.x) * Mathf.Rad2Deg;
			Quaternion rotation_l = transform.Find("JuanLimon_eye_l").transform.rotation;
			Vector3 angle_temp_l = rotation_l.eulerAngles;
			angle_temp_l.z = angle_l;
			rotation_l.eulerAngles = angle_temp_l;
			transform.Find("JuanLimon_eye_l").transform.rotation = rotation_l;
			
			
			float angle_r = Mathf.Atan2(melon.transform.position.y - transform.position.y, melon.transform.position.x - transform.position.x) * Mathf.Rad2Deg;
			Quaternion rotation_r = transform.Find("JuanLimon_eye_r").transform.rotation;
			Vector3 angle_temp_r = rotation_r.eulerAngles;
			angle_temp_r.z = angle_r;
			rotation_r.eulerAngles = angle_temp_r;
			transform.Find("JuanLimon_eye_r").transform.rotation = rotation_r;
		}
	}
}
