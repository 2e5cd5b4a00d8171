/*
 * Drives an editor screen for story entries: a title, stage and story number, a ticket choice, two
 * body sections that can each carry up to three optional choices, and a final text (gouryu).
 * GetScenarioList fills the file dropdown from the server, and GetScenarioData loads the chosen
 * file into the fields. PushProcessing reads the fields back into a StoryData and uploads it as
 * JSON, first asking the server for an id when none is shown. PreView copies every field into
 * static backups, builds a labelled script into scenarioText and loads the "Main" scene. When this
 * scene starts again, the "StoryManager" flag in ADVManager.BoolDic makes GetScenarioData restore
 * those backups instead of fetching a file, and isProcessing lets only one request coroutine run
 * at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;

using LitJson;

/// <summary>
/// State that must outlive a scene change is static: static_data, dropdownValue, scenarioText and
/// the bak_ fields keep their values when SceneManager loads another scene and this component is
/// created anew. The serialized UI references and isProcessing belong to each instance.
/// </summary>
public class CreateStoryManager : MonoBehaviour
{
    /// <summary>
    /// When this is non-null at Start, InitStoryManager copies it into the fields and then sets it
    /// back to null, so each assignment is applied at most once.
    /// </summary>
    public static StoryData static_data;

    [System.Serializable]
    public class StoryDataList
    {
        public List<StoryData> data = new List<StoryData>();
    }

    /// <summary>
    /// Shape of one story as written and read by LitJson's JsonMapper; field names are the JSON
    /// keys, so renaming one stops it matching files already stored on the server.
    /// </summary>
    [System.Serializable]
    public class StoryData
    {
        /// <summary>
        /// Server-assigned id; PushProcessing also builds the upload file name from it, so id "42"
        /// gives ScenarioDataRegistration_42.json.
        /// </summary>
        public string id;
        /// <summary>
        /// Rebuilt on every push as "1_" + stage + "_" + storyNo, so stage 3 and storyNo 12 give
        /// "1_3_12"; nothing typed for it is kept.
        /// </summary>
        public string management_id;
        public string title;
        public string targetChara;
        /// <summary>
        /// Option position of dropdown_ticket, not the option's text.
        /// </summary>
        public int ticket;
        /// <summary>
        /// Stage and story number are parsed with int.TryParse on push, so a blank or non-numeric
        /// field is stored as 0.
        /// </summary>
        public int stage;
        public int storyNo;
        public string arasuzi01;
        public string honbun01;
        public string arasuzi02;
        public string honbun02;

        /// <summary>
        /// Position in dropdown_honbun01Select: PreView writes choices only when it is 1, and
        /// HonbunSelectCheck shows the choice panels for 1 and hides them for 0.
        /// </summary>
        public int honbun01Select;
        public string honbun01Select01;
        public string honbun01Select01_SelectText;
        /// <summary>
        /// Parsed like stage, so unreadable input becomes 0; the script PreView builds does not
        /// include trust values.
        /// </summary>
        public int honbun01Select01_Trust;
        public string honbun01Select02;
        public string honbun01Select02_SelectText;
        public int honbun01Select02_Trust;
        public string honbun01Select03;
        public string honbun01Select03_SelectText;
        public int honbun01Select03_Trust;

        public int honbun02Select;
        public string honbun02Select01;
        public string honbun02Select01_SelectText;
        public int honbun02Select01_Trust;
        public string honbun02Select02;
        public string honbun02Select02_SelectText;
        public int honbun02Select02_Trust;
        public string honbun02Select03;
        public string honbun02Select03_SelectText;
        public int honbun02Select03_Trust;
        public string gouryu;

        public List<SelectData> selectData01;
        public List<SelectData> selectData02;
    }

    [System.Serializable]
    public class SelectData
    {
        public string selectText;
        public int trust;
        public string text;
    }

    /// <summary>
    /// Shows the loaded story's id; PushProcessing treats an empty text as a new story and requests
    /// an id from the server before uploading.
    /// </summary>
    [SerializeField]
    private Text text_id;

    /// <summary>
    /// Update overwrites this every frame, so the value InitStoryManager writes here is replaced on
    /// the next frame.
    /// </summary>
    [SerializeField]
    private Text text_Managementid;

    /// <summary>
    /// Scenario file list; after GetScenarioList runs, option 0 is a blank entry. Its caption text
    /// names the file GetScenarioData requests and the scenario PreView sets.
    /// </summary>
    [SerializeField]
    private Dropdown dropdown;

    public InputField inputfield_title;

    public InputField inputfield_stage;
    public InputField inputfield_storyNo;

    public InputFieldCustom inputfield_arasuzi01;

    /// <summary>
    /// GetScenarioData calls SetScrollBarValue(1.0f) and ScrollListUpdate on this field after each
    /// load or restore.
    /// </summary>
    public InputFieldCustom inputfield_honbun01;

    public InputFieldCustom inputfield_arasuzi02;

    public InputFieldCustom inputfield_honbun02;

    /// <summary>
    /// Choice bodies for the first section; PreView includes a choice only when its body text here
    /// is non-empty, whatever its SelectText holds.
    /// </summary>
    public InputFieldCustom inputfield_honbun01Select01;

    /// <summary>
    /// Label written into the text attribute of the seladd tag in the preview script.
    /// </summary>
    public InputField inputfield_honbun01Select01_SelectText;

    /// <summary>
    /// Free text; only PushProcessing turns it into an int.
    /// </summary>
    public InputField inputfield_honbun01Select01_Trust;

    public InputFieldCustom inputfield_honbun01Select02;

    public InputField inputfield_honbun01Select02_SelectText;

    public InputField inputfield_honbun01Select02_Trust;

    public InputFieldCustom inputfield_honbun01Select03;

    public InputField inputfield_honbun01Select03_SelectText;

    public InputField inputfield_honbun01Select03_Trust;

    public InputFieldCustom inputfield_honbun02Select01;

    public InputField inputfield_honbun02Select01_SelectText;

    public InputField inputfield_honbun02Select01_Trust;

    public InputFieldCustom inputfield_honbun02Select02;

    public InputField inputfield_honbun02Select02_SelectText;

    public InputField inputfield_honbun02Select02_Trust;

    public InputFieldCustom inputfield_honbun02Select03;

    public InputField inputfield_honbun02Select03_SelectText;

    public InputField inputfield_honbun02Select03_Trust;

    public InputFieldCustom inputfield_gouryu;

    public Dropdown dropdown_ticket;
    /// <summary>
    /// PreView and HonbunSelectCheck read option 0 as no choices and 1 as choices;
    /// HonbunSelectCheck leaves other positions alone and PreView treats them like 0.
    /// </summary>
    public Dropdown dropdown_honbun01Select;
    public Dropdown dropdown_honbun02Select;

    // PreView()、Start()の変数
    public static string scenarioText;

    /// <summary>
    /// Dropdown position saved by PreView. GetScenarioList puts the dropdown back to it, and when
    /// it is 0 with the preview flag set, GetScenarioList calls GetScenarioData to restore the
    /// backups.
    /// </summary>
    public static int dropdownValue;

    /// <summary>
    /// Copies of every input taken by PreView so the form can be refilled when this scene loads
    /// again; the statics survive the scene load while the UI objects do not.
    /// </summary>
    public static string bak_inputfield_title;
    public static string bak_inputfield_stage;
    public static string bak_inputfield_storyNo;

    /// <summary>
    /// Stored and restored as an option position.
    /// </summary>
    public static int bak_dropdown_ticket;

    public static string bak_inputfield_arasuzi01;
    public static string bak_inputfield_honbun01;

    public static string bak_inputfield_arasuzi02;
    public static string bak_inputfield_honbun02;

    public static int bak_dropdown_honbun01Select;
    public static string bak_inputfield_honbun01Select01;
    public static string bak_inputfield_honbun01Select01_SelectText;
    /// <summary>
    /// Trust backups hold the raw field text, so a non-numeric entry comes back exactly as typed,
    /// unlike a server load, where trust has passed through an int.
    /// </summary>
    public static string bak_inputfield_honbun01Select01_Trust;
    public static string bak_inputfield_honbun01Select02;
    public static string bak_inputfield_honbun01Select02_SelectText;
    public static string bak_inputfield_honbun01Select02_Trust;
    public static string bak_inputfield_honbun01Select03;
    public static string bak_inputfield_honbun01Select03_SelectText;
    public static string bak_inputfield_honbun01Select03_Trust;
    public static int bak_dropdown_honbun02Select;
    public static string bak_inputfield_honbun02Select01;
    public static string bak_inputfield_honbun02Select01_SelectText;
    public static string bak_inputfield_honbun02Select01_Trust;
    public static string bak_inputfield_honbun02Select02;
    public static string bak_inputfield_honbun02Select02_SelectText;
    public static string bak_inputfield_honbun02Select02_Trust;
    public static string bak_inputfield_honbun02Select03;
    public static string bak_inputfield_honbun02Select03_SelectText;
    public static string bak_inputfield_honbun02Select03_Trust;
    public static string bak_inputfield_gouryu;


    /// <summary>
    /// Sets a 1280 by 720 window, not fullscreen, before Start fills the form.
    /// </summary>
    void Awake()
    {
        Screen.SetResolution(1280, 720, false);
    }

    /// <summary>
    /// Shared guard for TestGetImage, PushImageDataProcessing and PushProcessing: each returns at
    /// once while it is true, so a second click during a request starts nothing.
    /// </summary>
    bool isProcessing = false;
    /// <summary>
    /// Texture produced by TestGetImage; PushImageDataProcessing encodes and uploads it and does
    /// nothing while it is null.
    /// </summary>
    private Texture2D tex;

    // Use this for initialization
    void Start()
    {
        // Applies a handed-over story before the server list loads.
        if (static_data != null)
        {
            InitStoryManager();
        }

        bool boolValue;
        // TryGetValue leaves boolValue false when the key is missing; writing false in that case
        // guarantees the key exists, because GetScenarioList and GetScenarioData read it with the
        // indexer. A true value left by PreView is kept.
        ADVManager.BoolDic.TryGetValue("StoryManager", out boolValue);
        if (boolValue == false)
        {
            ADVManager.BoolDic["StoryManager"] = false;
        }
        NBPTMainSystem.scenarioStart = null;

        // Runs after the flag is guaranteed to exist, since GetScenarioList reads
        // BoolDic["StoryManager"] and may restore the preview backups.
        GetScenarioList();
    }

    // Update is called once per frame
    void Update()
    {
        // Rebuilds the management id from the raw field text each frame in the format
        // PushProcessing stores: stage "3" and storyNo "12" show "1_3_12", and a blank story
        // number shows "1_3". Push parses the numbers first, so stage "03" is shown as "1_03" but
        // stored as "1_3_...".
        text_Managementid.text = "1";
        if (inputfield_stage.text != string.Empty)
        {
            text_Managementid.text += "_" + inputfield_stage.text;
        }
        if (inputfield_storyNo.text != string.Empty)
        {
            text_Managementid.text += "_" + inputfield_storyNo.text;
        }
    }

    /// <summary>
    /// Copies every static_data field into the form, int fields through ToString, then clears
    /// static_data so the hand-over is used only once.
    /// </summary>
    void InitStoryManager()
    {
        text_id.text = static_data.id;
        text_Managementid.text = static_data.management_id;

        inputfield_title.text = static_data.title;

        inputfield_stage.text = static_data.stage.ToString();
        inputfield_storyNo.text = static_data.storyNo.ToString();

        inputfield_arasuzi01.text = static_data.arasuzi01;
        inputfield_arasuzi02.text = static_data.arasuzi02;

        inputfield_honbun01.text = static_data.honbun01;
        inputfield_honbun01Select01.text = static_data.honbun01Select01;
        inputfield_honbun01Select01_SelectText.text = static_data.honbun01Select01_SelectText;
        inputfield_honbun01Select01_Trust.text = static_data.honbun01Select01_Trust.ToString();
        inputfield_honbun01Select02.text = static_data.honbun01Select02;
        inputfield_honbun01Select02_SelectText.text = static_data.honbun01Select02_SelectText;
        inputfield_honbun01Select02_Trust.text = static_data.honbun01Select02_Trust.ToString();
        inputfield_honbun01Select03.text = static_data.honbun01Select03;
        inputfield_honbun01Select03_SelectText.text = static_data.honbun01Select03_SelectText;
        inputfield_honbun01Select03_Trust.text = static_data.honbun01Select03_Trust.ToString();

        inputfield_honbun02.text = static_data.honbun02;
        inputfield_honbun02Select01.text = static_data.honbun02Select01;
        inputfield_honbun02Select01_SelectText.text = static_data.honbun02Select01_SelectText;
        inputfield_honbun02Select01_Trust.text = static_data.honbun02Select01_Trust.ToString();
        inputfield_honbun02Select02.text = static_data.honbun02Select02;
        inputfield_honbun02Select02_SelectText.text = static_data.honbun02Select02_SelectText;
        inputfield_honbun02Select02_Trust.text = static_data.honbun02Select02_Trust.ToString();
        inputfield_honbun02Select03.text = static_data.honbun02Select03;
        inputfield_honbun02Select03_SelectText.text = static_data.honbun02Select03_SelectText;
        inputfield_honbun02Select03_Trust.text = static_data.honbun02Select03_Trust.ToString();

        inputfield_gouryu.text = static_data.gouryu;

        dropdown_ticket.value = static_data.ticket;
        dropdown_honbun01Select.value = static_data.honbun01Select;
        dropdown_honbun02Select.value = static_data.honbun02Select;

        static_data = null;
    }

    /// <summary>
    /// Posts a fixed file name, turns the returned bytes into tex, and shows it as the sprite of
    /// inputfield_honbun01's Image at the image's own size.
    /// </summary>
    IEnumerator TestGetImage()
    {
        if (isProcessing)
        {
            yield break;
        }
        isProcessing = true;
        WWWForm form = new WWWForm();
        form.AddField("filename", "test.png");

        UnityWebRequest request = UnityWebRequest.Post(
                "http://scenario-host.example/sharefile/Test/php/GetImageData.php",
                form
            );
        {
            yield return request.Send();

            Debug.Log(request.downloadHandler.text.Length);

            // The 4 bytes from offset 16 and the next 4 are read as big-endian integers for width
            // and height: bytes 00 00 05 00 give 5*256 + 0 = 1280.
            if (request.downloadHandler.data != null)
            {
                int offset = 16;
                int width = 0;
                for (int count = 0; count < 4; ++count)
                    width = width * (0x100) + (int)(request.downloadHandler.data[offset++]);
                int height = 0;
                for (int count = 0; count < 4; ++count)
                    height = height * (0x100) + (int)(request.downloadHandler.data[offset++]);
                tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
                tex.LoadImage(request.downloadHandler.data);
            }
        }
        // Runs even when no data came back; SpriteFromTexture2D returns null when tex is unset.
        inputfield_honbun01.GetComponent<Image>().sprite = SpriteFromTexture2D(tex);
        inputfield_honbun01.GetComponent<Image>().SetNativeSize();
    }

    /// <summary>
    /// UI entry point; the work runs as a coroutine because it waits on one or two web requests.
    /// </summary>
    public void PushStoryText()
    {
        StartCoroutine(PushProcessing());
    }

    /// <summary>
    /// UI entry point for the PNG upload coroutine.
    /// </summary>
    public void PushImageData()
    {
        StartCoroutine(PushImageDataProcessing());
    }

    /// <summary>
    /// Encodes tex to PNG and posts it in multipart field "file" under the name test.png; the
    /// response is only logged.
    /// </summary>
    IEnumerator PushImageDataProcessing()
    {
        if (isProcessing)
        {
            yield break;
        }
        // Checked before isProcessing is set, so a missing texture leaves the guard free.
        if (tex == null)
        {
            yield break;
        }
        isProcessing = true;
        string fileName = "test.png";

        byte[] pngData = tex.EncodeToPNG();

        WWWForm form = new WWWForm();
        form.AddBinaryData("file", pngData, fileName, "image/png");

        UnityWebRequest request = UnityWebRequest.Post(
                "http://scenario-host.example/sharefile/Test/php/UpLoadPNG.php",
                form
            );
        {
            yield return request.Send();

            if (request.isHttpError)
            {
                Debug.Log(request.error);
            }
            else
            {
                Debug.Log(request.responseCode);
                Debug.Log(request.downloadHandler.text);
            }
        }
        // Reached after both the error and the success branch, so the guard is cleared either way.
        isProcessing = false;
    }

    /// <summary>
    /// Builds a StoryData from the form, uploads it as a JSON file, then returns to the StoryList
    /// scene. With no id shown it first asks the server for one and uses the response body verbatim
    /// as the id. An HTTP error on either request is logged, clears isProcessing and keeps this
    /// screen open.
    /// </summary>
    IEnumerator PushProcessing()
    {
        if (isProcessing)
        {
            yield break;
        }
        isProcessing = true;

        StoryData sd = new StoryData();

        UnityWebRequest request;
        if (text_id.text == string.Empty) // when sd.id is equal to string.Empty, new id picks up from the Server.
        {
            request = UnityWebRequest.Get("http://scenario-host.example/sharefile/Test/php/NewScenarioDataRegistrationCount.php");
            {
                yield return request.Send();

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
                    sd.id = request.downloadHandler.text;
                }
            }
        }
        else
        {
            sd.id = text_id.text;
        }

        // The name is fixed from the id alone before any field is read, e.g.
        // "ScenarioDataRegistration_7.json".
        string fileName = "ScenarioDataRegistration_" + sd.id +".json";

        sd.title = inputfield_title.text;

        int tmp_int;
        // TryParse sets tmp_int to 0 when parsing fails, so blank or non-numeric stage, story
        // number and trust fields are stored as 0 instead of stopping the push. tmp_int is reused
        // for each field.
        int.TryParse(inputfield_stage.text, out tmp_int);
        sd.stage = tmp_int;
        int.TryParse(inputfield_storyNo.text, out tmp_int);
        sd.storyNo = tmp_int;
        sd.ticket = dropdown_ticket.value;

        sd.arasuzi01 = inputfield_arasuzi01.text;
        sd.arasuzi02 = inputfield_arasuzi02.text;

        sd.honbun01 = inputfield_honbun01.text;
        sd.honbun01Select = dropdown_honbun01Select.value;
        sd.honbun01Select01 = inputfield_honbun01Select01.text;
        sd.honbun01Select01_SelectText = inputfield_honbun01Select01_SelectText.text;
        int.TryParse(inputfield_honbun01Select01_Trust.text, out tmp_int);
        sd.honbun01Select01_Trust = tmp_int;
        sd.honbun01Select02 = inputfield_honbun01Select02.text;
        sd.honbun01Select02_SelectText = inputfield_honbun01Select02_SelectText.text;
        int.TryParse(inputfield_honbun01Select02_Trust.text, out tmp_int);
        sd.honbun01Select02_Trust = tmp_int;
        sd.honbun01Select03 = inputfield_honbun01Select03.text;
        sd.honbun01Select03_SelectText = inputfield_honbun01Select03_SelectText.text;
        int.TryParse(inputfield_honbun01Select03_Trust.text, out tmp_int);
        sd.honbun01Select03_Trust = tmp_int;

        sd.honbun02 = inputfield_honbun02.text;
        sd.honbun02Select = dropdown_honbun02Select.value;
        sd.honbun02Select01 = inputfield_honbun02Select01.text;
        sd.honbun02Select01_SelectText = inputfield_honbun02Select01_SelectText.text;
        int.TryParse(inputfield_honbun02Select01_Trust.text, out tmp_int);
        sd.honbun02Select01_Trust = tmp_int;
        sd.honbun02Select02 = inputfield_honbun02Select02.text;
        sd.honbun02Select02_SelectText = inputfield_honbun02Select02_SelectText.text;
        int.TryParse(inputfield_honbun02Select02_Trust.text, out tmp_int);
        sd.honbun02Select02_Trust = tmp_int;
        sd.honbun02Select03 = inputfield_honbun02Select03.text;
        sd.honbun02Select03_SelectText = inputfield_honbun02Select03_SelectText.text;
        int.TryParse(inputfield_honbun02Select03_Trust.text, out tmp_int);
        sd.honbun02Select03_Trust = tmp_int;

        sd.gouryu = inputfield_gouryu.text;

        // Formatの補正
        sd.management_id = "1" + "_" + sd.stage.ToString() + "_" + sd.storyNo.ToString();

        // json書き出し
        var jsonString = JsonMapper.ToJson(sd);
        Debug.Log(Regex.Unescape(jsonString));

        // The JSON goes up as UTF-8 bytes in multipart field "file" under the id-based name, with
        // the content type string given here.
        byte[] txt = System.Text.Encoding.UTF8.GetBytes(jsonString);
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", txt, fileName, "scenario/json");

        request = UnityWebRequest.Post(
                "http://scenario-host.example/sharefile/Test/php/upload.php",
                form
            );
        // Only the upload's HTTP result decides whether the scene changes; on success isProcessing
        // is cleared before StoryList loads.
        yield return request.Send();
        {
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
            SceneManager.LoadScene("StoryList");
        }
    }

    /// <summary>
    /// Fetches the server's JSON array of scenario paths and rebuilds the dropdown and
    /// ADVManager.ScenarioID from it. It loops until the request reports done, so it returns with
    /// the list already in place; GetScenarioListCoroutine does the same work by yielding instead.
    /// </summary>
    public void GetScenarioList()
    {
        UnityWebRequest request = UnityWebRequest.Get("http://scenario-host.example/sharefile/Test/php/GetScenarioList.php");
        request.Send();
        while (!request.isDone)
        {

        }

        // Expects a JSON array of strings; entries may be paths, and only their file names are
        // used.
        string[] strArray = JsonMapper.ToObject<string[]>(request.downloadHandler.text);

        dropdown.options.Clear();

        ADVManager.ScenarioID.Clear();

        // A blank first option keeps index 0 meaning no file, so server entry i sits at dropdown
        // index i + 1 while ScenarioID stores i.
        dropdown.options.Add(new Dropdown.OptionData { text = string.Empty });
        if(ADVManager.ScenarioID.Count == 0)
        {
            for (int i = 0; i < strArray.Length; i++)
            {
                dropdown.options.Add(new Dropdown.OptionData { text = System.IO.Path.GetFileName(strArray[i]) });
                // Keys drop the extension: "dir/story1.json" shows as "story1.json" in the
                // dropdown and maps "story1" to its 0-based list position.
                ADVManager.ScenarioID.Add(System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(strArray[i])), i);
            }
        }
        else
        {
            for (int i = 0; i < strArray.Length; i++)
            {
                dropdown.options.Add(new Dropdown.OptionData { text = System.IO.Path.GetFileName(strArray[i]) });
            }
        }
        // After a preview with no file selected, this clears the scenario name and drops the
        // "Tmp_Scenario" id PreView added. GetScenarioData then refills the form from the backups
        // and clears the flag. With a non-zero dropdownValue nothing is restored here.
        if(dropdownValue == 0 && ADVManager.BoolDic["StoryManager"])
        {
            ADVManager.scenario = string.Empty;
            ADVManager.ScenarioID.Remove("Tmp_Scenario");
            GetScenarioData();
        }

        // The saved position is applied after the options are rebuilt, so it indexes the new list.
        dropdown.RefreshShownValue();
        dropdown.value = dropdownValue;
    }

    /// <summary>
    /// Same rebuild as GetScenarioList, but it yields on the request so frames keep running while
    /// it loads.
    /// </summary>
    public IEnumerator GetScenarioListCoroutine()
    {
        UnityWebRequest request = UnityWebRequest.Get("http://scenario-host.example/sharefile/Test/php/GetScenarioList.php");
        {
            yield return request.Send();

            string[] strArray = JsonMapper.ToObject<string[]>(request.downloadHandler.text);

            dropdown.options.Clear();

            ADVManager.ScenarioID.Clear();

            dropdown.options.Add(new Dropdown.OptionData {text = string.Empty});
            if (ADVManager.ScenarioID.Count == 0)
            {
                for (int i = 0; i < strArray.Length; i++)
                {
                    dropdown.options.Add(new Dropdown.OptionData {text = System.IO.Path.GetFileName(strArray[i])});
                    ADVManager.ScenarioID.Add(
                        System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(strArray[i])), i);
                }
            }
            else
            {
                for (int i = 0; i < strArray.Length; i++)
                {
                    dropdown.options.Add(new Dropdown.OptionData {text = System.IO.Path.GetFileName(strArray[i])});
                }
            }

            if (dropdownValue == 0 && ADVManager.BoolDic["StoryManager"])
            {
                ADVManager.scenario = string.Empty;
                ADVManager.ScenarioID.Remove("Tmp_Scenario");
                GetScenarioData();
            }

            dropdown.RefreshShownValue();
            dropdown.value = dropdownValue;
        }
    }

    /// <summary>
    /// Fills the form either from the server file named by the dropdown caption or, right after a
    /// preview, from the static backups, then scrolls inputfield_honbun01. Like GetScenarioList, it
    /// loops until the request is done.
    /// </summary>
    public void GetScenarioData()
    {
        // A blank caption means the empty first option; nothing happens unless a preview backup is
        // waiting.
        if (dropdown.captionText.text == string.Empty && ADVManager.BoolDic["StoryManager"] == false)
        {
            return;
        }

        if(ADVManager.BoolDic["StoryManager"] == false)  //    If "PreView" is clicked, skip loading.
        {
            WWWForm form = new WWWForm();
            // Only the file-name part of the caption is sent, as a form field.
            form.AddField("filename", System.IO.Path.GetFileName(dropdown.captionText.text));

            UnityWebRequest request = UnityWebRequest.Post(
                "http://scenario-host.example/sharefile/Test/php/GetScenarioData.php", form);
            request.Send();

            while (!request.isDone)
            {
            }

            StoryData sd = JsonMapper.ToObject<StoryData>(request.downloadHandler.text);
            // If the parse yields null, the form keeps its current contents.
            if (sd != null)
            {
                inputfield_title.text = sd.title;
                inputfield_stage.text = sd.stage.ToString();
                inputfield_storyNo.text = sd.storyNo.ToString();
                inputfield_arasuzi01.text = sd.arasuzi01;
                inputfield_arasuzi02.text = sd.arasuzi02;
                inputfield_honbun01.text = sd.honbun01;
                inputfield_honbun01Select01.text = sd.honbun01Select01;
                inputfield_honbun01Select01_SelectText.text = sd.honbun01Select01_SelectText;
                inputfield_honbun01Select01_Trust.text = sd.honbun01Select01_Trust.ToString();
                inputfield_honbun01Select02.text = sd.honbun01Select02;
                inputfield_honbun01Select02_SelectText.text = sd.honbun01Select02_SelectText;
                inputfield_honbun01Select02_Trust.text = sd.honbun01Select02_Trust.ToString();
                inputfield_honbun01Select03.text = sd.honbun01Select03;
                inputfield_honbun01Select03_SelectText.text = sd.honbun01Select03_SelectText;
                inputfield_honbun01Select03_Trust.text = sd.honbun01Select03_Trust.ToString();
                inputfield_honbun02.text = sd.honbun02;
                inputfield_honbun02Select01.text = sd.honbun02Select01;
                inputfield_honbun02Select01_SelectText.text = sd.honbun02Select01_SelectText;
                inputfield_honbun02Select01_Trust.text = sd.honbun02Select01_Trust.ToString();
                inputfield_honbun02Select02.text = sd.honbun02Select02;
                inputfield_honbun02Select02_SelectText.text = sd.honbun02Select02_SelectText;
                inputfield_honbun02Select02_Trust.text = sd.honbun02Select02_Trust.ToString();
                inputfield_honbun02Select03.text = sd.honbun02Select03;
                inputfield_honbun02Select03_SelectText.text = sd.honbun02Select03_SelectText;
                inputfield_honbun02Select03_Trust.text = sd.honbun02Select03_Trust.ToString();
                inputfield_gouryu.text = sd.gouryu;

                dropdown_ticket.value = sd.ticket;

                dropdown_honbun01Select.value = sd.honbun01Select;
                dropdown_honbun02Select.value = sd.honbun02Select;
            }
        }

        // The two branches never both run: the flag is read before this one and cleared only at
        // its end. Clearing it makes the next call load from the server again.
        if (ADVManager.BoolDic["StoryManager"])
        {
            inputfield_title.text = bak_inputfield_title;
            inputfield_stage.text = bak_inputfield_stage;
            inputfield_storyNo.text = bak_inputfield_storyNo;
            inputfield_arasuzi01.text = bak_inputfield_arasuzi01;
            inputfield_arasuzi02.text = bak_inputfield_arasuzi02;
            inputfield_honbun01.text = bak_inputfield_honbun01;
            // Select dropdowns come back as positions, with the ticket dropdown last.
            dropdown_honbun01Select.value = bak_dropdown_honbun01Select;
            inputfield_honbun01Select01.text = bak_inputfield_honbun01Select01;
            inputfield_honbun01Select01_SelectText.text = bak_inputfield_honbun01Select01_SelectText;
            inputfield_honbun01Select01_Trust.text = bak_inputfield_honbun01Select01_Trust;
            inputfield_honbun01Select02.text = bak_inputfield_honbun01Select02;
            inputfield_honbun01Select02_SelectText.text = bak_inputfield_honbun01Select02_SelectText;
            inputfield_honbun01Select02_Trust.text = bak_inputfield_honbun01Select02_Trust;
            inputfield_honbun01Select03.text = bak_inputfield_honbun01Select03;
            inputfield_honbun01Select03_SelectText.text = bak_inputfield_honbun01Select03_SelectText;
            inputfield_honbun01Select03_Trust.text = bak_inputfield_honbun01Select03_Trust;
            inputfield_honbun02.text = bak_inputfield_honbun02;
            dropdown_honbun02Select.value = bak_dropdown_honbun02Select;
            inputfield_honbun02Select01.text = bak_inputfield_honbun02Select01;
            inputfield_honbun02Select01_SelectText.text = bak_inputfield_honbun02Select01_SelectText;
            inputfield_honbun02Select01_Trust.text = bak_inputfield_honbun02Select01_Trust;
            inputfield_honbun02Select02.text = bak_inputfield_honbun02Select02;
            inputfield_honbun02Select02_SelectText.text = bak_inputfield_honbun02Select02_SelectText;
            inputfield_honbun02Select02_Trust.text = bak_inputfield_honbun02Select02_Trust;
            inputfield_honbun02Select03.text = bak_inputfield_honbun02Select03;
            inputfield_honbun02Select03_SelectText.text = bak_inputfield_honbun02Select03_SelectText;
            inputfield_honbun02Select03_Trust.text = bak_inputfield_honbun02Select03_Trust;
            inputfield_gouryu.text = bak_inputfield_gouryu;

            dropdown_ticket.value = bak_dropdown_ticket;

            ADVManager.BoolDic["StoryManager"] = false;  //     Finish only jump from "PreView". Preview = false
        }

        // Runs on every path past the early return, including a null parse.
        inputfield_honbun01.SetScrollBarValue(1.0f);
        inputfield_honbun01.ScrollListUpdate();
    }

    /// <summary>
    /// Coroutine form of GetScenarioData with the same two branches; it yields on the request
    /// instead of looping.
    /// </summary>
    public IEnumerator GetScenarioDataCoroutine()
    {
        if (dropdown.captionText.text == string.Empty && ADVManager.BoolDic["StoryManager"] == false)
        {
            yield break;
        }

        if (ADVManager.BoolDic["StoryManager"] == false)  //    If "PreView" is clicked, skip loading.
        {
            WWWForm form = new WWWForm();
            form.AddField("filename", System.IO.Path.GetFileName(dropdown.captionText.text));

            UnityWebRequest request = UnityWebRequest.Post(
                "http://scenario-host.example/sharefile/Test/php/GetScenarioData.php", form);
            yield return request
                .Send();

                StoryData sd = JsonMapper.ToObject<StoryData>(request.downloadHandler.text);
            if (sd != null)
            {
                inputfield_title.text = sd.title;
                inputfield_stage.text = sd.stage.ToString();
                inputfield_storyNo.text = sd.storyNo.ToString();
                inputfield_arasuzi01.text = sd.arasuzi01;
                inputfield_arasuzi02.text = sd.arasuzi02;
                inputfield_honbun01.text = sd.honbun01;
                inputfield_honbun01Select01.text = sd.honbun01Select01;
                inputfield_honbun01Select01_SelectText.text = sd.honbun01Select01_SelectText;
                inputfield_honbun01Select01_Trust.text = sd.honbun01Select01_Trust.ToString();
                inputfield_honbun01Select02.text = sd.honbun01Select02;
                inputfield_honbun01Select02_SelectText.text = sd.honbun01Select02_SelectText;
                inputfield_honbun01Select02_Trust.text = sd.honbun01Select02_Trust.ToString();
                inputfield_honbun01Select03.text = sd.honbun01Select03;
                inputfield_honbun01Select03_SelectText.text = sd.honbun01Select03_SelectText;
                inputfield_honbun01Select03_Trust.text = sd.honbun01Select03_Trust.ToString();
                inputfield_honbun02.text = sd.honbun02;
                inputfield_honbun02Select01.text = sd.honbun02Select01;
                inputfield_honbun02Select01_SelectText.text = sd.honbun02Select01_SelectText;
                inputfield_honbun02Select01_Trust.text = sd.honbun02Select01_Trust.ToString();
                inputfield_honbun02Select02.text = sd.honbun02Select02;
                inputfield_honbun02Select02_SelectText.text = sd.honbun02Select02_SelectText;
                inputfield_honbun02Select02_Trust.text = sd.honbun02Select02_Trust.ToString();
                inputfield_honbun02Select03.text = sd.honbun02Select03;
                inputfield_honbun02Select03_SelectText.text = sd.honbun02Select03_SelectText;
                inputfield_honbun02Select03_Trust.text = sd.honbun02Select03_Trust.ToString();
                inputfield_gouryu.text = sd.gouryu;

                dropdown_ticket.value = sd.ticket;

                dropdown_honbun01Select.value = sd.honbun01Select;
                dropdown_honbun02Select.value = sd.honbun02Select;
            }
        }

        if (ADVManager.BoolDic["StoryManager"])
        {
            inputfield_title.text = bak_inputfield_title;
            inputfield_stage.text = bak_inputfield_stage;
            inputfield_storyNo.text = bak_inputfield_storyNo;
            inputfield_arasuzi01.text = bak_inputfield_arasuzi01;
            inputfield_arasuzi02.text = bak_inputfield_arasuzi02;
            inputfield_honbun01.text = bak_inputfield_honbun01;
            dropdown_honbun01Select.value = bak_dropdown_honbun01Select;
            inputfield_honbun01Select01.text = bak_inputfield_honbun01Select01;
            inputfield_honbun01Select01_SelectText.text = bak_inputfield_honbun01Select01_SelectText;
            inputfield_honbun01Select01_Trust.text = bak_inputfield_honbun01Select01_Trust;
            inputfield_honbun01Select02.text = bak_inputfield_honbun01Select02;
            inputfield_honbun01Select02_SelectText.text = bak_inputfield_honbun01Select02_SelectText;
            inputfield_honbun01Select02_Trust.text = bak_inputfield_honbun01Select02_Trust;
            inputfield_honbun01Select03.text = bak_inputfield_honbun01Select03;
            inputfield_honbun01Select03_SelectText.text = bak_inputfield_honbun01Select03_SelectText;
            inputfield_honbun01Select03_Trust.text = bak_inputfield_honbun01Select03_Trust;
            inputfield_honbun02.text = bak_inputfield_honbun02;
            dropdown_honbun02Select.value = bak_dropdown_honbun02Select;
            inputfield_honbun02Select01.text = bak_inputfield_honbun02Select01;
            inputfield_honbun02Select01_SelectText.text = bak_inputfield_honbun02Select01_SelectText;
            inputfield_honbun02Select01_Trust.text = bak_inputfield_honbun02Select01_Trust;
            inputfield_honbun02Select02.text = bak_inputfield_honbun02Select02;
            inputfield_honbun02Select02_SelectText.text = bak_inputfield_honbun02Select02_SelectText;
            inputfield_honbun02Select02_Trust.text = bak_inputfield_honbun02Select02_Trust;
            inputfield_honbun02Select03.text = bak_inputfield_honbun02Select03;
            inputfield_honbun02Select03_SelectText.text = bak_inputfield_honbun02Select03_SelectText;
            inputfield_honbun02Select03_Trust.text = bak_inputfield_honbun02Select03_Trust;
            inputfield_gouryu.text = bak_inputfield_gouryu;

            dropdown_ticket.value = bak_dropdown_ticket;

            ADVManager.BoolDic["StoryManager"] = false; //     Finish only jump from "PreView". Preview = false
        }

        inputfield_honbun01.SetScrollBarValue(1.0f);
        inputfield_honbun01.ScrollListUpdate();
    }

    /// <summary>
    /// Backs up the form into statics, turns the fields into a labelled script in scenarioText,
    /// points ADVManager.scenario at the selected file or "Tmp_Scenario", sets the preview flags
    /// and starts loading Main.
    /// </summary>
    public void PreView()
    {
        // すべての入力をbakに記録しておく(Record all inputs in bak.)
        bak_inputfield_title = inputfield_title.text;
        bak_inputfield_stage = inputfield_stage.text;
        bak_inputfield_storyNo = inputfield_storyNo.text;
        bak_inputfield_arasuzi01 = inputfield_arasuzi01.text;
        bak_inputfield_arasuzi02 = inputfield_arasuzi02.text;
        bak_inputfield_honbun01 = inputfield_honbun01.text;
        bak_dropdown_honbun01Select = dropdown_honbun01Select.value;
        bak_inputfield_honbun01Select01 = inputfield_honbun01Select01.text;
        bak_inputfield_honbun01Select01_SelectText = inputfield_honbun01Select01_SelectText.text;
        bak_inputfield_honbun01Select01_Trust = inputfield_honbun01Select01_Trust.text;
        bak_inputfield_honbun01Select02 = inputfield_honbun01Select02.text;
        bak_inputfield_honbun01Select02_SelectText = inputfield_honbun01Select02_SelectText.text;
        bak_inputfield_honbun01Select02_Trust = inputfield_honbun01Select02_Trust.text;
        bak_inputfield_honbun01Select03 = inputfield_honbun01Select03.text;
        bak_inputfield_honbun01Select03_SelectText = inputfield_honbun01Select03_SelectText.text;
        bak_inputfield_honbun01Select03_Trust = inputfield_honbun01Select03_Trust.text;
        bak_inputfield_honbun02 = inputfield_honbun02.text;
        bak_dropdown_honbun02Select = dropdown_honbun02Select.value;
        bak_inputfield_honbun02Select01 = inputfield_honbun02Select01.text;
        bak_inputfield_honbun02Select01_SelectText = inputfield_honbun02Select01_SelectText.text;
        bak_inputfield_honbun02Select01_Trust = inputfield_honbun02Select01_Trust.text;
        bak_inputfield_honbun02Select02 = inputfield_honbun02Select02.text;
        bak_inputfield_honbun02Select02_SelectText = inputfield_honbun02Select02_SelectText.text;
        bak_inputfield_honbun02Select02_Trust = inputfield_honbun02Select02_Trust.text;
        bak_inputfield_honbun02Select03 = inputfield_honbun02Select03.text;
        bak_inputfield_honbun02Select03_SelectText = inputfield_honbun02Select03_SelectText.text;
        bak_inputfield_honbun02Select03_Trust = inputfield_honbun02Select03_Trust.text;
        bak_inputfield_gouryu = inputfield_gouryu.text;

        bak_dropdown_ticket = dropdown_ticket.value;

        // Saved so GetScenarioList can put the dropdown back and, when it is 0, trigger the
        // restore.
        dropdownValue = dropdown.value;

        // scenarioTextを作る
        scenarioText = "*honbun01|" + "\n";
        // Labels end in "|". With body "A", choices on, and only the second choice filled with
        // body "B" and label "Go", this section becomes "*honbun01|\nA\n[seladd text=\"Go\"
        // target=*select01_02]\n[select]\n*select01_02|\n\nB\n[next target=*honbun02]\n".
        scenarioText += inputfield_honbun01.text;
        // Choices are written only when the dropdown is at 1; any other position emits the body
        // text alone.
        if(dropdown_honbun01Select.value == 1)
        {
            // Inclusion depends on the body text; a blank SelectText still produces a seladd line.
            if (inputfield_honbun01Select01.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun01Select01_SelectText.text + "\" target=*select01_01]" + "\n";;
            }

            if (inputfield_honbun01Select02.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun01Select02_SelectText.text + "\" target=*select01_02]" + "\n";
            }

            if (inputfield_honbun01Select03.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun01Select03_SelectText.text + "\" target=*select01_03]" + "\n";
            }

            // Written whenever choices are on, even when all three bodies are empty.
            scenarioText += "[select]" + "\n";

            if (inputfield_honbun01Select01.text != string.Empty)
            {
                // Each branch ends with a jump to *honbun02, so every choice joins the second
                // section.
                scenarioText += "*select01_01|" + "\n" + "\n";
                scenarioText += inputfield_honbun01Select01.text + "\n";
                scenarioText += "[next target=*honbun02]" + "\n";
            }

            if (inputfield_honbun01Select02.text != string.Empty)
            {
                scenarioText += "*select01_02|" + "\n" + "\n";
                scenarioText += inputfield_honbun01Select02.text + "\n";
                scenarioText += "[next target=*honbun02]" + "\n";
            }

            if (inputfield_honbun01Select03.text != string.Empty)
            {
                scenarioText += "*select01_03|" + "\n" + "\n";
                scenarioText += inputfield_honbun01Select03.text + "\n";
                scenarioText += "[next target=*honbun02]" + "\n";
            }
        }
        

        // The second section mirrors the first with select02_ labels, and its branches jump to
        // *gouryu.
        scenarioText += "*honbun02|" + "\n";
        scenarioText += inputfield_honbun02.text;
        if(dropdown_honbun02Select.value == 1)
        {
            if (inputfield_honbun02Select01.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun02Select01_SelectText.text + "\" target=*select02_01]" + "\n";
            }

            if (inputfield_honbun02Select02.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun02Select02_SelectText.text + "\" target=*select02_02]" + "\n";
            }

            if (inputfield_honbun02Select03.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun02Select03_SelectText.text + "\" target=*select02_03]" + "\n";
            }

            scenarioText += "[select]" + "\n";

            if (inputfield_honbun02Select01.text != string.Empty)
            {
                scenarioText += "*select02_01|" + "\n" + "\n";
                scenarioText += inputfield_honbun02Select01.text + "\n";
                scenarioText += "[next target=*gouryu]" + "\n";
            }

            if (inputfield_honbun02Select02.text != string.Empty)
            {
                scenarioText += "*select02_02|" + "\n" + "\n";
                scenarioText += inputfield_honbun02Select02.text + "\n";
                scenarioText += "[next target=*gouryu]" + "\n";
            }

            if (inputfield_honbun02Select03.text != string.Empty)
            {
                scenarioText += "*select02_03|" + "\n" + "\n";
                scenarioText += inputfield_honbun02Select03.text + "\n";
                scenarioText += "[next target=*gouryu]" + "\n";
            }
        }

        // The final text follows its label with no trailing newline.
        scenarioText += "*gouryu|" + "\n";
        scenarioText += inputfield_gouryu.text;

        // ADVManager.scenario を更新する
        // ADVManager.ScenarioID とのつじつまを合わせる
        ADVManager.scenario = dropdown.captionText.text;
        // With no file selected the scenario is named "Tmp_Scenario" and given 9999 in ScenarioID;
        // GetScenarioList removes that key when it restores after a preview.
        if (ADVManager.scenario == null || ADVManager.scenario == string.Empty)
        {
            ADVManager.scenario = "Tmp_Scenario";

            ADVManager.ScenarioID[ADVManager.scenario] = 9999;
        }
        // All three flags are set before the load starts; StoryManager being true is what makes
        // GetScenarioList and GetScenarioData restore the backups when this scene loads again.
        ADVManager.BoolDic["isNormalPlay()"] = false;
        ADVManager.BoolDic["ScriptWork"] = false; // ADVManager.BoolDic["ScriptWork"]変数をfalse化
        ADVManager.BoolDic["StoryManager"] =
            true; //     Distinguish only jump from "PreView". "PreView" is clicked = true

        // The async load is not waited on, so the method returns at once.
        SceneManager.LoadSceneAsync("Main");
    }

    /// <summary>
    /// Same backup and scene switch as PreView(), but scenarioText is the given field's text
    /// verbatim: no labels, choices or other sections are added.
    /// </summary>
    public void PreView(InputFieldCustom inputfield)
    {
        // すべての入力をbakに記録しておく
        bak_inputfield_title = inputfield_title.text;
        bak_inputfield_stage = inputfield_stage.text;
        bak_inputfield_storyNo = inputfield_storyNo.text;
        bak_inputfield_arasuzi01 = inputfield_arasuzi01.text;
        bak_inputfield_arasuzi02 = inputfield_arasuzi02.text;
        bak_inputfield_honbun01 = inputfield_honbun01.text;
        bak_dropdown_honbun01Select = dropdown_honbun01Select.value;
        bak_inputfield_honbun01Select01 = inputfield_honbun01Select01.text;
        bak_inputfield_honbun01Select01_SelectText = inputfield_honbun01Select01_SelectText.text;
        bak_inputfield_honbun01Select01_Trust = inputfield_honbun01Select01_Trust.text;
        bak_inputfield_honbun01Select02 = inputfield_honbun01Select02.text;
        bak_inputfield_honbun01Select02_SelectText = inputfield_honbun01Select02_SelectText.text;
        bak_inputfield_honbun01Select02_Trust = inputfield_honbun01Select02_Trust.text;
        bak_inputfield_honbun01Select03 = inputfield_honbun01Select03.text;
        bak_inputfield_honbun01Select03_SelectText = inputfield_honbun01Select03_SelectText.text;
        bak_inputfield_honbun01Select03_Trust = inputfield_honbun01Select03_Trust.text;
        bak_inputfield_honbun02 = inputfield_honbun02.text;
        bak_dropdown_honbun02Select = dropdown_honbun02Select.value;
        bak_inputfield_honbun02Select01 = inputfield_honbun02Select01.text;
        bak_inputfield_honbun02Select01_SelectText = inputfield_honbun02Select01_SelectText.text;
        bak_inputfield_honbun02Select01_Trust = inputfield_honbun02Select01_Trust.text;
        bak_inputfield_honbun02Select02 = inputfield_honbun02Select02.text;
        bak_inputfield_honbun02Select02_SelectText = inputfield_honbun02Select02_SelectText.text;
        bak_inputfield_honbun02Select02_Trust = inputfield_honbun02Select02_Trust.text;
        bak_inputfield_honbun02Select03 = inputfield_honbun02Select03.text;
        bak_inputfield_honbun02Select03_SelectText = inputfield_honbun02Select03_SelectText.text;
        bak_inputfield_honbun02Select03_Trust = inputfield_honbun02Select03_Trust.text;
        bak_inputfield_gouryu = inputfield_gouryu.text;
        bak_dropdown_ticket = dropdown_ticket.value;
        dropdownValue = dropdown.value;

        // scenarioTextを作る
        scenarioText = inputfield.text;

        // ADVManager.scenario を更新する
        // ADVManager.ScenarioID とのつじつまを合わせる
        ADVManager.scenario = dropdown.captionText.text;
        if (ADVManager.scenario == null || ADVManager.scenario == string.Empty)
        {
            ADVManager.scenario = "Tmp_Scenario";

            ADVManager.ScenarioID[ADVManager.scenario] = 9999;
        }

        ADVManager.BoolDic["isNormalPlay()"] = false;
        ADVManager.BoolDic["ScriptWork"] = false; // ADVManager.BoolDic["ScriptWork"]変数をfalse化
        ADVManager.BoolDic["StoryManager"] =
            true; //     Distinguish only jump from "PreView". "PreView" is clicked = true

        // すぐにシーンをロードしたい
        SceneManager.LoadSceneAsync("Main");
    }

    /// <summary>
    /// Sprite を　Texture2D から作成。
    /// </summary>
    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite newSprite = null;

        // Unity's bool conversion makes a null or destroyed texture return null. The sprite covers
        // the whole texture, with its pivot at the bottom-left corner (Vector2.zero).
        if (texture)
        {
            newSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        return newSprite;
    }

    /// <summary>
    /// Sprite を　指定したパスの未圧縮png画像から作成。
    /// </summary>
    /// <param name="path">png file path</param>
    public Sprite SpriteFromFile(string path)
    {
        Sprite newSpirite = null;

            // Gives null when the file is missing, because Texture2DFromFile then returns null.
            Texture2D texture = Texture2DFromFile(path);

            if (texture)
            {
                newSpirite = SpriteFromTexture2D(texture);
            }
            texture = null;
        return newSpirite;
    }


    /// <summary>
    /// Adapt only Png.
    /// </summary>
    /// <param name="path">png file path</param>
    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D newTexture2D = null;
        // A missing path returns null without opening anything.
        if (File.Exists(path))
        {
            FileStream aFileStream = new FileStream(path, FileMode.Open, FileAccess.Read);

            BinaryReader aBinaryReader = new BinaryReader(aFileStream);
            // Reads the whole file in one call, with its length cast to int.
            byte[] aBytes = aBinaryReader.ReadBytes((int)aBinaryReader.BaseStream.Length);
            aBinaryReader.Close();
            aFileStream.Dispose();
            aFileStream = null;

            if (aBytes != null)
            {
                // Width and height are big-endian 4-byte integers at offsets 16–19 and 20–23:
                // bytes 00 00 02 D0 give 2*256 + 208 = 720.
                int offset = 16;
                int width = 0;
                for (int count = 0; count < 4; ++count)
                    width = width * (0x100) + (int)(aBytes[offset++]);
                int height = 0;
                for (int count = 0; count < 4; ++count)
                    height = height * (0x100) + (int)(aBytes[offset++]);
                newTexture2D = new Texture2D(width, height, TextureFormat.RGBA32, false);
                newTexture2D.LoadImage(aBytes);
            }
            aBytes = null;
        }
        return newTexture2D;
    }

    /// <summary>
    /// Shows or hides the parent object of each section's three choice fields to match that
    /// section's select dropdown: 0 hides, 1 shows, and other positions change nothing. The two
    /// sections are handled independently.
    /// </summary>
    public void HonbunSelectCheck()
    {
        switch (dropdown_honbun01Select.value)
        {
            case 0:
                inputfield_honbun01Select01.gameObject.transform.parent.gameObject.SetActive(false);
                inputfield_honbun01Select02.gameObject.transform.parent.gameObject.SetActive(false);
                inputfield_honbun01Select03.gameObject.transform.parent.gameObject.SetActive(false);
                break;
            case 1:
                inputfield_honbun01Select01.gameObject.transform.parent.gameObject.SetActive(true);
                inputfield_honbun01Select02.gameObject.transform.parent.gameObject.SetActive(true);
                inputfield_honbun01Select03.gameObject.transform.parent.gameObject.SetActive(true);
                break;
            default:
                break;
        }

        switch (dropdown_honbun02Select.value)
        {
            case 0:
                inputfield_honbun02Select01.gameObject.transform.parent.gameObject.SetActive(false);
                inputfield_honbun02Select02.gameObject.transform.parent.gameObject.SetActive(false);
                inputfield_honbun02Select03.gameObject.transform.parent.gameObject.SetActive(false);
                break;
            case 1:
                inputfield_honbun02Select01.gameObject.transform.parent.gameObject.SetActive(true);
                inputfield_honbun02Select02.gameObject.transform.parent.gameObject.SetActive(true);
                inputfield_honbun02Select03.gameObject.transform.parent.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Switches to the StoryList scene without saving or backing up the current fields.
    /// </summary>
    public void ReturnStoryList()
    {
        SceneManager.LoadScene("StoryList");
    }
}
