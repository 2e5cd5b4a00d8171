/*
 * On start, reads the Android secure-settings ID through the Java bridge and writes it to this
 * object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetIDTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The AndroidJavaClass calls work only in an Android player.
		AndroidJavaClass up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject objActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject resolver = objActivity.Call<AndroidJavaObject>("getContentResolver");

		AndroidJavaClass secureClass = new AndroidJavaClass("android.provider.Settings$Secure");
		// buildId holds the value of the ANDROID_ID constant, the settings key, not the ID itself.
		// getString then resolves the actual ID through the content resolver.
		string buildId = secureClass.GetStatic<string>("ANDROID_ID");
		string androidId = secureClass.CallStatic<string>("getString", resolver, buildId);

		GetComponent<Text>().text = "ANDROID_ID = " + buildId + "\nandroidId = " + androidId;		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
