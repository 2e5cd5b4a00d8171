/*
 * Runs a screen for registering or editing an entry. Start fills the id and management-id fields
 * from a record placed in static_data, then asks the server for a preview image.
 * PushShopRegistration gets an id from the server when the id field is empty. It then serializes
 * the id and management id to JSON, uploads the JSON as a file and loads the ShopList scene.
 * GetImage posts the image name from the URL field and shows the returned bytes, scaled to fit
 * within 900×300. Both coroutines share isProcessing, so while one is running, a new call to
 * either ends at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.IO;
using UnityEngine.Networking;
using LitJson;
using System.Text;
using System.Text.RegularExpressions;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class CommentDataCreateManager : MonoBehaviour {
	[Serializable]
	public class CommentDataList
	{
		public List<CommentData> data = new List<CommentData>();
	}

	[Serializable]
	public class CommentData
	{
		public string id;
		public string management_id;
		public string text_ja;
		public string text_en;
		public string text_fr;
		public string text_de;
	}
		
	[Serializable]
	public class CommentFlag
	{
	}

	/// <summary>
	/// Start reads this record once: InitShopManager copies it into the fields and then sets it
	/// back to null.
	/// </summary>
	public static CommentData static_data;
	public static int dropdownValue;
	[SerializeField] private Text text_id;
	[SerializeField] private Text text_Managementid;
	public InputField inputfield_Managementid;
	public Dropdown dropdown_type;
	public InputField inputfield_itemName;
	public InputField inputfield_item_Managementid;
	public InputField inputfield_item_Num;
	public InputFieldCustom inputfield_setsumei;
	public InputField inputfield_item_price;
	public InputField inputfield_item_price_free;
	public InputField inputfield_itemImageURL;

	[SerializeField] private Dropdown dropdown;
	public Image itemImage;

	/// <summary>
	/// Busy flag shared by the upload and image coroutines. Every exit path of each coroutine
	/// resets it, including the HTTP-error returns.
	/// </summary>
	private bool isProcessing = false;
	private Texture2D tex;
	// Use this for initialization
	void Awake()
	{
		// Sets a 1280×720 windowed player before any Start method runs.
		Screen.SetResolution(1280, 720, false);
	}

	void Start()
	{
		if(static_data != null)
		{
			InitShopManager();
		}

		GetImage();
	}

	void Update()
	{
	}
		
	/// <summary>
	/// Clearing static_data after the copy means a later Start with no newly handed-over record
	/// skips this refill instead of reusing the same record.
	/// </summary>
	private void InitShopManager()
	{
		text_id.text = static_data.id;
		inputfield_Managementid.text = static_data.management_id;

		static_data = null;
	}
	public void PushShopRegistration()
	{
		StartCoroutine(PushShopRegistrationProcessing());
	}
	private IEnumerator PushShopRegistrationProcessing()
	{
		if (isProcessing)
		{
			yield break;
		}

		isProcessing = true;

		CommentData data = new CommentData ();
		UnityWebRequest request;
		// An empty id field means a new entry, and the body of the server's GET response becomes
		// the id as-is. Otherwise the id already shown is sent again.
		if(text_id.text == string.Empty)
		{
			request = UnityWebRequest.Get("http://shop-admin.example/sharefile/dev/Test/php/NewShopRegistrationCount.php");
			yield return request.Send();

			// Only HTTP error statuses stop the flow here. The busy flag is cleared so the button
			// works again.
			if (request.isHttpError) {
				Debug.Log (request.error);
				isProcessing = false;
				yield break;
			}
			Debug.Log (request.responseCode);
			Debug.Log (request.downloadHandler.text);
			data.id = request.downloadHandler.text;
		}
		else
		{
			data.id = text_id.text;
		}
			
		data.management_id = inputfield_Managementid.text;

		// The id is part of the uploaded file name: for example, id 7 gives
		// ShopRegistration_7.json.
		string fileName = "ShopRegistration_" + data.id + ".json";
			
		//String -> JSONに変換
		string jsonString = JsonMapper.ToJson(data);
		Debug.Log(Regex.Unescape(jsonString));

		byte[] txt = System.Text.Encoding.UTF8.GetBytes(jsonString);

		WWWForm form = new WWWForm();
		// Sent as a multipart file field named file, with the built file name and the given
		// content-type string.
		form.AddBinaryData ("file", txt, fileName,"ShopRegistration/json");

		request = UnityWebRequest.Post ("http://shop-admin.example/sharefile/dev/Test/php/UpLoadShopRegistration.php", form);
		yield return request.Send();

		if (request.isHttpError) {
			Debug.Log (request.error);
			isProcessing = false;
			yield break;
		} else {
			Debug.Log (request.responseCode);
			Debug.Log (request.downloadHandler.text);
		}

		isProcessing = false;

		// The scene changes only after an upload response without an HTTP error.
		SceneManager.LoadScene("ShopList");
	}

	public void GetImage()
	{
		StartCoroutine(GetImageCoroutine());
	}

	/// <summary>
	/// Posts the URL field's text as filename and treats the response body as encoded image bytes.
	/// </summary>
	private IEnumerator GetImageCoroutine()
	{
		if(isProcessing){
			yield break;
		}

		isProcessing = true;

		WWWForm form = new WWWForm();
		form.AddField ("filename", inputfield_itemImageURL.text);
	
		UnityWebRequest request;
		request = UnityWebRequest.Post("http://shop-admin.example/sharefile/dev/Test/php/GetImageData.php",form);

		yield return request.Send();


		Debug.Log(request.downloadHandler.text.Length);
		// A body of length 0, or of exactly 512 characters, counts as no image. That case goes to
		// the else branch, which clears the sprite and shows an empty 300×300 box.
		if(request.downloadHandler.data != null && request.downloadHandler.text.Length != (int)512 && request.downloadHandler.text.Length != 0)
		{
			// LoadImage replaces the initial 2×2 size with the decoded image's size.
			tex = new Texture2D (2, 2, TextureFormat.RGBA32, false);
			tex.LoadImage (request.downloadHandler.data);

			itemImage.sprite = SpriteFromTexture2D (tex);
			// SetNativeSize gives the image its pixel size first, and the two checks below then
			// cap it.
			itemImage.SetNativeSize();

			// Both components are divided by the same factor, computed from the size before
			// assignment, so the aspect ratio is kept. For example, 1800×600 is divided by 2 to
			// give 900×300, and the height check then sees 300, which is not over the limit. A
			// 600×900 image skips this step, and the next one divides by 3 to give 200×300. The
			// int casts drop fractions.
			if(itemImage.rectTransform.sizeDelta.x > 900.0f)
			{
				itemImage.rectTransform.sizeDelta = new Vector2((int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.x / 900.0f)), (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.x / 900.0f)));
			}

			if(itemImage.rectTransform.sizeDelta.y > 300.0f)
			{
				itemImage.rectTransform.sizeDelta = new Vector2((int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.y / 300.0f)), (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.y / 300.0f)));
			}
		}
		else
		{
			itemImage.sprite = null;
			itemImage.rectTransform.sizeDelta = new Vector2(300.0f, 300.0f);
		}

		isProcessing = false;
	}
		

	/// <summary>
	/// Spins until the GET reports done, then sets the id field to the array length plus one. For
	/// example, a three-element JSON array gives 4.
	/// </summary>
	public void GetShopRegistrationList()
	{
		UnityWebRequest request;
		request = UnityWebRequest.Get("http://shop-admin.example/sharefile/dev/Test/php/GetShopRegistrationList.php");
		request.Send();

		while(!request.isDone)
		{
			
		}

		string[] tmp = JsonMapper.ToObject<string[]>(request.downloadHandler.text);

		text_id.text = (tmp.Length + 1).ToString();
	}

	/// <summary>
	/// Same computation as GetShopRegistrationList without the spin loop. It runs only when passed
	/// to StartCoroutine.
	/// </summary>
	public IEnumerator GetShopRegistrationListCoroutine()
	{
		UnityWebRequest request;
		request = UnityWebRequest.Get("http://shop-admin.example/sharefile/dev/Test/php/GetShopRegistrationList.php");
		yield return request.Send();

		string[] tmp = JsonMapper.ToObject<string[]>(request.downloadHandler.text);

		text_id.text = (tmp.Length + 1).ToString();
	}

	/// <summary>
	/// Pivot Vector2.zero puts the sprite origin at the bottom-left corner. A null or destroyed
	/// texture fails Unity's object truth test, so the result is null.
	/// </summary>
	public Sprite SpriteFromTexture2D(Texture2D texture){
		Sprite sprite = null;
		if( texture ){
			sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
		}
		return sprite;
	}

	public Sprite SpriteFromFile(string path){
		Sprite sprite = null;
		Texture2D texture = Texture2DFromFile(path);
		if( texture ){
			sprite = SpriteFromTexture2D(texture);
		}
		texture = null;
		return sprite;
	}

	/// <summary>
	/// Returns null when the file does not exist. The texture is first sized from two 4-byte
	/// big-endian integers read at byte offsets 16 and 20; for example, bytes 00 00 02 80 give 640.
	/// LoadImage then replaces the contents and resizes the texture to the decoded image.
	/// </summary>
	public Texture2D Texture2DFromFile(string path){
		Texture2D texture = null;
		if( File.Exists(path) ){
			FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
			BinaryReader reader = new BinaryReader(stream);
			byte[] buf = reader.ReadBytes((int)reader.BaseStream.Length);
			reader.Close();
			stream.Dispose();
			stream = null;

			if( buf != null ){
				// set image size
				int pos = 16;
				int width = 0;
				for( int i = 0; i < 4; i++ ) width   = width  * 256 + buf[pos++];
				int height = 0;
				for( int i = 0; i < 4; i++ ) height  = height * 256 + buf[pos++];

				// update texture
				texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
				texture.LoadImage(buf);
			}
			buf = null;
		}
		return texture;
	}

	public void ReturnShopList()
	{
		SceneManager.LoadScene("ShopList");
	}
}
