/*
 * Runs an editor screen for one branching event-route scenario. It fills Unity UI fields from a
 * handed-in record, from a file fetched from the server, or from a saved snapshot, and it saves
 * them back as JSON posted to the server. On start it applies any record left in static_data,
 * makes sure the shared return flag exists and fetches the file list into the top dropdown.
 * PreView copies every field into the static bak_ values, builds a script in scenarioText, sets
 * the return flag in ADVManager.BoolDic and loads Main. When this screen loads again,
 * GetScenarioData sees that flag, restores the snapshot and clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;


/// <summary>
/// Static members outlive scene loads, which is what lets the bak_ snapshot, dropdownValue and
/// scenarioText survive the trip to Main and back. Instance fields are wired in the Inspector and
/// belong to the object created with each load of this scene.
/// </summary>
public class CreateEventRoot_Scenario_Manager : MonoBehaviour
{
    [System.Serializable]
    public class EventRoot_ScenarioList {
        public List<EventRoot_ScenarioData> data = new List<EventRoot_ScenarioData> ();
    }

    /// <summary>
    /// One scenario record. LitJson maps public fields by name, so these field names are the JSON
    /// keys: renaming one changes which key is written and read. Each of the two body texts has a
    /// choice mode and up to three choices, and each choice has its own body text, button label and
    /// trust value. The choice branches lead into the shared closing text in gouryu.
    /// </summary>
    [System.Serializable]
    public class EventRoot_ScenarioData {
        /// <summary>
        /// Kept as a string because it is taken verbatim from the server reply or from text_id, and
        /// it becomes part of the upload file name.
        /// </summary>
        public string id;
        /// <summary>
        /// Built on save as "1_" + stage + "_" + storyNo, so stage 3 and storyNo 5 give "1_3_5".
        /// </summary>
        public string management_id;
        public string title;
        public string targetChara;
        /// <summary>
        /// Holds the option index of dropdown_ticket, not a number parsed from text.
        /// </summary>
        public int ticket;
        public int stage;
        public int storyNo;
        public string arasuzi01;
        public string honbun01;
        public string arasuzi02;
        public string honbun02;
        /// <summary>
        /// Dropdown index for the first body's choice mode. PreView emits choice markup only when
        /// it is 1, and HonbunSelectCheck shows the choice panels only for 1.
        /// </summary>
        public int honbun01Select;
        public string honbun01Select01;
        public string honbun01Select01_SelectText;
        /// <summary>
        /// Parsed with int.TryParse on save, so input that is not a number is stored as 0.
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
        public int needPoint;
        public List<SelectData> selectData01;
        public List<SelectData> selectData02;
    }

    [System.Serializable]
    public class SelectData {
        public string selectText;
        public int trust;
        public string text;
    }

    /// <summary>
    /// Record handed in before this scene loads. Start copies it into the fields once.
    /// InitEventRoot_Scenario_Manager then sets it back to null, so a later load of the scene
    /// starts from the file list instead.
    /// </summary>
    public static EventRoot_ScenarioData static_data = null;

    /// <summary>
    /// Script text built by PreView for the Main scene. It is rebuilt from scratch on every
    /// preview.
    /// </summary>
    public static string scenarioText;
    /// <summary>
    /// Top dropdown index saved by PreView and reapplied by GetScenarioList after the return, so
    /// the same file is selected again. Index 0 is the blank entry, and 0 is also the condition for
    /// the snapshot restore in GetScenarioList.
    /// </summary>
    public static int dropdownValue;
    /// <summary>
    /// Start of the snapshot that PreView takes and that GetScenarioData writes back when the
    /// return flag is set. Stage, story and trust values are kept as raw field text, so even text
    /// that is not a number comes back exactly as typed.
    /// </summary>
    public static string bak_inputfield_title;
    public static string bak_inputfield_stage;
    public static string bak_inputfield_storyNo;
    public static int bak_dropdown_ticket;
    public static string bak_inputfield_arasuzi01;
    public static string bak_inputfield_honbun01;
    public static string bak_inputfield_arasuzi02;
    public static string bak_inputfield_honbun02;
    public static int bak_dropdown_honbun01Select;
    public static string bak_inputfield_honbun01Select01;
    public static string bak_inputfield_honbun01Select01_SelectText;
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
    public static string bak_inputfield_needPoint;

    /// <summary>
    /// Shows the record id. When it is empty, PushProcessing asks the server for a new id before
    /// saving.
    /// </summary>
    [SerializeField] Text text_id;
    /// <summary>
    /// Rewritten every frame by Update from the stage and story fields.
    /// </summary>
    [SerializeField] Text text_Managementid;
    /// <summary>
    /// Scenario file picker filled by GetScenarioList, with a blank entry at index 0. Its caption
    /// text is the file name sent to the server and the name used for previews.
    /// </summary>
    [SerializeField] Dropdown dropdown;
    public InputField inputfield_title;
    public InputField inputfield_stage;
    public InputField inputfield_storyNo;
    /// <summary>
    /// Custom input fields hold the long texts. After data is loaded, GetScenarioData also sets the
    /// scroll position of honbun01.
    /// </summary>
    public InputFieldCustom inputfield_arasuzi01;
    public InputFieldCustom inputfield_honbun01;
    public InputFieldCustom inputfield_arasuzi02;
    public InputFieldCustom inputfield_honbun02;
    public InputFieldCustom inputfield_honbun01Select01;
    public InputField inputfield_honbun01Select01_SelectText;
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
    /// Index 0 hides and 1 shows the three choice panels of the first body; see HonbunSelectCheck.
    /// </summary>
    public Dropdown dropdown_honbun01Select;
    public Dropdown dropdown_honbun02Select;

    public InputField inputfield_needPoint;

    /// <summary>
    /// Stops a second save from starting while one is running. PushProcessing resets it on each
    /// path that leaves the coroutine.
    /// </summary>
    bool isProcessing = false;


    Texture2D tex;


    /// <summary>
    /// Sets a 1280 by 720 window, not fullscreen, before any Start runs.
    /// </summary>
    void Awake () {
        Screen.SetResolution (1280, 720, false);
    }


    // Use this for initialization
    void Start () {
        // Start first fills the fields from a handed-in record, then writes the return flag key,
        // then loads the file list. The key is written before GetScenarioList and GetScenarioData
        // read it with the plain indexer. TryGetValue yields false both for a missing key and for
        // a stored false, so only a stored true (the value PreView leaves behind) survives this
        // step.
        if (static_data != null) {
            InitEventRoot_Scenario_Manager ();
        }

        bool isGetValue = false;
        ADVManager.BoolDic.TryGetValue ("EventRoot_Scenario_Manager", out isGetValue);
        if (!isGetValue) {
            ADVManager.BoolDic ["EventRoot_Scenario_Manager"] = false;
        }
        NBPTMainSystem.scenarioStart = null;

        // Runs synchronously. By the time Start returns, the dropdown is filled, and on a return
        // from a preview with the blank entry selected, the snapshot is back in the fields.
        GetScenarioList ();
    }

    // Update is called once per frame
    void Update () {
        // Rebuilds the shown management id from raw field text each frame, so any value set by
        // InitEventRoot_Scenario_Manager is replaced on the next frame. Stage "3" and story "5"
        // show "1_3_5", and an empty stage shows "1_5". PushProcessing saves parsed numbers
        // instead, so in that second case it writes "1_0_5".
        text_Managementid.text = "1";
        if (inputfield_stage.text != string.Empty) {
            text_Managementid.text += "_" + inputfield_stage.text;
        }
        if (inputfield_storyNo.text != string.Empty) {
            text_Managementid.text += "_" + inputfield_storyNo.text;
        }
    }


    /// <summary>
    /// Copies the handed-in record into the UI. Numbers are shown through ToString, and the three
    /// dropdown indexes are set after the texts. Clearing static_data at the end makes the hand-off
    /// happen only once.
    /// </summary>
    void InitEventRoot_Scenario_Manager () {
        text_id.text = static_data.id;
        text_Managementid.text = static_data.management_id;
        inputfield_title.text = static_data.title;
        inputfield_stage.text = static_data.stage.ToString ();
        inputfield_storyNo.text = static_data.storyNo.ToString ();
        inputfield_arasuzi01.text = static_data.arasuzi01;
        inputfield_arasuzi02.text = static_data.arasuzi02;
        inputfield_honbun01.text = static_data.honbun01;
        inputfield_honbun01Select01.text = static_data.honbun01Select01;
        inputfield_honbun01Select01_SelectText.text = static_data.honbun01Select01_SelectText;
        inputfield_honbun01Select01_Trust.text = static_data.honbun01Select01_Trust.ToString ();
        inputfield_honbun01Select02.text = static_data.honbun01Select02;
        inputfield_honbun01Select02_SelectText.text = static_data.honbun01Select02_SelectText;
        inputfield_honbun01Select02_Trust.text = static_data.honbun01Select02_Trust.ToString ();
        inputfield_honbun01Select03.text = static_data.honbun01Select03;
        inputfield_honbun01Select03_SelectText.text = static_data.honbun01Select03_SelectText;
        inputfield_honbun01Select03_Trust.text = static_data.honbun01Select03_Trust.ToString ();
        inputfield_honbun02.text = static_data.honbun02;
        inputfield_honbun02Select01.text = static_data.honbun02Select01;
        inputfield_honbun02Select01_SelectText.text = static_data.honbun02Select01_SelectText;
        inputfield_honbun02Select01_Trust.text = static_data.honbun02Select01_Trust.ToString ();
        inputfield_honbun02Select02.text = static_data.honbun02Select02;
        inputfield_honbun02Select02_SelectText.text = static_data.honbun02Select02_SelectText;
        inputfield_honbun02Select02_Trust.text = static_data.honbun02Select02_Trust.ToString ();
        inputfield_honbun02Select03.text = static_data.honbun02Select03;
        inputfield_honbun02Select03_SelectText.text = static_data.honbun02Select03_SelectText;
        inputfield_honbun02Select03_Trust.text = static_data.honbun02Select03_Trust.ToString ();
        inputfield_gouryu.text = static_data.gouryu;
        dropdown_ticket.value = static_data.ticket;
        dropdown_honbun01Select.value = static_data.honbun01Select;
        dropdown_honbun02Select.value = static_data.honbun02Select;
        static_data = null;
    }


    // シーンをプッシュ
    public void PushStoryText () {
        // UI entry point for saving. The work runs as a coroutine, so the two web requests are
        // awaited across frames.
        StartCoroutine (PushProcessing ());
    }

    // シーンをプッシュ
    IEnumerator PushProcessing () {
        // Saves the edited record in this order: resolve the id, copy every field into a fresh
        // record, serialize it with LitJson, post it as a file, then return to the list scene. The
        // guard drops a call that arrives while a save is running. isProcessing must be reset on
        // every path out, as the error branches below do, or later saves are ignored until the
        // scene reloads.
        if (isProcessing) {
            yield break;
        }
        isProcessing = true;

        // A fresh record, so fields not copied below, such as needPoint and the two select lists,
        // keep their default values in the upload.
        var sd = new EventRoot_ScenarioData ();



        // id 取得
        UnityWebRequest request;
        // No id shown means a new record. The server is asked for an id, and the whole reply body
        // becomes the id and, through it, part of the file name.
        if (text_id.text == string.Empty) {
            request = UnityWebRequest.Get ("http://scenario-server.example/sharefile/Test/php/NewEventRoute_Scenario_RegistrationCount.php");
            yield return request.Send ();

            // On an HTTP error status the save stops and the flag is reset so another attempt can
            // start.
            if (request.isHttpError) {
                Debug.Log (request.error);
                isProcessing = false;
                yield break;
            }
            Debug.Log (request.responseCode);
            Debug.Log (request.downloadHandler.text);

            sd.id = request.downloadHandler.text;
        } else {
            // An existing id keeps the same upload file name as before.
            sd.id = text_id.text;
        }
        // For id "12" this gives "EventRoute_Scenario_Registration_12.json".
        string fileName = "EventRoute_Scenario_Registration_" + sd.id + ".json";





        sd.title = inputfield_title.text;

        int tmp_int;
        // TryParse sets tmp_int to 0 on failure, so reusing one variable cannot carry a previous
        // field's number over. An empty or non-numeric stage is saved as 0.
        int.TryParse (inputfield_stage.text, out tmp_int);
        sd.stage = tmp_int;

        int.TryParse (inputfield_storyNo.text, out tmp_int);
        sd.storyNo = tmp_int;

        // Dropdowns are stored as option indexes, the same way the fields are restored on load.
        sd.ticket = dropdown_ticket.value;
        sd.arasuzi01 = inputfield_arasuzi01.text;
        sd.arasuzi02 = inputfield_arasuzi02.text;
        sd.honbun01 = inputfield_honbun01.text;

        sd.honbun01Select = dropdown_honbun01Select.value;
        sd.honbun01Select01 = inputfield_honbun01Select01.text;
        sd.honbun01Select01_SelectText = inputfield_honbun01Select01_SelectText.text;
        int.TryParse (inputfield_honbun01Select01_Trust.text, out tmp_int);
        sd.honbun01Select01_Trust = tmp_int;
        sd.honbun01Select02 = inputfield_honbun01Select02.text;
        sd.honbun01Select02_SelectText = inputfield_honbun01Select02_SelectText.text;
        int.TryParse (inputfield_honbun01Select02_Trust.text, out tmp_int);
        sd.honbun01Select02_Trust = tmp_int;
        sd.honbun01Select03 = inputfield_honbun01Select03.text;
        sd.honbun01Select03_SelectText = inputfield_honbun01Select03_SelectText.text;
        int.TryParse (inputfield_honbun01Select03_Trust.text, out tmp_int);
        sd.honbun01Select03_Trust = tmp_int;
        sd.honbun02 = inputfield_honbun02.text;
        sd.honbun02Select = dropdown_honbun02Select.value;
        sd.honbun02Select01 = inputfield_honbun02Select01.text;
        sd.honbun02Select01_SelectText = inputfield_honbun02Select01_SelectText.text;
        int.TryParse (inputfield_honbun02Select01_Trust.text, out tmp_int);
        sd.honbun02Select01_Trust = tmp_int;
        sd.honbun02Select02 = inputfield_honbun02Select02.text;
        sd.honbun02Select02_SelectText = inputfield_honbun02Select02_SelectText.text;
        int.TryParse (inputfield_honbun02Select02_Trust.text, out tmp_int);
        sd.honbun02Select02_Trust = tmp_int;
        sd.honbun02Select03 = inputfield_honbun02Select03.text;
        sd.honbun02Select03_SelectText = inputfield_honbun02Select03_SelectText.text;
        int.TryParse (inputfield_honbun02Select03_Trust.text, out tmp_int);
        sd.honbun02Select03_Trust = tmp_int;
        sd.gouryu = inputfield_gouryu.text;
        // Uses the parsed numbers, so it can differ from the per-frame text in text_Managementid
        // when a field is empty or not a number.
        sd.management_id = "1_" + sd.stage.ToString () + "_" + sd.storyNo.ToString ();
        // LitJson writes the public fields by name. The resulting string is uploaded below as
        // UTF-8 bytes.
        string jsonString = LitJson.JsonMapper.ToJson (sd);
        // Regex.Unescape only affects this log line, turning escape sequences back into readable
        // characters. The uploaded JSON keeps its escaped form.
        Debug.Log (Regex.Unescape (jsonString));


        // 文字コードを変更
        byte[] txt = System.Text.Encoding.UTF8.GetBytes (jsonString);

        // The form names the route and scenario folders for the file: the same pair that
        // GetScenarioList sends to fetch the list.
        WWWForm form = new WWWForm ();
        // Both folder names come from statics of the list screens. Path.GetFileName keeps only the
        // last path segment, so "data/route/Ep1" becomes "Ep1".
        form.AddField ("dirname1", Path.GetFileName (CreateEventRoot_List.static_dirname));
        form.AddField ("dirname2", Path.GetFileName (CreateEventRoot_Scenario_List.static_dirname));
        // Sent as a file part named file under the computed file name. The last argument is the
        // content type string.
        form.AddBinaryData ("file", txt, fileName, "EventRoute_Scenario_Registration/json");





        // インスタンスを生成
        request = UnityWebRequest.Post ("http://scenario-server.example/sharefile/Test/php/UpLoadEventRoute_Scenario_Registration.php", form);

        // 送信
        yield return request.Send ();

        // エラーチェック
        if (request.isHttpError) {
            Debug.Log (request.error);
            isProcessing = false;
            yield break;
        } else {
            Debug.Log (request.responseCode);
            Debug.Log (request.downloadHandler.text);
        }
        // Success path: the guard is cleared before switching to the list scene.
        isProcessing = false;

        SceneManager.LoadScene ("EventRoute_Scenario_List");
    }


    // シナリオコンポをセット
    public void GetScenarioList () {
        // Fills the top dropdown with the server's file list and rebuilds ADVManager.ScenarioID
        // from it. The request is polled in a loop, so this call does not return until the
        // response has arrived; that is what lets Start rely on the dropdown being filled. The
        // reply is read as a JSON array of path strings.
        WWWForm form = new WWWForm ();
        form.AddField ("dirname1", Path.GetFileName (CreateEventRoot_List.static_dirname));
        form.AddField ("dirname2", Path.GetFileName (CreateEventRoot_Scenario_List.static_dirname));

        // インスタンスを生成
        var request = UnityWebRequest.Post ("http://scenario-server.example/sharefile/Test/php/GetEventRoute_Scenario_RegistrationList.php", form);

        // 送信
        request.Send ();

        // 待つ
        while (!request.isDone) {
        }

        // Jsonから取得
        string[] filenames = LitJson.JsonMapper.ToObject<string[]> (request.downloadHandler.text);

        // 初期化
        dropdown.options.Clear ();
        // ScenarioID is rebuilt from scratch, mapping each file name without extension to its
        // position in the reply. The dropdown gets a blank entry at index 0 first, so file i sits
        // at dropdown index i+1. For example, the reply ["x/A.json","x/B.json"] gives the options
        // "", "A.json" and "B.json", with A→0 and B→1 in ScenarioID.
        ADVManager.ScenarioID.Clear ();
        dropdown.options.Add (new Dropdown.OptionData () { text = string.Empty });
        if (ADVManager.ScenarioID.Count == 0) {
            for (int i = 0; i < filenames.Length; i++) {
                dropdown.options.Add (new Dropdown.OptionData () { text = Path.GetFileName (filenames [i]) });
                ADVManager.ScenarioID.Add (Path.GetFileNameWithoutExtension (Path.GetFileName (filenames [i])), i);
            }
        } else {
            for (int i = 0; i < filenames.Length; i++) {
                dropdown.options.Add (new Dropdown.OptionData () { text = Path.GetFileName (filenames [i]) });
            }
        }

        // シナリオ一からの場合
        if (dropdownValue == 0 && ADVManager.BoolDic ["EventRoot_Scenario_Manager"]) {
            // Return from a preview with the blank entry selected. The temporary scenario name is
            // cleared, Remove is called on the Tmp_Scenario key that PreView may have set, and
            // GetScenarioData restores the snapshot. When a file was selected, this branch is
            // skipped.
            ADVManager.scenario = string.Empty;
            ADVManager.ScenarioID.Remove ("Tmp_Scenario");
            GetScenarioData ();
        }

        // ドロップダウンの初期化
        dropdown.RefreshShownValue ();

        // ドロップダウン格納値を取得
        dropdown.value = dropdownValue;
    }

    // シナリオコンポをコルーチンでセット
    public IEnumerator GetScenarioListCoroutine () {
        // Same steps as GetScenarioList, but it yields on the request instead of polling. It only
        // works when run through StartCoroutine, and the dropdown is filled at least a frame
        // later.
        WWWForm form = new WWWForm ();
        form.AddField ("dirname1", Path.GetFileName (CreateEventRoot_List.static_dirname));
        form.AddField ("dirname2", Path.GetFileName (CreateEventRoot_Scenario_List.static_dirname));

        // インスタンスを生成
        var request = UnityWebRequest.Post ("http://scenario-server.example/sharefile/Test/php/GetEventRoute_Scenario_RegistrationList.php", form);

        // 送信
        yield return request.Send ();

        // Jsonから取得
        string[] filenames = LitJson.JsonMapper.ToObject<string[]> (request.downloadHandler.text);

        // 初期化
        dropdown.options.Clear ();
        ADVManager.ScenarioID.Clear ();
        dropdown.options.Add (new Dropdown.OptionData () { text = string.Empty });
        if (ADVManager.ScenarioID.Count == 0) {
            for (int i = 0; i < filenames.Length; i++) {
                dropdown.options.Add (new Dropdown.OptionData () { text = Path.GetFileName (filenames [i]) });
                ADVManager.ScenarioID.Add (Path.GetFileNameWithoutExtension (Path.GetFileName (filenames [i])), i);
            }
        } else {
            for (int i = 0; i < filenames.Length; i++) {
                dropdown.options.Add (new Dropdown.OptionData () { text = Path.GetFileName (filenames [i]) });
            }
        }

        // シナリオ一からの場合
        if (dropdownValue == 0 && ADVManager.BoolDic ["EventRoot_Scenario_Manager"]) {
            ADVManager.scenario = string.Empty;
            ADVManager.ScenarioID.Remove ("Tmp_Scenario");
            // The flag is true here, so GetScenarioDataCoroutine takes only its restore path,
            // which has no yield. StartCoroutine therefore runs it to completion before the
            // dropdown is refreshed below.
            StartCoroutine (GetScenarioDataCoroutine ());
        }

        // ドロップダウンの初期化
        dropdown.RefreshShownValue ();

        // ドロップダウン格納値を取得
        dropdown.value = dropdownValue;
    }


    // シナリオを取得
    public void GetScenarioData () {
        // Loads the selected file into the fields, or restores the preview snapshot when the
        // return flag is set. With the flag clear and the blank entry selected, it does nothing.
        // With the flag clear, it posts the caption as filename, polls until the reply arrives and
        // copies the record in; a null parse result leaves the fields as they were. With the flag
        // set, it skips the fetch, writes every bak_ value back and clears the flag.
        if (dropdown.captionText.text == string.Empty
            && false == ADVManager.BoolDic ["EventRoot_Scenario_Manager"]) {
            return;
        }

        // The flag is read again here and only the restore block below clears it, so at most one
        // of the fetch and restore blocks runs in one call.
        if (false == ADVManager.BoolDic ["EventRoot_Scenario_Manager"]) {
            WWWForm form = new WWWForm ();
            // The caption is the visible file name, including its extension.
            form.AddField ("filename", Path.GetFileName (dropdown.captionText.text));

            // インスタンスを生成
            var request = UnityWebRequest.Post ("http://scenario-server.example/sharefile/Test/php/GetScenarioData.php", form);

            // 送信
            request.Send ();

            // 待つ
            while (!request.isDone) {
            }

            // Jsonから取得
            var sd = LitJson.JsonMapper.ToObject<EventRoot_ScenarioData> (request.downloadHandler.text);

            // シナリオデータを格納
            if (sd != null) {
                inputfield_title.text = sd.title;
                inputfield_stage.text = sd.stage.ToString ();
                inputfield_storyNo.text = sd.storyNo.ToString ();
                inputfield_arasuzi01.text = sd.arasuzi01;
                inputfield_arasuzi02.text = sd.arasuzi02;
                inputfield_honbun01.text = sd.honbun01;
                inputfield_honbun01Select01.text = sd.honbun01Select01;
                inputfield_honbun01Select01_SelectText.text = sd.honbun01Select01_SelectText;
                inputfield_honbun01Select01_Trust.text = sd.honbun01Select01_Trust.ToString ();
                inputfield_honbun01Select02.text = sd.honbun01Select02;
                inputfield_honbun01Select02_SelectText.text = sd.honbun01Select02_SelectText;
                inputfield_honbun01Select02_Trust.text = sd.honbun01Select02_Trust.ToString ();
                inputfield_honbun01Select03.text = sd.honbun01Select03;
                inputfield_honbun01Select03_SelectText.text = sd.honbun01Select03_SelectText;
                inputfield_honbun01Select03_Trust.text = sd.honbun01Select03_Trust.ToString ();
                inputfield_honbun02.text = sd.honbun02;
                inputfield_honbun02Select01.text = sd.honbun02Select01;
                inputfield_honbun02Select01_SelectText.text = sd.honbun02Select01_SelectText;
                inputfield_honbun02Select01_Trust.text = sd.honbun02Select01_Trust.ToString ();
                inputfield_honbun02Select02.text = sd.honbun02Select02;
                inputfield_honbun02Select02_SelectText.text = sd.honbun02Select02_SelectText;
                inputfield_honbun02Select02_Trust.text = sd.honbun02Select02_Trust.ToString ();
                inputfield_honbun02Select03.text = sd.honbun02Select03;
                inputfield_honbun02Select03_SelectText.text = sd.honbun02Select03_SelectText;
                inputfield_honbun02Select03_Trust.text = sd.honbun02Select03_Trust.ToString ();
                inputfield_gouryu.text = sd.gouryu;
                dropdown_ticket.value = sd.ticket;
                dropdown_honbun01Select.value = sd.honbun01Select;
                dropdown_honbun02Select.value = sd.honbun02Select;
            }
        }

        // エピソードの一時プレビューからの戻り
        if (ADVManager.BoolDic ["EventRoot_Scenario_Manager"]) {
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
            // Cleared so that the next load of this scene, or a later dropdown change, fetches
            // from the server instead of restoring.
            ADVManager.BoolDic ["EventRoot_Scenario_Manager"] = false;
        }

        // スクロールを一番下へ
        inputfield_honbun01.SetScrollBarValue (1f);
        // Runs after either path, once the body text has been assigned.
        inputfield_honbun01.ScrollListUpdate ();
    }

    // シナリオをコルーチンで取得
    public IEnumerator GetScenarioDataCoroutine () {
        // Coroutine form of GetScenarioData with the same three outcomes. Only the fetch path
        // yields, on the request, so the restore path completes within the call that starts it.
        if (dropdown.captionText.text == string.Empty
            && false == ADVManager.BoolDic ["EventRoot_Scenario_Manager"]) {
            yield break;
        }

        if (false == ADVManager.BoolDic ["EventRoot_Scenario_Manager"]) {
            WWWForm form = new WWWForm ();
            form.AddField ("filename", Path.GetFileName (dropdown.captionText.text));

            // インスタンスを生成
            var request = UnityWebRequest.Post ("http://scenario-server.example/sharefile/Test/php/GetScenarioData.php", form);

            // 送信
            yield return request.Send ();

            // Jsonから取得
            var sd = LitJson.JsonMapper.ToObject<EventRoot_ScenarioData> (request.downloadHandler.text);

            // シナリオデータを格納
            if (sd != null) {
                inputfield_title.text = sd.title;
                inputfield_stage.text = sd.stage.ToString ();
                inputfield_storyNo.text = sd.storyNo.ToString ();
                inputfield_arasuzi01.text = sd.arasuzi01;
                inputfield_arasuzi02.text = sd.arasuzi02;
                inputfield_honbun01.text = sd.honbun01;
                inputfield_honbun01Select01.text = sd.honbun01Select01;
                inputfield_honbun01Select01_SelectText.text = sd.honbun01Select01_SelectText;
                inputfield_honbun01Select01_Trust.text = sd.honbun01Select01_Trust.ToString ();
                inputfield_honbun01Select02.text = sd.honbun01Select02;
                inputfield_honbun01Select02_SelectText.text = sd.honbun01Select02_SelectText;
                inputfield_honbun01Select02_Trust.text = sd.honbun01Select02_Trust.ToString ();
                inputfield_honbun01Select03.text = sd.honbun01Select03;
                inputfield_honbun01Select03_SelectText.text = sd.honbun01Select03_SelectText;
                inputfield_honbun01Select03_Trust.text = sd.honbun01Select03_Trust.ToString ();
                inputfield_honbun02.text = sd.honbun02;
                inputfield_honbun02Select01.text = sd.honbun02Select01;
                inputfield_honbun02Select01_SelectText.text = sd.honbun02Select01_SelectText;
                inputfield_honbun02Select01_Trust.text = sd.honbun02Select01_Trust.ToString ();
                inputfield_honbun02Select02.text = sd.honbun02Select02;
                inputfield_honbun02Select02_SelectText.text = sd.honbun02Select02_SelectText;
                inputfield_honbun02Select02_Trust.text = sd.honbun02Select02_Trust.ToString ();
                inputfield_honbun02Select03.text = sd.honbun02Select03;
                inputfield_honbun02Select03_SelectText.text = sd.honbun02Select03_SelectText;
                inputfield_honbun02Select03_Trust.text = sd.honbun02Select03_Trust.ToString ();
                inputfield_gouryu.text = sd.gouryu;
                dropdown_ticket.value = sd.ticket;
                dropdown_honbun01Select.value = sd.honbun01Select;
                dropdown_honbun02Select.value = sd.honbun02Select;
            }
        }

        // エピソードの一時プレビューからの戻り
        if (ADVManager.BoolDic ["EventRoot_Scenario_Manager"]) {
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
            ADVManager.BoolDic ["EventRoot_Scenario_Manager"] = false;
        }

        // スクロールを一番下へ
        inputfield_honbun01.SetScrollBarValue (1f);
        inputfield_honbun01.ScrollListUpdate ();
    }


    // シナリオを一時プレビュー
    public void PreView () {
        // Snapshots the whole editor into the static bak_ fields, builds a script from the body
        // and choice fields into scenarioText, sets the flags that Main and this screen read, and
        // loads Main asynchronously. The snapshot must be taken before the scene change, because
        // these UI fields go away with this scene and only statics remain.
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
        // Saved so that GetScenarioList can select the same file again after the return.
        dropdownValue = dropdown.value;

        // 親発揮
        scenarioText = "*honbun01|\n";
        // Script layout: a *honbun01| label and the first body, optional choices, a *honbun02|
        // label and the second body, optional choices, then a *gouryu| label and the closing text.
        // Each choice branch ends with [next target=...] pointing to the label that follows it.
        scenarioText += inputfield_honbun01.text;

        // 親発揮選択肢１
        if (dropdown_honbun01Select.value == 1) {
            // Choice markup is emitted only for mode 1, and only for choices whose body text is
            // not empty; the button label itself may be empty. With choices 1 and 3 filled, the
            // output holds two seladd lines targeting *select01_01 and *select01_03, one [select],
            // then those two labels, each with its text and a jump to *honbun02.
            if (inputfield_honbun01Select01.text != string.Empty) {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun01Select01_SelectText.text + "\" target=*select01_01]\n";
            }
            if (inputfield_honbun01Select02.text != string.Empty) {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun01Select02_SelectText.text + "\" target=*select01_02]\n";
            }
            if (inputfield_honbun01Select03.text != string.Empty) {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun01Select03_SelectText.text + "\" target=*select01_03]\n";
            }
            // [select] follows the seladd lines whether or not any choice was added.
            scenarioText += "[select]\n";
            if (inputfield_honbun01Select01.text != string.Empty) {
                scenarioText += "*select01_01|\n\n";
                scenarioText += inputfield_honbun01Select01.text + "\n";
                scenarioText += "[next target=*honbun02]\n";
            }
            if (inputfield_honbun01Select02.text != string.Empty) {
                scenarioText += "*select01_02|\n\n";
                scenarioText += inputfield_honbun01Select02.text + "\n";
                scenarioText += "[next target=*honbun02]\n";
            }
            if (inputfield_honbun01Select03.text != string.Empty) {
                scenarioText += "*select01_03|\n\n";
                scenarioText += inputfield_honbun01Select03.text + "\n";
                scenarioText += "[next target=*honbun02]\n";
            }
        }

        // 子の発揮
        scenarioText += "*honbun02|\n";
        // The second body mirrors the first, with labels named *select02_NN and jumps to *gouryu
        // instead.
        scenarioText += inputfield_honbun02.text;

        // 子の発揮選択肢１
        if (dropdown_honbun02Select.value == 1) {
            if (inputfield_honbun02Select01.text != string.Empty) {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun02Select01_SelectText.text + "\" target=*select02_01]\n";
            }
            if (inputfield_honbun02Select02.text != string.Empty) {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun02Select02_SelectText.text + "\" target=*select02_02]\n";
            }
            if (inputfield_honbun02Select03.text != string.Empty) {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun02Select03_SelectText.text + "\" target=*select02_03]\n";
            }
            scenarioText += "[select]\n";
            if (inputfield_honbun02Select01.text != string.Empty) {
                scenarioText += "*select02_01|\n\n";
                scenarioText += inputfield_honbun02Select01.text + "\n";
                scenarioText += "[next target=*gouryu]\n";
            }
            if (inputfield_honbun02Select02.text != string.Empty) {
                scenarioText += "*select02_02|\n\n";
                scenarioText += inputfield_honbun02Select02.text + "\n";
                scenarioText += "[next target=*gouryu]\n";
            }
            if (inputfield_honbun02Select03.text != string.Empty) {
                scenarioText += "*select02_03|\n\n";
                scenarioText += inputfield_honbun02Select03.text + "\n";
                scenarioText += "[next target=*gouryu]\n";
            }
        }

        // 合流
        scenarioText += "*gouryu|\n";
        // The closing text is appended with no trailing newline.
        scenarioText += inputfield_gouryu.text;



        // エピソードをStaticデータに格納
        ADVManager.scenario = dropdown.captionText.text;
        // An empty caption means no file is selected. The preview then runs under the name
        // Tmp_Scenario, which gets 9999 in ScenarioID; the return branch in GetScenarioList calls
        // Remove on that key.
        if (ADVManager.scenario == null || ADVManager.scenario == string.Empty) {
            ADVManager.scenario = "Tmp_Scenario";
            ADVManager.ScenarioID [ADVManager.scenario] = 9999;
        }

        // スペシャルシナリオへのリンクエラー防止
        ADVManager.BoolDic ["isNormalPlay()"] = false;
        // Two flags are cleared before Main starts. The third is the one this screen reads on its
        // next load to restore the snapshot instead of fetching a file.
        ADVManager.BoolDic ["ScriptWork"] = false;
        ADVManager.BoolDic ["EventRoot_Scenario_Manager"] = true;

        // シーンの読み込み
        SceneManager.LoadSceneAsync ("Main");
    }

    // シナリオを一時プレビュー
    public void PreView (InputFieldCustom inputfield) {
        // Takes the same snapshot, sets the same flags and loads the same scene as the
        // parameterless PreView. The difference is that scenarioText is just the given field's raw
        // text, with no labels or choice markup, so one text can be previewed on its own.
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

        // 親発揮
        scenarioText = inputfield.text;

        // エピソードをStaticデータに格納
        ADVManager.scenario = dropdown.captionText.text;
        if (ADVManager.scenario == null || ADVManager.scenario == string.Empty) {
            ADVManager.scenario = "Tmp_Scenario";
            ADVManager.ScenarioID [ADVManager.scenario] = 9999;
        }

        // スペシャルシナリオへのリンクエラー防止
        ADVManager.BoolDic ["isNormalPlay()"] = false;
        ADVManager.BoolDic ["ScriptWork"] = false;
        ADVManager.BoolDic ["EventRoot_Scenario_Manager"] = true;

        // シーンの読み込み
        SceneManager.LoadSceneAsync ("Main");
    }


    // Texture2DをSpriteに変換
    public Sprite SpriteFromTexture2D (Texture2D texture) {
        // Wraps the whole texture in a sprite with its pivot at the bottom-left corner
        // (Vector2.zero). A null or destroyed texture fails Unity's bool check and yields null.
        Sprite returnValue = null;

        // 画像データが存在するかチェック
        if (texture) {
            returnValue = Sprite.Create (texture, new Rect (0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
        }

        return returnValue;
    }

    // 画像データを取得してSpriteに変換する
    public Sprite SpriteFromFile (string path) {

        // 返却値
        Sprite returnValue = null;

        // Chains Texture2DFromFile and SpriteFromTexture2D. It returns null when the file does not
        // exist.
        Texture2D work = Texture2DFromFile (path);
        // ファイルから取得しSpriteの作成
        if (work) {
            returnValue = SpriteFromTexture2D (work);
        }
        work = null;

        return returnValue;
    }

    // ファイルからTexture2Dを生成する
    public Texture2D Texture2DFromFile (string path) {

        // 返却用Texture
        Texture2D returnTexture2D = null;

        // 画像ファイルが存在したら読み込む
        if (File.Exists (path)) {
            // FileStreamでファイルを開く
            FileStream fileStream = new FileStream (path, FileMode.Open, FileAccess.Read);
            // Reads the whole file into memory and closes it, then creates a texture sized from
            // header bytes and lets LoadImage decode the data. A missing path returns null.
            // ReadBytes takes the stream length cast to int, so the file is read in one call.
            BinaryReader binaryReader = new BinaryReader (fileStream);

            // 読込む
            byte[] bytes = binaryReader.ReadBytes ((int)binaryReader.BaseStream.Length);
            binaryReader.Close ();

            fileStream.Dispose ();
            fileStream = null;

            // ヘッダーから幅と高さを取得
            if (bytes != null) {
                // Width and height are read as 4-byte big-endian integers starting at offsets 16
                // and 20. For example, bytes 0, 0, 2, 128 give ((0*256+0)*256+2)*256+128 = 640. A
                // file shorter than 24 bytes makes this indexing throw.
                int pos = 16;

                int width = 0;
                for (int i = 0; i < 4; i++) {
                    width = width * 256 + bytes [pos++];
                }

                int height = 0;
                for (int i = 0; i < 4; i++) {
                    height = height * 256 + bytes [pos++];
                }

                // Texture2Dを生成する
                returnTexture2D = new Texture2D (width, height, TextureFormat.RGBA32, false);
                returnTexture2D.LoadImage (bytes); // LoadImageで画像読み込みを行い、サイズも変更する
            }
            bytes = null;
        }

        return returnTexture2D;
    }


    // 本文ごとのセレクト表示制御
    public void HonbunSelectCheck () {
        // Shows or hides the three choice panels of each body by toggling the parent object of
        // each choice body field. Index 0 hides them, 1 shows them, and any other index leaves
        // them as they were. The two dropdowns are handled independently.
        switch (dropdown_honbun01Select.value) {
            case 0:
                inputfield_honbun01Select01.gameObject.transform.parent.gameObject.SetActive (false);
                inputfield_honbun01Select02.gameObject.transform.parent.gameObject.SetActive (false);
                inputfield_honbun01Select03.gameObject.transform.parent.gameObject.SetActive (false);
                break;
            case 1:
                inputfield_honbun01Select01.gameObject.transform.parent.gameObject.SetActive (true);
                inputfield_honbun01Select02.gameObject.transform.parent.gameObject.SetActive (true);
                inputfield_honbun01Select03.gameObject.transform.parent.gameObject.SetActive (true);
                break;
        }

        switch (dropdown_honbun02Select.value) {
            case 0:
                inputfield_honbun02Select01.gameObject.transform.parent.gameObject.SetActive (false);
                inputfield_honbun02Select02.gameObject.transform.parent.gameObject.SetActive (false);
                inputfield_honbun02Select03.gameObject.transform.parent.gameObject.SetActive (false);
                break;
            case 1:
                inputfield_honbun02Select01.gameObject.transform.parent.gameObject.SetActive (true);
                inputfield_honbun02Select02.gameObject.transform.parent.gameObject.SetActive (true);
                inputfield_honbun02Select03.gameObject.transform.parent.gameObject.SetActive (true);
                break;
        }
    }

    // 戻り
    public void ReturnEventRoute_Scenario_List () {
        // Leaves without saving. Edits in the fields are lost, while the static snapshot values
        // stay as they were.
        SceneManager.LoadScene ("EventRoute_Scenario_List");
    }
}
