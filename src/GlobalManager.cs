using UnityEngine;

public class GlobalManager : MonoBehaviour {
	public static string load_what;
	public static bool auto_skip_intro;
	public static string screen_capture_mode;
	
	public GameObject loading_group;
	
	private bool loading;
	
	public void Update () {
		// Showing the loading group is the request to load load_what; it is loaded once.
		if(!loading && loading_group.activeSelf) {
			loading = true;
			Application.LoadLevel(load_what);
		}
	}
	
	public static string Md5Sum(string text) {
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
		return System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(bytes)).ToLower();
	}
}
