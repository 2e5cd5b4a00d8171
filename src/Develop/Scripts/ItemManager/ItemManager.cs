/*
 * Edits one item registration record and uploads it. On start, a record that the list screen left
 * in the static static_data fills the form and is then cleared, and GetImage previews the image
 * named in the image field. Saving serializes the form to JSON, fetches a new id from the server
 * when the id label is empty, uploads the JSON as a file and returns to the ItemList scene. The
 * save and image coroutines share the isProcessing flag, so either one exits at once if it starts
 * while the other is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.Networking;
using System.Security.Cryptography;

public class ItemManager : MonoBehaviour
{
    /// <summary>
    /// Set by the list screen before this scene loads; null means a new, empty record.
    /// </summary>
    public static ItemRegistrationData static_data = null;

    public static int dropdownValue;
    [SerializeField] Text text_id;
    [SerializeField] Text text_Managementid;
    [SerializeField] Dropdown dropdown;

    public InputField inputfield_Managementid;
    public Dropdown dropdown_type;
    public InputField inputfield_itemName;
    public InputFieldCustom inputfield_setsumei;
    public InputField inputfield_item_effect;
    public InputField inputfield_itemImageURL;

    public Image itemImage;
    /// <summary>
    /// Guard shared by saving and image loading; each resets it on every exit path it takes.
    /// </summary>
    bool isProcessing;

    /// <summary>
    /// The texture last decoded by GetImageCoroutine, which backs itemImage's sprite.
    /// </summary>
    Texture2D tex;

    void Awake()
    {
        // Sets a fixed 1280×720 windowed resolution before Start builds the form.
        Screen.SetResolution(1280, 720, false);
    }

    // Start is called before the first frame update
    void Start()
    {
        // The form is filled before GetImage runs, so the preview uses the stored image name
        // instead of an empty field.
        if(static_data != null)
        {
            InitItemManager();
        }
        GetImage();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void InitItemManager()
    {
        text_id.text = static_data.id;
        inputfield_Managementid.text = static_data.management_id;
        dropdown_type.value = static_data.type;
        inputfield_itemName.text = static_data.itemName;
        inputfield_setsumei.text = static_data.setsumei;
        inputfield_item_effect.text = static_data.effect.ToString();
        inputfield_itemImageURL.text = static_data.ImageURL;

        // Clearing the field lets a later visit through the new-item path open an empty form.
        static_data = null;
    }

    public void PushItemRegistration()
    {
        StartCoroutine(PushItemRegistrationProcessing());
    }

    IEnumerator PushItemRegistrationProcessing()
	{
        // A second press while a save or image load is running is dropped, not queued.
        if (isProcessing)
            yield break;

        isProcessing = true;

        ItemRegistrationData data = new ItemRegistrationData();
        UnityWebRequest www;

        // An empty id label marks a new record, and the server's response body becomes the id
        // exactly as returned.
        if (text_id.text == string.Empty)
        {
            //データベースの空きidを調べる
            //通信開始
            www = UnityWebRequest.Get("http://registry.example/sharefile/Test/php/NewItemRegistrationCount.php");
            yield return www.Send();

            // Only an HTTP error status stops the save here; the flag is reset so the save can be
            // retried.
            if (www.isHttpError)
            {
                Debug.Log(www.error);
                isProcessing = false;
                yield break;
            }

            Debug.Log(www.responseCode);
            Debug.Log(www.downloadHandler.text);

            data.id = www.downloadHandler.text;

            //通信終了
        }
        else
        {
            data.id = text_id.text;
        }

        data.management_id = inputfield_Managementid.text;
        data.type = dropdown_type.value;
        data.itemName = inputfield_itemName.text;
        data.setsumei = inputfield_setsumei.text;

        int int_effectValue;

        // TryParse leaves 0 on input that is not a number, so "abc" or an empty field saves an
        // effect of 0.
        int.TryParse(inputfield_item_effect.text, out int_effectValue);
        data.effect = int_effectValue;

        data.ImageURL = inputfield_itemImageURL.text;

        // For example, id "12" gives "ItemRegistration_12.json", the file name sent with the
        // upload.
        string fileName = "ItemRegistration_" + data.id + ".json";
        string jsonString = LitJson.JsonMapper.ToJson(data);
    
        // Unescape changes only this log line; the uploaded bytes keep the serializer's escaping.
        Debug.Log(Regex.Unescape(jsonString));
    
        byte[] txt = System.Text.Encoding.UTF8.GetBytes(jsonString);
    
        WWWForm form = new WWWForm();
        // Sent as a file part named "file", carrying the file name and content type given here.
        form.AddBinaryData("file", txt, fileName, "ItemRegistration/json");
    
        www = UnityWebRequest.Post("http://registry.example/sharefile/Test/php/UpLoadItemRegistration.php", form);
    
        yield return www.Send();
    
        if (www.isHttpError)
        {
            Debug.Log(www.error);
            isProcessing = false;
            yield break;
        }
        else
        {
            Debug.Log(www.responseCode);
            Debug.Log(www.downloadHandler.text);
        }

        isProcessing = false;
        
        // The scene changes only after a successful upload, so the form stays filled when an error
        // occurs.
        SceneManager.LoadScene("ItemList");
	}

    public void GetImage()
    {
        StartCoroutine(GetImageCoroutine());
    }

    IEnumerator GetImageCoroutine()
    {
        if (isProcessing)
            yield break;

        isProcessing = true;

        WWWForm form = new WWWForm();
        // The text of the image field is sent as the "filename" field for the server to look up.
        form.AddField("filename", inputfield_itemImageURL.text);
    
        UnityWebRequest www = UnityWebRequest.Post("http://registry.example/sharefile/Test/php/GetImageData.php", form);
    
        yield return www.Send();
        Debug.Log(www.downloadHandler.text);
        Debug.Log("request.downloadHandler.text.Length = " + www.downloadHandler.text.Length);

        // A response with text length 0 or exactly 512 counts as no image and goes to the
        // placeholder branch.
        if(www.downloadHandler.data != null && (www.downloadHandler.text.Length != 512 && www.downloadHandler.text.Length != 0))
        {
            {
                // LoadImage resizes the texture to the decoded image, so the starting 2×2 size
                // does not matter.
                tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tex.LoadImage(www.downloadHandler.data);

                itemImage.sprite = SpriteFromTexture2D(tex);

                // SetNativeSize sizes the image to the texture, then two steps cap the width at
                // 900 and the height at 300 while keeping proportions; 1200×900 becomes 900×675,
                // then 400×300.
                itemImage.SetNativeSize();
                if (itemImage.rectTransform.sizeDelta.x > 900)
                {
                    Vector2 vec2;
                    vec2.x = (int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.x / 900f));
                    vec2.y = (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.x / 900f));
                    itemImage.rectTransform.sizeDelta = vec2;
                }

                if (itemImage.rectTransform.sizeDelta.y > 300)
                {
                    Vector2 vec2;
                    vec2.x = (int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.y / 300f));
                    vec2.y = (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.y / 300f));
                    itemImage.rectTransform.sizeDelta = vec2;
                }
            }
        }
        else
        {
            // Clearing the sprite and using a 300×300 box keeps the layout steady when no image
            // loads.
            itemImage.sprite = null;
            itemImage.rectTransform.sizeDelta = new Vector2(300,300);
        }

        isProcessing = false;
    }

    /// <summary>
    /// Decrypts the whole input in one TransformFinalBlock call, using AES in CBC mode with PKCS7
    /// padding; the input length must be a multiple of the 16-byte block.
    /// </summary>
    byte[] Aes256CBCDecode(byte[] input, string Key, string IV)
    {
        AesManaged Rijn = new AesManaged();
        Rijn.KeySize = 256;
        Rijn.BlockSize = 128;
        Rijn.Mode = CipherMode.CBC;
        Rijn.IV = UTF8Encoding.UTF8.GetBytes("0123456789012345");
        Rijn.Key = UTF8Encoding.UTF8.GetBytes("hogehogehogehoge");
        Rijn.Padding = PaddingMode.PKCS7;
        
        return Rijn.CreateDecryptor().TransformFinalBlock(input, 0, input.Length);
    }



    /// <summary>
    /// Shows the number of stored files plus one as the next id, so 5 names give "6".
    /// </summary>
    public void GetItemRegistrationList()
    {

        //通信開始
        UnityWebRequest www = UnityWebRequest.Get("http://registry.example/sharefile/Test/php/GetItemRegistrationList.php");

        //通信終了までwhileループ
        www.Send();
        while (www.isDone == false) { }

        //通信終了
        string[] allNames = LitJson.JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        text_id.text = (allNames.Length + 1).ToString();

    }


    /// <summary>
    /// Same result as the method above, but it yields until the request finishes instead of waiting
    /// in a loop.
    /// </summary>
    public IEnumerator GetItemRegistrationListCoroutine()
    {

        //通信開始
        UnityWebRequest www = UnityWebRequest.Get("http://registry.example/sharefile/Test/php/GetItemRegistrationList.php");

        //通信終了までIEnumeratorで一時停止
        yield return www.Send();

        //通信終了
        string[] allNames = LitJson.JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        text_id.text = (allNames.Length + 1).ToString();

    }

    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite sprite = null;

        if (texture)
        {
            // A pivot of Vector2.zero puts the sprite's origin at its bottom-left corner; a null
            // or destroyed texture gives a null sprite.
            sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
        }

        return sprite;
    }

    public Sprite SpriteFromFile(string path)
    {
        Sprite sprite = null;

        // Returns null when the file is missing, because Texture2DFromFile then returns null.
        Texture2D texture = Texture2DFromFile(path);

        if (texture)
        {
            sprite = SpriteFromTexture2D(texture);
        }
        
        texture = null;
        return sprite;
    }


    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D texture = null;

        if(File.Exists(path))
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(fs);
            byte[] bytes = bin.ReadBytes((int)bin.BaseStream.Length);
            bin.Close();
            fs.Dispose();
            fs = null;

            if (bytes != null)
            {
                // Reads bytes 16–19 as a big-endian width and bytes 20–23 as a height, so 00 00 02
                // 80 gives 640. A file shorter than 24 bytes throws here.
                int pos = 16;

                int width = 0;
                for (int i = 0; i < 4; i++)
                {
                    width = width * 256 + bytes[pos++];
                }

                int height = 0;
                for (int i = 0; i < 4; i++)
                {
                    height = height * 256 + bytes[pos++];
                }

                texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
                // LoadImage replaces the size with that of the decoded image, so the values read
                // above only size the first allocation.
                texture.LoadImage(bytes);
            }
            bytes = null;
        }

        return texture;
    }

    public void ReturnItemList()
    {
        // Goes back to the list without saving, so unsaved form edits are lost.
        SceneManager.LoadScene("ItemList");
    }

    /// <summary>
    /// Wrapper that holds the records parsed by the list screen.
    /// </summary>
    [Serializable]
    public class ItemRegistrationDataList
    {
        public List<ItemRegistrationData> data = new List<ItemRegistrationData>();
    }

    /// <summary>
    /// Shape of one stored record. The field names must match the server's JSON keys for LitJson to
    /// map them; type holds the dropdown index and effect holds an integer.
    /// </summary>
    [Serializable]
    public class ItemRegistrationData
    {
        public string id;
        public string management_id;
        public int type;
        public string itemName;
        public string setsumei;
        public int effect;
        public string ImageURL;
    }
}
