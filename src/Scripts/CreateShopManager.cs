/*
 * Edits one shop registration in a form, uploads it as a JSON file and previews the item image
 * fetched from a tool server. Start fills the form from static_data when a caller has set it, then
 * requests the image named in the URL field. PushShopRegistration gathers the fields into a
 * ShopRegistrationData, takes a new id from the server when the id label is empty, posts the JSON,
 * and returns to the ShopList scene on success. The upload and the image fetch share the
 * isProcessing flag, so while one coroutine runs the other returns at once and does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;
using UnityEngine.SceneManagement;
using System.Text;
using System.Text.RegularExpressions;

public class CreateShopManager : MonoBehaviour
{    
    /// <summary>
    /// Handed over across scene loads; InitShopManager reads it once and sets it back to null, so a
    /// later visit to this scene starts with an empty form.
    /// </summary>
    public static ShopRegistrationData static_data;
    public static int dropdownValue;

    [SerializeField]
    private Text text_id;
    [SerializeField]
    private Text text_Managementid;
    [SerializeField]
    private Dropdown dropdown;

    public InputField inputfield_Managementid;
    public Dropdown dropdown_type;
    public InputField inputfield_itemName;
    public InputField inputfield_item_Managementid;
    public InputField inputfield_item_Num;
    public InputFieldCustom inputfield_setsumei;
    public InputField inputfield_item_price;
    public InputField inputfield_item_price_free;
    public InputField inputfield_itemImageURL;

    public Image itemImage;

    /// <summary>
    /// Shared by the upload and image coroutines and cleared before each of them finishes,
    /// including the early HTTP-error exits.
    /// </summary>
    private bool isProcessing = false;

    private Texture2D tex;


    [System.Serializable]
    public class ShopRegistrationDataList
    {
        private WWWForm form = new WWWForm();
        public List<ShopRegistrationData> data = new List<ShopRegistrationData>();
    }
    [System.Serializable]
    public class ShopRegistrationData
    {
        //店番号
        public string id;
        //管理者ID
        public string management_id;
        //ショップタイプ
        //0・・・グローバルなアイテム購入によるプレゼント返し
        //1・・・グローバルな課金通貨購入によるプレゼント返し
        //2・・・課金通貨による説明無しガチャ
        //3・・・課金通貨によるガチャ
        //4・・・課金通貨によるアイテム購入
        //5・・・課金通貨によるスパッスポかガチャ
        public int type;
        //アイテム名　type==0のガチャ名指定にも使う
        public string itemName;
        //アイテム管理名　シナリオ上で識別用に使う
        public string item_management_id;
        //アイテム個数　ショップ上ではなく、管理者が指定する
        public int item_num;
        //アイテム説明
        public string setsumei;
        //アイテム価格
        public int price;
        //アイテム初回限定
        public int price_free;
        //アイテム画像URL
        public string ImageURL;

    }

    void Awake()
    {
        Screen.SetResolution(1280, 720, false);              
    }

    // Use this for initialization
    void Start()
    {       
        // InitShopManager must run before GetImage so that the image request uses the URL copied
        // from static_data rather than the field's value in the scene.
        if (static_data != null)
        {
            InitShopManager();
        }

        GetImage();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void InitShopManager()
    {
        text_id.text = static_data.id;
        inputfield_Managementid.text = static_data.management_id;
        dropdown_type.value = static_data.type;
        inputfield_itemName.text = static_data.itemName;
        inputfield_item_Managementid.text = static_data.item_management_id;
        inputfield_item_Num.text = static_data.item_num.ToString();
        inputfield_setsumei.text = static_data.setsumei;
        inputfield_item_price.text = static_data.price.ToString();
        inputfield_item_price_free.text = static_data.price_free.ToString();
        inputfield_itemImageURL.text = static_data.ImageURL;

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

        ShopRegistrationData ShopData = new ShopRegistrationData();

        // An empty id label marks a new shop: the server's response body is used verbatim as the
        // id, and it also names the uploaded file.
        if (text_id.text == string.Empty)
        {
            UnityWebRequest www = UnityWebRequest.Get("http://tool-server.example/sharefile/Test/php/NewShopRegistrationCount.php");
            yield return www.Send();

            // Only isHttpError is checked before the body is taken as the id.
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

                ShopData.id = www.downloadHandler.text;

            }
        }
        else
        {
            ShopData.id = text_id.text;
        }

        ShopData.management_id = inputfield_Managementid.text;
        ShopData.type = dropdown_type.value;
        ShopData.itemName = inputfield_itemName.text;
        ShopData.item_management_id = inputfield_item_Managementid.text;

        // TryParse writes 0 when the text is empty or not an integer, so a blank or mistyped
        // number field is saved as 0; the one variable is reused for all three numeric fields.
        int tmp_int;
        int.TryParse(inputfield_item_Num.text,out tmp_int);

        ShopData.item_num = tmp_int;
        ShopData.setsumei = inputfield_setsumei.text;
        int.TryParse(inputfield_item_price.text, out tmp_int);
        ShopData.price = tmp_int;
        int.TryParse(inputfield_item_price_free.text, out tmp_int);
        ShopData.price_free = tmp_int;
        ShopData.ImageURL = inputfield_itemImageURL.text;


        // Example: id "7" gives ShopRegistration_7.json.
        string fileName = "ShopRegistration_" + ShopData.id + ".json";
        string jsonString = JsonMapper.ToJson(ShopData);

        // Regex.Unescape changes only the logged text; the uploaded bytes are the JSON exactly as
        // JsonMapper wrote it.
        Debug.Log(Regex.Unescape(jsonString));

        //データをBytesに変換
        byte[] txt = Encoding.UTF8.GetBytes(jsonString);

       //送信用データの作成
        WWWForm formUp = new WWWForm();
        formUp.AddBinaryData("file", txt, fileName, "ShopRegistration/json");        

        //送信先URLと送信データを指定
        UnityWebRequest request = UnityWebRequest.Post("http://tool-server.example/sharefile/Test/php/UpLoadShopRegistration.php", formUp);

        //送信  
        yield return request.Send();

        //レスポンス
        if (request.isHttpError)
        {
            Debug.Log(request.error);
            isProcessing = false;
            yield break;
        }
        else
        {
            Debug.Log(request.responseCode);
            Debug.Log(request.downloadHandler.text);
        }

        isProcessing = false;

        // The list scene loads only after a non-error response; on an HTTP error the form stays
        // open with its values.
        SceneManager.LoadScene("ShopList");
    }

    public void GetImage()
    {

        StartCoroutine(GetImageCoroutine());
    }

    private IEnumerator GetImageCoroutine()
    {

        if (isProcessing)
        {
            yield break;
        }
        isProcessing = true;

        WWWForm form = new WWWForm();
        // The text of the image URL field is sent as the filename for the server to look up.
        form.AddField("filename", inputfield_itemImageURL.text);

        UnityWebRequest www = UnityWebRequest.Post("http://tool-server.example/sharefile/Test/php/GetImageData.php", form);
        yield return www.Send();

        Debug.Log(www.downloadHandler.text.Length);

        // The response is shown as an image only when its text length is neither 0 nor 512;
        // otherwise the sprite is cleared and the box is reset to 300 by 300.
        if (www.downloadHandler.data != null && www.downloadHandler.text.Length != 512 && www.downloadHandler.text.Length != 0)
        {
            tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            // LoadImage resizes the 2x2 placeholder to the decoded image, so SetNativeSize then
            // gives the Image the picture's pixel size.
            tex.LoadImage(www.downloadHandler.data);
            itemImage.sprite = SpriteFromTexture2D(tex);
            itemImage.SetNativeSize();
            // The two checks scale proportionally to fit 900 wide and then 300 high; both new
            // components use the size from before that assignment. Example: 1200x800 becomes
            // 900x600 after the first check and 450x300 after the second, while 600x200 is left as
            // is.
            if (itemImage.rectTransform.sizeDelta.x > 900)
            {
                itemImage.rectTransform.sizeDelta = new Vector2(
                   (int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.x / 900)),
                    (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.x / 900))
                    );
            }
            if (itemImage.rectTransform.sizeDelta.y > 300)
            {
                itemImage.rectTransform.sizeDelta = new Vector2(
                   (int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.y / 300)),
                   (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.y / 300))
                   );
            }
        }
        else
        {
            itemImage.sprite = null;
            itemImage.rectTransform.sizeDelta = new Vector2(300, 300);
        }


        isProcessing = false;
    }

    public void GetShopRegistrationList()
    {
        // Blocks the main thread in the loop below until the request completes; the coroutine
        // version yields instead.
        UnityWebRequest www = UnityWebRequest.Get("http://tool-server.example/sharefile/Test/php/GetShopRegistrationList.php");
        www.Send();

        while (!www.isDone) { }
        

        string[] sa_list = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        // The next id is one more than the number of entries, so a list of 3 names sets the label
        // to "4". A filled label then makes PushShopRegistrationProcessing skip the server count.
        text_id.text = (sa_list.Length + 1).ToString();

    }

    public IEnumerator GetShopRegistrationListCoroutine()
    {
        UnityWebRequest www = UnityWebRequest.Get("http://tool-server.example/sharefile/Test/php/GetShopRegistrationList.php");
        yield return www.Send();
        
        string[] sa_list = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        text_id.text = (sa_list.Length + 1).ToString();


    }

    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite s = null;
        if (texture)
        {
            // Covers the whole texture and puts the pivot at Vector2.zero, the bottom-left corner;
            // a null or destroyed texture yields a null sprite.
            s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        return s;
    }    

    public Sprite SpriteFromFile(string path)
    {
        Sprite s = null;
        Texture2D tex = Texture2DFromFile(path);
        if (tex)
        {
            s = SpriteFromTexture2D(tex);
        }
        tex = null;
        return s;
    }

    public Texture2D Texture2DFromFile(string path)
    {

        Texture2D tex = null;
        if (File.Exists(path))
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(fileStream);
            byte[] values = bin.ReadBytes((int)bin.BaseStream.Length);

            bin.Close();
            fileStream.Dispose();
            fileStream = null;

            if (values != null)
            {
                // Bytes 16 to 19 and 20 to 23 are read as big-endian 32-bit width and height, so
                // bytes 0,0,1,0 give a width of 256. A file shorter than 24 bytes makes this throw
                // IndexOutOfRangeException.
                int index = 16;
                int width = 0;
                for (int i = 0; i < 4; i++)
                {
                    width = width * 256 + values[index++];
                }
                int height = 0;
                for (int i = 0; i < 4; i++)
                {
                    height = height * 256 + values[index++];

                }
                // The size read above only sets the initial texture; LoadImage then resizes it to
                // the decoded data.
                tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
                tex.LoadImage(values);
            }
            values = null;
        }
        return tex;
    }

    public void ReturnShopList()
    {
        // Returns to the list scene without uploading the form.
        SceneManager.LoadScene("ShopList");
    }
}
