/*
 * Lists the selectable story routes for one character as scrolling thumbnails, shows the clear
 * progress of the one in view, and saves the chosen route before opening EventMain. Stories come
 * from eventStart.selectableStories when eventStart is set, otherwise from
 * eventStatus.scenarioStatus; each build fills only the matching one of the two lists, and later
 * methods test which list is non-empty to know the source. Tabs map to characters with an offset
 * of one: tab t shows character t + 1. Update rebuilds on a tab change and refreshes the progress
 * label on a scroll change.
 */
using static NBPTMainSystem;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class EventRouteManager : MonoBehaviour
{
    public Image banner;
    public ChangeSceneAsync changeSceneAsync;
    public Button decideButton;
    public Text progressText;
    public GameObject progress;
    public GameObject eventRouteThumnailObject;
    public GameObject eventRouteHeaderFooterObject;
    public MyScroll eventRouteThumnailMyScroll;
    public ScrollRect eventRouteScrollRect;
    public GameObject eventRouteContent;
    public TabManager tabManager;
    int prevMyScrollNum = 0;
    /// <summary>
    /// Last tab number seen by Update; -1 until Start records the real one.
    /// </summary>
    int prevTabNO = -1;
    List<EventStatusScenarioStatus> scenarioStatusList = new List<EventStatusScenarioStatus>();
    List<EventSelectableStory> selectableStoriesList = new List<EventSelectableStory>();

    // Use this for initialization
    void Start()
    {
        // Reset on entering this screen; EventManager sets it to true just before a scenario
        // starts.
        isEventStoryPlay = false;
        InitBanner();

        // -1 lets the build pick the character from the first story whose character is known, and
        // switch the tab to match.
        SetEventRouteList(-1);
        // Read after the build, which may have changed the tab, so Update compares against the tab
        // the build left in place.
        prevTabNO = tabManager.tabNo;
    }

    void InitBanner()
    {
        // The banner is looked up by the bare file name of the current event's banner path.
        banner.sprite = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(GetEventCurrentBannerPath()));
    }

    /// <summary>
    /// Rebuilds the thumbnails for character index charaNo, or for a character picked from the
    /// stories when charaNo is -1. Stories whose ID contains "prologue" are never listed.
    /// </summary>
    public void SetEventRouteList(int charaNo)
    {
        scenarioStatusList.Clear();
        selectableStoriesList.Clear();


        //delete all children
        List<GameObject> allChildren = GetAllChildren.GetAll(eventRouteContent);

        foreach (GameObject children in allChildren)
        {
            Destroy(children);
        }

        //Header生成
        GameObject thismyobj = null;
        thismyobj = Instantiate(eventRouteHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation);
        thismyobj.transform.SetParent(eventRouteContent.transform, false);
        thismyobj.name = "header";
        thismyobj.SetActive(true);

        #region Attach Event Thumnail
        //リストの数だけサムネを生成
        if (eventStart != null)
        {
            for (int i = 0; i < eventStart.selectableStories.Length; i++)
            {
                bool go = false;
                var e = eventStart.selectableStories[i];
                //キャラクターごとにイベントサムネをはる
                for (int j = 0; j < e.characterIDs.Length; j++)
                {
                    // While charaNo is -1, each character ID is looked up in
                    // characterGet.characters; the first hit fixes charaNo for the rest of the
                    // build and moves the tab to charaNo - 1, e.g. character 3 selects tab 2,
                    // which Update maps back to character 3.
                    if (charaNo == -1)
                    {
                        for (int k = 0; k < characterGet.characters.Length; k++)
                        {
                            if (e.characterIDs[j] == characterGet.characters[k].characterID)
                            {
                                charaNo = k;
                                tabManager.ChangeTab(charaNo - 1);
                                break;
                            }
                        }
                    }
                    // A story is kept when one of its character IDs is the chosen character and
                    // its ID does not contain "prologue".
                    if (e.characterIDs[j] == characterGet.characters[charaNo].characterID && eventStart.selectableStories[i].eventStoryID.IndexOf("prologue") == -1)
                    {
                        go = true;
                        selectableStoriesList.Add(eventStart.selectableStories[i]);
                    }
                }

                //キャラクター主軸のイベント
                if (!go)
                {
                    continue;
                }

                thismyobj = null;
                thismyobj = Instantiate(eventRouteThumnailObject, new Vector3(0, 0, 0), transform.rotation);
                thismyobj.transform.SetParent(eventRouteContent.transform, false);
                thismyobj.SetActive(true);
                var tumnailScript = thismyobj.GetComponent<ThumnailScript>();

                // Starts true, so a story with no ends counts as cleared; the first uncleared end
                // resets it.
                var iAlreadyCLeared = true;
                for (int l = 0; l < eventStart.selectableStories[i].ends.Length; l++)
                {
                    if (!eventStart.selectableStories[i].ends[l].cleared)
                    {
                        iAlreadyCLeared = false;
                        break;
                    }
                }
                if (iAlreadyCLeared) tumnailScript.SetClearIcon();

                tumnailScript.SetThumnailImage(Path.GetFileNameWithoutExtension(eventStart.selectableStories[i].imagePath));
            }
        }
        else
        {
            // Same filter over eventStatus.scenarioStatus, without the clear icon.
            for (int i = 0; i < eventStatus.scenarioStatus.Length; i++)
            {
                bool go = false;
                var e = eventStatus.scenarioStatus[i];
                //キャラクターごとにイベントサムネをはる
                for (int j = 0; j < e.characterIDs.Length; j++)
                {
                    if (charaNo == -1)
                    {
                        for (int k = 0; k < characterGet.characters.Length; k++)
                        {
                            if (e.characterIDs[j] == characterGet.characters[k].characterID)
                            {
                                charaNo = k;
                                tabManager.ChangeTab(charaNo - 1);
                                break;
                            }
                        }
                    }
                    if (e.characterIDs[j] == characterGet.characters[charaNo].characterID && eventStatus.scenarioStatus[i].eventStoryID.IndexOf("prologue") == -1)
                    {
                        go = true;
                        scenarioStatusList.Add(eventStatus.scenarioStatus[i]);
                    }
                }

                //キャラクター主軸のイベント
                if (!go)
                {
                    continue;
                }

                thismyobj = null;
                thismyobj = Instantiate(eventRouteThumnailObject, new Vector3(0, 0, 0), transform.rotation);
                thismyobj.transform.SetParent(eventRouteContent.transform, false);
                thismyobj.SetActive(true);
                var tumnailScript = thismyobj.GetComponent<ThumnailScript>();
                tumnailScript.SetThumnailImage(Path.GetFileNameWithoutExtension(eventStatus.scenarioStatus[i].imagePath));
            }
        }
        #endregion

        //Footer生成
        thismyobj = null;
        thismyobj = Instantiate(eventRouteHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation);
        thismyobj.transform.SetParent(eventRouteContent.transform, false);
        thismyobj.name = "footer";
        thismyobj.SetActive(true);

        //MyScrollをリセット
        eventRouteThumnailMyScroll.SetNum(0);
        prevMyScrollNum = 0;
        //MyScrollにコンテンツの長さをセットして、現在のポジションを設定
        if (eventStart != null)
        {
            // The maximum follows whichever list this build filled; with neither filled it is -1.
            eventRouteThumnailMyScroll.SetMax(selectableStoriesList.Count - 1);
        }
        else
        {
            eventRouteThumnailMyScroll.SetMax(scenarioStatusList.Count - 1);
        }

        //コンテンツの大きさをスクロールバーに反映させる
        eventRouteContent.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        eventRouteScrollRect.horizontalNormalizedPosition = 0;

        // Called last so it reads the lists just built.
        SetScoreText(0);
    }

    // Update is called once per frame
    void Update()
    {
        if (prevTabNO != tabManager.tabNo)
        {
            // Rebuilds for character tabNo + 1, undoing the - 1 applied when a build switches
            // tabs.
            SetEventRouteList(tabManager.tabNo + 1);
            prevTabNO = tabManager.tabNo;
        }

        if (prevMyScrollNum != eventRouteThumnailMyScroll.GetNum())
        {

            prevMyScrollNum = eventRouteThumnailMyScroll.GetNum();
            Debug.Log("prevMyScrollNum : " + prevMyScrollNum);
            SetScoreText(prevMyScrollNum);
        }
    }

    /// <summary>
    /// Shows clear progress for entry no. Stories from eventStart always show 0%; a scenario status
    /// shows story / currentStageStoryCount as a whole percent, or 0% when story is null; with both
    /// lists empty the progress panel is hidden.
    /// </summary>
    void SetScoreText(int no)
    {
        progress.SetActive(true);
        if (selectableStoriesList.Count != 0)
        {
            progressText.text = "クリア状況\u3000" + "0%";
        }
        else if (scenarioStatusList.Count != 0)
        {
            if (scenarioStatusList[no].story != null)
            {
                // Computed in float and truncated by the int cast: story 3 of 8 gives 37.5 and
                // shows 37%.
                int progressPercent = (int)((float)scenarioStatusList[no].story / (float)scenarioStatusList[no].currentStageStoryCount * 100f);
                progressText.text = "クリア状況\u3000" + progressPercent.ToString() + "%";
            }
            else
            {
                progressText.text = "クリア状況\u3000" + "0%";
            }
        }
        else
        {
            progress.SetActive(false);
        }
    }

    /// <summary>
    /// ルート常歳確定
    /// </summary>
    public void DecideRoute()
    {
        // Takes the story under the scroll index from whichever list this build filled; with both
        // empty it returns without saving or changing scene.
        string eventStoryId;
        if (selectableStoriesList.Count != 0)
        {
            eventStoryId = selectableStoriesList[eventRouteThumnailMyScroll.GetNum()].eventStoryID;
        }
        else if(scenarioStatusList.Count != 0)
        {
            Debug.Log(eventRouteThumnailMyScroll.GetNum());
            eventStoryId = scenarioStatusList[eventRouteThumnailMyScroll.GetNum()].eventStoryID;
        }
        else
        {
            return;
        }
        // EventManager deletes this key when a new event is joined, so it only holds a route
        // chosen since the last join.
        PlayerPrefs.SetString("nbpt_event_route_id", eventStoryId);
        PlayerPrefs.Save();

        eventSystemObj.SetActive(true);
        changeSceneAsync.LoadSceneAsync("EventMain");
    }
}
