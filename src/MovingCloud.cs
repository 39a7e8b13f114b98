/*
 * Drifts a cloud leftward by a random positive step each physics step, and wraps it only from the
 * band's left edge to its right edge.
 */
using UnityEngine;

public class MovingCloud : MonoBehaviour {
	private float speed;
	
    public void Start() {
		speed = Random.Range(0.01f, 0.05f);
    }
	
    public void FixedUpdate() {
		if(transform.position.x < - (((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).max_width/2) - 15) {
			// The cloud lands exactly on the bound, so the next check fails and drift resumes.
			int new_x = ((GameManager) GameObject.Find("GameManager").GetComponent(typeof(GameManager))).max_width/2 + 15;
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
