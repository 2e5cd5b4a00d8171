/*
 * Loads the scene named in the serialized scene field as soon as this object wakes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChangeScene2 : MonoBehaviour {
	public string scene;

	// Use this for initialization
	void Awake () {
		SceneManager.LoadScene(scene);
	}

	void Start () {

	}

	void Update () {

	}
}
