/*
 * Drifts and spins a sprite along x every rendered frame, wrapping it between both edges of a band
 * set by GameManager.max_width.
 */
using UnityEngine;

public class MovingAsteroid : MonoBehaviour {
	private float speed;
	
    public void Start() {
		// The range spans zero, so drift and spin can each go either way.
		speed = Random.Range(-0.05f, 0.05f);
    }
	
	public void Update () {
		transform.Rotate(0, 0, 20 * speed);
		// The bounds are max_width/2 + 15 in integer arithmetic, so max_width 40 gives ±35. Below
		// -35 the asteroid jumps to 35, and above 35 it jumps to -35.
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
	}
}
