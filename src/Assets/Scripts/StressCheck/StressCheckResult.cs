/*
 * Shows the outcome held in NBPTMainSystem.checkFinish. Start joins the comment of each result
 * block that is present, sizes the text, and then starts POPUP. POPUP shows a one-time disclaimer
 * guarded by a PlayerPrefs flag, followed by a points dialog when addPoint is non-zero.
 * SetMemoText only updates the shown memo, and SendMemoText also posts it with the finished
 * check's id while input is blocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ストレスチェックの結果画面(ストレスチェックが終わった時の結果と、ストレスチェック履歴を"見る"結果どちらにも使用)
/// </summary>
public class StressCheckResult : MonoBehaviour
{
    public Text resultText;
    public Text memoText;

    void Start()
    {
        resultText.text = string.Empty;

        // Present blocks are appended in the order A, B, C, D, all, each followed by a newline.
        if (NBPTMainSystem.checkFinish.A != null) resultText.text += NBPTMainSystem.checkFinish.A.comment + "\n";
        if (NBPTMainSystem.checkFinish.B != null) resultText.text += NBPTMainSystem.checkFinish.B.comment + "\n";
        if (NBPTMainSystem.checkFinish.C != null) resultText.text += NBPTMainSystem.checkFinish.C.comment + "\n";
        if (NBPTMainSystem.checkFinish.D != null) resultText.text += NBPTMainSystem.checkFinish.D.comment + "\n";
        if (NBPTMainSystem.checkFinish.all != null) resultText.text += NBPTMainSystem.checkFinish.all.comment + "\n";

        // The text height is set to its preferred height so all the comments fit.
        resultText.rectTransform.sizeDelta = new Vector2(resultText.rectTransform.sizeDelta.x, resultText.preferredHeight);

        StartCoroutine(POPUP());
    }

    void Update()
    {

    }

    /// <summary>
    /// 最初の一回だけストレスチェックの説明のポップアップを表示
    /// </summary>
    /// <returns></returns>
    private IEnumerator POPUP()
    {
        // Without a default, GetInt returns 0 for a missing key, so the disclaimer shows the first
        // time only; the flag is saved before the dialog opens.
        if (PlayerPrefs.GetInt("nbpt_mental_alert") == 0)
        {
            PlayerPrefs.SetInt("nbpt_mental_alert", 1);
            PlayerPrefs.Save();
            string text =
                "・当アプリのストレスチェックを実施したことで、法令で定められているストレスチェックを行ったことにはなりません。" +
                      "\n" +
                      "・当ストレスチェックは診断ではございません。お客様の判断で必要に応じて専門の医療機関を受診ください。";

            // Input is turned on before the dialog because StressCheckMain.Result disables it and
            // does not turn it back on before loading this scene.
            NBPTMainSystem.eventSystemObj.SetActive(true);

            yield return FileManager.myDialog.ShowDialogCLOSE(text, string.Empty, MyDialog.POPSIZE.M);

        }

        // addPoint is nullable; a null value or 0 skips the points dialog.
        if (NBPTMainSystem.checkFinish.addPoint != null && NBPTMainSystem.checkFinish.addPoint.Value != 0)
        {


            string text = "ストレスチェックの実施によりハートを" + NBPTMainSystem.checkFinish.addPoint.Value + "個獲得しました";

            NBPTMainSystem.eventSystemObj.SetActive(true);

            yield return FileManager.myDialog.ShowDialogCLOSE(text, string.Empty, MyDialog.POPSIZE.SS);

        }
    }


    /// <summary>
    /// メモ欄の次を設定
    /// </summary>
    /// <param name="inputField"></param>
    public void SetMemoText(InputField inputField)
    {
        memoText.text = inputField.text;
        memoText.rectTransform.sizeDelta = new Vector2(memoText.rectTransform.sizeDelta.x, memoText.preferredHeight);
    }

    /// <summary>
    /// メモ欄を設定
    /// </summary>
    /// <param name="inputField"></param>
    public void SendMemoText(InputField inputField)
    {
        memoText.text = inputField.text;
        memoText.rectTransform.sizeDelta = new Vector2(memoText.rectTransform.sizeDelta.x, memoText.preferredHeight);

        StartCoroutine(SendMemoTextCoroutine());
    }

    /// <summary>
    /// メモを送るためのAPIを叩く
    /// </summary>
    /// <returns></returns>
    public IEnumerator SendMemoTextCoroutine()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator coroutine = null;

        WWWForm form = new WWWForm();
        form.AddField("memo", memoText.text);
        // The id of the finished check is sent as a string so the memo is attached to that result.
        form.AddField("id", NBPTMainSystem.checkFinish.id.Value.ToString());
        coroutine = MyWebRequest.Post("user/check/memo/add", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
        yield return StartCoroutine(coroutine);
        if ((bool)coroutine.Current == false)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }
}
