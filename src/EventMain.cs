/*
 * Hub screen of the joined event. It shows the route title, the event's remaining time, the
 * character image for the current route, and a scrolled strip of reward thumbnails whose status
 * text follows the scroller. Start clears the story-play flag and eventStart, then builds the
 * picture and reward list. Update redraws the countdown every frame and the reward text when the
 * scroll index changes. NextScenarioStart picks what to play next: with no next scenarios it
 * fetches end data and starts the common first scenario; with two or more it goes to ending route
 * selection; with one it starts that one. A started scenario goes to the mission or affection
 * scene when points fall short, or to Main otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EventMain : MonoBehaviour
{
    public ChangeSceneAsync changeSceneAsync;

    public Text headLineText;
    public Text limitTimeText;
    public Text itemText;

    public Image banner;

    public GameObject thumnailObject;
    public GameObject headerFooterObject;
    public MyScroll thumnailMyScroll;
    public ScrollRect scrollRect;
    public GameObject content;

    public GameObject[] characterImageObjects;

    System.Collections.Generic.List<NBPTMainSystem.EventStatusRewardResult> rewardResultList =
        new System.Collections.Generic.List<NBPTMainSystem.EventStatusRewardResult>();

    int prevMyScrollNum = 0;

    // Use this for initialization
    void Start()
    {
        NBPTMainSystem.isEventStoryPlay = false;
        NBPTMainSystem.eventStart = null;

        headLineText.text = NBPTMainSystem.GetEventCurrentRouteProgressTitle();//ルートタイトル
        
        InitCharaImage();
        CreateItemList();
        InitBanner();
    }

    // Update is called once per frame
    void Update()
    {
        int restTime = NBPTMainSystem.GetEventCurrentRestTime();
        // Splits whole seconds into days, hours within the day and minutes within the hour. 93784
        // s gives 1 day, 2 h and 3 min, shown as days plus two-digit hours; under a day, hours and
        // minutes are shown instead.
        int day = restTime / (24 * 60 * 60);
        int hour = restTime / (60 * 60) % 24;
        int minute = restTime / (60) % 60;

        //残り時間
        if (day > 0)
        {
            limitTimeText.text = "あと" + day +"日"+ hour.ToString("00") + "時間";
        }
        else
        {
            limitTimeText.text = "あと" + hour.ToString("00") + "時間" + minute.ToString("00") + "分";
        }


        if (prevMyScrollNum != thumnailMyScroll.GetNum())
        {
            prevMyScrollNum = thumnailMyScroll.GetNum();
            Debug.Log("prevMyScrollNum : " + prevMyScrollNum);
            SetItemText();
        }

    }

    void InitBanner()
    {
        banner.sprite = MyAssetBundleManager.GetAssetBundleBANNER(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
    }

    void InitCharaImage()
    {
        int no = NBPTMainSystem.GetEventCurrentCharacterNumber();
        // Shifts the 1-based character number to an array index. 0 stays 0, so numbers 0 and 1
        // both show the first image, and a number past the array shows none.
        if (no > 0) no--;
        for (int i = 0; i < characterImageObjects.Length; i++)
        {
            if(i == no)
            {
                characterImageObjects[i].SetActive(true);
            }else
            {
                characterImageObjects[i].SetActive(false);
            }
        }
    }

    void CreateItemList()
    {
        rewardResultList.Clear();

        System.Collections.Generic.List<GameObject> childObjects = GetAllChildren.GetAll(content);
        foreach (GameObject child in childObjects)
        {
            Destroy(child);
        }

        GameObject itemObject = null;

        itemObject = Instantiate(headerFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
        itemObject.transform.SetParent(content.transform, false);
        itemObject.name = "header";
        itemObject.SetActive(true);


        // rewardResultList mirrors rewardResults in order, so a scroll index picks the same reward
        // as the thumbnail at that position.
        for (int i = 0; i < NBPTMainSystem.eventRewardStatus.rewardResults.Length; i++)
        {
            rewardResultList.Add(NBPTMainSystem.eventRewardStatus.rewardResults[i]);

            itemObject = null;
            itemObject = Instantiate(thumnailObject, new Vector3(0f, 0f, 0f), transform.rotation);
            itemObject.transform.SetParent(content.transform, false);
            itemObject.SetActive(true);
            ThumnailScript thumnailScript = itemObject.GetComponent<ThumnailScript>();
            // A null image path leaves the thumbnail as the prefab shows it.
            if (NBPTMainSystem.eventRewardStatus.rewardResults[i].imagePath != null)
            {
                thumnailScript.SetThumnailImage(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.eventRewardStatus.rewardResults[i].imagePath));
            }

        }

        itemObject = null;
        itemObject = Instantiate(headerFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
        itemObject.transform.SetParent(content.transform, false);
        itemObject.name = "footer";
        itemObject.SetActive(true);

        thumnailMyScroll.SetNum(0);
        prevMyScrollNum = 0;
        thumnailMyScroll.SetMax(rewardResultList.Count - 1);

        content.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        scrollRect.horizontalNormalizedPosition = 0f;

        SetItemText();
    }

    public void SetItemText()
    {
        int num = thumnailMyScroll.GetNum();

        // Statuses are matched as the exact strings given; any other value falls through to a
        // countdown.
        if (rewardResultList[num].rewardStatus == "cleard")
        {
            itemText.text = "獲得済み";
        }
        else if (rewardResultList[num].rewardStatus == "failed")
        {
            itemText.text = "失敗";
        }
        else
        {
            // A reward's own remaining time is used when present; otherwise the event's overall
            // restTime is used. Both use the same day, hour and minute format as Update.
            if (rewardResultList[num].remainTime != null)
            {
                int restTime = rewardResultList[num].remainTime.Value;
                int day = restTime / (24 * 60 * 60);
                int hour = restTime / (60 * 60) % 24;
                int minute = restTime / (60) % 60;
                if (day > 0)
                {
                    itemText.text = "あと" + day + "日" + hour.ToString("00") + "時間";
                }
                else
                {
                    itemText.text = "あと" + hour.ToString("00") + "時間" + minute.ToString("00") + "分";
                }
            }
            else
            {
                int restTime = NBPTMainSystem.eventRewardStatus.restTime.Value;
                int day = restTime / (24 * 60 * 60);
                int hour = restTime / (60 * 60) % 24;
                int minute = restTime / (60) % 60;
                if (day > 0)
                {
                    itemText.text = "あと" + day + "日" + hour.ToString("00") + "時間";
                }
                else
                {
                    itemText.text = "あと" + hour.ToString("00") + "時間" + minute.ToString("00") + "分";
                }
            }
            
        }

    }

    public void FAQ()
    {
        // Opens a close-only dialog of size LL with empty title and body strings.
        StartCoroutine(FileManager.myDialog.ShowDialogCLOSE(string.Empty, string.Empty, MyDialog.POPSIZE.LL));
    }

    public void EventData()
    {
        changeSceneAsync.LoadSceneAsync("EventData");
        // Records a return scene right after requesting the EventData load, as the mission and
        // affection paths below also do.
        changeSceneAsync.SetReturnScene();
    }

    public void NextScenarioStart()
    {
        // Blocks input; it is turned back on only when the scenario start request does not
        // succeed.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        StartCoroutine(NextScenarioStartCoroutine());
    }

    IEnumerator NextScenarioStartCoroutine()
    {

        NBPTMainSystem.eventSystemObj.SetActive(false);
        string firstScenarioID = null;

        IEnumerator coroutine = null;
        WWWForm form = new WWWForm();
        NBPTMainSystem.EventStatusScenarioStatusNextScenario[] nextScenarios = NBPTMainSystem.GetEventNextScenarios();
        // With no next scenarios, end data is fetched, then the common first scenario ID is read
        // and sent below in place of nextScenarios[0]. The result of the event/end/get request is
        // not checked on this path.
        if (nextScenarios == null)
        {
            //最終シナリオ・CG・その他クリア済み　ルート後編へ進むボタンを押したときの挙動
            form = new WWWForm();
            form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            coroutine = MyWebRequest.Post("event/end/get",
                MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
            yield return StartCoroutine(coroutine);

            firstScenarioID = NBPTMainSystem.GetEventCurrentCommonFirstScenarioID();
        }
        else if(nextScenarios.Length >= 2)
        {
            form = new WWWForm();
            form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            coroutine = MyWebRequest.Post("event/end/get",
                MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
            yield return StartCoroutine(coroutine);

            changeSceneAsync.LoadSceneAsync("EventEndRoute");
            yield break;
        }
        coroutine = null;
        form = new WWWForm();
        form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
        // firstScenarioID is set only on the null branch, so otherwise the single next scenario's
        // ID is sent.
        if (firstScenarioID == null)
        {
            form.AddField("scenarioID", nextScenarios[0].eventScenarioID);
        }
        else
        {
            form.AddField("scenarioID", firstScenarioID);
        }
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        coroutine = MyWebRequest.Post("event/scenario/start",
            MyWebRequest.ErrorDialogType.YESNO, form, true);
        yield return StartCoroutine(coroutine);
        // Any result but true from the Post coroutine restores input and stays on this screen.
        if ((bool)coroutine.Current != true)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // Checks points in the same order as EventEndRoute, mission points first, but leads to
        // EventMission and EventAffection instead.
        if (NBPTMainSystem.eventScenarioStart.route1RequiredMissionPoint > NBPTMainSystem.GetEventCurrentMissionPoint())
        {
            NBPTMainSystem.nextScenarioID = NBPTMainSystem.eventScenarioStart.eventScenarioID;
            changeSceneAsync.LoadSceneAsync("EventMission");
            changeSceneAsync.SetReturnScene();
            yield break;
        }

        if (NBPTMainSystem.eventScenarioStart.route1RequiredStoryPoint > NBPTMainSystem.GetEventCurrentStoryPoint())
        {
            NBPTMainSystem.nextScenarioID = NBPTMainSystem.eventScenarioStart.eventScenarioID;
            changeSceneAsync.LoadSceneAsync("EventAffection");
            changeSceneAsync.SetReturnScene();
            yield break;
        }

        // Reached only when both point requirements are met.
        NBPTMainSystem.isEventStoryPlay = true;
        changeSceneAsync.LoadSceneAsync ("Main");
        ADVManager.returnScene = "EventMain";
    }
}
