/*
 * Runs the ScriptWork title screen. Awake lists every .txt file under ExternalResources/scenario,
 * next to the data folder, in the dropdown. When ADVManager.ScenarioID is still empty, it also
 * numbers those files in file order. Decide starts from local files, using the caption chosen on
 * the object named Dropdown. API_Decide posts to user/scenario/start and then loads Main; before
 * that, it registers a random device ID if NBPTMainSystem.userToken is empty. Both paths set
 * ADVManager flags for ScriptWork play, while StartNormalMode loads LanguageSelect or
 * DownloadAssets depending on a PlayerPrefs first-startup value.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScriptWorkTitle : MonoBehaviour
{
    public GameObject startNormalMode;
    public GameObject Panel;
    private FileManager filemanager;
    // ローカルorサーバー
    public GameObject LocalLayer;
    public GameObject ServerLayer;
    public Text accessText;
    
    [SerializeField]
    private Dropdown dropdown;
    [SerializeField]
    private Dropdown serverDropdown;
    [SerializeField]
    private Dropdown LanguageSelectDropdown;
    [SerializeField]
    private Dropdown RouteSelectDropdown;

    public InputField inputField;
    /// <summary>
    /// Index copied from LanguageSelectDropdown. API_Decide_Coroutine maps 0 to ja, 1 to fr, 2 to
    /// en, 3 to de, and any other value to ja.
    /// </summary>
    public int language;
    /// <summary>
    /// Zero-based route dropdown index; it is sent on as routeSelect + 1.
    /// </summary>
    private int routeSelect;

    string guitxt = string.Empty;
    


    void Awake()
    {
               
        accessText.text = "サーバーにアクセスしています";
        LocalLayer.SetActive(false);
        
        filemanager = FileManager.Instance;
               
        //ScriptWork用
        try
        {
            //ドロップダウン
            DirectoryInfo dir = new DirectoryInfo(Application.dataPath + "/../ExternalResources/scenario/");
            // AllDirectories includes subfolders. A missing folder throws here, and the exception
            // lands in the catch below.
            FileInfo[] info = dir.GetFiles("*.txt", SearchOption.AllDirectories);

            //オプションをいったん空にする
            dropdown.options.Clear();
            var count = 0;
            // IDs are registered only while ScenarioID is empty, so later Awake calls refill the
            // dropdown but keep the existing numbering.
            if (ADVManager.ScenarioID.Count == 0)
            {
                foreach (FileInfo f in info)
                {
                    dropdown.options.Add(new Dropdown.OptionData() { text = f.Name });
                    // Keys drop the extension while the options keep it; for example, option
                    // 'a.txt' maps key 'a' to its position. A name repeated in two subfolders
                    // makes Add throw, which sends control to the catch and leaves the dropdown
                    // only partly filled.
                    ADVManager.ScenarioID.Add(Path.GetFileNameWithoutExtension(f.Name), count);
                    count += 1;
                }
            }
            else
            {
                foreach (FileInfo f in info)
                {
                    dropdown.options.Add(new Dropdown.OptionData() { text = f.Name });
                    count += 1;
                }
            }

            dropdown.RefreshShownValue();
        }
        catch
        {
            Debug.Log("ローカルフォルダが見つかりません");
        }
        // scenarioStart is cleared on every title visit.
        NBPTMainSystem.scenarioStart = null;
    }

    void Start()
    {
        
        
    }

    void Update()
    {

    }

    IEnumerator ServerSetUpCoroutine()
    {
        // コルーチン用の変数
        IEnumerator coroutine = null;

        // リクエスト用フォーム
        WWWForm form = new WWWForm();

        // ユーザートークンがなければ、デバイストークンで認証して取得する
        if (NBPTMainSystem.userToken == string.Empty)
        {
            while (true)
            {
                // リクエスト用フォーム
                form = new WWWForm();

                // 仮生成
                string deviceID = System.Guid.NewGuid().ToString("N").Substring(0,16);
                NBPTMainSystem.deviceID = deviceID;
                string platform = "android";
                string lang = "en";

                form.AddField("deviceID", deviceID);
                form.AddField("platform", platform);
                form.AddField("lang", lang);

                // After StartCoroutine finishes, coroutine.Current holds the last value the
                // request yielded, and it must be a boxed bool for the casts below.
                coroutine = MyWebRequest.Post(
                    "user/register",
                    MyWebRequest.ErrorDialogType.OK_RETRY,// リトライできるダイアログ
                    form);

                // コルーチンを再生して、完了するまで待つ
                yield return StartCoroutine(coroutine);

                // 何らかのエラーが発生したら、通信処理自体に失敗したこととする
                if ((bool)coroutine.Current == false)
                {
                    // API通信失敗
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                else
                {
                    // Both branches leave the loop, so each call makes one registration attempt.
                    break;
                }
            }
        }

        // ストーリー情報をサーバーから取得
        form = new WWWForm();
        // The story request sends lang en whatever the language field holds.
        form.AddField("lang", "en");

        coroutine = MyWebRequest.Post(
                    "user/story/get",
                    MyWebRequest.ErrorDialogType.OK_RETRY,// リトライできるダイアログ
                    form);

        // コルーチンを再生して、完了するまで待つ
        yield return StartCoroutine(coroutine);

        // 何らかのエラーが発生したら、通信処理自体に失敗したこととする
        if ((bool)coroutine.Current == false)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }


        // Panel is shown only after both requests succeed.
        Panel.SetActive(true);
    }

    /// <summary>
    /// ローカルファイルでストーリーを開始する
    /// </summary>
    public void Decide()
    {
        ADVManager.initbacklog = true;

        // Reads the caption of the object named Dropdown, which is the option text including its
        // .txt extension.
        ADVManager.scenario = GameObject.Find("Dropdown").GetComponent<Dropdown>().captionText.text;
        ADVManager.BoolDic["isNormalPlay()"] = false;
        ADVManager.BoolDic["ScriptWork"] = true;

        SceneManager.LoadSceneAsync("Main");
    }

    /// <summary>
    /// APIでストーリーを開始する
    /// </summary>
    public void API_Decide()
    {
        // Starts the request as a coroutine so that the button handler returns at once.
        StartCoroutine(API_Decide_Coroutine());
    }

    public IEnumerator API_Decide_Coroutine()
    {
        // コルーチン用の変数
        IEnumerator coroutine = null;
        // Input stays off for the whole request; each exit path below turns it back on.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // リクエスト用フォーム
        WWWForm form = new WWWForm();

        // ユーザートークンがなければ、デバイストークンで認証して取得する
        if (NBPTMainSystem.userToken == string.Empty)
        {
            while (true)
            {
                // リクエスト用フォーム
                form = new WWWForm();

                // 仮生成
                string deviceID = System.Guid.NewGuid().ToString("N").Substring(0, 16);
                NBPTMainSystem.deviceID = deviceID;
                string platform = "android";
                string lang = "en";

                form.AddField("deviceID", deviceID);
                form.AddField("platform", platform);
                form.AddField("lang", lang);

                coroutine = MyWebRequest.Post(
                    "user/register",
                    MyWebRequest.ErrorDialogType.OK_RETRY,// リトライできるダイアログ
                    form);

                // コルーチンを再生して、完了するまで待つ
                yield return StartCoroutine(coroutine);

                // 何らかのエラーが発生したら、通信処理自体に失敗したこととする
                if ((bool)coroutine.Current == false)
                {
                    // API通信失敗
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }
                else
                {
                    break;
                }
            }
        }

        // シナリオスタートのAPI
        form = new WWWForm();
        // The inputField text is sent as typed for the scenario ID.
        form.AddField("scenarioID", inputField.text);
        switch (language)
        {
            case 0:
                form.AddField("lang", "ja");
                break;
            case 1:
                form.AddField("lang", "fr");
                break;
            case 2:
                form.AddField("lang", "en");
                break;
            case 3:
                form.AddField("lang", "de");
                break;
            default:
                form.AddField("lang", "ja");
                break;
        }

        coroutine = MyWebRequest.Post(
            "user/scenario/start",
            MyWebRequest.ErrorDialogType.YESNO,// リトライ・キャンセルできるダイアログ
            form);

        // コルーチンを再生して、完了するまで待つ
        yield return StartCoroutine(coroutine);

        // 何らかのエラーが発生したら、通信処理自体に失敗したこととする
        if ((bool)coroutine.Current == false)
        {
            // リトライ/キャンセル選択で、キャンセル
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // 選択した分岐をNBPTMainSystemに保持
        NBPTMainSystem.scenarioStart.routeChoice = routeSelect + 1;

        // 処理完了通知
        NBPTMainSystem.eventSystemObj.SetActive(true);

        // 進行度データ保持用
        ADVManager.initbacklog = true;
        // Reached only after a successful start request, so these flags and the routeChoice write
        // above are in place before Main loads.
        ADVManager.BoolDic["isNormalPlay()"] = false;
        ADVManager.BoolDic["ScriptWork"] = true;
        SceneManager.LoadScene("Main");
    }

    public void SetLanguage()
    {
        // Copies the dropdown index that API_Decide_Coroutine reads later.
        language = LanguageSelectDropdown.value;
    }
    public void SetRoute()
    {
        routeSelect = RouteSelectDropdown.value;
    }

    public void StartNormalMode()
    {
        int first_startup = 0;
        // Missing keys default to 0 and an empty token. A fresh install therefore goes to
        // LanguageSelect, and the coroutines above would register a device.
        first_startup = PlayerPrefs.GetInt("nbpt_first_startup", 0);
        NBPTMainSystem.userToken = PlayerPrefs.GetString("nbpt_user_token", string.Empty);
        
        if (first_startup == 0)
        {
            // チュートリアル：言語選択の画面へ
            SceneManager.LoadScene("LanguageSelect");
        }
        else
        {
            // チュートリアル済み：アセットダウンロードの画面へ
            SceneManager.LoadScene("DownloadAssets");
        }
    }

    public void GaugeDebug(int num)
    {
        // Sets the shared story gauge to the given value, with no range check.
        NBPTMainSystem.storyGauge = num;
    }
}
