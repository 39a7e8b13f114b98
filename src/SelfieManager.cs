/*
 * Runs a selfie screen that shows a live webcam feed on a plane, lets the user cycle cameras and
 * face sprites, and saves a screenshot. takePhoto sets a flag that OnPostRender consumes after the
 * next render, which starts a ScreenshotManager save. ScreenshotSaved then stores the file path
 * that share reads and shows the photo.
 */
using UnityEngine;

public class SelfieManager : MonoBehaviour {
	private WebCamDevice[] devices;
	private int front_cam;
	private WebCamTexture webCam;
	private bool grab = false;
	private int current_face;
	private int current_cam;
	
	private string saved_path;
	
	public GameObject textHelp;
	public GameObject shareGroup;
	public GameObject change_cam;
	
	// Use this for initialization
	public void Start () {
		devices = WebCamTexture.devices;
		
		// The loop never breaks, so the last front-facing device wins. If no device faces front,
		// front_cam stays 0.
		for(int i=0; i<devices.Length; i++)
			if(devices[i].isFrontFacing) {
				front_cam = i;
				current_cam = i;
			}
		
		if(devices.Length > 1)
			change_cam.SetActive(true);
		else		
			change_cam.SetActive(false);
				
		webCam = new WebCamTexture(WebCamTexture.devices[front_cam].name, 450, 750);
		webCam.Play();
		
		GameObject plane = GameObject.Find("camera_texture");
		plane.transform.renderer.material.mainTexture = webCam;
		// Negating videoRotationAngle turns the plane so that the camera's rotated feed appears
		// upright.
		Vector3 rotation = new Vector3(0, 0, -webCam.videoRotationAngle);
		Quaternion rotation_temp = plane.transform.rotation;
		rotation_temp.eulerAngles = rotation;
		plane.transform.rotation = rotation_temp;
		
		GlobalManager.screen_capture_mode = "selfie";
	}
	
	public void changeCam () {
		webCam.Stop();
		
		// Cycles through every device in order and wraps to index 0 after the last one.
		if(current_cam + 1 < devices.Length)
			current_cam++;
		else
			current_cam = 0;
		
		webCam = new WebCamTexture(WebCamTexture.devices[current_cam].name, 450, 750);
		webCam.Play();
		
		GameObject plane = GameObject.Find("camera_texture");
		plane.transform.renderer.material.mainTexture = webCam;
		Vector3 rotation = new Vector3(0, 0, -webCam.videoRotationAngle);
		Quaternion rotation_temp = plane.transform.rotation;
		rotation_temp.eulerAngles = rotation;
		plane.transform.rotation = rotation_temp;
	}
	
	public void changeMelvin() {
		// The face index runs from 0 to 13 and wraps, so it expects sprites selfie_face_0 through
		// selfie_face_13 under Resources/Selfies.
		if(current_face < 13)
			current_face++;
		else
			current_face = 0;
			
		((SpriteRenderer) GameObject.Find("selfie_face").GetComponent(typeof(SpriteRenderer))).sprite = (Sprite) Resources.Load("Selfies/selfie_face_"+current_face, typeof(Sprite));
	}
	
	/// <summary>
	/// Unity calls this after a camera renders, so the capture includes the finished frame.
	/// Clearing grab starts only one save per takePhoto.
	/// </summary>
	public void OnPostRender() {
		if (grab) {
			StartCoroutine(ScreenshotManager.Save("Melvin_" + System.DateTime.Now.ToString("MMddhhmmss"), "Melvin Selfies", true));
			grab = false;
		}	
	}
	
	public void takePhoto() {
		// The help text and camera button are hidden before grab is set, so they are absent from
		// the captured frame.
		textHelp.SetActive(false);
		change_cam.SetActive(false);
		grab = true;
	}

	public void share() {
		// Sharing only works on Android and needs the activity to define aldavexShareIt;
		// saved_path stays null until a screenshot is saved.
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass unity_player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unity_player.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("aldavexShareIt", "Melonface", "Look at this beautiful pic I took with Melvin #melonface", "Share with", saved_path);
		}
	}

	public void ScreenshotSaved(string path) {
		AudioSource sound = (AudioSource) GameObject.Find("click").GetComponent(typeof(AudioSource)); 
		sound.PlayOneShot( (AudioClip)Resources.Load("Sounds/clang", typeof(AudioClip)), 1);	
		shareGroup.SetActive(true);
		saved_path = path;
		
		if(GameObject.Find("photo_texture") != null) {
			byte[] imgbytes = System.IO.File.ReadAllBytes(path);
			// The 1x1 size is temporary, because LoadImage resizes the texture to the decoded
			// image.
			Texture2D photo = new Texture2D(1,1);
			photo.LoadImage(imgbytes);		
			GameObject.Find("photo_texture").renderer.material.mainTexture = photo;
		}
	}
}
