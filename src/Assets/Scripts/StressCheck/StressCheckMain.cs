/*
 * Runs the question screen: it steps through four question groups (A to D) taken from
 * NBPTMainSystem.checkStart one question at a time and records each chosen option into the answer
 * arrays of checkFinish_Post. The position is the pair (index_category, index). Next and Back move
 * it, then call CheckNextCategory in a loop to skip past categories that are used up or empty, and
 * then TextUpdate redraws the question and buttons. Answers are stored 1-based with 0 meaning
 * unanswered. Update redraws the progress gauges and the selection highlight every frame. Once
 * index_category passes 3, Result posts the answers as JSON and loads the result scene.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class StressCheckMain : MonoBehaviour
{
    //以下のInspector参照
    public ChangeSceneAsync changeSceneAsync;
    public GaugeMaskScript gaugeMaskScript_arrow;
    public GaugeMaskScript gaugeMaskScript;
    public Text questionText;
    public Text[] answerTexts;
    public Text[] answerTexts_Select;
    public Button[] answerButtons;
    public GameObject[] selectImageObjects;
    public Button back;
    public Button next;
    /// <summary>
    /// Position inside the current category's question array; it is reset to 0 whenever the
    /// category advances.
    /// </summary>
    private int index;
    /// <summary>
    /// 0 to 3 select groups A to D; a value above 3 means every group has been passed and the check
    /// is finished.
    /// </summary>
    private int index_category;
    private float progress; //現在の質問数 / 質問の総数
    /// <summary>
    /// Counts Next presses minus Back presses, never below 0; it feeds only the progress gauge and
    /// is kept apart from index.
    /// </summary>
    private int questionCount;
    /// <summary>
    /// Total question count over all four groups, computed once in Start.
    /// </summary>
    private int questionNum;

    /// <summary>
    /// Request body built up during the check and serialized in Result.
    /// </summary>
    private NBPTMainSystem.CheckFinish_Post checkFinish_Post = new NBPTMainSystem.CheckFinish_Post();

    void Start()
    {
        // Keeps the second '_'-separated part of the configured language string, so a value of the
        // form "x_y" gives "y".
        checkFinish_Post.lang = Config.GetLanguage().Split('_')[1];
        // Each answer array has the same length as its question array, so answerA[i] belongs to
        // questionA[i]; new int arrays start at 0, meaning unanswered.
        checkFinish_Post.answerA = new int[NBPTMainSystem.checkStart.questionA.Length];
        checkFinish_Post.answerB = new int[NBPTMainSystem.checkStart.questionB.Length];
        checkFinish_Post.answerC = new int[NBPTMainSystem.checkStart.questionC.Length];
        checkFinish_Post.answerD = new int[NBPTMainSystem.checkStart.questionD.Length];

        //再開時用
        checkFinish_Post.resumeCount = PlayerPrefs.GetInt("nbpt_resume_count", 1);

        // For example, groups of 3, 2, 0 and 4 questions give 9, the divisor used for progress in
        // Update.
        questionNum =
                NBPTMainSystem.checkStart.questionA.Length +
                NBPTMainSystem.checkStart.questionB.Length +
                NBPTMainSystem.checkStart.questionC.Length +
                NBPTMainSystem.checkStart.questionD.Length;


        // Skips leading empty groups before the first question is shown: if questionA is empty,
        // index 0 >= 0 makes this true, so the check starts at B index 0.
        while (CheckNextCategory())
        {
            index = 0;
            index_category++;
        }

        TextUpdate();

    }

    void Update()
    {
        //プログレスバーの更新
        progress = questionCount / (float)questionNum;
        gaugeMaskScript_arrow.value = progress;
        gaugeMaskScript.value = progress;

        // Runs every frame, so a tap that calls Answer shows its highlight without any explicit
        // refresh.
        SelectImageUpdate();
    }


    /// <summary>
    /// 質問文、選択肢のテキストを更新する関数
    /// </summary>
    private void TextUpdate()
    {
        // CurrentAnswers returns null for a category outside 0 to 3, and the null check skips the
        // default in that case.
        int[] answers = CurrentAnswers();
        // An unanswered question gets option 1 stored (Answer(0) writes 1), so pressing Next
        // without tapping still records the first choice.
        if (answers != null && answers[index] == 0) Answer(0);

        switch (index_category)
        {
            case 0:
                // The text is built as the question, then an optional description line, then the
                // item; the other three cases repeat this for their own group.
                questionText.text = NBPTMainSystem.checkStart.questionA[index].question + "\n";
                if (NBPTMainSystem.checkStart.questionA[index].itemDescription != null) questionText.text += NBPTMainSystem.checkStart.questionA[index].itemDescription + "\n";
                questionText.text += NBPTMainSystem.checkStart.questionA[index].item;
                ButtonUpdate(NBPTMainSystem.checkStart.questionA[index].selections);
                break;
            case 1:
                questionText.text = NBPTMainSystem.checkStart.questionB[index].question + "\n";
                if (NBPTMainSystem.checkStart.questionB[index].itemDescription != null) questionText.text += NBPTMainSystem.checkStart.questionB[index].itemDescription + "\n";
                questionText.text += NBPTMainSystem.checkStart.questionB[index].item;
                ButtonUpdate(NBPTMainSystem.checkStart.questionB[index].selections);
                break;

            case 2:
                questionText.text = NBPTMainSystem.checkStart.questionC[index].question + "\n";
                if (NBPTMainSystem.checkStart.questionC[index].itemDescription != null) questionText.text += NBPTMainSystem.checkStart.questionC[index].itemDescription + "\n";
                questionText.text += NBPTMainSystem.checkStart.questionC[index].item;
                ButtonUpdate(NBPTMainSystem.checkStart.questionC[index].selections);
                break;

            case 3:
                questionText.text = NBPTMainSystem.checkStart.questionD[index].question + "\n";
                if (NBPTMainSystem.checkStart.questionD[index].itemDescription != null) questionText.text += NBPTMainSystem.checkStart.questionD[index].itemDescription + "\n";
                questionText.text += NBPTMainSystem.checkStart.questionD[index].item;
                ButtonUpdate(NBPTMainSystem.checkStart.questionD[index].selections);
                break;
        }
    }

    /// <summary>
    /// Maps the current category to its answer array, so TextUpdate can check for the unanswered
    /// value 0 without its own switch.
    /// </summary>
    private int[] CurrentAnswers()
    {
        switch (index_category)
        {
            case 0: return checkFinish_Post.answerA;
            case 1: return checkFinish_Post.answerB;
            case 2: return checkFinish_Post.answerC;
            case 3: return checkFinish_Post.answerD;
            default: return null;
        }
    }

    /// <summary>
    /// 選択肢のUI(ボタン+テキスト)を更新する関数
    /// </summary>
    /// <param name="selections">各質問の選択肢群</param>
    private void ButtonUpdate(NBPTMainSystem.CheckStartQuestionSelection[] selections)
    {
        // Buttons beyond the option count are hidden; for example, with 5 buttons and 4 options,
        // button 4 is switched off.
        for (int i = 0; i < answerButtons.Length; i++)
        {
            if (i >= selections.Length)
            {
                answerButtons[i].gameObject.SetActive(false);
            }
            else
            {
                answerButtons[i].gameObject.SetActive(true);
                answerTexts[i].text = selections[i].title;
                // The normal label and the selected-state label get the same title, so the text
                // stays the same when the highlight image is shown.
                answerTexts_Select[i].text = selections[i].title;
            }
        }
    }

    /// <summary>
    /// 回答した選択肢を反映するための関数
    /// </summary>
    private void SelectImageUpdate()
    {
        // Stored answers are 1-based, so option k lights image k-1; a stored 3 lights image 2, and
        // an unanswered 0 gives -1, which matches no image, so all images are hidden.
        switch (index_category)
        {
            case 0:
                for (int i = 0; i < selectImageObjects.Length; i++)
                {
                    if (i == checkFinish_Post.answerA[index] - 1)
                    {
                        selectImageObjects[i].SetActive(true);
                    }
                    else
                    {
                        selectImageObjects[i].SetActive(false);
                    }
                }

                break;
            case 1:
                for (int i = 0; i < selectImageObjects.Length; i++)
                {
                    if (i == checkFinish_Post.answerB[index] - 1)
                    {
                        selectImageObjects[i].SetActive(true);
                    }
                    else
                    {
                        selectImageObjects[i].SetActive(false);
                    }
                }

                break;
            case 2:
                for (int i = 0; i < selectImageObjects.Length; i++)
                {
                    if (i == checkFinish_Post.answerC[index] - 1)
                    {
                        selectImageObjects[i].SetActive(true);
                    }
                    else
                    {
                        selectImageObjects[i].SetActive(false);
                    }
                }

                break;
            case 3:
                for (int i = 0; i < selectImageObjects.Length; i++)
                {
                    if (i == checkFinish_Post.answerD[index] - 1)
                    {
                        selectImageObjects[i].SetActive(true);
                    }
                    else
                    {
                        selectImageObjects[i].SetActive(false);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// 選択肢を更新
    /// </summary>
    /// <param name="no">選択した番号</param>
    public void Answer(int no)
    {
        // no is the 0-based button index and is stored as no + 1, which leaves 0 free to mean
        // unanswered; tapping button 2 stores 3.
        switch (index_category)
        {
            case 0:
                checkFinish_Post.answerA[index] = no + 1;
                break;
            case 1:
                checkFinish_Post.answerB[index] = no + 1;
                break;
            case 2:
                checkFinish_Post.answerC[index] = no + 1;
                break;
            case 3:
                checkFinish_Post.answerD[index] = no + 1;
                break;
        }
    }

    /// <summary>
    /// 前の質問に戻るときに呼ぶ関数
    /// </summary>
    public void Back()
    {
        // Clamped so the progress gauge never goes negative when Back is pressed on the first
        // question.
        questionCount--;
        if (questionCount < 0) questionCount = 0;

        index--;

        // When index falls below 0, this steps to the previous group and puts index on its last
        // question; if that group is empty, Length - 1 is -1 and the loop steps back again. For
        // example, C index 0 with B holding 2 questions gives B index 1. Going below group 0 stops
        // at 0 with index 0.
        while (index < 0)
        {
            index = 0;
            index_category--;

            if (index_category < 0)
            {
                index_category = 0;
            }
            else
            {
                switch (index_category)
                {
                    case 0:
                        index = NBPTMainSystem.checkStart.questionA.Length - 1;
                        break;
                    case 1:
                        index = NBPTMainSystem.checkStart.questionB.Length - 1;
                        break;
                    case 2:
                        index = NBPTMainSystem.checkStart.questionC.Length - 1;
                        break;
                    case 3:
                        index = NBPTMainSystem.checkStart.questionD.Length - 1;
                        break;
                }
            }
        }

        // After clamping to A index 0 with group A empty, this forward skip moves on to the first
        // group that has questions.
        while (CheckNextCategory())
        {
            index = 0;
            index_category++;
        }

        TextUpdate();
    }


    /// <summary>
    /// 質問終了時に呼ぶ関数
    /// </summary>
    public void Next()
    {
        // The counter rises on every Next, including the press that ends the check.
        questionCount++;

        index++;

        // For example, if A has 3 questions and index moves from 2 to 3, then 3 >= 3, so the
        // position becomes B index 0, and empty groups after it are skipped too.
        while (CheckNextCategory())
        {
            index = 0;
            index_category++;
        }

        // The skip loop can end with index_category at 4, because CheckNextCategory returns false
        // outside 0 to 3; that value means all groups are done.
        if (index_category > 3)
        {
            StartCoroutine(Result());
        }
        else
        {
            TextUpdate();
        }
    }

    /// <summary>
    /// 結果ページに遷移
    /// </summary>
    /// <returns></returns>
    public IEnumerator Result()
    {
        // Input is blocked while the request runs, and it is turned on again only if the request
        // fails.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator coroutine = null;

        WWWForm form = new WWWForm();

        // The body carries lang, resumeCount and the four answer arrays built up during the check.
        string jsonText = JsonMapper.ToJson(checkFinish_Post);

        coroutine = MyWebRequest.Post("user/check/finish", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null, jsonText);
        yield return StartCoroutine(coroutine);


        // After the request coroutine ends, the last value it yielded is read as a success flag;
        // on false, input returns and the user stays on the last question.
        if ((bool)coroutine.Current == false)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        changeSceneAsync.LoadSceneAsync("StressCheckResult");
    }




    /// <summary>
    /// indexがそのカテゴリの最高値を超えているか
    /// </summary>
    /// <returns></returns>
    public bool CheckNextCategory()
    {
        // Returns true when index has run past the current group's array; for a category outside 0
        // to 3 it falls through to false, which is what ends the skip loops after group D.
        switch (index_category)
        {
            case 0:
                if (index >= NBPTMainSystem.checkStart.questionA.Length)
                {
                    //indexはA質問の最高値を超えた。
                    return true;
                }
                break;

            case 1:
                if (index >= NBPTMainSystem.checkStart.questionB.Length)
                {
                    //indexはB質問の最高値を超えた。
                    return true;
                }
                break;

            case 2:
                if (index >= NBPTMainSystem.checkStart.questionC.Length)
                {
                    //indexはC質問の最高値を超えた。
                    return true;
                }
                break;

            case 3:
                if (index >= NBPTMainSystem.checkStart.questionD.Length)
                {
                    //indexはD質問の最高値を超えた。
                    return true;
                }
                break;
        }
        return false;
    }

}
