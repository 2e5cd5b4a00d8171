using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ErrorBackTitle : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(BackTitle());
	}

	// Update is called once per frame
	void Update () {

	}

	IEnumerator BackTitle() {
		// Waits two seconds of scaled time before loading WebTest.
		yield return new WaitForSeconds(2.0f);
		SceneManager.LoadScene("WebTest");
	}
}
