/*
 * Edits one event-route registration record and uploads it to the server as a JSON file. A record
 * chosen in the list arrives through static_data, which Start copies into the form before it is
 * cleared; otherwise the form keeps its scene defaults. A push starts a coroutine that takes the
 * id from text_id or asks the server for a new one, reads every input into
 * EventRoot_RegistrationData, and posts the JSON into the directory named by
 * CreateEventRoot_List.static_dirname. After a successful upload it returns to the list scene.
 * Helper methods turn image files on disk into Texture2D or Sprite objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;      // ネットワークライブラリのUnityWebRequestのために必要

using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

using UnityEngine.SceneManagement;

using static CreateEventRoot_Scenario_Manager;
using System;
using System.Text;

public class CreateEventRoot_Manager : MonoBehaviour
{
    // 静的変数
    public static EventRoot_RegistrationData static_data;

    public static int dropdownValue;

    [SerializeField]
    private Text text_id;

    [SerializeField]
    private Text text_Managementid;

    [SerializeField]
    private Dropdown dropdown;

    /// <summary>
    /// Their text is copied into the record on push, and the three needPoint fields are parsed as
    /// integers.
    /// </summary>
    public InputField      inputfield_Managementid;
    /// <summary>
    /// Its selected index is saved as the record's type.
    /// </summary>
    public Dropdown        dropdown_type;
    public InputField      inputfield_titleName;
    public InputField      inputfield_root01_needPoint;
    public InputField      inputfield_root02_needPoint;
    public InputField      inputfield_root03_needPoint;
    public InputField      inputfield_root01_rootid;
    public InputField      inputfield_root02_rootid;
    public InputField      inputfield_root03_rootid;
    public InputField      inputfield_clear_Result;


    /// <summary>
    /// Collects the records that CreateEventRoot_List fetches from the server.
    /// </summary>
    [System.Serializable]
    public class EventRoot_RegistrationDataList
    {
        public List<EventRoot_RegistrationData> data = new List<EventRoot_RegistrationData>();
    }

    /// <summary>
    /// LitJson maps JSON keys to these field names in both directions, so renaming a field changes
    /// the key written to and read from the server files.
    /// </summary>
    [System.Serializable]
    public class EventRoot_RegistrationData
    {
        public string id;
        public string management_id;
        public int    type;
        public string titleName;
        public int    root01_needPoint;
        public int    root02_needPoint;
        public int    root03_needPoint;
        public string root01_rootid;
        public string root02_rootid;
        public string root03_rootid;
        public string clear_Result;
        /// <summary>
        /// Starts empty for each new record and is serialized along with the other fields.
        /// </summary>
        public EventRoot_ScenarioList eventRoot_Scenario_List = new EventRoot_ScenarioList();
    }

    /// <summary>
    /// Set while a push coroutine runs, so further presses are ignored until it finishes or stops
    /// on an HTTP error.
    /// </summary>
    private bool isProcessing;
    private EventRoot_ScenarioList eventRoot_Scenario_List;
    private Texture2D tex;
    

    void Awake()
    {
        // Forces a 1280x720 window each time this object awakes.
        Screen.SetResolution(1280, 720, false);
    }

    void Start()
    {
        if(static_data != null)
        {
            InitEventRoot_Manager();
        }
    }

    void Update()
    {
    }








    void InitEventRoot_Manager()
    {
        text_id.text                        = static_data.id;
        inputfield_Managementid.text        = static_data.management_id;

        // Cleared after use, so entering this scene again with no selection does not bring this
        // record back.
        static_data = null;
    }




    public void PushEventRoute_Registration()
    {
        StartCoroutine(PushEventRoute_RegistrationProcessing() );
    }


    private IEnumerator PushEventRoute_RegistrationProcessing()
    {
        if(isProcessing) { yield break; }
        isProcessing = true;

        EventRoot_RegistrationData data = new EventRoot_RegistrationData();

        UnityWebRequest wwwApiDeclarations;
        // An empty id label marks a new record. The server's response body is then used as the id,
        // so a body of 12 gives id "12" and the file name EventRoute_Registration_12.json.
        if(text_id.text == string.Empty)
        {
            wwwApiDeclarations = UnityWebRequest.Get("http://eventdata.example/sharefile/Test/php/NewEventRoute_RegistrationCount.php");
            yield return wwwApiDeclarations.Send();

            if (wwwApiDeclarations.isHttpError) {
                Debug.Log(wwwApiDeclarations.error);
                isProcessing = false;
                // The flag is reset so another push can run, and nothing is uploaded.
                yield break;
            } else {
                Debug.Log(wwwApiDeclarations.responseCode);
                Debug.Log(wwwApiDeclarations.downloadHandler.text);
                data.id                   = wwwApiDeclarations.downloadHandler.text;
            }
        }
        else
        {
            data.id                   = text_id.text;
        }

        data.management_id        = inputfield_Managementid.text;
        data.type                 = dropdown_type.value;
        data.titleName            = inputfield_titleName.text;
        // int.TryParse sets the field to 0 when the text is empty or not a number, so such input
        // is saved as 0 rather than rejected.
        int.TryParse(inputfield_root01_needPoint.text, out data.root01_needPoint);
        int.TryParse(inputfield_root02_needPoint.text, out data.root02_needPoint);
        int.TryParse(inputfield_root03_needPoint.text, out data.root03_needPoint);
        data.root01_rootid        = inputfield_root01_rootid.text;
        data.root02_rootid        = inputfield_root02_rootid.text;
        data.root03_rootid        = inputfield_root03_rootid.text;
        data.clear_Result         = inputfield_clear_Result.text;

        string fileName = "EventRoute_Registration_"+ data.id + ".json";
        string jsonString = JsonMapper.ToJson(data);
        // 日本語のエンコードがされない問題
        Debug.Log(System.Text.RegularExpressions.Regex.Unescape(jsonString));

        // The UTF-8 bytes of the JSON are sent as a file part named file, and the dirname field
        // selects the list's directory.
        byte[] txt = System.Text.Encoding.UTF8.GetBytes(jsonString);

        WWWForm post_data = new WWWForm();
        
        post_data.AddBinaryData("file", txt, fileName, "EventRoute_Registration/json");
        post_data.AddField("dirname", Path.GetFileName(CreateEventRoot_List.static_dirname));
        wwwApiDeclarations = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/UpLoadEventRoute_Registration.php", post_data);
        yield return wwwApiDeclarations.Send();

        if (wwwApiDeclarations.isHttpError) {
            Debug.Log(wwwApiDeclarations.error);
            isProcessing = false;
            yield break;
        } else {
            Debug.Log(wwwApiDeclarations.responseCode);
            Debug.Log(wwwApiDeclarations.downloadHandler.text);
        }
        // Only after an upload without HTTP error does the scene go back to the list, whose Start
        // fetches everything again.
        isProcessing = false;

        SceneManager.LoadScene( "EventRoute_List" );
    }



    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
      Sprite spr = null;
      // A null or destroyed texture gives null. Otherwise the sprite covers the whole texture,
      // with its pivot at the bottom-left corner (Vector2.zero).
      if (texture) { //nullじゃないかチェック
        spr = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
      }
      return spr;
    }

    /// <summary>
    /// Returns null when Texture2DFromFile finds no file, otherwise a sprite over the loaded
    /// texture.
    /// </summary>
    public Sprite SpriteFromFile(string path)
    {
      Sprite spr = null;

      Texture2D tex = Texture2DFromFile(path);
      if (tex) //nullじゃないかチェック
      {
        spr = SpriteFromTexture2D(tex);
      }
      tex = null;

      return spr;
    }

    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D tex = null;

        // A missing path returns null without reading anything.
        if (File.Exists(path))
        {
            //ファイルから読み込んでバイト配列に格納する
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(fileStream);
            byte[] values = bin.ReadBytes((int)bin.BaseStream.Length);
            bin.Close();
            fileStream.Dispose();
            fileStream = null;

            //バイト配列からTexture2Dを作る
            if (values != null)
            {
                // Reads two 4-byte big-endian integers at byte offsets 16 to 19 and 20 to 23 as
                // width and height. For example, bytes 00 00 02 80 give 2*256 + 128 = 640.
                int pos = 16, width = 0;
                for (int i = 0; i < 4; i++)
                {
                    width = width * 256 + values[pos++];
                }
                int height = 0;
                for (int i = 0; i < 4; i++)
                {
                    height = height * 256 + values[pos++];
                }

                tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
                tex.LoadImage(values);
            }
            values = null;
        }

        return tex;
    }



    public void ReturnEventRoute_List()
    {
        SceneManager.LoadScene( "EventRoute_List" );
    }
}
