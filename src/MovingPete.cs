/*
 * Walks a character sideways at a random speed each physics step, mirrors it when the speed is
 * negative, and wraps it between ±(max_width/2 + 15).
 */
using UnityEngine;

public class MovingPete : MonoBehaviour {
	private float speed;
	
    public void Start() {
		speed = Random.Range(0.05f, 0.1f);
		
		if(Random.Range(0, 2) == 1)
			speed = -speed;
		
		if(this.speed < 0) {
			Vector3 scale_temp = transform.localScale;
			scale_temp.x = - scale_temp.x;
			transform.localScale = scale_temp;
		}
    }
	
    public void FixedUpdate() {
		// Both edges wrap, so Pete comes back whichever way it goes.
		if(transform.position.x < - (((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).max_width/2) - 15) {
			// For example, max_width 40 gives 20 + 15 = 35, so passing x = -35 sends Pete to x =
			// 35.
			int new_x = ((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).max_width/2 + 15;
			Vector3 position_temp = transform.position;
			position_temp.x = new_x;
			transform.position = position_temp;
		}
		else if(transform.position.x > ((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).max_width/2 + 15) {
			int new_x = - (((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).max_width/2) - 15;
			Vector3 position_temp = transform.position;
			position_temp.x = new_x;
			transform.position = position_temp;
		}
		else {
			Vector3 position_temp = transform.position;
			// Speed is added here, so a negative speed moves Pete left, and those are the ones
			// whose scale was mirrored.
			position_temp.x += speed;
			transform.position = position_temp;
		}
	}
}
