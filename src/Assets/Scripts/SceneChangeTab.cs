using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChangeTab : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// Loading by name needs the scene in the build settings.
	/// </summary>
	public void ChangeScene(string scene) {
		SceneManager.LoadScene(scene);
	}

}
