/*
 * On Start, POSTs scenario_id as a form field to URL and logs the response body.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Collections;


public class TestWebRequest:MonoBehaviour
{
	public string	URL;
	public string scenario_id;

	void Start()
	{
		StartCoroutine(Test());
	}

	IEnumerator Test()
	{
		WWWForm form = new WWWForm();

		form.AddField("scenario_id", scenario_id);

		UnityWebRequest request = UnityWebRequest.Post( URL, form );

		// Waits for the request to complete.
		yield return request.Send();

		Debug.Log(request.downloadHandler.text);
	}
}
