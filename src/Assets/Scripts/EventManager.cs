/*
 * Builds a horizontally scrolling list of event thumbnails for one character, keeps the cost,
 * progress and time labels and the join buttons in step with the thumbnail in view, and runs the
 * join flow. SetEventList fills eventList and the thumbnails in the same order, so the index from
 * eventThumnailMyScroll addresses eventList directly; SetScoreText and ButtonUpdate both read
 * eventList through that index. Update polls the scroll index each frame and refreshes both when
 * it changes. JoinEventCoroutine posts the join, a status refresh and the prologue start in
 * sequence before switching to the Main scene.
 */
using static NBPTMainSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventManager : MonoBehaviour
{
    public ChangeSceneAsync changeSceneAsync;
    public Button joinButton;
    public Button joiningButton;
    public Text needCoinText;
    public Text progressText;
    public Text limitText;
    public GameObject eventThumnailObject;
    public GameObject eventHeaderFooterObject;
    public MyScroll eventThumnailMyScroll;
    public ScrollRect eventScrollRect;
    public GameObject eventContent;
    public TabManager tabManager;
    /// <summary>
    /// Last scroll index seen by Update; SetEventList resets it to 0 together with the scroll
    /// itself, so a rebuild is not taken as a scroll change.
    /// </summary>
    int prevMyScrollNum = 0;
    /// <summary>
    /// Events shown for the current character, in thumbnail order: entry i is the i-th thumbnail
    /// after the header.
    /// </summary>
    List<NBPTEvent> eventList = new List<NBPTEvent>();
    public GameObject POPUP_PurchaseGems;

    // Use this for initialization
    void Awake()
    {
        // Cleared on entering this screen; JoinEventCoroutine sets it back to true just before the
        // Main scene is loaded.
        isEventStoryPlay = false;
        SetEventList(0);
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Polled rather than event driven: any change of the scroll index, whether by the user or
        // by SetNum, refreshes the labels and buttons once.
        if(prevMyScrollNum != eventThumnailMyScroll.GetNum())
        {
            
            prevMyScrollNum = eventThumnailMyScroll.GetNum();
            Debug.Log("prevMyScrollNum : " + prevMyScrollNum);
            SetScoreText(prevMyScrollNum);
            ButtonUpdate();
        }
    }

    /// <summary>
    /// Rebuilds the list for the character at index charaNo of characterGet.characters. Old
    /// children are destroyed first, then a header, one thumbnail per matching event and a footer
    /// are added, so the thumbnails sit between two spacer objects.
    /// </summary>
    public void SetEventList(int charaNo)
    {
        eventList.Clear();

        //delete all children
        List<GameObject> allChildren = GetAllChildren.GetAll(eventContent);

        foreach (GameObject childeren in allChildren)
        {
            Destroy(childeren);
        }

        //Header生成
        GameObject thismyobj = null;
        thismyobj = Instantiate(eventHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation);
        thismyobj.transform.SetParent(eventContent.transform, false);
        thismyobj.name = "header";
        thismyobj.SetActive(true);

        #region Attach Event Thumnail
        //リストの数だけサムネを生成
        for (int i = 0; i < eventGet.events.Length; i++)
        {
            bool go = false;
            var e = eventGet.events[i];
            //キャラクターごとにイベントサムネをはる
            for (int j = 0; j < e.characterIDs.Length; j++)
            {
                for (int k = 0; k < e.characterIDs[j].Length; k++)
                {
                    // characterIDs is jagged; the first match anywhere in it adds the event once,
                    // and the two breaks leave both loops, so an event naming the character in
                    // several groups still gets one entry.
                    if (e.characterIDs[j][k] == characterGet.characters[charaNo].characterID)
                    {
                        eventList.Add(e);
                        go = true;
                        break;
                    }
                }
                //1人のキャラにつき2人以上の副キャラが合っても1つのイベントを生成するだけにしフラグを戻す
                if (go)
                {
                    break;
                }
            }

            //キャラクター主軸のイベント
            if (!go)
            {
                continue;
            }

            thismyobj = null;
            thismyobj = Instantiate(eventThumnailObject, new Vector3(0, 0, 0), transform.rotation);
            thismyobj.transform.SetParent(eventContent.transform, false);
            thismyobj.SetActive(true);
            var tumnailScript = thismyobj.GetComponent<ThumnailScript>();
            // Only the first ';'-separated image is used, reduced to its bare file name:
            // "a/ev1.png;a/ev2.png" gives "ev1".
            tumnailScript.SetThumnailImage(System.IO.Path.GetFileNameWithoutExtension(e.eventMainImages.Split(';')[0]));
        }
        #endregion

        //Footer生成
        thismyobj = null;
        thismyobj = Instantiate(eventHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation);
        thismyobj.transform.SetParent(eventContent.transform, false);
        thismyobj.name = "footer";
        thismyobj.SetActive(true);

        //スコアテキストをセット
        SetScoreText(0);
        //MyScrollをリセット
        eventThumnailMyScroll.SetNum(0);
        prevMyScrollNum = 0;
        //MyScrollにコンテンツの長さをセットして、現在のポジションを設定
        eventThumnailMyScroll.SetMax(eventList.Count - 1);
        //ボタンの状態更新
        ButtonUpdate();

        //コンテンツの大きさをスクロールバーに反映させる
        eventContent.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        eventScrollRect.horizontalNormalizedPosition = 0;
    }

    /// <summary>
    /// Fills the labels for eventList[no]. Status 0 shows the join cost, progress and the full
    /// duration from limitTime; any other status shows the time left instead.
    /// </summary>
    public void SetScoreText(int no)
    {
        if(eventList.Count == 0)
        {
            needCoinText.text = "0";
            progressText.text = "0";
            limitText.text = string.Empty;
        }
        else if(eventList[no].status == 0)
        {
            needCoinText.text = eventList[no].needCoin.Value.ToString();
            progressText.text = eventList[no].progress.Value.ToString() + "%";
            // limitTime is split into whole days and the remaining hours: 183600 gives 2 days
            // (172800) and 3 hours.
            int d = eventList[no].limitTime.Value / 60 / 60 / 24;
            int h = (eventList[no].limitTime.Value - (d * 60 * 60 * 24)) / 60 / 60;
            limitText.text = $"期間：参加から{d}日{h}時間";
        }
        else
        {
            // This time comes from GetEventCurrentRestTime, not from eventList[no]. Under one day
            // it shows hours and minutes, so 5400 gives "01時間30分"; otherwise days and two-digit
            // hours.
            var limitSecond = GetEventCurrentRestTime();
            int d = limitSecond / 60 / 60 / 24;
            int h = limitSecond / 60 / 60 % 24;
            int m = limitSecond / 60 % 60;
            if (d > 0)
            {
                limitText.text = "参加中：終了まで" + d + "日" + h.ToString("00") + "時間";
            }
            else
            {
                limitText.text = "参加中：終了まで" + h.ToString("00") + "時間" + m.ToString("00") + "分";
            }
        }
    }

    /// <summary>
    /// Shows exactly one of the two buttons. An empty list keeps the join button visible but
    /// disabled; status 1 shows the joining button; every other status shows an enabled join
    /// button.
    /// </summary>
    public void ButtonUpdate()
    {
        if(eventList.Count == 0)
        {
            joiningButton.gameObject.SetActive(false);
            joinButton.gameObject.SetActive(true);
            joinButton.interactable = false;
        }
        else if(eventList[eventThumnailMyScroll.GetNum()].status == 1)
        {
            joiningButton.gameObject.SetActive(true);
            joinButton.gameObject.SetActive(false);
            joiningButton.interactable = true;
        }
        else
        {
            joiningButton.gameObject.SetActive(false);
            joinButton.gameObject.SetActive(true);
            joinButton.interactable = true;
        }
    }

    public void GoEventMain()
    {
        changeSceneAsync.LoadSceneAsync("EventMain");
    }

    public void JoinEvent()
    {
        StartCoroutine(JoinEventCoroutine());
    }

    public IEnumerator JoinEventCoroutine()
    {
        // Input stays blocked through the request chain; each early exit turns it back on.
        eventSystemObj.SetActive(false);


        IEnumerator coroutine = null;

        WWWForm form = new WWWForm();
        form.AddField("eventID", eventList[eventThumnailMyScroll.GetNum()].eventID);
        // Sends only the part of the language setting after its first underscore, so the setting
        // has to contain an underscore.
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        coroutine = MyWebRequest.Post("event/start", MyWebRequest.ErrorDialogType.YESNO, form, true);
        yield return StartCoroutine(coroutine);

        // Responce None
        if (!(bool)coroutine.Current)
        {
            eventSystemObj.SetActive(true);
            yield break;
        }

        //コイン足りない
        if (eventStart.accept == "short coin")
        {
            eventSystemObj.SetActive(true);
            POPUP_PurchaseGems.SetActive(true);
            yield break;
        }

        //参加した時点でもリセット
        PlayerPrefs.DeleteKey("nbpt_event_route_id");

        //イベントを再取得
        coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true);
        yield return StartCoroutine(coroutine);

        string id = GetEventPrologueScenarioIDFromEventStart();
        form = new WWWForm();
        form.AddField("eventID", eventList[eventThumnailMyScroll.GetNum()].eventID);
        form.AddField("scenarioID", id);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        coroutine = MyWebRequest.Post("event/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
        yield return StartCoroutine(coroutine);
        
        //シナリオ再生
        isEventStoryPlay = true;
        changeSceneAsync.LoadSceneAsync("Main");
        ADVManager.returnScene = "EventRoute";
    }
}
