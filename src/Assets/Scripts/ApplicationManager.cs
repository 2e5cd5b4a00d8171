/*
 * Checks the device clock against the server. TimeCheckCoroutine posts time/get, converts the
 * reply to UTC, and sets isCheckOK only if it falls inside the request window widened by five
 * minutes. isCheckOK is cleared when each check starts and whenever the app pauses, so it stays
 * false until a check passes. A failed request or an unreadable reply leaves it false with no
 * dialog of its own, while a clock mismatch shows a restart dialog.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// アプリ全体 : 端末時刻のチェック (time/get のサーバー時刻と比べる)。ゲージ回復は isCheckOK の間だけ行われる
/// </summary>
public class ApplicationManager : MonoBehaviour
{
    // 許容するずれ(秒) : ゲージの回復は 5時・17時、広告視聴の回復は12時間後と時間単位で、判定は分単位なので、
    // 時刻を進めて回復させる操作(時間単位)は弾き、端末時計の狂いや通信の遅れ(数秒〜数十秒)は通す 5分
    private const double allowableSeconds = 300;

    public static bool isCheckOK = false;

    private static ApplicationManager mInstance = null;

    /// <summary>
    /// Created on first access and kept across scene loads, so OnApplicationPause keeps clearing
    /// the flag in every scene.
    /// </summary>
    public static ApplicationManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject();
                go.name = "ApplicationManager";
                mInstance = go.AddComponent<ApplicationManager>();
                DontDestroyOnLoad(go);
            }

            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    // バックグラウンド中に端末時刻を変えられるので、次のチェックまで回復を止める
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            isCheckOK = false;
        }
    }

    /// <summary>
    /// サーバー時刻と端末時刻(DateTime.Now)を比べ、許容範囲内なら isCheckOK = true、ずれていればダイアログを出して false
    /// </summary>
    public IEnumerator TimeCheckCoroutine()
    {
        isCheckOK = false;

        DateTime sent = DateTime.Now.ToUniversalTime();
        IEnumerator coroutine = MyWebRequest.Post("time/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, false);
        yield return StartCoroutine(coroutine);
        DateTime received = DateTime.Now.ToUniversalTime();

        if (!(bool)coroutine.Current || NBPTMainSystem.apiError != null || NBPTMainSystem.timeGet == null || NBPTMainSystem.timeGet.time == null)
        {
            yield break;
        }

        DateTime server;
        try
        {
            // PHP の DateTime : date はそのタイムゾーンの時刻 (timezone_type 1 : "+09:00" 形式, 2・3 : "JST", "Asia/Tokyo" 形式)
            NBPTMainSystem.TimeGetData time = NBPTMainSystem.timeGet.time;
            DateTime date = DateTime.Parse(time.date, CultureInfo.InvariantCulture);
            // For type 1, the '+' is trimmed so "09:00" parses as nine hours. Other types look the
            // zone up by ID, and any exception from either branch is caught below.
            TimeSpan offset = time.timezone_type == 1
                ? TimeSpan.Parse(time.timezone.TrimStart('+'), CultureInfo.InvariantCulture)
                : TimeZoneInfo.FindSystemTimeZoneById(time.timezone).GetUtcOffset(date);
            // Subtracting the offset gives UTC. For example, 14:00 with a +09:00 offset becomes
            // 05:00.
            server = date - offset;
        }
        catch (Exception e)
        {
            Debug.Log("time/get 読み込み失敗 : " + e.Message);
            yield break;
        }

        // サーバーが時刻を作ったのは送信から受信までの間
        isCheckOK = server >= sent.AddSeconds(-allowableSeconds) && server <= received.AddSeconds(allowableSeconds);

        if (!isCheckOK)
        {
            Debug.Log("端末時刻がずれています : server " + server.ToString("u") + " / device " + received.ToString("u"));
            yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.timeSettingErrorPleaseRestartTheApplication));
        }
    }
}
