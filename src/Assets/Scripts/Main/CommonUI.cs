/*
 * Switches between UI screens and leaves the scene for a menu object. ChangeUI stores the target's
 * next scene in static state, then starts a coroutine. The coroutine waits one frame, honours a
 * forced cancel, waits while waitChangeUI is set, and then activates the target and deactivates
 * this object. Update counts frames so that after moviestarttime seconds of idling it switches to
 * the child named Hide, with Movie as that child's next scene. When changescene is set and
 * AlphaMotion reports its animation has ended, Update leaves the current screen through one of
 * three exits.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CommonUI : MonoBehaviour
{

    AudioManager audiomanager;

    /// <summary>
    /// Scene this UI leaves to when it exits through the Stopover scene in Update.
    /// </summary>
    public string nextscene = "Title";
    // UIを変更できるかどうかのフラグ 
    static public bool changeUI_flag = false;
    /// <summary>
    /// Shared across every CommonUI; holds the next scene of the target most recently passed to
    /// ChangeUI.
    /// </summary>
    static public string staticNextScene;
    /// <summary>
    /// While other code holds this true, ChangeUICoroutine keeps yielding frames before it
    /// switches.
    /// </summary>
    static public bool waitChangeUI = false;

    // シーン切り替えの強制キャンセル 
    static public bool forceCancelNextScene = false;
    // 強制実行時のシーンネーム
    static public string forceNextScene;

    public bool automovie;
    /// <summary>
    /// Measured in whole seconds, because Update compares it with the frame count divided by
    /// Application.targetFrameRate.
    /// </summary>
    public int moviestarttime;
    public bool changescene;

    public GameObject[] cancelUI;

    // AutoMove.csが付いているオブジェクトを登録する
    public AutoMove automove;

    AlphaMotion alphamotion;

    // シーン切り替えのたびにUIを初期化する処理
    void Awake()
    {
        // Cached once here and used later by PlaySysSE and PlaySysVoice.
        audiomanager = AudioManager.Instance;
        inputfunc = GetComponent<InputFunction>();
        alphamotion = GetComponent<AlphaMotion>();

        // The frame counter restarts at zero in Awake, so idle time is measured from when this
        // object first wakes.
        time = 0;
    }
    // Use this for initialization
    void Start()
    {
    }

    AsyncOperation async;

    int time;

    // Update is called once per frame
    void Update()
    {
        if (automovie)
        {
            // Integer division truncates to whole seconds. Example: at 60 fps with moviestarttime
            // 30, the condition first holds on frame 1800.
            if ((time / Application.targetFrameRate) >= moviestarttime)
            {
                // Find requires children named exactly Show, Normal and Hide; if one is missing,
                // .gameObject throws.
                GameObject Show = this.gameObject.transform.Find("Show").gameObject;
                GameObject Normal = this.gameObject.transform.Find("Normal").gameObject;
                GameObject Hide = this.gameObject.transform.Find("Hide").gameObject;
                Show.SetActive(false);
                Normal.SetActive(false);
                Hide.SetActive(true);
                // The current scene name goes into Movie.nextscene before the Hide child's own
                // exit scene is set to Movie.
                Movie.nextscene = SceneManager.GetActiveScene().name;
                Hide.GetComponent<CommonUI>().SetNextScene("Movie");
                // Cleared so the idle switch runs once, not on every later frame.
                automovie = false;
            }
        }
        if (changescene && alphamotion != null)
        {
            // AlphaMotionのアニメーションが終わったらシーン遷移
            if (alphamotion.GetAnimationEnd() == true)
            {
                if (async != null)
                {
                    // There are three exits, tried in order: let a pending async load activate,
                    // close the config overlay, or route through Stopover.
                    async.allowSceneActivation = true;
                }
                else if (ADVManager._config == true)
                {
                    // Clears the static config flag before unloading Config_Main, then frees
                    // assets that are no longer referenced.
                    ADVManager._config = false;
                    SceneManager.UnloadScene("Config_Main");
                    Resources.UnloadUnusedAssets();
                }
                else
                {
                    // Stopover reads its destination from this static field, so the field must be
                    // set before LoadScene runs.
                    Stopover.nextScene = nextscene;
                    Stopover.nowloading = true;
                    SceneManager.LoadScene("Stopover");
                }
            }
        }
        // Counts every frame, whether or not automovie is set.
        time++;
    }

    public void ChangeUI(GameObject nextui)
    {
        // The target must carry a CommonUI, otherwise GetComponent returns null and this line
        // throws.
        staticNextScene = nextui.GetComponent<CommonUI>().nextscene;
        changeUI_flag = true;
        // changeUI_flag stays true until the coroutine switches screens or is cancelled.
        StartCoroutine(ChangeUICoroutine(nextui));
    }

    // 強制実行用
    public void ChangeUIForceNoWaiting(GameObject nextui)
    {
        string nextscene = nextui.GetComponent<CommonUI>().nextscene;
        if (SceneManager.GetActiveScene().name == nextscene)
        {
            // When the target already names the active scene, a target called Hide (in any letter
            // case) with a non-empty scene is not shown. Any other target is shown and this object
            // is hidden.
            if (nextui.name.ToUpper() != "HIDE" || nextscene == null || nextscene == string.Empty)
            {
                // シーンが同じかつ、シーンの名前が非表示でnextsceneが埋まってるのじゃない場合処理を実行しない
                nextui.SetActive(true);
                this.gameObject.SetActive(false);
            }
        }
        else
        {
            nextui.SetActive(true);
            this.gameObject.SetActive(false);
        }
    }

    //	 UIが変わるコルーチン
    public IEnumerator ChangeUICoroutine(GameObject nextui)
    {
        // Waits one frame first, so a cancel raised during the same frame can still take effect.
        yield return null;
        // The forced cancel is consumed here: both flags are cleared, so the next ChangeUI
        // proceeds normally.
        if (CommonUI.forceCancelNextScene == true)
        {
            // 強制キャンセル
            CommonUI.forceCancelNextScene = false;
            changeUI_flag = false;
            yield break;
        }
        while (waitChangeUI == true)
        {
            yield return null;
        }
        string nextscene = nextui.GetComponent<CommonUI>().nextscene;
        if (SceneManager.GetActiveScene().name == nextscene)
        {
            // Same rule as ChangeUIForceNoWaiting. Example: active scene Title, target named hide
            // with nextscene Title, so nothing changes.
            if (nextui.name.ToUpper() != "HIDE" || nextscene == null || nextscene == string.Empty)
            {
                // シーンが同じかつ、シーンの名前が非表示でnextsceneが埋まってるのじゃない場合処理を実行しない
                nextui.SetActive(true);
                this.gameObject.SetActive(false);
            }
        }
        else
        {
            nextui.SetActive(true);
            this.gameObject.SetActive(false);
        }
        // Runs only after the switch decision, so other code sees the flag until the screens have
        // changed.
        changeUI_flag = false;
    }

    public void SetNextScene(string _nextscene)
    {
        nextscene = _nextscene;
    }

    public void PlayMovie(string movie)
    {
        InputModuleDisEnable();
        // Only marks Movie as the exit scene; Update carries out the exit later, once changescene
        // is set and AlphaMotion has ended.
        nextscene = "Movie";
    }

    public void SetMovieReturnScene(string scene)
    {
        Movie.nextscene = scene;
    }

    public void PlaySysSE(string sysse)
    {
        audiomanager.PlaySysSEStart(sysse);
    }
    public void PlaySysVoice(string sysvoice)
    {
        audiomanager.PlaySysVoiceStart(sysvoice);
    }
    InputFunction inputfunc;

    public void AutoMovieEnable()
    {
        automovie = true;
    }

    public void AutoMovieDisable()
    {
        automovie = false;
    }

    public void InputModuleDisEnable()
    {
    }

    public void VitaLoad()
    {
    }

    public void TestScenarioButton(string name)
    {
        // Clears the return-button target and stores both the scenario to run and the scene to
        // come back to.
        ReturnButtonScript.retScene = string.Empty;
        ADVManager.scenario = name;
        ADVManager.returnScene = SceneManager.GetActiveScene().name;
    }
}
