/*
 * Lets the player pick one ending scenario of the current event from a tabbed, horizontally
 * scrolled strip, then start it or be sent to earn what it needs. The tab number picks a stage
 * value, and SetEventRouteList rebuilds nextscenarioList and the thumbnails for that stage
 * together, so a MyScroll index selects the same scenario in both. Each thumbnail's image and
 * clear icon come from the current event's end records, matched by end type. DecideEnd posts
 * event/scenario/start for the selected scenario and uses the reply in
 * NBPTMainSystem.eventScenarioStart to route to the mission scene, the affection scene or the Main
 * story scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EventEndRoute : MonoBehaviour
{
    public Image banner;
    public ChangeSceneAsync changeSceneAsync;
    public Button decideButton;
    public Text needPointText;

    public GameObject needPoint;
    public GameObject thumnailObject;
    public GameObject headerFooterObject;
    public MyScroll thumnailMyScroll;
    public ScrollRect scrollRect;
    public GameObject content;

    public TabManager tabManager;

    System.Collections.Generic.List<NBPTMainSystem.EventStatusScenarioStatusNextScenario> nextscenarioList =
        new System.Collections.Generic.List<NBPTMainSystem.EventStatusScenarioStatusNextScenario>();

    int prevMyScrollNum = 0;
    /// <summary>
    /// Start copies the tab number here after its first build, so Update rebuilds only when the tab
    /// changes later.
    /// </summary>
    int prevTabNO = -1;


    // Use this for initialization
    void Start()
    {
        // Clears the story-play flag that is set whenever a story is sent to Main.
        NBPTMainSystem.isEventStoryPlay = false;
        InitBanner();

        SetEventRouteList(100);
        prevTabNO = tabManager.tabNo;
    }

    // Update is called once per frame
    void Update()
    {
        if (prevTabNO != tabManager.tabNo)
        {
            // The stage is (tab + 1) * 100: tab 0 gives 100, tab 1 gives 200, tab 2 gives 300.
            SetEventRouteList((tabManager.tabNo+1)*100);
            prevTabNO = tabManager.tabNo;
        }

        if (prevMyScrollNum != thumnailMyScroll.GetNum())
        {
            prevMyScrollNum = thumnailMyScroll.GetNum();
            Debug.Log("prevMyScrollNum : " + prevMyScrollNum);
            SetScoreText(prevMyScrollNum);
        }

    }

    void InitBanner()
    {
        banner.sprite = MyAssetBundleManager.GetAssetBundleBANNER(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
    }

    public void SetEventRouteList(int stage)
    {
        nextscenarioList.Clear();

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

        for (int i = 0; i < NBPTMainSystem.GetEventNextScenarios().Length; i++)
        {
            // Only scenarios of the requested stage are listed, in the order GetEventNextScenarios
            // returns them. A null stage never equals an int, so it never matches.
            if (NBPTMainSystem.GetEventNextScenarios()[i].stage == stage && NBPTMainSystem.GetEventNextScenarios()[i].stage != null)
            {
                nextscenarioList.Add(NBPTMainSystem.GetEventNextScenarios()[i]);

                itemObject = null;
                itemObject = Instantiate(thumnailObject, new Vector3(0f, 0f, 0f), transform.rotation);
                itemObject.transform.SetParent(content.transform, false);
                itemObject.SetActive(true);

                ThumnailScript thumnailScript = itemObject.GetComponent<ThumnailScript>();
                // bFlg starts true and drops to false at the first uncleared end of the stage's
                // type, which also stops the loop. With no end records at all it stays true, so
                // the clear icon is set.
                bool bFlg = true;

                NBPTMainSystem.EventEndGetEventStoryEnd[] getEventStoryEnds = NBPTMainSystem.GetEventCurrentEnds();

                for (int j = 0; j < getEventStoryEnds.Length; j++)
                {
                    // Stage 100 reads happy ends and stage 200 reads normal ends. Any other stage
                    // sets the image from every end in turn, so the last end's image stays and
                    // bFlg is never cleared. For example, stage 300 always shows the clear icon.
                    switch (stage)
                    {
                        case 100:
                            if (getEventStoryEnds[j].endType == "happy")
                            {
                                // When several ends share the type, each later one replaces the
                                // image. An uncleared one sets its image before the loop stops.
                                thumnailScript.SetThumnailImage(System.IO.Path.GetFileNameWithoutExtension(getEventStoryEnds[j].endID));
                            }
                            if (getEventStoryEnds[j].endType == "happy" && getEventStoryEnds[j].cleared == false)
                            {
                                bFlg = false;
                            }
                            break;
                        case 200:
                            if (getEventStoryEnds[j].endType == "normal")
                            {
                                thumnailScript.SetThumnailImage(System.IO.Path.GetFileNameWithoutExtension(getEventStoryEnds[j].endID));
                            }
                            if (getEventStoryEnds[j].endType == "normal" && getEventStoryEnds[j].cleared == false)
                            {
                                bFlg = false;
                            }
                            break;
                        default:
                            thumnailScript.SetThumnailImage(System.IO.Path.GetFileNameWithoutExtension(getEventStoryEnds[j].endID));
                            break;
                    }

                    if (bFlg == false)
                    {
                        break;
                    }
                }
                if (bFlg)
                {
                    thumnailScript.SetClearIcon();
                }
            }
        }

        itemObject = null;
        itemObject = Instantiate(headerFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
        itemObject.transform.SetParent(content.transform, false);
        itemObject.name = "footer";
        itemObject.SetActive(true);

        thumnailMyScroll.SetNum(0);
        prevMyScrollNum = 0;
        // The maximum is the last list index, which is -1 when no scenario matches the stage.
        thumnailMyScroll.SetMax(nextscenarioList.Count - 1);

        content.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        scrollRect.horizontalNormalizedPosition = 0f;

        SetScoreText(0);
    }

    void SetScoreText(int no)
    {
        // Turned on first and turned off again when the stage has no scenarios, so no stale
        // requirement is left showing.
        needPoint.SetActive(true);
        if (nextscenarioList.Count != 0)
        {
            needPointText.text = "必要ポイント　" + nextscenarioList[no].route1RequiredMissionPoint.Value.ToString();
        }
        else
        {
            needPoint.SetActive(false);
        }
    }

    public void DecideEnd()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);
        StartCoroutine(DecideEndCoroutine());
    }

    IEnumerator DecideEndCoroutine()
    {
        string eventScenarioID;
        // With no scenarios there is nothing to start, so input is restored and the coroutine ends
        // without a request.
        if (nextscenarioList.Count != 0)
        {
            Debug.Log(thumnailMyScroll.GetNum());
            eventScenarioID = nextscenarioList[thumnailMyScroll.GetNum()].eventScenarioID;
        }
        else
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }


        IEnumerator coroutine = null;
        WWWForm form = new WWWForm();
        form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
        form.AddField("scenarioID", eventScenarioID);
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

        // Mission points are checked before story points, so a scenario short on both goes to the
        // mission scene. nextScenarioID is the ID that EventAffection matches against
        // GetEventNextScenarios.
        if (NBPTMainSystem.eventScenarioStart.route1RequiredMissionPoint > NBPTMainSystem.GetEventCurrentMissionPoint())
        {
            NBPTMainSystem.nextScenarioID = NBPTMainSystem.eventScenarioStart.eventScenarioID;
            changeSceneAsync.LoadSceneAsync("EventEndMission");
            changeSceneAsync.SetReturnScene();
            yield break;
        }

        if (NBPTMainSystem.eventScenarioStart.route1RequiredStoryPoint > NBPTMainSystem.GetEventCurrentStoryPoint())
        {
            NBPTMainSystem.nextScenarioID = NBPTMainSystem.eventScenarioStart.eventScenarioID;
            changeSceneAsync.LoadSceneAsync("EventEndAffection");
            changeSceneAsync.SetReturnScene();
            yield break;
        }

        // Reached only when both requirements are met.
        NBPTMainSystem.isEventStoryPlay = true;
        changeSceneAsync.LoadSceneAsync ("Main");
        ADVManager.returnScene = "EventMain";
    }

}
