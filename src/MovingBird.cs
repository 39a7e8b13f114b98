/*
 * Moves a bird sideways at a random speed each physics step, mirrors its sprite when the speed is
 * negative, and wraps it between both edges of the band, which reaches max_width/2 + 15 either
 * side of zero.
 */
using UnityEngine;

public class MovingBird : MonoBehaviour {
	private float speed;
	
    public void Start() {
		speed = Random.Range(0.03f, 0.08f);
		
		// Int Random.Range excludes its upper bound, so this is a coin flip between 0 and 1.
		if(Random.Range(0, 2) == 1)
			speed = -speed;
			
		if(this.speed < 0) {
			Vector3 scale_temp = transform.localScale;
			scale_temp.x = - scale_temp.x;
			transform.localScale = scale_temp;
		}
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
			// Speed is subtracted, so a negative speed moves the bird right, and those are the
			// birds whose sprite was mirrored.
			position_temp.x -= speed;
			transform.position = position_temp;
		}
	}
}
