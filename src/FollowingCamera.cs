using UnityEngine;

public class FollowingCamera : MonoBehaviour {
	public bool zooming_in;
	public bool following_x = true;
	
	public float near_size = 5;
	public float far_size = 10;
	
	public void LateUpdate () {
		// Keeps the melon in view: x only while following_x, y always; eases the zoom.
		Transform melon = GameObject.Find("Melon").transform;
		Vector3 position_temp = transform.position;
		if(following_x)
			position_temp.x = melon.position.x;
		position_temp.y = melon.position.y;
		transform.position = position_temp;
		
		camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, zooming_in ? near_size : far_size, 2 * Time.deltaTime);
	}
}
