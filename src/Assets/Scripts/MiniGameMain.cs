/*
 * Runs a three-choice mini game. Start fills the question and choices from
 * NBPTMainSystem.miniGameGet. Answer posts the chosen number to the server, then lowers the mini
 * game gauge by one and loads the result scene.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using AWSI = Amazon.CognitoIdentity;
using AWSS3 = Amazon.S3;
using Debug = UnityEngine.Debug;
using System;

//--------------
public class MiniGameMain : MonoBehaviour
{
    public Text                 question;
    public Text                 selection01;
    public Text                 selection02;
    public Text                 selection03;
    public ChangeSceneAsync     changeSceneAsync;

    //--------------
    void Start()
    {
        question.text = NBPTMainSystem.miniGameGet.question;
        // Exactly the first three selections are shown, so the list needs at least three entries.
        selection01.text = NBPTMainSystem.miniGameGet.selections[0].selection;
        selection02.text = NBPTMainSystem.miniGameGet.selections[1].selection;
        selection03.text = NBPTMainSystem.miniGameGet.selections[2].selection;
    }

    //--------------
    void Update ()
    {
		
	}

    //--------------
    public void Answer(int no)
    {
        StartCoroutine(AnswerCoroutine(no));
    }

    //--------------
    public IEnumerator AnswerCoroutine(int no)
    {
        // Input stays disabled across the request and is turned back on only when the request
        // fails, since success leaves for the result scene.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator coroutine = null;

        WWWForm form = new WWWForm();

        // The number comes straight from the button that called Answer.
        form.AddField("selection", no);
        Debug.Log("selection : " + no);

        form.AddField("minigameID", NBPTMainSystem.miniGameGet.minigameID);
        Debug.Log("minigameID : " + NBPTMainSystem.miniGameGet.minigameID);

        Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);

        coroutine = MyWebRequest.Post("user/minigame/play", MyWebRequest.ErrorDialogType.YESNO, form,true);
        yield return StartCoroutine(coroutine);
        if (!((bool)coroutine.Current))
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        //ミニゲーム終了時に再挑戦不可に遷移する。
        NBPTMainSystem.MiniGameGaugeDec(1);

        // The gauge is lowered only after the server accepts the answer, and then the result scene
        // loads asynchronously.
        changeSceneAsync.LoadSceneAsync("MiniGameResult");

        yield break;
    }

}
