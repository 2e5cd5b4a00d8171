/*
 * Acts as an intermediate loading screen between two scenes, deciding which scene to open next and
 * loading it. The caller sets the static nextScene before this scene starts. Start then launches
 * StopOverFunc. StopOverFunc blocks UI input and runs the server requests that match nextScene,
 * one after another. Several branches rewrite nextScene along the way. Every path that is not
 * aborted ends with a user/status refresh, followed by an async load of whatever nextScene then
 * holds, with its progress shown on the gauge and percentage text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Stopover : MonoBehaviour
{

    /// <summary>
    /// One-shot flag read in Start: when a caller sets it true before entering this scene, the
    /// NowLoading object stays visible. Start always resets it to false afterwards, so each visit
    /// that wants the overlay must set it again.
    /// </summary>
    public static bool nowloading;
    [SerializeField]
    private GameObject NowLoading;
    /// <summary>
    /// Target scene name, written by the caller before this scene loads. StopOverFunc switches on
    /// it and may overwrite it (for example to "Story", "LoginBonus" or "EventEndRoute"), and its
    /// final value is what LoadSceneAsync receives.
    /// </summary>
    public static string nextScene = null;
    bool isProcessing;

    /// <summary>
    /// Kept in a field so its progress can be polled each frame while activation is held back.
    /// </summary>
    AsyncOperation loadsceneasync;

    /// <summary>
    /// Shows the load percentage; Start sets it to "0%" and StopOverFunc updates it while the scene
    /// loads.
    /// </summary>
    public Text text;

    /// <summary>
    /// Its value is fed the raw 0–0.9 load progress, then forced to 1.0 once loading reaches the
    /// activation threshold.
    /// </summary>
    public GaugeMaskScript gaugeMaskScript;

    // Use this for initialization
    void Start()
    {
        text.text = "0%";

        // The overlay is hidden only when no caller requested it; the null check lets the scene
        // work without a NowLoading object assigned.
        if(nowloading == false)
        {
            if (NowLoading != null)
            {
                NowLoading.SetActive(false);
            }
        }

        nowloading = false;

        // Forces a garbage collection while the transition screen is up, before the next scene's
        // data and assets are loaded.
        GC.Collect();

        StartCoroutine(StopOverFunc());
    }

    /// <summary>
    /// Runs as a coroutine so that every server request is awaited in order. Each step may depend
    /// on data stored by an earlier request, for example loginBonusAdd.presentID is read right
    /// after user/loginbonus/add. A break inside any if of a case leaves the whole switch, skipping
    /// the rest of that case and going straight to the shared user/status refresh and scene load.
    /// </summary>
    IEnumerator StopOverFunc()
    {
        MyAssetBundleManager.LoadedDataCacheClear();

        // Holds the latest request enumerator. After StartCoroutine(co) finishes, co.Current is
        // the last value it yielded and is read as a bool success flag; false makes the method
        // re-enable input and stop without loading a scene.
        IEnumerator co = null;

        if (nextScene == "MyPage")
        {
            // The time check runs only for MyPage and finishes before UI input is disabled below.
            yield return ApplicationManager.Instance.TimeCheckCoroutine();
        }

        // Disables the shared event system so the player cannot interact during the requests and
        // load. Every yield break in this method, and the normal end, turns it back on.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm form = new WWWForm();
        switch (nextScene)
        {
            case "MyPage":
                // The MyPage preparation only runs when this flag is set; otherwise the case just
                // falls to the shared status refresh and loads MyPage directly.
                if (NBPTMainSystem.isTopToMyPageFirst)
                {
                    co = MyWebRequest.Post("character/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(co);

                    // サイドルートシナリオ終了通知
                    if(NBPTMainSystem.isSideStoryPlay)
                    {
                        form = new WWWForm();
                        form.AddField("sideStoryID", NBPTMainSystem.sideStoryFinish_Post.sideStoryID);
                        // The lang value is the part after the first underscore of the configured
                        // language string, so that string must contain an underscore or
                        // Split(...)[1] throws. The same expression is used for every lang field
                        // below.
                        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                        co = MyWebRequest.Post("user/sidestory/finish", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                        yield return StartCoroutine(co);
                        NBPTMainSystem.isSideStoryPlay = false;

                        // Finishing this particular side story diverts to the name change scene
                        // instead of continuing the MyPage preparation.
                        if(NBPTMainSystem.sideStoryFinish_Post.sideStoryID == "main_digest_01")
                        {
                            NBPTMainSystem.isPrologue = true;
                            nextScene = "ChangeName";
                            break;
                        }
                    }

                    co = MyWebRequest.Post("user/sidestory/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(co);

                    NBPTMainSystem.SideStoryData sideStoryData = NBPTMainSystem.GetSideStoryData("main_digest_01");
                    // If the side story exists and is still unread, it is started and played
                    // first. ADVManager.returnScene makes the player come back to MyPage after the
                    // Main scene.
                    if(sideStoryData != null && !sideStoryData.read)
                    {
                        NBPTMainSystem.isSideStoryPlay = true;
                        NBPTMainSystem.isPrologue = true;
                        form = new WWWForm();
                        form.AddField("sideStoryID", sideStoryData.sideStoryID);
                        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        co = MyWebRequest.Post("user/sidestory/start", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                        yield return StartCoroutine(co);
                        ADVManager.returnScene = "MyPage";
                        nextScene = "Main";
                        break;
                    }                    

                    co = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(co);
                    
                    NBPTMainSystem.StoryStatusScenarioData scenarioData = NBPTMainSystem.GetMainScenarioStatus("main_story_common");
                    // While the common main story is not fully read, the player is sent into the
                    // Story scene. The first entry of nextScenarios from user/status is started,
                    // so that array must be non-empty here.
                    if (!NBPTMainSystem.CheckMainScenarioAllReaded("main_story_common"))
                    {
                        co = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
                        yield return StartCoroutine(co);

                        NBPTMainSystem.isPrologue = true;

                        NBPTMainSystem.ScenarioStatus scenario = NBPTMainSystem.GetUserStatusScenarioStatus("main_story_common");

                        form = new WWWForm();
                        form.AddField("scenarioID", scenario.nextScenarios[0].scenarioID);
                        form.AddField("lang", Config.GetLanguage().Split('_')[1]);

                        // This start request uses the YESNO dialog type, unlike the OK_RETRY used
                        // by most other requests in this method.
                        co = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form);
                        yield return StartCoroutine(co);

                        nextScene = "Story";
                        break;
                    }

                    form = new WWWForm();
                    // Sends the device's local time formatted like "2000-01-31 13:05:09", using
                    // the current offset-aware clock rather than UTC.
                    string temp = DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    form.AddField("localTime", temp);
                    Debug.Log(temp);

                    form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    co = MyWebRequest.Post("user/homevoice/get", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                    yield return StartCoroutine(co);

                    // The following home-screen fetches run in sequence, and none of their success
                    // flags are checked before continuing.
                    co = MyWebRequest.Post("shopitem/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(co);

                    co = MyWebRequest.Post("info/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(co);

                    co = MyWebRequest.Post("banner/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(co);

                    co = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(co);

                    co = MyWebRequest.Post("event/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(co);

                    co = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(co);

                    // isStressCheckPromotion is set to the opposite of CheckStressCheckPromo(): a
                    // true result turns the promotion off.
                    if (NBPTMainSystem.CheckStressCheckPromo())
                        NBPTMainSystem.isStressCheckPromotion = false;
                    else
                        NBPTMainSystem.isStressCheckPromotion = true;

                    // Called just before isLoginBonus is read, so the login bonus branch below
                    // depends on what this check leaves in that flag.
                    NBPTMainSystem.CheckLoginBonusTime();
                    if (NBPTMainSystem.isLoginBonus)
                    {
                        co = MyWebRequest.Post("user/loginbonus/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                        yield return StartCoroutine(co);

                        // The day sent is the stored current day plus one, e.g. currentDay 2 gives
                        // day 3. currentDay is read through .Value, so it must have a value after
                        // user/loginbonus/get.
                        int nowDay = NBPTMainSystem.loginBonusGet.currentDay.Value + 1;

                        form = new WWWForm();
                        form.AddField("day", nowDay);
                        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        Debug.Log("day : " + nowDay);
                        Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                        co = MyWebRequest.Post("user/loginbonus/add", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                        yield return StartCoroutine(co);

                        form = new WWWForm();
                        // The present ID comes from the user/loginbonus/add response just above,
                        // so this must follow that request.
                        form.AddField("presentID", NBPTMainSystem.loginBonusAdd.presentID.Value.ToString());
                        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        co = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                        yield return StartCoroutine(co);

                        // Only the present/use and following status requests are checked for
                        // failure in this branch; a failure leaves the player on this screen with
                        // input restored.
                        if (!(bool)co.Current)
                        {
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        co = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
                        yield return StartCoroutine(co);

                        if (!(bool)co.Current)
                        {
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        nextScene = "LoginBonus";
                        // Pushes MyPage onto the return list so the LoginBonus scene has a
                        // destination after it.
                        ChangeSceneAsync.returnSceneName.Add("MyPage");
                        break;
                    }
                }
                break;
            case "PrologueEnd":
                break;
            case "ScenarioAlbum":
                // When returning from a side story, the finish is reported using the ID from
                // sideStoryStart, whereas the Story and MyPage cases use sideStoryFinish_Post.
                if (NBPTMainSystem.isSideStoryPlay)
                {
                    form = new WWWForm();
                    form.AddField("sideStoryID", NBPTMainSystem.sideStoryStart.sideStoryID);
                    form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    co = MyWebRequest.Post("user/sidestory/finish", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                    yield return StartCoroutine(co);
                }

                // Each of the four album refreshes below is checked, and the first failure aborts
                // the transition.
                co = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                yield return StartCoroutine(co);

                if (!(bool)co.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }

                co = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                yield return StartCoroutine(co);

                if (!(bool)co.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }

                co = MyWebRequest.Post("user/sidestory/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                yield return StartCoroutine(co);

                if (!(bool)co.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }

                // たまにスルーしてくるので、カットイン用に念のため取得
                co = MyWebRequest.Post("user/mentaltips/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                yield return StartCoroutine(co);

                if (!(bool)co.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }

                break;
            case "EventRoute":
                // Reports the end of an event scenario before refreshing event data. The choice
                // field is added only when a choice was recorded, while route is always sent.
                if (NBPTMainSystem.isEventStoryPlay)
                {
                    form = new WWWForm();
                    form.AddField("scenarioID", NBPTMainSystem.eventScenarioEnd_Post.scenarioID);
                    Debug.Log("scenarioID : " + NBPTMainSystem.eventScenarioEnd_Post.scenarioID);

                    if (NBPTMainSystem.eventScenarioEnd_Post.choice != null)
                    {
                        form.AddField("choice", (int)NBPTMainSystem.eventScenarioEnd_Post.choice);
                        Debug.Log("choice : " + (int)NBPTMainSystem.eventScenarioEnd_Post.choice);
                    }

                    form.AddField("route", (int)NBPTMainSystem.eventScenarioEnd_Post.route);
                    Debug.Log("route : " + (int)NBPTMainSystem.eventScenarioEnd_Post.route);

                    form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                    co = MyWebRequest.Post("event/scenario/end", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                    yield return StartCoroutine(co);
                }

                // This request uses the YESNO dialog type, and its failure aborts the transition
                // before GetJoiningEvent is used to build the status form.
                co = MyWebRequest.Post("event/get", MyWebRequest.ErrorDialogType.YESNO);
                yield return StartCoroutine(co);

                if (!(bool)co.Current)
                {
                    isProcessing = false;
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }

                form = new WWWForm();
                // GetJoiningEvent() must return an event here, since its eventID is read directly.
                form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                co = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                yield return StartCoroutine(co);

                break;
            case "EventMain":
                if (NBPTMainSystem.isEventStoryPlay)
                {
                    form = new WWWForm();
                    form.AddField("scenarioID", NBPTMainSystem.eventScenarioEnd_Post.scenarioID);
                    Debug.Log("scenarioID : " + NBPTMainSystem.eventScenarioEnd_Post.scenarioID);

                    if (NBPTMainSystem.eventScenarioEnd_Post.choice != null)
                    {
                        form.AddField("choice", (int)NBPTMainSystem.eventScenarioEnd_Post.choice);
                        Debug.Log("choice : " + (int)NBPTMainSystem.eventScenarioEnd_Post.choice);
                    }

                    form.AddField("route", (int)NBPTMainSystem.eventScenarioEnd_Post.route);
                    Debug.Log("route : " + (int)NBPTMainSystem.eventScenarioEnd_Post.route);

                    form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                    co = MyWebRequest.Post("event/scenario/end", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                    yield return StartCoroutine(co);
                }

                form = new WWWForm();
                form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                co = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                yield return StartCoroutine(co);

                // The outcome depends on the next scenarios after event/status. Null leads to the
                // post-ending scene after presents are refreshed. Two or more leads to the
                // end-route choice after event/end/get. Exactly one, or an empty array, keeps
                // nextScene as "EventMain".
                if (NBPTMainSystem.GetEventNextScenarios() == null)
                {
                    co = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(co);

                    nextScene = "EventEndingAfter";
                }
                else if(NBPTMainSystem.GetEventNextScenarios().Length >= 2)
                {
                    form = new WWWForm();
                    form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                    form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    co = MyWebRequest.Post("event/end/get", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                    yield return StartCoroutine(co);

                    nextScene = "EventEndRoute";
                }
                break;
            case "RouteSelect":
                co = MyWebRequest.Post("character/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                yield return StartCoroutine(co);
                break;
            case "Story":
                // A side story only reports its finish. An event story does nothing in this case.
                // Only a plain main story goes through the finish-and-advance logic below.
                if(NBPTMainSystem.isSideStoryPlay)
                {
                    form = new WWWForm();
                    form.AddField("sideStoryID", NBPTMainSystem.sideStoryFinish_Post.sideStoryID);
                    form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                    co = MyWebRequest.Post("user/sidestory/finish", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                    yield return StartCoroutine(co);
                }
                else if(!NBPTMainSystem.isEventStoryPlay)
                {
                    // 初回のみ誕生日だった場合、特別処理
                    if (NBPTMainSystem.userStatus.birthday == null && NBPTMainSystem.scenarioStart.story == 10 && NBPTMainSystem.scenarioStart.stage == 1)
                    {
                        nextScene = "BirthDayRegist";
                        break;
                    }

                    form = new WWWForm();
                    form.AddField("scenarioID", NBPTMainSystem.scenarioFinish_Post.scenarioID);
                    if (NBPTMainSystem.scenarioFinish_Post.choice != null)
                    {
                        form.AddField("choice", (int)NBPTMainSystem.scenarioFinish_Post.choice);
                        Debug.Log("choice : " + (int)NBPTMainSystem.scenarioFinish_Post.choice);
                    }

                    Debug.Log("scenarioID : " + NBPTMainSystem.scenarioFinish_Post.scenarioID);

                    form.AddField("route", (int)NBPTMainSystem.scenarioFinish_Post.route);
                    Debug.Log("route : " + (int)NBPTMainSystem.scenarioFinish_Post.route);
                    form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);

                    // During the prologue, character data is fetched before the finish request.
                    if (NBPTMainSystem.isPrologue)
                    {
                        co = MyWebRequest.Post("character/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                        yield return StartCoroutine(co);
                    }
                    co = MyWebRequest.Post("user/scenario/finish", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                    yield return StartCoroutine(co);

                    // Deducts the ticket cost of the scenario that was started, cast to int, from
                    // the story gauge.
                    NBPTMainSystem.StoryGaugeDec((int)NBPTMainSystem.scenarioStart.requiredTicket);

                    if (NBPTMainSystem.scenarioFinish.tips != null)
                    {
                        NBPTMainSystem.isShowMentalTips = true;
                    }

                    if (NBPTMainSystem.scenarioFinish.insentiveAvailableChecks != null && NBPTMainSystem.scenarioFinish.insentiveAvailableChecks.Length > 0)
                    {
                        NBPTMainSystem.isShowInsentiveAvailable = true;
                    }

                    // With no next scenario, the prologue continues to character selection;
                    // otherwise the player returns to MyPage with the end popup flagged.
                    if (NBPTMainSystem.scenarioFinish.nextScenarios == null || NBPTMainSystem.scenarioFinish.nextScenarios.Length == 0)
                    {
                        if (NBPTMainSystem.isPrologue)
                            nextScene = "SelectCharacter";
                        else
                        {
                            NBPTMainSystem.isEndPOPShow = true;
                            nextScene = "MyPage";
                        }
                    }
                    else
                    {
                        form = new WWWForm();
                        if (NBPTMainSystem.scenarioFinish.nextScenarios != null && NBPTMainSystem.scenarioFinish.nextScenarios.Length > 0)
                        {
                            // More than one next scenario means the player must choose, so the
                            // StorySelectEnd scene is loaded and nothing is started. Exactly one
                            // is started right away, and nextScene stays "Story" to play it.
                            if (NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1)
                            {
                                nextScene = "StorySelectEnd";
                                break;
                            }

                            form.AddField("scenarioID", NBPTMainSystem.scenarioFinish.nextScenarios[0].scenarioID);
                        }
                        else
                            form.AddField("scenarioID", NBPTMainSystem.scenarioFinish.firstScenarioID);

                        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        co = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, form);
                        yield return StartCoroutine(co);
                    }
                }
                break;
        }

        // Every path that reaches this point, including the empty cases, refreshes user status
        // before loading. A failure aborts with input restored and no scene change.
        co = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
        yield return StartCoroutine(co);

        if (!(bool)co.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // Both gauge recovery checks run after the fresh user status, so they work from the values
        // just received.
        NBPTMainSystem.StoryGaugeRecoverTimeCheck();
        NBPTMainSystem.MiniGameGaugeRecoverTimeCheck();

        loadsceneasync = SceneManager.LoadSceneAsync(nextScene);
        // With activation held back, Unity's load progress stops at 0.9 until activation is
        // allowed, which is why the loop below waits for 0.9 rather than 1.0.
        loadsceneasync.allowSceneActivation = false;

        int Nyuu = 0;

        while (loadsceneasync.progress < 0.9f)
        {
            gaugeMaskScript.value = loadsceneasync.progress;

            // Converts the progress to a whole percentage by truncation, e.g. progress 0.457 gives
            // Nyuu 45 and the text "45%". Because the loop exits at 0.9, the highest value shown
            // from here is 89%.
            Nyuu = (int)(loadsceneasync.progress * 100.0f);
            text.text = Nyuu.ToString() + "%";

            yield return null;
        }
        // After the wait, the gauge and text are set straight to full. One more frame is yielded
        // so they are drawn before the scene switches.
        gaugeMaskScript.value = 1.0f;
        text.text = "100%";
        yield return null;

        // Allowing activation lets the scene switch happen. Input is re-enabled right after, on
        // the shared event system object.
        loadsceneasync.allowSceneActivation = true;

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

}
