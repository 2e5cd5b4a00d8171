/*
 * Lazily created singleton that persists across scenes. After each scene load it sets vsync to
 * every frame and a 60 fps target, unless the active scene is Room.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FrameManager : MonoBehaviour
{

	void OnSceneLoaded (Scene scene, LoadSceneMode sceneMode) {

		if ( SceneManager.GetActiveScene().name != "Room" ) {

			QualitySettings.vSyncCount = 1;
			Application.targetFrameRate = 60;
		}
	}

	private static FrameManager mInstance = null;

	public static FrameManager Instance {
		get {
			if ( mInstance == null ) {
				GameObject go = new GameObject();
				go.name = "FrameManager";
				mInstance = go.AddComponent<FrameManager>();
				// Survives scene loads, so the sceneLoaded subscription made in Start keeps
				// firing.
				DontDestroyOnLoad(go);
			}
			Assert.NonNull(mInstance);
			return mInstance;
		}
	}
	void Start () {
		// The handler is registered in Start, so the scene already loaded when the manager is
		// created is not handled.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
