/*
 * Drives the stress check menu. Choosing a category (A, B, C or all) enables the start button, and
 * CheckStart then asks for consent once (kept in PlayerPrefs), posts the category and language,
 * and loads the question scene. The history popup fetches past results, shows them behind up to
 * three date tabs with their joined comments and an editable memo, and posts the memo by entry id
 * before fetching the history again. The network coroutines here block input through
 * NBPTMainSystem.eventSystemObj while they run and unblock it on failure. A toggle hides the
 * buttons of categories already played, and StressCheckRecoveryText copies two static strings into
 * its labels when it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// ストレスチェックを行うときのマネージャ
/// </summary>
public class StressCheckManager : MonoBehaviour
{
    //以下のInspector参照
    public ChangeSceneAsync changeSceneAsync;
    /// <summary>
    /// Set only by SetCategory and sent as the category field by CheckStartCoroutine.
    /// </summary>
    public string selectCategory;
    public Button[] categoryButtons;
    public GameObject[] buttonImages;
    public Text[] historyDateTexts;
    public GameObject historyPOP;
    public Text historyText;
    public Text memoText;
    public Button[] TabBUttons;
    public GameObject[] TabOnImages;
    public ScrollRect scrollRect;
    public ContentSizeFitter contentSizeFitter;
    /// <summary>
    /// Id of the history entry shown now; SetHistoryCoroutine sets it and SendMemoTextCoroutine
    /// sends it with the memo.
    /// </summary>
    private int id;
    public Button startButton;
    /// <summary>
    /// On/off state flipped by NoImplement.
    /// </summary>
    bool isNoImplement;
    public InputField inputField;

    void Start()
    {
        // Disabled so that no check can start before SetCategory has chosen a category.
        startButton.interactable = false;
    }

    void Update()
    {
        
    }



    /// <summary>
    /// カテゴリを設定
    /// </summary>
    /// <param name="no">(0:A,1:B,2:C,3:All)</param>
    public void SetCategory(int no)
    {
        // A value outside 0 to 3 keeps the previous category, but the loop below still runs and
        // the start button is still enabled.
        switch (no)
        {
            case 0:
                selectCategory = "A";
                break;

            case 1:
                selectCategory = "B";
                break;
            case 2:
                selectCategory = "C";
                break;
            case 3:
                selectCategory = "all";
                break;
        }

        // Only the image with the same index as no is shown, which marks the chosen button.
        for (int i = 0; i < buttonImages.Length; i++)
        {
            if (i == no)
            {
                buttonImages[i].SetActive(true);
            }
            else
            {
                buttonImages[i].SetActive(false);
            }
        }
        startButton.interactable = true;
    }


    /// <summary>
    /// ストレスチェックを開始するためのボタンが押されたとき呼ぶ関数
    /// </summary>
    public void CheckStart()
    {
        StartCoroutine(CheckStartCoroutine(selectCategory));
    }





    /// <summary>
    /// ストレスチェックを始める前にapiを叩く関数
    /// </summary>
    /// <param name="category">A,B,C,all</param>
    /// <returns></returns>
    private IEnumerator CheckStartCoroutine(string category)
    {

        // The consent flag defaults to 0, so the dialog appears until the user accepts once;
        // declining ends the coroutine before any request, and nothing starts.
        if (PlayerPrefs.GetInt("nbpt_mental_privacy_policy",0) == 0)
        {
            // The consent text is three numbered paragraphs joined by newlines and shown in the
            // large dialog.
            string text =
                "1.株式会社エグザンプル（以下「当社」といいます。）による登録ユーザー（利用規約第3条に基づき本アプリケーションの利用者としての登録がなされた個人又は法人を意味します。 ）の個人情報の取扱いについては、別途当社プライバシーポリシーの定め（ページリンク記載）によるものとし、登録ユーザーはこのプライバシーポリシーに従って当社が登録ユーザーの個人情報を取扱うことについて同意するものとします。また、当社は、当社の裁量によりプライバシーポリシーを変更することができるものとします。登録ユーザーは、本アプリケーションを利用した時にその時点で最新のプライバシーポリシーを確認したものとみなし、プライバシーポリシーに変更が加えられていた場合には変更後の内容に同意したものとみなします。";

            text += "\n";

            text += "2. 本アプリケーションの利用を通じて取得された登録ユーザーの個人情報は、当社から、本アプリケーションを監修している株式会社サンプルヘルス並びに医師及びカウンセラー等の専門機関に提供されることがあるものとし（当社から株式会社サンプルヘルスに提供された個人情報については、株式会社サンプルヘルスから医師及びカウンセラー等の専門機関に提供されることがあるものとします。）、登録ユーザーはこれに異議を唱えないものとします。";

            text += "\n";

            text += "3.当社は、登録ユーザーが当社に提供した情報、データ等を、個人を特定できない形での統計的な情報として、当社の裁量で、利用、公開、及び提供することができるものとし、登録ユーザーはこれに異議を唱えないものとします。";


            // Waits for the dialog to close before GetReturnYESNO reads the choice.
            yield return FileManager.myDialog.ShowDialogYESNO(text, "個人情報の取扱い", MyDialog.POPSIZE.LL);

            if (FileManager.myDialog.GetReturnYESNO())
            {
                // Saved at once so the accepted consent lasts even if the request below fails.
                PlayerPrefs.SetInt("nbpt_mental_privacy_policy", 1);
                PlayerPrefs.Save();
            }
            else
            {
                yield break;
            }

        }

        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator coroutine = null;

        WWWForm form = new WWWForm();
        form.AddField("category", category);
        // The same second '_'-separated part of the language string that StressCheckMain sends as
        // lang.
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);


        // The question scene loaded on success reads its questions from NBPTMainSystem.checkStart.
        coroutine = MyWebRequest.Post("user/check/start", MyWebRequest.ErrorDialogType.YESNO, form, true);
        yield return StartCoroutine(coroutine);
        if ((bool)coroutine.Current == false)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }
        changeSceneAsync.LoadSceneAsync("StressCheckMain");
    }



    /// <summary>
    /// ストレスチェックの履歴を見るための関数
    /// </summary>
    public void CheckHistory()
    {
        StartCoroutine(CheckHistoryCoroutine());
    }

    /// <summary>
    /// ストレスチェックの履歴を見るためのAPIを読んで履歴表示ポップアップを表示する関数
    /// </summary>
    /// <returns></returns>
    private IEnumerator CheckHistoryCoroutine()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator coroutine = null;

        coroutine = MyWebRequest.Post("user/check/get", MyWebRequest.ErrorDialogType.YESNO);
        yield return StartCoroutine(coroutine);


        if ((bool)coroutine.Current == false)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }


        // With no history, input returns and an explanatory dialog is shown instead of the popup.
        if (NBPTMainSystem.checkGet.history.Length == 0)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            string text = "ストレスチェックの結果は、最大３回分記録されます。";

            text += "\n";

            text += "結果と合せてメモを登録することができるので、感じたことやその時の状況などを記入して、ストレス状況の改善に役立ててください。";

            yield return FileManager.myDialog.ShowDialogCLOSE(text, string.Empty, MyDialog.POPSIZE.M);
            yield break;
        }

        // Fills the popup with entry 0 before it is shown, so the first tab is selected when it
        // opens.
        yield return SetHistoryCoroutine(0);

        yield return null;

        historyPOP.SetActive(true);

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }


    /// <summary>
    /// 履歴表示ポップアップのタブを押されて値を設定する関数
    /// </summary>
    /// <param name="no">履歴の番号(0:最新)</param>
    public void SetHistory(int no)
    {
        StartCoroutine(SetHistoryCoroutine(no));
    }

    /// <summary>
    /// 履歴表示ポップアップの表示する値を設定する関数
    /// </summary>
    /// <param name="no"></param>
    /// <returns></returns>
    public IEnumerator SetHistoryCoroutine(int no)
    {
        // There are always three tabs; tabs past the entry count are disabled, so 2 entries leave
        // tab 2 unusable.
        for (int i = 0; i < 3; i++)
        {
            if (i >= NBPTMainSystem.checkGet.history.Length)
            {
                TabBUttons[i].interactable = false;
            }
            else
            {
                TabBUttons[i].interactable = true;
            }
        }


        // A tab number past the entry count leaves the shown text and id unchanged, but the tabs
        // and dates below are still redrawn.
        if (no < NBPTMainSystem.checkGet.history.Length)
        {
            id = NBPTMainSystem.checkGet.history[no].id.Value;
            memoText.text = NBPTMainSystem.checkGet.history[no].memo;
            inputField.text = NBPTMainSystem.checkGet.history[no].memo;

            // Sets the height to the text's preferred height so the scroll content grows with the
            // memo; the same is done for historyText below.
            memoText.rectTransform.sizeDelta = new Vector2(memoText.rectTransform.sizeDelta.x, memoText.preferredHeight);

            historyText.text = string.Empty;

            // Joins the comment of each result block that is present, in the order A, B, C, D,
            // all, one line each.
            if (NBPTMainSystem.checkGet.history[no].A != null) historyText.text += NBPTMainSystem.checkGet.history[no].A.comment + "\n";
            if (NBPTMainSystem.checkGet.history[no].B != null) historyText.text += NBPTMainSystem.checkGet.history[no].B.comment + "\n";
            if (NBPTMainSystem.checkGet.history[no].C != null) historyText.text += NBPTMainSystem.checkGet.history[no].C.comment + "\n";
            if (NBPTMainSystem.checkGet.history[no].D != null) historyText.text += NBPTMainSystem.checkGet.history[no].D.comment + "\n";
            if (NBPTMainSystem.checkGet.history[no].all != null) historyText.text += NBPTMainSystem.checkGet.history[no].all.comment + "\n";

            historyText.rectTransform.sizeDelta = new Vector2(historyText.rectTransform.sizeDelta.x, historyText.preferredHeight);
        }

        for (int i = 0; i < 3; i++)
        {
            if (i >= NBPTMainSystem.checkGet.history.Length)
            {
                historyDateTexts[i].text = string.Empty;
            }
            else
            {
                if (no == i)
                {
                    TabOnImages[i].SetActive(true);
                }
                else
                {
                    TabOnImages[i].SetActive(false);
                }

                // The date is read as "year-month-day hour:minute:second", split first on the
                // space and then on '-' and ':'.
                int tmpY = int.Parse(NBPTMainSystem.checkGet.history[i].date.Split(' ')[0].Split('-')[0]);
                int tmpM = int.Parse(NBPTMainSystem.checkGet.history[i].date.Split(' ')[0].Split('-')[1]);
                int tmpD = int.Parse(NBPTMainSystem.checkGet.history[i].date.Split(' ')[0].Split('-')[2]);

                int tmpH = int.Parse(NBPTMainSystem.checkGet.history[i].date.Split(' ')[1].Split(':')[0]);
                int tmpMin = int.Parse(NBPTMainSystem.checkGet.history[i].date.Split(' ')[1].Split(':')[1]);
                // Seconds are parsed as an invariant-culture float and truncated, so a fractional
                // value such as 05.5 becomes 5.
                int tmpSec = (int)float.Parse(NBPTMainSystem.checkGet.history[i].date.Split(' ')[1].Split(':')[2], System.Globalization.CultureInfo.InvariantCulture);

                System.DateTime tmp = new System.DateTime(tmpY, tmpM, tmpD, tmpH, tmpMin, tmpSec);

                //サーバーの日時をUTCとして扱います。
                tmp = System.DateTime.SpecifyKind(tmp, System.DateTimeKind.Utc);

                // A UTC DateTime converts to an offset of zero, so the Month and Day shown are the
                // UTC date.
                System.DateTimeOffset timeOffset = tmp;

                // The tab label is "month / day", for example "3 / 7".
                historyDateTexts[i].text = timeOffset.Month + " / " + timeOffset.Day;
            }
        }

        // One frame later the content fitter is run again and the scroll view is moved to the top;
        // this is done again one more frame later.
        yield return null;
        contentSizeFitter.SetLayoutVertical();
        scrollRect.verticalNormalizedPosition = 1;

        yield return null;
        contentSizeFitter.SetLayoutVertical();
        scrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// メモ欄の次を設定
    /// </summary>
    /// <param name="inputField"></param>
    public void SetMemoText(InputField inputField)
    {
        // Updates only the shown memo and its height; nothing is sent.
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
        // The memo is posted with the id of the history entry currently shown in the popup.
        form.AddField("memo", memoText.text);
        form.AddField("id", id);
        coroutine = MyWebRequest.Post("user/check/memo/add", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
        yield return StartCoroutine(coroutine);
        if ((bool)coroutine.Current == false)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // The history is requested again after the memo is saved.
        coroutine = MyWebRequest.Post("user/check/get", MyWebRequest.ErrorDialogType.YESNO);
        yield return StartCoroutine(coroutine);
        if ((bool)coroutine.Current == false)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }


        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// 未実施ボタンを押されたとき呼ぶ関数
    /// </summary>
    public void NoImplement()
    {
        // When switched on, this hides the buttons of categories with a play count above 0, so
        // only unplayed categories remain. Button indexes 0 to 3 match A, B, C and all as in
        // SetCategory. When switched off, all buttons are shown again.
        isNoImplement = !isNoImplement;

        if (isNoImplement)
        {
            if (NBPTMainSystem.checkIncentive.playCount.A > 0)
            {
                categoryButtons[0].gameObject.SetActive(false);
            }
            if (NBPTMainSystem.checkIncentive.playCount.B > 0)
            {
                categoryButtons[1].gameObject.SetActive(false);
            }
            if (NBPTMainSystem.checkIncentive.playCount.C > 0)
            {
                categoryButtons[2].gameObject.SetActive(false);
            }
            if (NBPTMainSystem.checkIncentive.playCount.all > 0)
            {
                categoryButtons[3].gameObject.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < categoryButtons.Length; i++)
            {
                categoryButtons[i].gameObject.SetActive(true);
            }
        }
    }
}

/// <summary>
/// ストレスチェック回復法を表示する文を渡すためのクラス
/// </summary>
public class StressCheckRecoveryText : MonoBehaviour
{
    /// <summary>
    /// Static, so other code can set title and main before this object is enabled.
    /// </summary>
    public static string title;
    public static string main;
    public Text titleText;
    public Text mainText;

    void Start()
    {

    }

    void Update()
    {
    }

    /// <summary>
    /// Copies the strings each time the object is enabled, so reopening it shows the latest values.
    /// </summary>
    private void OnEnable()
    {
        titleText.text = title;
        mainText.text = main;
    }
}
