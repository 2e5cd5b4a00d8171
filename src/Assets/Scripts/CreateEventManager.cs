/*
 * Edit screen for one event registration. If CreateEventList left an entry in static_data, Start
 * copies it into the form and clears the static field. Saving serializes the entry with LitJson
 * and uploads it as a file named after its id, first asking the server for an id when the id label
 * is empty, and then returns to the list scene. It also holds helpers that read an image file into
 * a Texture2D or Sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreateEventManager : MonoBehaviour
{
    [System.Serializable]
    public class EventRegistrationDataList
    {
        public List<EventRegistrationData> data = new List<EventRegistrationData>();
    }

    [System.Serializable]
    public class EventRegistrationData
    {
        public string id;
        public string management_id;
        public string eventName;
        public CreateEventRoot_Manager.EventRoot_RegistrationDataList eventRoot_RegistrationDataList;
    }

    /// <summary>
    /// Set by CreateEventList before loading this scene and cleared once read, so a later load
    /// starts empty.
    /// </summary>
    public static EventRegistrationData static_data;
    public static int dropdownValue;

    [SerializeField]
    private Text text_id;
    [SerializeField]
    private Text text_Managementid;
    [SerializeField]
    private Dropdown dropdown;

    public InputField inputfield_Managementid;
    public InputField inputfield_eventName;

    private CreateEventRoot_Manager.EventRoot_RegistrationDataList eventRoot_RegistrationDataList;

    /// <summary>
    /// Stops a second save from starting while one is in flight; each exit after it is set clears
    /// it.
    /// </summary>
    bool isProcessing;

    private Texture2D tex;

    void Awake()
    {
        // Fixes the window at 1280x720, not fullscreen.
        Screen.SetResolution(1280, 720, false);
    }

    // Use this for initialization
    void Start()
    {
        if (static_data != null)
        {
            InitEventManager();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void InitEventManager()
    {
        text_id.text = static_data.id;
        inputfield_Managementid.text = static_data.management_id;
        inputfield_eventName.text = static_data.eventName;
        // The route list is carried over so that saving keeps it.
        eventRoot_RegistrationDataList = static_data.eventRoot_RegistrationDataList; static_data = null;
    }

    public void PushEventRegistration()
    {
        StartCoroutine(PushEventRegistrationProcessing());
    }

    IEnumerator PushEventRegistrationProcessing()
    {
        if (isProcessing)
        {
            yield break;
        }

        isProcessing = true;

        EventRegistrationData data = new EventRegistrationData();
        UnityWebRequest www;

        //通信数を取得
        if (text_id.text == string.Empty)
        {
            // An empty label marks a new entry, whose id is the reply text of the count endpoint;
            // if GetEventRegistrationList has filled the label, that count + 1 value is used
            // instead.
            www = UnityWebRequest.Get("http://event-admin.example/test/php/NewEventRegistrationCount.php");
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

            data.id = www.downloadHandler.text;
        }
        else
        {
            data.id = text_id.text;
        }

        data.management_id = inputfield_Managementid.text;
        data.eventName = inputfield_eventName.text;

        // Without an existing route list, the field stays null in the uploaded JSON.
        if (eventRoot_RegistrationDataList != null)
        {
            data.eventRoot_RegistrationDataList = eventRoot_RegistrationDataList;
        }

        string fileName = "EventRegistration_" + data.id + ".json";

        string jsonString = JsonMapper.ToJson(data);
        // Unescape turns escape sequences in the JSON back into characters for the log only; the
        // upload uses the escaped string.
        Debug.Log(Regex.Unescape(jsonString));

        byte[] txt = System.Text.Encoding.UTF8.GetBytes(jsonString);

        WWWForm form = new WWWForm();
        form.AddBinaryData("file", txt, fileName, "EventRegistration/json");

        www = UnityWebRequest.Post("http://event-admin.example/test/php/UpLoadEventRegistration.php", form);
        yield return www.Send();

        // Only HTTP error codes stop the flow here; on success the list scene is loaded.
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

        SceneManager.LoadScene("EventList");
    }

    public void GetEventRegistrationList()
    {
        UnityWebRequest www = UnityWebRequest.Get("http://event-admin.example/test/php/GetEventRegistrationList.php");
        www.Send();
        while (!www.isDone) { }

        string[] fileNames = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

         
        // The next id is the file count plus one, so 4 files give "5".
        text_id.text = (fileNames.Length + 1).ToString();
    }

    public IEnumerator GetEventRegistrationListCoroutine()
    {
        UnityWebRequest www = UnityWebRequest.Get("http://event-admin.example/test/php/GetEventRegistrationList.php");
        yield return  www.Send();        

        string[] fileNames = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        text_id.text = (fileNames.Length + 1).ToString();
    }

    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite sprite = null;

        if (texture)
        {
            // A pivot of Vector2.zero puts the origin at the bottom-left; a null or destroyed
            // texture gives a null sprite.
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }

        return sprite;
    }

    public Sprite SpriteFromFile(string path)
    {
        Sprite sprite = null;

        // Returns null when the file does not exist.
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

        if (File.Exists(path))
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);

            BinaryReader binaryReader = new BinaryReader(fileStream);
            byte[] bytes = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
            binaryReader.Close();

            fileStream.Dispose();
            fileStream = null;

            if (bytes != null)
            {
                // Reads two 4-byte big-endian integers at offsets 16 and 20 as width and height,
                // so bytes 00 00 05 00 give 1280; a file shorter than 24 bytes throws here.
                int index = 16;
                int width = 0;

                for (int i = 0; i < 4; ++i)
                {
                    width = width * 256 + bytes[index++];
                }

                int height = 0;

                for (int i = 0; i < 4; ++i)
                {
                    height = height * 256 + bytes[index++];
                }

                // LoadImage resizes the texture to the decoded image, so these sizes only set the
                // starting allocation.
                texture = new Texture2D(width, height, TextureFormat.RGBA32, false);

                // バイト配列で読み込まれたデータを反映
                texture.LoadImage(bytes);
            }

            bytes = null;
        }

        return texture;
    }

    public void ReturnEventList()
    {
        SceneManager.LoadScene("EventList");
    }
}
