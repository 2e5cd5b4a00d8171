/*
 * Shows the current event's character route and the player's story points. It also shows a
 * horizontally scrolled strip of non-prologue scenario thumbnails, with a clear percentage for the
 * one the scroller rests on. SetEventRouteList rebuilds the strip and scenarioStatusList together,
 * so a list index and a MyScroll index refer to the same scenario. Update redraws the progress
 * text only when the scroll index changes. The remaining members leave the screen: to the scenario
 * album tab for the character, to the Event scene after a successful event/end request, or to a
 * gem replenish or purchase popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EventData : MonoBehaviour
{
	public ChangeSceneAsync changeSceneAsync;

    public Text routeText;
    public Text pointText;
    public Text progressText;
    public GameObject eventRouteThumnailObject;
    public GameObject eventRouteHeaderFooterObject;
    public MyScroll eventRouteThumnailMyScroll;
    public ScrollRect eventRouteScrollRect;
    public GameObject eventRouteContent;
    /// <summary>
    /// Last scroll index that Update has drawn; reset to 0 whenever the list is rebuilt.
    /// </summary>
    int prevMyScrollNum = 0;

    public GameObject POPUP_Replenish;
    public GameObject POPUP_Perchase;

    /// <summary>
    /// Holds only non-prologue scenarios, in eventStatus order, one per thumbnail between the
    /// header and footer.
    /// </summary>
    System.Collections.Generic.List<NBPTMainSystem.EventStatusScenarioStatus> scenarioStatusList =
        new System.Collections.Generic.List<NBPTMainSystem.EventStatusScenarioStatus>();

    void Start()
    {
        SetEventRouteList();
        TextUpdate();
        SetScoreText();
    }

    void Update()
    {
        if (prevMyScrollNum != eventRouteThumnailMyScroll.GetNum())
        {
			prevMyScrollNum = eventRouteThumnailMyScroll.GetNum();
            Debug.Log("prevMyScrollNum : " + prevMyScrollNum);
            SetScoreText();
        }
    }

    public void TextUpdate()
    {
        NBPTMainSystem.CharacterData data = NBPTMainSystem.GetEventCurrentCharacterData();
        if (data != null)
        {
            // Joins the two name parts with a full-width space. Nothing is written when there is
            // no character data.
            routeText.text = data.lastName +"　"+ data.firstName;
            pointText.text = NBPTMainSystem.GetEventCurrentStoryPoint().ToString();
        }
    }

    public void SetScoreText()
    {
        // no is the MyScroll position, which SetEventRouteList bounds to 0 through Count-1.
        int no = eventRouteThumnailMyScroll.GetNum();
        Debug.Log(scenarioStatusList[no].eventStoryID);
        if (scenarioStatusList[no].story == null)
        {
            // A null story is shown as 0% along with the current story points.
            progressText.text = "クリア状況　0%　"+ scenarioStatusList[no].currentStoryPoint + "pt";
        }
        else
        {
            // Casts to float before dividing and truncates after scaling: story 3 of 8 gives 0.375
            // * 100 = 37.5, shown as 37%.
            int parsent = (int)(((float)scenarioStatusList[no].story.Value / (float)scenarioStatusList[no].currentStageStoryCount.Value)*100);
            progressText.text = "クリア状況　" + parsent.ToString()+"%　" + scenarioStatusList[no].currentStoryPoint + "pt";
        }
    }

    public void SetEventRouteList()
    {
        // Clearing the list and destroying the old children together keeps the list in step with
        // the thumbnails built below.
        scenarioStatusList.Clear();

        System.Collections.Generic.List<GameObject> childObjects = GetAllChildren.GetAll(eventRouteContent);
        foreach (GameObject child in childObjects)
        {
            Destroy(child);
        }

        GameObject eventRouteObject = null;

        eventRouteObject = Instantiate(eventRouteHeaderFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
        eventRouteObject.transform.SetParent(eventRouteContent.transform, false);
        eventRouteObject.name = "header";
        eventRouteObject.SetActive(true);

        for (int i = 0; i < NBPTMainSystem.eventStatus.scenarioStatus.Length; i++)
        {
            // Any ID containing "prologue" is left out of both the list and the strip, so their
            // indices stay aligned.
            if (NBPTMainSystem.eventStatus.scenarioStatus[i].eventStoryID.IndexOf("prologue") == -1)
            {
                scenarioStatusList.Add(NBPTMainSystem.eventStatus.scenarioStatus[i]);
            }
            else
            {
                continue;
            }

            eventRouteObject = null;
            eventRouteObject = Instantiate(eventRouteThumnailObject, new Vector3(0f, 0f, 0f), transform.rotation);
            eventRouteObject.transform.SetParent(eventRouteContent.transform, false);
            eventRouteObject.SetActive(true);
            ThumnailScript thumnailScript = eventRouteObject.GetComponent<ThumnailScript>();
            thumnailScript.SetThumnailImage(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.eventStatus.scenarioStatus[i].imagePath));
        }

        eventRouteObject = null;
        eventRouteObject = Instantiate(eventRouteHeaderFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
        eventRouteObject.transform.SetParent(eventRouteContent.transform, false);
        eventRouteObject.name = "footer";
        eventRouteObject.SetActive(true);

        // Returns the scroller to the first thumbnail and sets its maximum to the last list index;
        // with 4 scenarios the range is 0 to 3.
        eventRouteThumnailMyScroll.SetNum(0);
        prevMyScrollNum = 0;
        eventRouteThumnailMyScroll.SetMax(scenarioStatusList.Count - 1);
        // Recomputes the content width before the normalized position is set to 0, so the strip
        // starts at its left edge.
        eventRouteContent.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        eventRouteScrollRect.horizontalNormalizedPosition = 0f;

        SetScoreText();
    }

    public void GoScenarioAlbum()
    {
        // Album tab indexes to return to. Character IDs map to a second tab index in a fixed,
        // non-sequential order, and an unlisted ID leaves retTab2No unchanged.
        ScenarioAlbunManager.retTab1No = 2;
        switch (NBPTMainSystem.GetEventCurrentCharacterData().characterID)
        {
            case "chara_01":
                ScenarioAlbunManager.retTab2No = 0;
                break;
            case "chara_02":
                ScenarioAlbunManager.retTab2No = 3;
                break;
            case "chara_03":
                ScenarioAlbunManager.retTab2No = 2;
                break;
            case "chara_04":
                ScenarioAlbunManager.retTab2No = 1;
                break;
            case "chara_05":
                ScenarioAlbunManager.retTab2No = 4;
                break;
            case "chara_06":
                ScenarioAlbunManager.retTab2No = 5;
                break;
        }
		changeSceneAsync.LoadSceneAsync ("ScenarioAlbum");
    }

    public void EventEnd()
    {
        // Disables the shared EventSystem object to block input while the request runs; it is
        // turned back on only if the request does not succeed.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        StartCoroutine(EventEndCoroutine());
    }

	IEnumerator EventEndCoroutine()
	{
        NBPTMainSystem.eventSystemObj.SetActive(false);
        IEnumerator coroutine = null;
		WWWForm form = new WWWForm();
		form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
		// Sends the part after the first underscore of the configured language, so "ja_JP" sends
		// "JP".
		form.AddField("lang", Config.GetLanguage().Split('_')[1]);
		coroutine = MyWebRequest.Post("event/end", 
			MyWebRequest.ErrorDialogType.YESNO, form, true);
		yield return StartCoroutine(coroutine);
		// coroutine.Current holds the last value the Post coroutine yielded, read here as success.
		// Anything but true restores input and stays on this screen.
		if ((bool)coroutine.Current != true) 
		{
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
		}
		changeSceneAsync.LoadSceneAsync ("Event");
        changeSceneAsync.ResetReturnScene();
	}

    public void AddPoint()
    {
        if (NBPTMainSystem.userStatus.coin <= 0)//ジェムが無い
        {
            POPUP_Perchase.SetActive(true);
        }
        else//ジェムがある
        {
            ReplenishManager.type = ReplenishManager.Type.EventAffrction;
            // No scenario requirement applies here, unlike EventAffection, so the limit is set to
            // 999999.
            ReplenishManager.limitEventAffection = 999999;
            POPUP_Replenish.SetActive(true);
        }
    }
}
