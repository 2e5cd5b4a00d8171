/*
 * Sends POST requests to the game server as a coroutine. On failure it retries or shows a dialog,
 * as chosen by ErrorDialogType. On success it routes the response body, keyed by endpoint path, to
 * a handler that turns the JSON into static fields on NBPTMainSystem using LitJson. Post drives
 * the send loop and reads the result of CheckRequestErrorAndSwitchAPIFunc, which sorts the
 * response into error or success and runs the matching API_ handler only for a successful one.
 * Several handlers do more than store the response: they overwrite the shared coin total, gauges
 * or names, write PlayerPrefs, or update caches that earlier calls filled (store items, scenario
 * status, login bonus). Callers run Post as a coroutine and take its outcome from the final
 * yielded bool.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections;
using UnityEngine.Networking;

/// <summary>
/// 通信
/// </summary>
public class MyWebRequest : MonoBehaviour
{
    /// <summary>
    /// Post reads this only after a failed exchange. On a network error every value except NONE
    /// shows an OK dialog and then retries, while NONE retries at once with no dialog. The
    /// per-value notes below therefore describe only what happens when the server returns an HTTP
    /// error.
    /// </summary>
    public enum ErrorDialogType
    {
        YESNO,// ダイアログを表示してYESだったら通信やり直す
        OK,// ダイアログを表示してOKだったらそのまま終わる
        OK_RETRY,// ダイアログを表示してOKだったら通信やり直す
        NOTIFY,// ダイアログ表示しない
        NONE,// 何もしない
        NONE_RETRY,// 何もしないで再生成
    }

    /// <summary>
    /// These Unity callbacks are empty. Every other member is static, so Post and the handlers work
    /// without any instance of this component in a scene.
    /// </summary>
    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// POST送信
    /// </summary>
    /// <param name="url">URLの一番後ろの名称</param>
    /// <param name="errorDialogType">通信エラーが発生した時に表示するダイアログのタイプ</param>
    /// <param name="form">フォームデータ</param>
    /// <param name="eventSystemActiveChange">処理実行中にイベンドシステムをオフにするか</param>
    /// <param name="dialogText">ダイアログを表示するときのテキスト流し込み処理</param>
    public static IEnumerator Post(string url, ErrorDialogType errorDialogType, WWWForm form = null, bool eventSystemActiveChange = true, string dialogText = null, string postJson = null)
    {
        // Clears the shared error slot so that an error from an earlier call is not read as this
        // call's error. CheckRequestErrorAndSwitchAPIFunc fills it again only when the server
        // answers with an HTTP error.
        NBPTMainSystem.apiError = null;
        // Holds the outcome handed back as the last yielded value. It is false only when the
        // player declines a YESNO retry, after the OK dialog, or for NONE on an HTTP error.
        // Success, NOTIFY, the auth-error dialog, a 429 and the transfer/do hour case all leave it
        // true.
        bool ret = true;

        if (form != null)
        {
            Debug.Log("formあり");
        }
        else
        {
            Debug.Log("formなし");
            // The default form carries only the language code. It is built once, outside the loop,
            // so every retry sends the same fields.
            form = new WWWForm();
            // Sends the part of the language setting after its first underscore: "ab_cd" sends
            // "cd". The setting must contain an underscore, or the [1] index throws.
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
        }

        // Each pass sends one request. A continue starts a fresh attempt, and the break at the
        // bottom is the only way out of the loop.
        while (true)
        {
            if (eventSystemActiveChange)
            {
                // Turns UI input off while the request runs. Each error path that shows a dialog
                // turns it back on first, and the next pass turns it off again.
                NBPTMainSystem.eventSystemObj.SetActive(false);
            }

            Debug.Log(NBPTMainSystem.apiURL + url);
            // A new UnityWebRequest is built on every pass because a request object can be sent
            // only once.
            UnityWebRequest request = UnityWebRequest.Post(NBPTMainSystem.apiURL + url, form);
            // Every request carries the current token. API_Register and API_TransferDo replace
            // NBPTMainSystem.userToken, so requests sent after them use the new token.
            request.SetRequestHeader("X-USER-TOKEN", NBPTMainSystem.userToken);

            if (postJson != null)
            {
                Debug.Log(postJson);
                // POSTするデータをbyte配列に格納
                var bytes = System.Text.Encoding.UTF8.GetBytes(postJson);
                // Replacing the upload handler swaps the form-encoded body for the raw UTF-8 JSON.
                // When postJson is set, the form fields are not sent as the body.
                request.uploadHandler = new UploadHandlerRaw(bytes);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
            }

            // Suspends the coroutine until the exchange finishes or fails.
            yield return request.Send();

            // A network error means no server response was received, so this branch runs before
            // CheckRequestErrorAndSwitchAPIFunc and no handler runs.
            if (request.isNetworkError)
            {
                // With NONE, a network error reissues the request at once, shows no dialog and
                // leaves the event system off. It keeps doing this until the connection works.
                if(errorDialogType == ErrorDialogType.NONE)
                {
                    continue;
                }

                // イベントシステムを止めているかもしれないので起動
                if (eventSystemActiveChange)
                {
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                }

                // 無通信時はリトライを無理矢理させるためダイアログ表示し続ける
                if (dialogText == null)
                {
                    // Once dialogText is set here it stays set for the rest of this call. Any
                    // later error dialog in the same call shows this text instead of its own
                    // case's default.
                    dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress);
                }
                // For every type except NONE, acknowledging this dialog sends the request again.
                // The loop does not end while the network stays down.
                yield return FileManager.myDialog.ShowDialogOK(dialogText);
                continue;
            }

            // Returns true only for an HTTP error, whether or not its body parsed. Success, a 429
            // and the transfer/do hour case return false, which skips straight to the loop exit
            // with ret still true.
            if (CheckRequestErrorAndSwitchAPIFunc(request, url))
            {
                // 別端末でログインしていた場合
                if (PlayerPrefs.GetString("nbpt_user_token", null) != null && NBPTMainSystem.apiError.errors == "auth error")
                {
                    // イベントシステムを止めているかもしれないので起動
                    NBPTMainSystem.eventSystemObj.SetActive(true);

                    // This path ignores errorDialogType and turns UI input on even when
                    // eventSystemActiveChange is false. It shows one OK dialog and exits with ret
                    // still true.
                    dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanNotLogInBecauseItIsAHandedOverAccount);

                    yield return FileManager.myDialog.ShowDialogOK(dialogText);
                }
                else
                {
                    // 通信エラー時の処理を指定してある場合
                    switch (errorDialogType)
                    {
                        // Asks the player whether to retry. YES sends the request again and NO
                        // ends the call with ret false.
                        case ErrorDialogType.YESNO:

                            // イベントシステムを止めているかもしれないので起動
                            if (eventSystemActiveChange)
                            {
                                NBPTMainSystem.eventSystemObj.SetActive(true);
                            }

                            // 別端末引き継ぎ時に通常ログインを試みると引き継ぎ用のエラーが返ってくるのでそちらを確認。
                            if (PlayerPrefs.GetString("nbpt_user_token", null) != null && NBPTMainSystem.apiError.errors == "auth error")
                            {
                                // 別端末で始めたから一つの端末でしかプレイできないよというエラー
                                dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanNotLogInBecauseItIsAHandedOverAccount);
                            }
                            else if (dialogText == null)
                            {
                                // 接続に失敗しました、再度接続しますか？（YESNO）
                                dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.couldNotConnectToTheNetworkDoYouWantToReconnect);
                            }

                            // GetReturnYESNO is read only after this yield completes, so the
                            // answer it returns comes from this dialog.
                            yield return FileManager.myDialog.ShowDialogYESNO(dialogText, string.Empty, MyDialog.POPSIZE.M);
                            // ダイアログでYESが押されたらもう一度通信する
                            if (FileManager.myDialog.GetReturnYESNO())
                            {
                                // A continue inside the switch applies to the enclosing while
                                // loop, so YES reissues the request.
                                continue;
                            }
                            // そのまま抜けてきた場合、上位のリトライ処理を試みないように関数自体の返り値をfalse
                            else
                            {
                                ret = false;
                            }

                            // This break leaves only the switch. The break after the switch then
                            // leaves the loop.
                            break;
                        // Shows one OK dialog and ends the call with ret false, so the caller
                        // knows the request did not succeed.
                        case ErrorDialogType.OK:

                            // イベントシステムを止めているかもしれないので起動
                            if (eventSystemActiveChange)
                            {
                                NBPTMainSystem.eventSystemObj.SetActive(true);
                            }

                            if (dialogText == null)
                            {
                                // 通信のやり取りに失敗しました、しばらくたってから再度お試しください（OK）
                                dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress);
                            }

                            yield return FileManager.myDialog.ShowDialogOK(dialogText);

                            ret = false;

                            break;
                        // Shows an OK dialog and then reissues the request. The only way out is a
                        // later response that is not an HTTP error.
                        case ErrorDialogType.OK_RETRY:

                            // イベントシステムを止めているかもしれないので起動
                            if (eventSystemActiveChange)
                            {
                                NBPTMainSystem.eventSystemObj.SetActive(true);
                            }

                            if (dialogText == null)
                            {
                                dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress);
                            }

                            yield return FileManager.myDialog.ShowDialogOK(dialogText);
                            // ダイアログでOKが押されたらもう一度通信する
                            continue;
                        // Shows no dialog and exits with ret true. The parsed error stays in
                        // NBPTMainSystem.apiError for the caller to inspect.
                        case ErrorDialogType.NOTIFY:
                            break;
                        // Shows no dialog. Setting ret to false is the only sign of failure the
                        // caller gets, apart from apiError.
                        case ErrorDialogType.NONE:
                            // 上位呼び出しの為にfalse
                            ret = false;

                            break;
                        // Reissues the request at once with no dialog, for as long as the server
                        // keeps returning an HTTP error.
                        case ErrorDialogType.NONE_RETRY:
                            continue;


                    }
                }
            }

            // Reached after success or after a case that chose to stop, and ends the retry loop.
            break;
        }

        // The final yielded value is the outcome. A caller that steps the enumerator itself finds
        // it in Current after the last MoveNext.
        yield return ret;

    }

    /// <summary>
    /// サーバープログラムからくるエラー
    /// </summary>
    public static bool CheckRequestErrorAndSwitchAPIFunc(UnityWebRequest request, string url)
    {
        // Too Many Requests
        if (request.responseCode == 429)
        {
            // A 429 is logged and reported as no error. Post then shows no dialog, does not retry
            // and returns true, and no handler runs.
            Debug.Log(request.responseCode);
            Debug.Log(request.downloadHandler.text);
            Debug.Log("エラー");
            return false;
        }

        // Post calls this only after ruling out network errors, so this branch covers every
        // successful status code.
        if (!request.isHttpError)
        {
            Debug.Log(request.downloadHandler.text);
            // Dispatch uses the exact path string given to Post. A path with no case, and
            // user/sidestory/finish, is only logged.
            switch (url)
            {
                case "user/still/get":
                    API_StillGet(request);
                    break;
                case "user/scenario/start":
                    API_ScenarioStart(request);
                    break;
                case "user/scenario/finish":
                    API_ScenarioFinish(request);
                    break;
                case "user/story/get":
                    API_StoryGet(request);
                    break;
                case "user/stage/get":
                    API_StageGet(request);
                    break;
                case "user/status":
                    API_UserStatus(request);
                    break;
                case "user/name/save":
                    API_NameSave(request);
                    break;
                case "user/birthday/save":
                    API_BirthdaySave(request);
                    break;
                case "asset/get":
                    API_AssetGet(request);
                    break;
                case "user/register":
                    API_Register(request);
                    break;
                case "info/get":
                    API_InfoGet(request);
                    break;
                case "user/present/add":
                    API_PresentAdd(request);
                    break;
                case "user/present/get":
                    API_PresentGet(request);
                    break;
                case "user/present/use":
                    API_PresentUse(request);
                    break;
                case "transfer/password/save":
                    API_TransferPasswordSave(request);
                    break;
                case "transfer/do":
                    API_TransferDo(request);
                    break;
                case "app/version/get":
                    API_AppVersionGet(request);
                    break;
                case "user/storypoint/addStoryGauge":
                    API_AddStoryGauge(request);
                    break;
                case "time/get":
                    API_TimeGet(request);
                    break;
                case "user/storystatus/get":
                    API_StoryStatusGet(request);
                    break;
                case "character/get":
                    API_CharacterGet(request);
                    break;
                case "user/loginbonus/get":
                    API_LoginBonusGet(request);
                    break;
                case "user/loginbonus/add":
                    API_LoginBonusAdd(request);
                    break;
                case "user/storypoint/addStoryPoint":
                    API_AddStoryPoint(request);
                    break;
                case "storeitem/get":
                    API_StoreItemGet(request);
                    break;
                case "storeitem/log/add":
                    API_StoreItemLogAdd(request);
                    break;
                case "user/gacha/get":
                    API_GachaGet(request);
                    break;
                case "user/gacha/detail":
                    API_GachaDetail(request);
                    break;
                case "user/gacha/play":
                    API_GachaPlay(request);
                    break;
                case "user/sidestory/get":
                    API_SideStoryGet(request);
                    break;
                case "user/sidestory/start":
                    API_SideStoryStart(request);
                    break;
                case "user/sidestory/finish":
                    break;
                case "event/get":
                    API_EventGet(request);
                    break;
                case "event/start":
                    API_EventStart(request);
                    break;
                case "event/scenario/start":
                    API_EventScenarioStart(request);
                    break;
                case "event/scenario/end":
                    API_EventScenarioEnd(request);
                    break;
                case "event/status":
                    API_EventStatus(request);
                    break;
                case "event/end":
                    API_EventEnd(request);
                    break;
                case "event/storypoint/add":
                    API_EventStoryPointAdd(request);
                    break;
                case "event/end/get":
                    API_EventEndGet(request);
                    break;
                case "event/reward/status":
                    API_EventRewardStatus(request);
                    break;
                case "minigame/get":
                    API_MiniGameGet(request);
                    break;
                case "user/minigame/play":
                    API_MiniGamePlay(request);
                    break;
                case "user/missionpoint/add":
                    API_MissionPointAdd(request);
                    break;
                case "event/missionpoint/add":
                    API_EventMissionPointAdd(request);
                    break;
                case "user/mentaltips/get":
                    API_MentalTipsGet(request);
                    break;
                case "user/check/get":
                    API_CheckGet(request);
                    break;
                case "user/check/start":
                    API_CheckStart(request);
                    break;
                case "user/check/finish":
                    API_CheckFinish(request);
                    break;
                case "user/stamina/add":
                    API_StaminaAdd(request);
                    break;
                case "user/homevoice/get":
                    API_HomeVoiceGet(request);
                    break;
                case "user/albumvoice/get":
                    API_AlbumVoiceGet(request);
                    break;
                case "shopitem/get":
                    API_ShopItemGet(request);
                    break;
                case "user/check/incentive":
                    API_CheckIncentive(request);
                    break;
                case "banner/get":
                    API_BannerGet(request);
                    break;
            }
        }
        else
        {
            // An HTTP error status arrives here, and its body is expected to be the server's error
            // JSON.
            Debug.Log(request.downloadHandler.text);

            //これさえすれば、ハンドリングしてくれます。
            try
            {
                // Fills the shared apiError that Post checks for the "auth error" text. If parsing
                // throws, the assignment never happens and the catch below replaces the value.
                NBPTMainSystem.apiError = JsonMapper.ToObject<NBPTMainSystem.APIError>(request.downloadHandler.text);
            }
            catch
            {
                // A body that is not valid APIError JSON leaves an empty APIError in place. This
                // path turns UI input back on unconditionally and counts the response as an error.
                NBPTMainSystem.eventSystemObj.SetActive(true);
                NBPTMainSystem.apiError = new NBPTMainSystem.APIError();
                return true;
            }

            // Only the transfer/do case acts here. Every other path goes on to the logging below
            // and returns the HTTP error result.
            switch (url)
            {
                case "user/still/get":
                    break;
                case "user/scenario/start":
                    break;
                case "user/scenario/finish":
                    break;
                case "user/story/get":
                    break;
                case "user/stage/get":
                    break;
                case "user/status":
                    break;
                case "user/name/save":
                    break;
                case "user/birthday/save":
                    break;
                case "asset/get":
                    break;
                case "user/register":
                    break;
                case "info/get":
                    break;
                case "user/present/add":
                    break;
                case "user/present/get":
                    break;
                case "user/present/use":
                    break;
                case "transfer/password/save":
                    break;
                case "transfer/do":
                    // For transfer/do, an error body that carries hour is reported as no error.
                    // Post shows no dialog and returns true, and the details stay in apiError.
                    if (NBPTMainSystem.apiError.hour != null)
                    {
                        Debug.Log(request.responseCode);
                        Debug.Log(request.downloadHandler.text);
                        Debug.Log("エラー");
                        return false;
                    }
                    break;
                case "app/version/get":
                    break;
                case "user/storypoint/addStoryGauge":
                    break;
                case "time/get":
                    break;
                case "user/storystatus/get":
                    break;
                case "character/get":
                    break;
                case "user/loginbonus/get":
                    break;
                case "user/loginbonus/add":
                    break;
                case "user/storypoint/addStoryPoint":
                    break;
                case "storeitem/log/add":
                    break;
                case "user/gacha/get":
                    break;
                case "user/gacha/detail":
                    break;
                case "user/gacha/play":
                    break;
                case "user/sidestory/get":
                    break;
                case "user/sidestory/start":
                    break;
                case "user/sidestory/finish":
                    break;
                case "event/get":
                    break;
                case "minigame/get":
                    break;
                case "user/minigame/play":
                    break;
                case "user/missionpoint/add":
                    break;
                case "event/missionpoint/add":
                    break;
                case "user/mentaltips/get":
                    break;
                case "user/check/get":
                    break;
                case "user/check/start":
                    break;
                case "user/check/finish":
                    break;
                case "user/stamina/add":
                    break;
                case "user/homevoice/get":
                    break;
                case "user/albumvoice/get":
                    break;
                case "shopitem/get":
                    break;
                case "user/check/incentive":
                    break;
            }

            Debug.Log(request.responseCode);
            Debug.Log(request.downloadHandler.text);
            Debug.Log("エラー");
        }

        // At this point the result equals isHttpError: false after a dispatched success, and true
        // after an error body that parsed.
        return request.isHttpError;
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_StoreItemLogAdd(UnityWebRequest request)
    {
        // Copies the new purchaseCount onto the first cached store item whose storeItemID matches.
        // It relies on storeItemGet from an earlier storeitem/get call and changes nothing when no
        // item matches.
        NBPTMainSystem.StoreItemLog storeItemLog = JsonMapper.ToObject<NBPTMainSystem.StoreItemLog>(request.downloadHandler.text);

        for (int i = 0; i < NBPTMainSystem.storeItemGet.storeItems.Length; i++)
        {
            if (NBPTMainSystem.storeItemGet.storeItems[i].storeItemID == storeItemLog.storeItemID)
            {
                NBPTMainSystem.storeItemGet.storeItems[i].purchaseCount = storeItemLog.purchaseCount;
                break;
            }
        }

    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_StoreItemGet(UnityWebRequest request)
    {
        // Replaces the store cache and rebuilds purchaseProducts as a parallel array. Index i of
        // each array describes the same item.
        NBPTMainSystem.storeItemGet = JsonMapper.ToObject<NBPTMainSystem.StoreItemGet>(request.downloadHandler.text);

        NBPTMainSystem.purchaseProducts = new Purchaser.PurchaseProduct[NBPTMainSystem.storeItemGet.storeItems.Length];

        // Reset before the loop so a true value from an earlier call cannot outlive a catalogue
        // that no longer has a sale.
        NBPTMainSystem.isIAPSale = false;

        for (int i = 0; i < NBPTMainSystem.storeItemGet.storeItems.Length; i++)
        {
            NBPTMainSystem.purchaseProducts[i] = new Purchaser.PurchaseProduct();

            NBPTMainSystem.purchaseProducts[i].UnityProductId = NBPTMainSystem.storeItemGet.storeItems[i].storeItemID;
            NBPTMainSystem.purchaseProducts[i].ItemId = NBPTMainSystem.storeItemGet.storeItems[i].presentID;
            NBPTMainSystem.purchaseProducts[i].ImageFile = NBPTMainSystem.storeItemGet.storeItems[i].imagePath;
            NBPTMainSystem.purchaseProducts[i].IsSale = NBPTMainSystem.storeItemGet.storeItems[i].isSale;

            if (NBPTMainSystem.purchaseProducts[i].IsSale)
            {
                // A sale counts only when both numbers are present and the limit is still above
                // the count. A limit of 3 with a count of 1 sets the flag; 3 with 3 does not. The
                // flag is never cleared inside the loop, so any one qualifying item is enough.
                if (NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit != null &&
                    NBPTMainSystem.storeItemGet.storeItems[i].purchaseCount != null &&
                    NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit > NBPTMainSystem.storeItemGet.storeItems[i].purchaseCount)
                    NBPTMainSystem.isIAPSale = true;
            }

            // Limit and order are copied only when the server sends them. Otherwise the product
            // keeps the value it had when it was created.
            if (NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit != null)
                NBPTMainSystem.purchaseProducts[i].purchaseLimit = NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit.Value;

            if (NBPTMainSystem.storeItemGet.storeItems[i].order != null)
                NBPTMainSystem.purchaseProducts[i].order = NBPTMainSystem.storeItemGet.storeItems[i].order.Value;
        }

    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_TimeGet(UnityWebRequest request)
    {
        // Only replaces the cached server-time response.
        NBPTMainSystem.timeGet = JsonMapper.ToObject<NBPTMainSystem.TimeGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_AddStoryGauge(UnityWebRequest request)
    {
        // Stores the response and overwrites the player's coin total with the server's point
        // value. The value is replaced, not added to.
        NBPTMainSystem.addStoryGauge = JsonMapper.ToObject<NBPTMainSystem.AddStoryGauge>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.addStoryGauge.point;

        // The response must contain addGauge, because .Value on a missing nullable throws
        // InvalidOperationException. That would happen after coin has already been updated.
        NBPTMainSystem.StoryGaugeAdd(NBPTMainSystem.addStoryGauge.addGauge.Value);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_AddStoryPoint(UnityWebRequest request)
    {
        // Same pattern as API_AddStoryGauge: the coin total is replaced by the server's point
        // value.
        NBPTMainSystem.addStoryPoint = JsonMapper.ToObject<NBPTMainSystem.AddStoryPoint>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.addStoryPoint.point;

        // Passes the server's story point for the scenario currently being played into the shared
        // scenario status.
        NBPTMainSystem.SetCurrentScenarioStatus_CurrentStoryPoint(NBPTMainSystem.addStoryPoint.currentStoryPoint);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_AppVersionGet(UnityWebRequest request)
    {
        // Replaces the version list. isUpdate becomes true if any android entry's version is not
        // the literal "1.0.0".
        NBPTMainSystem.appVersions = JsonMapper.ToObject<NBPTMainSystem.AppVersions>(request.downloadHandler.text);

        for (int i = 0; i < NBPTMainSystem.appVersions.versions.Length; i++)
        {
            // This loop only ever sets the flag to true, so a true left by an earlier call stays
            // even if the new list has no newer android version.
            if (NBPTMainSystem.appVersions.versions[i].platform == "android" && NBPTMainSystem.appVersions.versions[i].version != "1.0.0")
            {
                NBPTMainSystem.isUpdate = true;
            }
        }

    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_TransferPasswordSave(UnityWebRequest request)
    {
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_TransferDo(UnityWebRequest request)
    {
        // Adopts the token and user id of the transferred account. userID.Value throws if the
        // response has no id.
        NBPTMainSystem.TransferDo transferDo = JsonMapper.ToObject<NBPTMainSystem.TransferDo>(request.downloadHandler.text);
        NBPTMainSystem.userToken = transferDo.userToken;
        NBPTMainSystem.userStatus.userID = transferDo.userID.Value;

        // The settings to keep are read before DeleteAll so they can be written back afterwards.
        // Missing keys come back as their defaults (language 3, flags 0, empty timestamps) and are
        // then stored as real values.
        var languageType = PlayerPrefs.GetInt("nbpt_language_type", 3);
        var first_startup = PlayerPrefs.GetInt("nbpt_first_startup", 0);
        var first_privacypolicy = PlayerPrefs.GetInt("nbpt_first_privacy_policy", 0);

        var first_timeStamp_ja = PlayerPrefs.GetString("nbpt_timestamp_ja", string.Empty);
        var first_timeStamp_de = PlayerPrefs.GetString("nbpt_timestamp_de", string.Empty);
        var first_timeStamp_fr = PlayerPrefs.GetString("nbpt_timestamp_fr", string.Empty);
        var first_timeStamp_en = PlayerPrefs.GetString("nbpt_timestamp_en", string.Empty);

        // Clears every stored preference, including the previous account's token, id, transfer
        // code and any other saved progress.
        PlayerPrefs.DeleteAll();

        PlayerPrefs.SetString("nbpt_user_token", transferDo.userToken);
        PlayerPrefs.SetString("nbpt_transfer_code", transferDo.transferCode);
        PlayerPrefs.SetInt("nbpt_user_id", transferDo.userID.Value);
        NBPTMainSystem.userToken = transferDo.userToken;
        // Both gauges are reset to their maximum in PlayerPrefs and in memory, so the transferred
        // account starts with full gauges.
        PlayerPrefs.SetInt("nbpt_story_gauge", NBPTMainSystem.storyGaugeMax);
        PlayerPrefs.SetInt("nbpt_minigame_gauge", NBPTMainSystem.miniGameGaugeMax);
        NBPTMainSystem.storyGauge = NBPTMainSystem.storyGaugeMax;
        NBPTMainSystem.miniGameGauge = NBPTMainSystem.miniGameGaugeMax;

        PlayerPrefs.SetInt("nbpt_language_type", languageType);
        PlayerPrefs.SetInt("nbpt_first_startup", first_startup);
        PlayerPrefs.SetInt("nbpt_first_privacy_policy", first_privacypolicy);

        PlayerPrefs.SetString("nbpt_timestamp_ja", first_timeStamp_ja);
        PlayerPrefs.SetString("nbpt_timestamp_de", first_timeStamp_de);
        PlayerPrefs.SetString("nbpt_timestamp_fr", first_timeStamp_fr);
        PlayerPrefs.SetString("nbpt_timestamp_en", first_timeStamp_en);

        // Flushes the rebuilt preferences to disk so they survive a restart straight after the
        // transfer.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_InfoGet(UnityWebRequest request)
    {
        // Replaces the cached notice list. The loop below only logs it.
        NBPTMainSystem.infoGet = JsonMapper.ToObject<NBPTMainSystem.InfoGet>(request.downloadHandler.text);

        string log = string.Empty;
        for (int i = 0; i < NBPTMainSystem.infoGet.info.Count; i++)
        {
            // Reset on each pass, so each Debug.Log shows a single notice rather than a growing
            // dump.
            log = string.Empty;
            log += "infoID = " + NBPTMainSystem.infoGet.info[i].id + "\n";
            log += "infoTitle = " + NBPTMainSystem.infoGet.info[i].infoTitle + "\n";

            log += "infoOpenDate = " + NBPTMainSystem.infoGet.info[i].infoOpenDate + "\n";

            log += "infoCloseDate = " + NBPTMainSystem.infoGet.info[i].infoCloseDate + "\n";

            log += "infoData = " + NBPTMainSystem.infoGet.info[i].infoData + "\n";
            log += "scene = " + NBPTMainSystem.infoGet.info[i].scene + "\n";

            log += "enable = " + NBPTMainSystem.infoGet.info[i].enable + "\n";

            log += "forceView  = " + NBPTMainSystem.infoGet.info[i].forceView + "\n";
            log += "targetPlatform = " + NBPTMainSystem.infoGet.info[i].targetPlatform + "\n";
            log += "targetCountry = " + NBPTMainSystem.infoGet.info[i].targetCountry + "\n";

            Debug.Log(log);
        }
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_StoryGet(UnityWebRequest request)
    {
        // Only replaces the cached response. If parsing throws, the assignment never happens and
        // the previous value stays.
        NBPTMainSystem.storyGet = JsonMapper.ToObject<NBPTMainSystem.StoryGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_CharacterGet(UnityWebRequest request)
    {
        // Replaces the character cache. Each character's storyID is then rewritten from its
        // position in the array.
        NBPTMainSystem.characterGet = JsonMapper.ToObject<NBPTMainSystem.CharacterGet>(request.downloadHandler.text);

        // A new array sized to the character count replaces any earlier mydata contents.
        NBPTMainSystem.mydata = new NBPTMainSystem.MyData[NBPTMainSystem.characterGet.characters.Length];

        for (int i = 0; i < NBPTMainSystem.characterGet.characters.Length; i++)
        {
            string main_story = string.Empty;
            // Index 0 gets main_story_common and indexes 1 to 6 get main_story_chara_1 to
            // main_story_chara_6. Any index above 6 gets an empty string. The server's order
            // therefore decides which story each character opens.
            switch (i)
            {
                case 0:
                    main_story = "main_story_common";
                    break;
                case 1:
                    main_story = "main_story_chara_1";
                    break;
                case 2:
                    main_story = "main_story_chara_2";
                    break;
                case 3:
                    main_story = "main_story_chara_3";
                    break;
                case 4:
                    main_story = "main_story_chara_4";
                    break;
                case 5:
                    main_story = "main_story_chara_5";
                    break;
                case 6:
                    main_story = "main_story_chara_6";
                    break;
            }
            NBPTMainSystem.characterGet.characters[i].storyID = main_story;
        }
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_StageGet(UnityWebRequest request)
    {
        // Only replaces the cached stage response.
        NBPTMainSystem.stageGet = JsonMapper.ToObject<NBPTMainSystem.StageGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_AssetGet(UnityWebRequest request)
    {
        // Only replaces the cached asset response.
        NBPTMainSystem.assetGet = JsonMapper.ToObject<NBPTMainSystem.AssetGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_PresentAdd(UnityWebRequest request)
    {
        // Only replaces the cached present-add response.
        NBPTMainSystem.presentAdd = JsonMapper.ToObject<NBPTMainSystem.PresentAdd>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_PresentGet(UnityWebRequest request)
    {
        // Only replaces the cached present list.
        NBPTMainSystem.presentGet = JsonMapper.ToObject<NBPTMainSystem.PresentGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_PresentUse(UnityWebRequest request)
    {
        // Only replaces the cached present-use response.
        NBPTMainSystem.presentUse = JsonMapper.ToObject<NBPTMainSystem.PresentUse>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_LoginBonusGet(UnityWebRequest request)
    {
        // Caches the login bonus state. API_LoginBonusAdd later writes currentDay into this
        // object, so this call must have run first.
        NBPTMainSystem.loginBonusGet = JsonMapper.ToObject<NBPTMainSystem.LoginBonusGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_LoginBonusAdd(UnityWebRequest request)
    {
        NBPTMainSystem.loginBonusAdd = JsonMapper.ToObject<NBPTMainSystem.LoginBonusAdd>(request.downloadHandler.text);
        // Advances the cached currentDay without fetching the bonus state again.
        NBPTMainSystem.loginBonusGet.currentDay = NBPTMainSystem.loginBonusAdd.currentDay;
        NBPTMainSystem.SaveLoginBonusTime();

        // Sets the stored ad-reward flag back to 0 after a bonus is claimed, and saves at once.
        PlayerPrefs.SetInt("nbpt_loginbonus_ad_reward", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_Register(UnityWebRequest request)
    {
        // Stores the new account's token, id and transfer code, plus the current deviceID. The
        // in-memory token is updated too, so the next Post sends it in its header.
        NBPTMainSystem.Register register = JsonMapper.ToObject<NBPTMainSystem.Register>(request.downloadHandler.text);

        PlayerPrefs.SetString("nbpt_user_token", register.userToken);
        NBPTMainSystem.userToken = register.userToken;

        PlayerPrefs.SetInt("nbpt_user_id", register.userID);
        PlayerPrefs.SetString("nbpt_transfer_code", register.transferCode);
        PlayerPrefs.SetString("nbpt_device_id", NBPTMainSystem.deviceID);

        // Flushes to disk so the registration survives an app restart.
        PlayerPrefs.Save();

    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_BirthdaySave(UnityWebRequest request)
    {
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_NameSave(UnityWebRequest request)
    {
        // Caches the saved name and mirrors it into ADVManager's static fields and the shared
        // userStatus, so scenario text and user screens show the same name.
        NBPTMainSystem.nameSave = JsonMapper.ToObject<NBPTMainSystem.NameSave>(request.downloadHandler.text);

        // ADVManagerにプレイヤーの名前を
        ADVManager.playerlastnames = NBPTMainSystem.nameSave.lastName;
        ADVManager.playername = NBPTMainSystem.nameSave.firstName;

        NBPTMainSystem.userStatus.lastName = NBPTMainSystem.nameSave.lastName;
        NBPTMainSystem.userStatus.firstName = NBPTMainSystem.nameSave.firstName;
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_UserStatus(UnityWebRequest request)
    {
        // Replaces the whole userStatus object, including coin. Values written into it by other
        // handlers are overwritten by the server's copy.
        NBPTMainSystem.userStatus = JsonMapper.ToObject<NBPTMainSystem.UserStatus>(request.downloadHandler.text);

        // ADVManagerにプレイヤーの名前を
        ADVManager.playername = NBPTMainSystem.userStatus.firstName;
        ADVManager.playerlastnames = NBPTMainSystem.userStatus.lastName;

    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_StillGet(UnityWebRequest request)
    {
        // Replaces the still-image list and logs one block per entry.
        NBPTMainSystem.stillGet = JsonMapper.ToObject<NBPTMainSystem.StillGet>(request.downloadHandler.text);

        for (int i = 0; i < NBPTMainSystem.stillGet.stills.Length; i++)
        {
            string log = "stillID : " + NBPTMainSystem.stillGet.stills[i].stillID + "\n";
            log += "title : " + NBPTMainSystem.stillGet.stills[i].title + "\n";
            log += "storyID : " + NBPTMainSystem.stillGet.stills[i].storyID + "\n";
            log += "conditionScenarioID : " + NBPTMainSystem.stillGet.stills[i].conditionScenarioID + "\n";
            log += "conditionRoute : " + NBPTMainSystem.stillGet.stills[i].conditionRoute + "\n";
            log += "imagePath : " + NBPTMainSystem.stillGet.stills[i].imagePath + "\n";
            log += "enable : " + NBPTMainSystem.stillGet.stills[i].enable + "\n";
            Debug.Log(log);
        }
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_ScenarioStart(UnityWebRequest request)
    {
        // Only replaces the cached scenario-start response.
        NBPTMainSystem.scenarioStart = JsonMapper.ToObject<NBPTMainSystem.ScenarioStart>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_ScenarioFinish(UnityWebRequest request)
    {
        // Caches the finish result, then compares the locally stored story point with the server's
        // new value. Together these decide whether the affection popup is shown.
        NBPTMainSystem.scenarioFinish = JsonMapper.ToObject<NBPTMainSystem.ScenarioFinish>(request.downloadHandler.text);

        // Reads the locally stored status before anything in this call changes it, so
        // beforeAffection is the value from before the scenario.
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();
        NBPTMainSystem.beforeAffection = scenarioStatus.currentStoryPoint.Value;
        NBPTMainSystem.nowAffection = NBPTMainSystem.scenarioFinish.currentStoryPoint.Value;

        Debug.Log("NBPTMainSystem.beforeAffection" + NBPTMainSystem.beforeAffection);
        Debug.Log("NBPTMainSystem.nowAffection" + NBPTMainSystem.nowAffection);

        // When no next scenario follows, any positive new value shows the popup counting up from
        // 0. A local 5 and a server 8 become before 0, now 8. When a next scenario exists, the
        // popup shows only on a change: 5 to 8 shows it, 5 to 5 does not.
        if (scenarioStatus.nextScenarios == null || scenarioStatus.nextScenarios.Length == 0)
        {
            if (NBPTMainSystem.nowAffection > 0)
            {
                NBPTMainSystem.beforeAffection = 0;
                NBPTMainSystem.isShowAffectionPOP = true;
            }
        }
        else
        {
            if (NBPTMainSystem.beforeAffection != NBPTMainSystem.nowAffection)
                NBPTMainSystem.isShowAffectionPOP = true;
        }


    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_StoryStatusGet(UnityWebRequest request)
    {
        // Only replaces the cached story-status response.
        NBPTMainSystem.storyStatus = JsonMapper.ToObject<NBPTMainSystem.StoryStatus>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_GachaGet(UnityWebRequest request)
    {
        // Only replaces the cached gacha list.
        NBPTMainSystem.gachaGet = JsonMapper.ToObject<NBPTMainSystem.GachaGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_GachaPlay(UnityWebRequest request)
    {
        // Caches the gacha result and sets the coin total to afterPaidPoint, the server's balance
        // after the draw.
        NBPTMainSystem.gachaPlay = JsonMapper.ToObject<NBPTMainSystem.GachaPlay>(request.downloadHandler.text);

        NBPTMainSystem.userStatus.coin = NBPTMainSystem.gachaPlay.afterPaidPoint;
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_GachaDetail(UnityWebRequest request)
    {
        // Only replaces the cached gacha detail.
        NBPTMainSystem.gachaDetail = JsonMapper.ToObject<NBPTMainSystem.GachaDetail>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_SideStoryGet(UnityWebRequest request)
    {
        // Only replaces the cached side-story list.
        NBPTMainSystem.sideStoryGet = JsonMapper.ToObject<NBPTMainSystem.SideStoryGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_SideStoryStart(UnityWebRequest request)
    {
        // Only replaces the cached side-story start response.
        NBPTMainSystem.sideStoryStart = JsonMapper.ToObject<NBPTMainSystem.SideStoryStart>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_EventGet(UnityWebRequest request)
    {
        // Only replaces the cached event list.
        NBPTMainSystem.eventGet = JsonMapper.ToObject<NBPTMainSystem.EventGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_EventStart(UnityWebRequest request)
    {
        // Only replaces the cached event-start response.
        NBPTMainSystem.eventStart = JsonMapper.ToObject<NBPTMainSystem.EventStart>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_EventScenarioStart(UnityWebRequest request)
    {
        // Only replaces the cached event-scenario start response.
        NBPTMainSystem.eventScenarioStart = JsonMapper.ToObject<NBPTMainSystem.EventScenarioStart>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_EventScenarioEnd(UnityWebRequest request)
    {
        // Only replaces the cached event-scenario end response.
        NBPTMainSystem.eventScenarioEnd = JsonMapper.ToObject<NBPTMainSystem.EventScenarioEnd>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_EventStatus(UnityWebRequest request)
    {
        // Only replaces the cached event status.
        NBPTMainSystem.eventStatus = JsonMapper.ToObject<NBPTMainSystem.EventStatus>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_EventEnd(UnityWebRequest request)
    {
        // Only replaces the cached event-end response.
        NBPTMainSystem.eventEnd = JsonMapper.ToObject<NBPTMainSystem.EventEnd>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_EventStoryPointAdd(UnityWebRequest request)
    {
        // Replaces the coin total with the server's point value, then stores the event story
        // point. currentStoryPoint.Value throws if it is missing, after coin has already changed.
        NBPTMainSystem.eventStoryPointAdd = JsonMapper.ToObject<NBPTMainSystem.EventStoryPointAdd>(request.downloadHandler.text);

        NBPTMainSystem.userStatus.coin = NBPTMainSystem.eventStoryPointAdd.point;
        NBPTMainSystem.SetEventCurrentStoryPoint(NBPTMainSystem.eventStoryPointAdd.currentStoryPoint.Value);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_EventEndGet(UnityWebRequest request)
    {
        // Only replaces the cached event-end data.
        NBPTMainSystem.eventEndGet = JsonMapper.ToObject<NBPTMainSystem.EventEndGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_EventRewardStatus(UnityWebRequest request)
    {
        // Only replaces the cached event reward status.
        NBPTMainSystem.eventRewardStatus = JsonMapper.ToObject<NBPTMainSystem.EventRewardStatus>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_MiniGameGet(UnityWebRequest request)
    {
        // Only replaces the cached mini-game list.
        NBPTMainSystem.miniGameGet = JsonMapper.ToObject<NBPTMainSystem.MiniGameGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_MiniGamePlay(UnityWebRequest request)
    {
        // Only replaces the cached mini-game play result.
        NBPTMainSystem.miniGamePlay = JsonMapper.ToObject<NBPTMainSystem.MiniGamePlay>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_MissionPointAdd(UnityWebRequest request)
    {
        // Replaces the coin total with the server's point value and stores the new mission point
        // in the shared current scenario status.
        NBPTMainSystem.missionPointAdd = JsonMapper.ToObject<NBPTMainSystem.MissionPointAdd>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.missionPointAdd.point;
        NBPTMainSystem.SetCurrentScenarioStatus_CurrentMissionPoint(NBPTMainSystem.missionPointAdd.currentMissionPoint);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_EventMissionPointAdd(UnityWebRequest request)
    {
        // Same as API_MissionPointAdd but writes the event's mission point.
        // currentMissionPoint.Value throws when it is absent.
        NBPTMainSystem.eventMissionPointAdd = JsonMapper.ToObject<NBPTMainSystem.EventMissionPointAdd>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.eventMissionPointAdd.point;
        NBPTMainSystem.SetEventCurrentMissionPoint(NBPTMainSystem.eventMissionPointAdd.currentMissionPoint.Value);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_MentalTipsGet(UnityWebRequest request)
    {
        // Only replaces the cached mental-tips response.
        NBPTMainSystem.mentalTipsGet = JsonMapper.ToObject<NBPTMainSystem.MentalTipsGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_CheckGet(UnityWebRequest request)
    {
        // Only replaces the cached check list.
        NBPTMainSystem.checkGet = JsonMapper.ToObject<NBPTMainSystem.CheckGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_CheckStart(UnityWebRequest request)
    {
        // Only replaces the cached check-start response.
        NBPTMainSystem.checkStart = JsonMapper.ToObject<NBPTMainSystem.CheckStart>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_CheckFinish(UnityWebRequest request)
    {
        // Only replaces the cached check-finish response.
        NBPTMainSystem.checkFinish = JsonMapper.ToObject<NBPTMainSystem.CheckFinish>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_StaminaAdd(UnityWebRequest request)
    {
        // Replaces the coin total with the server's point value. The mini-game gauge is then
        // refilled to its maximum, whatever amount the response holds.
        NBPTMainSystem.staminaAdd = JsonMapper.ToObject<NBPTMainSystem.StaminaAdd>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.staminaAdd.point;
        NBPTMainSystem.MiniGameGaugeSet(NBPTMainSystem.miniGameGaugeMax);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_HomeVoiceGet(UnityWebRequest request)
    {
        // Only replaces the cached home-voice list.
        NBPTMainSystem.homeVoiceGet = JsonMapper.ToObject<NBPTMainSystem.HomeVoiceGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_AlbumVoiceGet(UnityWebRequest request)
    {
        // Only replaces the cached album-voice list.
        NBPTMainSystem.albumVoiceGet = JsonMapper.ToObject<NBPTMainSystem.AlbumVoiceGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_ShopItemGet(UnityWebRequest request)
    {
        // Only replaces the cached shop item list.
        NBPTMainSystem.shopItemGet = JsonMapper.ToObject<NBPTMainSystem.ShopItemGet>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_CheckIncentive(UnityWebRequest request)
    {
        // Only replaces the cached check-incentive response.
        NBPTMainSystem.checkIncentive = JsonMapper.ToObject<NBPTMainSystem.CheckIncentive>(request.downloadHandler.text);
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="request"></param>
    public static void API_BannerGet(UnityWebRequest request)
    {
        // Only replaces the cached banner list. If parsing throws, the previous value stays.
        NBPTMainSystem.bannerGet = JsonMapper.ToObject<NBPTMainSystem.BannerGet>(request.downloadHandler.text);
    }


}
