/*
 * Moves the game between Unity scenes: it fetches the server data the target scene needs, loads
 * that scene additively, makes it active and then unloads the scene it replaces. LoadSceneAsync
 * and LoadReturnSceneAsync are the entry points. Both set the shared static isProcessing flag and
 * start LoadSceneAsyncCoroutine, which maps the scene name to a case number, runs that case's
 * chain of MyWebRequest.Post calls and may switch to a different target scene. The shared event
 * system object is switched off while this runs, which blocks input. Each abort branch and the
 * normal end clear isProcessing and switch it back on. The static returnSceneName list works as a
 * back stack: SetReturnScene pushes onto it, LoadReturnSceneAsync pops from it and
 * ResetReturnScene empties it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeSceneAsync : MonoBehaviour {
    /// <summary>
    /// Holds the last name passed to LoadSceneAsync, including calls the busy guard rejects.
    /// SetReturnScene compares the active scene against it so that the destination is not pushed as
    /// its own return point.
    /// </summary>
    private string nextscene = string.Empty;
    /// <summary>
    /// Maps scene names to the case numbers of the switch in LoadSceneAsyncCoroutine. It is static
    /// and built lazily on the first non-null request, so every instance shares one table. A name
    /// missing from it skips all requests and goes straight to the scene load.
    /// </summary>
    private static Dictionary<string, int> pw = null;
    
    
    // 処理中フラグ
    public static bool isProcessing = false;
    // 戻り用シーン名
    public static List<string> returnSceneName = new List<string>();

    void Start ()
    {

	}

    /// <summary>
    /// シーン破棄時のイベント
    /// </summary>
    public void OnDisable()
    {
        // 処理中の場合はフラグを単純に落とす
        if (isProcessing == true)
        {
            // The flag is still set, so this component was disabled while a transition was
            // running. Clearing the flag keeps later transitions from being refused forever, input
            // is restored, and whichever scene is active at this moment is unloaded.
            isProcessing = false;
            NBPTMainSystem.eventSystemObj.SetActive(true);
            SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
        }
    }

    /// <summary>
    /// シーンを遷移させる
    /// 遷移先はシーン名で指定する
    /// </summary>
    /// <param name="scene">遷移先のシーン名</param>
    public void LoadSceneAsync( string scene )
    {
        // This is stored before the busy check so that SetReturnScene sees the requested
        // destination even when the load itself is skipped.
        this.nextscene = scene;
        // 処理中（多重クリック防止）の場合は飛ばす
        if (isProcessing == true) return;

        // Asking for the scene that is already active loads nothing. If the top of the back stack
        // is that same scene, it is popped so that a later back request does not target the
        // current scene. Example: stack [Top, MyPage] with MyPage active; LoadSceneAsync("MyPage")
        // leaves [Top].
        if (scene == SceneManager.GetActiveScene().name)
        {
            if (returnSceneName.Count > 0)
            {
                if (returnSceneName[returnSceneName.Count - 1] == scene)
                {
                    returnSceneName.RemoveAt(returnSceneName.Count - 1);
                }
            }
            // Input is switched back on and the method returns without touching isProcessing,
            // which stays false on this path.
            NBPTMainSystem.eventSystemObj.SetActive(true);
            return;
        }
        

        // 処理中フラグを立てる
        isProcessing = true;
        
        // The flag is set before the coroutine starts, so a second call in the same frame is
        // stopped by the guard above.
        StartCoroutine( LoadSceneAsyncCoroutine( scene ) );
    }

    /// <summary>
    /// シーンを遷移させる
    /// 遷移先はシーン名で指定する
    /// </summary>
    /// <param name="scene">遷移先のシーン名</param>
    public IEnumerator LoadSceneAsyncCoroutine(string scene)
    {
        // Input stays off for the whole transition until one of the isProcessing-clearing branches
        // or the final step turns it back on.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        IEnumerator coroutine = null;
        // The form is shared across the switch; case 14 fills it in different branches and then
        // sends it in one request.
        WWWForm wf = new WWWForm();

        // A null name never reaches the table and goes straight to the scene load below.
        if (scene != null)
        {
            if (pw == null)
            {
                pw = new Dictionary<string, int>()
                {
                    { "Main", 0},
                    { "Top", 1},//TopPage取得
                    { "StressCheckTop", 2 },//StressCheckPage取得
                    { "MyPage", 3 },//マイページ
                    { "LoginBonus", 4 },//ログインボーナス
                    { "ImageAlbum", 5 },//イメージアルバム
                    { "ScenarioAlbum", 6 },//シナリオアルバム or シナリオormTips
                    { "VoiceAlbum", 7 },//ボイスアルバム
                    { "Trade", 8 },//Trade
                    { "Gacha", 9 },//Gacha
                    { "Event", 10 },//Event
                    { "EventRoute", 11 },//EventRoute
                    { "EventMain", 12 },//EventMain
                    { "MyDate", 13 },//MyDate
                    { "Story",14 },//Story
                };
            }

            int value;
            // The switch runs only for names found in the table; any other name loads with no
            // server request.
            if (pw.TryGetValue(scene, out value))
            {
                switch (value)
                {
                    case 0:
                        // Post returns an enumerator. Running it through StartCoroutine and
                        // yielding it waits until the request finishes, and its final Current,
                        // cast to bool, reports success.
                        coroutine = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            // The abort pattern used after each request: clear the busy flag,
                            // restore input and end the coroutine. Nothing is loaded, so the
                            // current scene stays on screen.
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }
                        break;
                    case 1:
                        //adlによるプロローグからゲームに入ったときに、強制的にプロローグ分岐に入れる
                        if (PlayerPrefs.GetInt("nbpt_prologue", 0) == 0)
                        {
                            // Runs only while the PlayerPrefs key "nbpt_prologue" is 0 or missing.
                            // It looks for the scenario status with storyID "prologue_story_1"
                            // that has at least one next scenario, and starts the first of those.
                            for (int i = 0; i < NBPTMainSystem.userStatus.scenarioStatus.Length; i++)
                            {
                                if (NBPTMainSystem.userStatus.scenarioStatus[i].storyID == "prologue_story_1" && NBPTMainSystem.userStatus.scenarioStatus[i].nextScenarios.Length > 0)
                                {
                                    NBPTMainSystem.eventSystemObj.SetActive(false);

                                    wf = new WWWForm();
                                    
                                    //リクエスト発行
                                    wf.AddField("scenarioID", NBPTMainSystem.userStatus.scenarioStatus[i].nextScenarios[0].scenarioID);
                                    // The language sent is the second part of the configured
                                    // language string when split on underscores, so "a_b" gives
                                    // "b". The same expression is used for every "lang" field in
                                    // this file.
                                    wf.AddField("lang", Config.GetLanguage().Split('_')[1]);

                                    coroutine = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, wf);
                                    yield return StartCoroutine(coroutine);

                                    //JSONからのゲットに失敗したらfalse
                                    if ((bool)coroutine.Current == false)
                                    {
                                        isProcessing = false;
                                        NBPTMainSystem.eventSystemObj.SetActive(true);
                                        yield break;
                                    }

                                    // These are set only after the scenario start succeeded. The
                                    // loop keeps scanning after a match.
                                    NBPTMainSystem.scenarioStart.routeChoice = 1;
                                    NBPTMainSystem.isPrologue = true;

                                    // This reassigns the target: the SceneManager.LoadSceneAsync
                                    // call at the end uses this name, so a request for "Top" opens
                                    // "Main" instead.
                                    scene = "Main";
                                }
                            }
                        }

                        break;
                    case 2://StressCheckPage取得
                        // Case 2 needs one successful fetch before its scene loads.
                        coroutine = MyWebRequest.Post("user/check/incentive", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }
                        break;
                    case 3://マイページ
                        // Case 3 runs five fetches in a fixed order, and each must succeed before
                        // the next one starts. After these comes the home voice request, which
                        // uses a form.
                        coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        coroutine = MyWebRequest.Post("info/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        coroutine = MyWebRequest.Post("banner/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        coroutine = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        coroutine = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        // The promotion flag is set to the inverse of CheckStressCheckPromo's
                        // result: true from the check stores false.
                        if (NBPTMainSystem.CheckStressCheckPromo())
                        {
                            NBPTMainSystem.isStressCheckPromotion = false;
                        }
                        else
                        {
                            NBPTMainSystem.isStressCheckPromotion = true;
                        }


                        wf = new WWWForm();

                        // The current UTC time is converted to the device's local time and
                        // formatted with a 24-hour clock and zero-padded fields before it is sent
                        // as "localTime".
                        DateTime dt = DateTimeOffset.UtcNow.LocalDateTime;
                        var localTime = dt.ToString("yyyy-MM-dd HH:mm:ss");
                        wf.AddField("localTime", localTime);
                        Debug.Log(localTime);

                        //多言語対応
                        wf.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        // This is the last request of case 3; the case then ends and the scene
                        // load follows.
                        coroutine = MyWebRequest.Post("user/homevoice/get", MyWebRequest.ErrorDialogType.YESNO, wf);
                        yield return StartCoroutine(coroutine);

                        break;
                    case 4://ログインボーナス
                        // The login bonus state is fetched first, and CheckLoginBonusTime then
                        // decides isLoginBonus. Only when that flag is set does the case claim the
                        // day, use the resulting present and refresh the user status, in that
                        // order.
                        coroutine = MyWebRequest.Post("user/loginbonus/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        NBPTMainSystem.CheckLoginBonusTime();

                        if (NBPTMainSystem.isLoginBonus)
                        {

                            wf = new WWWForm();

                            //index指定
                            wf.AddField("day", NBPTMainSystem.loginBonusGet.currentDay.Value+1);

                            //多言語対応
                            wf.AddField("lang", Config.GetLanguage().Split('_')[1]);

                            //デバッグ
                            Debug.Log("day : " + (NBPTMainSystem.loginBonusGet.currentDay.Value + 1));
                            Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);

                            coroutine = MyWebRequest.Post("user/loginbonus/add", MyWebRequest.ErrorDialogType.YESNO, wf);
                            yield return StartCoroutine(coroutine);

                            //JSONからのゲットに失敗したらfalse
                            if ((bool)coroutine.Current == false)
                            {
                                isProcessing = false;
                                NBPTMainSystem.eventSystemObj.SetActive(true);
                                yield break;
                            }

                            //ここでプレゼントボックスの受け取り処理をする
                            wf = new WWWForm();

                            // presentID is read from the add response, so this form can only be
                            // built after the add request above has succeeded.
                            wf.AddField("presentID", NBPTMainSystem.loginBonusAdd.presentID.Value);

                            //多言語対応
                            wf.AddField("lang", Config.GetLanguage().Split('_')[1]);

                            coroutine = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, wf);
                            yield return StartCoroutine(coroutine);

                            //JSONからのゲットに失敗したらfalse
                            if ((bool)coroutine.Current == false)
                            {
                                isProcessing = false;
                                NBPTMainSystem.eventSystemObj.SetActive(true);
                                yield break;
                            }

                            //マイページのステータス取得
                            coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null);
                            yield return StartCoroutine(coroutine);

                            //JSONからのゲットに失敗したらfalse
                            if ((bool)coroutine.Current == false)
                            {
                                isProcessing = false;
                                NBPTMainSystem.eventSystemObj.SetActive(true);
                                yield break;
                            }
                                                      
                        }
                        break;
                    case 5://イメージアルバム
                        // Case 5 makes a single fetch guarded by the abort pattern.
                        coroutine = MyWebRequest.Post("user/still/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }
                        break;
                    case 6://シナリオアルバム or シナリオormTips
                        // Case 6 runs four fetches in sequence, each guarded by the abort pattern.
                        coroutine = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        coroutine = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        coroutine = MyWebRequest.Post("user/sidestory/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        coroutine = MyWebRequest.Post("user/mentaltips/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }
                        break;
                    case 7://ボイスアルバム
                        // Cases 7 and 8 each make one fetch and then continue to the scene load.
                        coroutine = MyWebRequest.Post("user/albumvoice/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);
                        break;
                    case 8://Trade
                        coroutine = MyWebRequest.Post("shopitem/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);
                        break;
                    case 9://Gacha
                        // Case 9 makes a single fetch guarded by the abort pattern.
                        coroutine = MyWebRequest.Post("user/gacha/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        
                        break;
                    case 10://Event
                        
                        // Case 10 fetches the event list. Only when GetJoiningEvent then returns
                        // an event is that event's status requested as well.
                        coroutine = MyWebRequest.Post("event/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        NBPTMainSystem.NBPTEvent currentEvent = NBPTMainSystem.GetJoiningEvent();
                        if (currentEvent != null)
                        {
                            wf = new WWWForm();

                            wf.AddField("eventID", currentEvent.eventID);
                            //多言語対応
                            wf.AddField("lang", Config.GetLanguage().Split('_')[1]);

                            coroutine = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.YESNO, wf);
                            yield return StartCoroutine(coroutine);

                            //JSONからのゲットに失敗したらfalse
                            if ((bool)coroutine.Current == false)
                            {
                                isProcessing = false;
                                NBPTMainSystem.eventSystemObj.SetActive(true);
                                yield break;
                            }
                        }
                        break;
                    case 11://EventRoute

                        wf = new WWWForm();

                        // Case 11 requests the status and then the end data for the event
                        // GetJoiningEvent returns, each call with a new form.
                        wf.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                        //多言語対応
                        wf.AddField("lang", Config.GetLanguage().Split('_')[1]);

                        coroutine = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.YESNO, wf);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        wf = new WWWForm();
                        wf.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                        //多言語対応
                        wf.AddField("lang", Config.GetLanguage().Split('_')[1]);

                        coroutine = MyWebRequest.Post("event/end/get", MyWebRequest.ErrorDialogType.YESNO, wf);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        break;
                    case 12://EventMain
                        
                        wf = new WWWForm();

                        // Case 12 requests the joining event's status and its reward status. It
                        // then starts the event's current scenario, but only if
                        // GetEventCurrentScenarioID returns a non-null ID.
                        wf.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                        //多言語対応
                        wf.AddField("lang", Config.GetLanguage().Split('_')[1]);

                        coroutine = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.YESNO, wf);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }
                        
                        wf = new WWWForm();

                        wf.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                        //多言語対応
                        wf.AddField("lang", Config.GetLanguage().Split('_')[1]);

                        coroutine = MyWebRequest.Post("event/reward/status", MyWebRequest.ErrorDialogType.YESNO, wf);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }


                        string eventScenarioID = NBPTMainSystem.GetEventCurrentScenarioID();
                        if (eventScenarioID != null)
                        {
                            wf.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                            //誰向けでもないイベントシナリオを始めるパターン
                            wf.AddField("scenarioID", NBPTMainSystem.GetEventCurrentScenarioID());
                            wf.AddField("lang", Config.GetLanguage().Split('_')[1]);

                            coroutine = MyWebRequest.Post("event/scenario/start", MyWebRequest.ErrorDialogType.YESNO, wf);
                            yield return StartCoroutine(coroutine);

                            //JSONからのゲットに失敗したらfalse
                            if ((bool)coroutine.Current == false)
                            {
                                isProcessing = false;
                                NBPTMainSystem.eventSystemObj.SetActive(true);
                                yield break;
                            }
                        }
                        break;
                    case 13://MyDate
                        // Case 13 needs story status, the story list and the character list before
                        // it can build the per-character summaries below.
                        coroutine = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        coroutine = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        coroutine = MyWebRequest.Post("character/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }
                        
                        // For each character i, this finds the first story whose characterID
                        // matches. It then scans every scenario status for that storyID, which
                        // gives the affection value and, where a current scenario ID is set, that
                        // scenario's title through a start request. Example: a match with
                        // currentStoryPoint 40 stores affection 40.
                        for (int i = 0; i < NBPTMainSystem.characterGet.characters.Length; i++)
                        {
                            NBPTMainSystem.MyData data = new NBPTMainSystem.MyData();
                            data.charaID = NBPTMainSystem.characterGet.characters[i].characterID;
                            //StoryID
                            for (int j = 0; j < NBPTMainSystem.storyGet.stories.Length; j++)
                            {
                                if (NBPTMainSystem.storyGet.stories[j].characterID == NBPTMainSystem.characterGet.characters[i].characterID)
                                {
                                    data.storyID = NBPTMainSystem.storyGet.stories[j].storyID;

                                    //好感度取得
                                    for (int k = 0; k < NBPTMainSystem.userStatus.scenarioStatus.Length; k++)
                                    {
                                        if (NBPTMainSystem.userStatus.scenarioStatus[k].storyID == data.storyID)
                                        {
                                            data.affection = NBPTMainSystem.userStatus.scenarioStatus[k].currentStoryPoint;

                                            //currentScenario名取得
                                            if (NBPTMainSystem.userStatus.scenarioStatus[k].currentScenarioID != null && NBPTMainSystem.userStatus.scenarioStatus[k].currentScenarioID != string.Empty)
                                            {
                                                wf = new WWWForm();

                                                //リクエスト発行
                                                wf.AddField("scenarioID", NBPTMainSystem.userStatus.scenarioStatus[k].currentScenarioID);
                                                wf.AddField("lang", Config.GetLanguage().Split('_')[1]);

                                                coroutine = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, wf);
                                                yield return StartCoroutine(coroutine);

                                                //JSONからのゲットに失敗したらfalse
                                                if ((bool)coroutine.Current == false)
                                                {
                                                    isProcessing = false;
                                                    NBPTMainSystem.eventSystemObj.SetActive(true);
                                                    yield break;
                                                }

                                                data.scenario = NBPTMainSystem.scenarioStart.title;
                                            }
                                        }
                                    }
                                    

                                    // Leaves the story loop after the first matching story, so a
                                    // character with several stories uses only the first.
                                    break;
                                }
                            }
                            
                            // The summary is stored at the same index the character has in
                            // characterGet. It is stored even when no story matched, in which case
                            // only charaID is filled.
                            NBPTMainSystem.mydata[i] = data;
                        }
                        break;
                    case 14://Story
                        
                        // Case 14 picks the scenario to start from the current scenario status.
                        // Several next scenarios mean the player still has a branch to resolve.
                        // Exactly one means that scenario is started. None means the story's first
                        // scenario is started.
                        NBPTMainSystem.ScenarioStatus current = NBPTMainSystem.GetCurrentScenarioStatus();
                        if ( current.nextScenarios != null && current.nextScenarios.Length > 0)
                        {
                            if (current.nextScenarios.Length > 1)
                            {
                                //世界に、選択肢分岐がまだ終わってない場合は代わりのシーンに飛ばす
                                scene = "StorySelectEnd";
                                // This break leaves the switch, so no scenario is started and the
                                // load below opens "StorySelectEnd". Example: nextScenarios of
                                // length 2.
                                break;
                            }
                            else
                            {
                                wf.AddField("scenarioID", current.nextScenarios[0].scenarioID);
                            }
                        }
                        else
                        {
                            
                            // With no next scenarios, the story list is fetched, and every story
                            // whose storyID equals the current one adds its firstScenarioID to the
                            // form.
                            coroutine = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO, null, true, null);
                            yield return StartCoroutine(coroutine);

                            //JSONからのゲットに失敗したらfalse
                            if ((bool)coroutine.Current == false)
                            {
                                isProcessing = false;
                                NBPTMainSystem.eventSystemObj.SetActive(true);
                                yield break;
                            }

                            
                            for (int j = 0; j < NBPTMainSystem.storyGet.stories.Length; j++)
                            {
                                if (NBPTMainSystem.storyGet.stories[j].storyID == current.storyID)
                                {
                                    wf.AddField("scenarioID", NBPTMainSystem.storyGet.stories[j].firstScenarioID);
                                }
                            }
                            
                        }

                        // Both the single-next and the no-next branches send their scenario ID in
                        // this one start request.
                        wf.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        coroutine = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, wf);
                        yield return StartCoroutine(coroutine);

                        //JSONからのゲットに失敗したらfalse
                        if ((bool)coroutine.Current == false)
                        {
                            isProcessing = false;
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        break;
                }
            }
        }


        // シーンを読み込む
        // LoadSceneMode.Additive -> 既存シーンを保持したまま、新たにシーンを読み込む
        yield return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        // The loaded scene is looked up by name, and the old active scene is captured before
        // SetActiveScene. After that switch, GetActiveScene would return the new scene and the old
        // one could not be found for unloading.
        Scene loadScene = SceneManager.GetSceneByName(scene);
        // 処理終了後にアンロードするシーンを設定
        Scene unloadScene = SceneManager.GetActiveScene();

        // ロードしたシーンを有効化
        SceneManager.SetActiveScene(loadScene);

        // 遷移直後の処理が完了するまで待機
        yield return null;

        // 言語画像を切り替える処理が完了するまで待機
        while (ChangeImageLanguageType.isProcessing == true)
        {
            // Waits one frame at a time until ChangeImageLanguageType reports that its language
            // image swap is finished.
            yield return null;
        }


        // 処理終了スイッチをfalseにする
        isProcessing = false;

        // Input comes back and the previous scene is unloaded. The unload is started but not
        // awaited.
        NBPTMainSystem.eventSystemObj.SetActive(true);

        // 遷移元のシーンを破棄
        SceneManager.UnloadSceneAsync(unloadScene);
    }

    /// <summary>
    /// 戻り先のシーンを指定してシーンを遷移させる
    /// </summary>
    public void LoadReturnSceneAsync()
    {
        // 戻り用シーンが無い場合は処理をしない
        if (returnSceneName.Count == 0) return;

        // 処理中（多重クリック防止）の場合は飛ばす
        if (isProcessing == true) return;

        // 現在のシーンと戻りのシーンが同じであれば処理をしない
        if (returnSceneName[returnSceneName.Count - 1] == SceneManager.GetActiveScene().name) return;

        // 処理中フラグを立てる
        isProcessing = true;

        // This point is reached only when the stack is non-empty, no transition is running and the
        // top entry differs from the active scene; otherwise nothing is popped. The entry is
        // removed before loading, so a failed request still consumes it.
        string scene = returnSceneName[returnSceneName.Count - 1];
        returnSceneName.RemoveAt(returnSceneName.Count - 1);

        StartCoroutine(LoadSceneAsyncCoroutine(scene));
    }

    /// <summary>
    /// 戻るシーンを設定する
    /// </summary>
    public void SetReturnScene()
    {
        // Pushes the active scene unless it equals the last requested destination. Example: with
        // Top active, LoadSceneAsync("MyPage") followed by SetReturnScene pushes Top, because the
        // active scene only changes when the load finishes. Repeated calls push duplicates.
        if (nextscene != SceneManager.GetActiveScene().name)
        {
            returnSceneName.Add(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// 戻るシーンをリセットする
    /// </summary>
    public void ResetReturnScene()
    {
        // The list is static, so clearing it empties the back stack for every instance.
        returnSceneName.Clear();
    }

    /// <summary>
    /// 戻るシーンがあるかどうか
    /// </summary>
    /// <returns></returns>
    public static bool CheckExistReturnScene()
    {
        // Static check that returns true when the back stack holds one or more scene names.
        if (returnSceneName.Count == 0) return false;

        return true;
    }
}
