/*
 * Fetches shop registration records from a server and shows each one as a row under contentObj.
 * Listing first gets a JSON array of stored file paths, then posts each file name to fetch one
 * record, collects the records in shop_dataList and instantiates one prefab row per record. A
 * row's edit button hands its record to CreateShopManager.static_data and loads the ShopManager
 * scene. Its delete button posts the file name for deletion, destroys every row and rebuilds the
 * list. Listing and deleting each come as a method that polls until its requests finish and as a
 * coroutine that yields on them; Start uses the polling listing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.IO;
using UnityEngine.Networking;
using LitJson;
using UnityEngine.UI;
using System.Collections.Generic;

public class CommentDataList : MonoBehaviour {
	[SerializeField] GameObject contentObj;
	[SerializeField] GameObject shopListObjectPrefab;

	/// <summary>
	/// Filled by the listing methods and read again by the edit buttons at click time, so it is
	/// cleared before each rebuild to keep row indices matching record indices.
	/// </summary>
	private CreateShopManager.ShopRegistrationDataList shop_dataList = new CreateShopManager.ShopRegistrationDataList();
	// Use this for initialization
	void Start ()
	{
		GetShopRegistrationList ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}


	/// <summary>
	/// Same steps as GetShopRegistrationList, but each request is yielded, so it must be run with
	/// StartCoroutine, as DeleteShopRegistrationDataCoroutine does.
	/// </summary>
	public IEnumerator GetShopRegistrationListCoroutine()
	{
		shop_dataList.data.Clear ();

		UnityWebRequest request;
		request = UnityWebRequest.Get("http://shop-admin.example/sharefile/dev/Test/php/GetShopRegistrationList.php");
		yield return request.Send();

		// The response is a JSON array of paths, and only the file name part of each is posted
		// back.
		string[] tmp = JsonMapper.ToObject<string[]>(request.downloadHandler.text);

		WWWForm form = new WWWForm();
		for(int i = 0; i < tmp.Length; i++)
		{
			form.AddField ("filename", Path.GetFileName (tmp [i]));

			request = UnityWebRequest.Post ("http://shop-admin.example/sharefile/dev/Test/php/GetShopRegistrationData.php", form);

			yield return request.Send();
			Debug.Log(request.downloadHandler.text);
			CreateShopManager.ShopRegistrationData tmp2 = JsonMapper.ToObject<CreateShopManager.ShopRegistrationData>(request.downloadHandler.text);
			shop_dataList.data.Add (tmp2);
		}

		for (int i = 0; i < shop_dataList.data.Count; i++) {
			GameObject shopListObject = Instantiate (
				                            shopListObjectPrefab,
				                            new Vector3 (0.0f, 0.0f, 0.0f),
				                            transform.rotation
			                            ) as GameObject;

			shopListObject.name = "shopListObject_" + i;

			// Passing false keeps the prefab's local position, rotation and scale under the
			// content object instead of preserving its world transform.
			shopListObject.transform.SetParent (contentObj.transform, false);



			CreateShopListObjectScript script = shopListObject.GetComponent<CreateShopListObjectScript> ();

			script.text_managementID.text = shop_dataList.data [i].management_id;
			script.text_type.text = shop_dataList.data [i].type.ToString ();
			script.text_name.text = shop_dataList.data [i].itemName;
			script.text_price.text = shop_dataList.data [i].price.ToString ();

			// Copying i gives each delegate its own value; capturing i itself would make every
			// button use the value i has after the loop ends.
			int itr = i;
			script.button_hensyu.onClick.AddListener (delegate {
				EditShopRegistrationData (shop_dataList.data [itr]);
			});
			script.button_delete.onClick.AddListener (delegate {
				// Delete takes the path from the server list rather than from the record, so tmp
				// and the record list have to stay in the same order.
				DeleteShopRegistrationData (tmp [itr]);
			});
		}

	}

	public void GetShopRegistrationList()
	{
		shop_dataList.data.Clear ();

		UnityWebRequest request;
		request = UnityWebRequest.Get("http://shop-admin.example/sharefile/dev/Test/php/GetShopRegistrationList.php");
		// Polls isDone instead of yielding, so this returns only after every request has finished
		// and all rows are built.
		request.Send();

		while(!request.isDone)
		{

		}
		string[] tmp = JsonMapper.ToObject<string[]>(request.downloadHandler.text);

		WWWForm form = new WWWForm();
		for(int i = 0; i < tmp.Length; i++)
		{
			form.AddField ("filename", Path.GetFileName (tmp [i]));
			request = UnityWebRequest.Post ("http://shop-admin.example/sharefile/dev/Test/php/GetShopRegistrationData.php", form);

			request.Send();

			while(!request.isDone)
			{
				
			}

			Debug.Log(request.downloadHandler.text);
			CreateShopManager.ShopRegistrationData tmp2 = JsonMapper.ToObject<CreateShopManager.ShopRegistrationData>(request.downloadHandler.text);
			shop_dataList.data.Add (tmp2);
		}

		for (int i = 0; i < shop_dataList.data.Count; i++) {
			GameObject shopListObject = Instantiate (
				shopListObjectPrefab,
				new Vector3 (0.0f, 0.0f, 0.0f),
				transform.rotation
			) as GameObject;

			shopListObject.name = "shopListObject_" + i;

			shopListObject.transform.SetParent (contentObj.transform, false);



			CreateShopListObjectScript script = shopListObject.GetComponent<CreateShopListObjectScript> ();

			script.text_managementID.text = shop_dataList.data [i].management_id;
			script.text_type.text = shop_dataList.data [i].type.ToString ();
			script.text_name.text = shop_dataList.data [i].itemName;
			script.text_price.text = shop_dataList.data [i].price.ToString ();

			int itr = i;
			script.button_hensyu.onClick.AddListener (delegate {
				EditShopRegistrationData (shop_dataList.data [itr]);
			});
			script.button_delete.onClick.AddListener (delegate {
				DeleteShopRegistrationData (tmp [itr]);
			});
		}

	}

	/// <summary>
	/// A static field is used because LoadScene destroys the current scene's objects, including
	/// this one.
	/// </summary>
	public void EditShopRegistrationData(CreateShopManager.ShopRegistrationData data)
	{
		CreateShopManager.static_data = data;

		SceneManager.LoadScene("ShopManager");
	}

	public void DeleteShopRegistrationData(string filename)
	{
		WWWForm form = new WWWForm();

		Debug.Log (filename);
		form.AddField ("filename", Path.GetFileName (filename));

		UnityWebRequest request;
		request = UnityWebRequest.Post("http://shop-admin.example/sharefile/dev/Test/php/DeleteShopRegistrationData.php", form);
		request.Send();

		while(!request.isDone)
		{

		}
		Debug.Log (request.downloadHandler.text);

		// Destroy takes effect at the end of the frame, so the rebuild below adds new rows while
		// the old ones are still children for the rest of this frame.
		List<GameObject> list = GetAllChildren.GetAll (contentObj);
		foreach (GameObject obj in list) {
			Destroy (obj);
		}

		GetShopRegistrationList();
	}

	public IEnumerator DeleteShopRegistrationDataCoroutine(string filename)
	{
		WWWForm form = new WWWForm();

		Debug.Log (filename);
		form.AddField ("filename", Path.GetFileName (filename));

		UnityWebRequest request;
		request = UnityWebRequest.Post("http://shop-admin.example/sharefile/dev/Test/php/DeleteShopRegistrationData.php", form);
		yield return request.Send();

		Debug.Log (request.downloadHandler.text);

		List<GameObject> list = GetAllChildren.GetAll (contentObj);
		foreach (GameObject obj in list) {
			Destroy (obj);
		}

		// The rebuild runs as its own coroutine, so this one ends before the list is filled.
		StartCoroutine(GetShopRegistrationListCoroutine());
	}

	public void EditNewEventRegistrationData()
	{
		SceneManager.LoadScene("ShopManager");
	}
}
