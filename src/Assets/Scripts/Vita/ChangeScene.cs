/*
 * Loads the CharaList scene as soon as this object wakes, replacing the current scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChangeScene : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		SceneManager.LoadScene("CharaList");
	}
	
	void Start () {
	
	}

	void Update () {
	
	}
}
