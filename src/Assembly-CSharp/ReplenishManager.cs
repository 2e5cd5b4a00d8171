/*
 * Spends the player's diamonds (userStatus.coin) to refill one of several meters: story gauge,
 * story affection, mission points, event affection, event mission points or minigame stamina. The
 * static type, set before the panel is activated, picks which button set OnEnable gates and which
 * balance text is shown. Each public Replenish method starts a coroutine that checks the balance,
 * asks for YES/NO confirmation, posts a form to a server route through MyWebRequest, and on
 * success refreshes buttons, plays the IncreasedAffection prefab where used, and notifies the
 * owning screen. The replenishCanvasGroup alpha drops to 0 while a dialog, request or effect is up
 * and returns to 1 afterward.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ReplenishManager : MonoBehaviour
{
    /// <summary>
    /// Screens notified after a successful purchase; each is null-checked before use, so a panel
    /// serving one screen can leave the others unassigned.
    /// </summary>
    public StoryManager         storyManager ;
    public EventData            eventData ;
    public MiniGameManager      miniGameManager ;
    public EventMission         eventMission ;

    public Text                 replenishText ;
    public CanvasGroup          replenishCanvasGroup ;
    public GameObject           parentObject ;
    /// <summary>
    /// Story-gauge buttons; button i is enabled only when the balance is at least i + 1, so button
    /// 0 needs 1 diamond and button 2 needs 3.
    /// </summary>
    public Button[]             replenishButtons ;
    /// <summary>
    /// One array shared by the affection, mission, event affection and event mission modes; each
    /// mode gates it with its own cap.
    /// </summary>
    public Button[]             replenishAffectionButtons ;
    /// <summary>
    /// Prefab spawned after a successful points purchase; the coroutines wait until the spawned
    /// object is destroyed before closing the panel.
    /// </summary>
    public GameObject           IncreasedAffection ;

    /// <summary>
    /// Selects which purchase the panel serves; OnEnable and TextUpdate both switch on it.
    /// </summary>
    public enum Type
    {
        Normal ,
        Affection ,
        Trust ,
        Mission ,
        EventAffrction ,
        EventMission ,
        MiniGame ,
    };

    /// <summary>
    /// Static, so a caller sets it before activating the panel and the value stays until changed,
    /// even across instances and scene loads.
    /// </summary>
    public static Type  type = Type.Normal ;
    /// <summary>
    /// Caps used by the button gating below; callers set them before the panel opens.
    /// </summary>
    public static int   limitAffection ;
    public static int   limitMission ;
    public static int   limitEventAffection ;

    /// <summary>
    /// Runs every time the panel is activated, so buttons match the current balance and caps.
    /// Trust, EventMission and MiniGame have no case here, so for those only the text is refreshed
    /// and buttons keep their last interactable state.
    /// </summary>
    void OnEnable()
    {
        switch (type)
        {
            case Type.Normal:
                InitReplenishButton();
                break;
            case Type.Affection:
                InitReplenishAffrctionButton();
                break;
            case Type.Mission:
                InitReplenishMissionButton();
                break;
            case Type.EventAffrction:
                InitReplenishEventAffectionButton();
                break;
        }

        TextUpdate();
    }

    /// <summary>
    /// Rebuilds the balance line for the current type. Affection and Trust join a localized prompt,
    /// a newline and a localized holding template, then put the coin count in place of [num].
    /// </summary>
    void TextUpdate()
    {
        switch ( type )
        {
            case Type.Normal:
                replenishText.text = "所持ダイヤ：" + NBPTMainSystem.userStatus.coin.Value.ToString() + "個";
                break ;

            case Type.Affection:
                replenishText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.useYourGemsToEarnTheAffection) ;
                replenishText.text += "\n" ;

                //  所持石
                replenishText.text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.possessionDiamond) ;
                // The replacement runs over the whole joined string, so a [num] in the prompt line
                // would be filled as well.
                replenishText.text = SystemTextManager.TextReplace( replenishText.text , "[num]" , new string[]{NBPTMainSystem.userStatus.coin.Value.ToString()} ) ;
                break;

            case Type.Trust:
                replenishText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.useYourGemsToEarnTheTrust) ;
                replenishText.text += "\n" ;

                //  所持石
                replenishText.text += SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.possessionDiamond) ;
                replenishText.text = SystemTextManager.TextReplace( replenishText.text , "[num]" , new string[]{NBPTMainSystem.userStatus.coin.Value.ToString()} ) ;
                break;

            case Type.Mission:
                replenishText.text = "所持ダイヤ：" + NBPTMainSystem.userStatus.coin + "個";
                break ;

            case Type.EventAffrction:
                replenishText.text = "所持ダイヤ：" + NBPTMainSystem.userStatus.coin + "個";
                break ;
            case Type.EventMission:
                replenishText.text = "所持ダイヤ：" + NBPTMainSystem.userStatus.coin + "個";
                break ;
            case Type.MiniGame:
                replenishText.text = "所持しているダイヤを使って、体力を回復しよう\n\n所持ダイヤ：" + NBPTMainSystem.userStatus.coin.ToString() + "個";
                break ;

        }
    }

    /// <summary>
    /// Button i is enabled only if the player holds at least i + 1 diamonds and the story gauge
    /// plus i + 1 stays at or below 5. Example: coin 3, storyGauge 3: button 0 (gauge 4) on, button
    /// 1 (gauge 5) on, button 2 (gauge 6) off.
    /// </summary>
    void InitReplenishButton()
    {
        for (int i = 0; i < replenishButtons.Length; i++)
        {
            if ( i + 1 > NBPTMainSystem.userStatus.coin )
            {
                replenishButtons[i].interactable = false;
            }
            else
            {
                replenishButtons[i].interactable = true;
            }

            //  最大
            if (i + 1 + NBPTMainSystem.storyGauge > 5)
            {
                replenishButtons[i].interactable = false;
            }
        }
    }

    /// <summary>
    /// Same balance gate, then a cap: button i turns off when i * 3 reaches the points still
    /// missing (limitAffection minus currentStoryPoint). Example: limit 10 and current 4 leave 6,
    /// so buttons 0 and 1 (0 and 3) stay on and button 2 (6) goes off; at 0 or fewer missing every
    /// button is off.
    /// </summary>
    void InitReplenishAffrctionButton()
    {
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus() ;

        for (int i = 0; i < replenishAffectionButtons.Length; i++)
        {

            if (i + 1 > NBPTMainSystem.userStatus.coin)
            {
                replenishAffectionButtons[i].interactable = false;
            }
            else
            {
                replenishAffectionButtons[i].interactable = true;
            }
            Debug.Log("limitAffection : " + limitAffection) ;
            if (i * 3 >= limitAffection - scenarioStatus.currentStoryPoint)
            {
                replenishAffectionButtons[i].interactable = false;
            }
        }
    }

    /// <summary>
    /// Mission mode applies only the balance gate to the shared buttons, with no cap.
    /// </summary>
    void InitReplenishMissionButton()
    {
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus() ;

        for (int i = 0; i < replenishAffectionButtons.Length; i++)
        {

            if (i + 1 > NBPTMainSystem.userStatus.coin)
            {
                replenishAffectionButtons[i].interactable = false;
            }
            else
            {
                replenishAffectionButtons[i].interactable = true;
            }
        }
    }

    /// <summary>
    /// Event version of the affection cap with a step of 100: button i turns off when i * 100
    /// reaches limitEventAffection minus the current event story point. Example: 250 missing keeps
    /// buttons 0 to 2 (0, 100, 200) on and turns button 3 (300) off.
    /// </summary>
    void InitReplenishEventAffectionButton()
    {
        for (int i = 0; i < replenishAffectionButtons.Length; i++)
        {

            if (i + 1 > NBPTMainSystem.userStatus.coin)
            {
                replenishAffectionButtons[i].interactable = false;
            }
            else
            {
                replenishAffectionButtons[i].interactable = true;
            }
            if (i * 100 >= limitEventAffection - NBPTMainSystem.GetEventCurrentStoryPoint())
            {
                replenishAffectionButtons[i].interactable = false;
            }
        }
    }

    /// <summary>
    /// Balance gate only; used to refresh the buttons after an event mission purchase.
    /// </summary>
    void InitReplenishEventMissionButton()
    {
        for (int i = 0; i < replenishAffectionButtons.Length; i++)
        {

            if (i + 1 > NBPTMainSystem.userStatus.coin)
            {
                replenishAffectionButtons[i].interactable = false;
            }
            else
            {
                replenishAffectionButtons[i].interactable = true;
            }
        }
    }

    /// <summary>
    /// UI entry point; num is the diamond amount, sent to the server as usePoint.
    /// </summary>
    public void ReplenishStoryGauge(int num)
    {
        StartCoroutine(ReplenishStoryGaugeCoroutine(num));
    }

    /// <summary>
    /// Ends silently when the balance is below num or the gauge is already at storyGaugeMax;
    /// otherwise confirms, posts, and on success refreshes and hides parentObject.
    /// </summary>
    public IEnumerator ReplenishStoryGaugeCoroutine(int num)
    {
        IEnumerator coroutine = null;

        if (NBPTMainSystem.userStatus.coin < num)
        {
            yield break;
        }

        if ( NBPTMainSystem.storyGauge >= NBPTMainSystem.storyGaugeMax )
        {
            yield break ;
        }
        // Hides this panel while the confirmation dialog is up; it is shown again once the dialog
        // returns.
        replenishCanvasGroup.alpha = 0;

        // The message is the localized template with [num] replaced by the amount being spent.
        yield return FileManager.myDialog.ShowDialogYESNO( SystemTextManager.TextReplace( SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youHaveUsedGemsToReplenish) , "[num]" , new string[]{num.ToString()} ) , string.Empty, MyDialog.POPSIZE.M) ;
        replenishCanvasGroup.alpha = 1;

        // Reads the answer of the dialog just closed; NO ends the coroutine with the panel still
        // open.
        if (FileManager.myDialog.GetReturnYESNO())
        {
            WWWForm form = new WWWForm();
            form.AddField("usePoint", num);
            // Sends the current gauge from StoryGaugeGet along with the amount.
            form.AddField("storyGauge", NBPTMainSystem.StoryGaugeGet());

            // Sends the part after the first underscore of the configured language; for a value
            // a_b, b is sent.
            form.AddField("lang", Config.GetLanguage().Split(new char[] { '_' })[1]);

            // Post only builds the request enumerator; it runs when started below.
            coroutine = MyWebRequest.Post("user/storypoint/addStoryGauge", MyWebRequest.ErrorDialogType.YESNO, form, true, null, null);

            replenishCanvasGroup.alpha = 0;
            yield return StartCoroutine(coroutine);
            replenishCanvasGroup.alpha = 1;

            // The request coroutine's last yielded value is read as the success flag; on false the
            // event system object is activated and the panel stays open.
            if (!(bool)coroutine.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
            NBPTMainSystem.eventSystemObj.SetActive(true);

            // Refreshes text and buttons from the new balance before the panel closes.
            TextUpdate();
            InitReplenishButton();
        }
        else
        {
            yield break;
        }

        // Passes false here, while the affection and mission paths pass true.
        if (storyManager != null)
        {
            storyManager.StatusUpdate(false);
        }
        NBPTMainSystem.eventSystemObj.SetActive(true);
        replenishCanvasGroup.alpha = 1;
        parentObject.SetActive(false);
    }

    public void ReplenishAffection(int num)
    {
        StartCoroutine(ReplenishAffectionCoroutine(num));
    }

    /// <summary>
    /// Like the story gauge flow but with no full-gauge check; it sends the current scenario's
    /// storyID and, on success, plays the IncreasedAffection prefab set to ReplenishIncreased
    /// before closing.
    /// </summary>
    public IEnumerator ReplenishAffectionCoroutine(int num)
    {
        // Read before the dialog, so the storyID sent is the one current when the coroutine
        // started.
        NBPTMainSystem.ScenarioStatus   scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus() ;

        IEnumerator coroutine = null;

        if (NBPTMainSystem.userStatus.coin < num)
        {
            yield break;
        }
        replenishCanvasGroup.alpha = 0;

        yield return FileManager.myDialog.ShowDialogYESNO( SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.doYouIncreaseYourAffectionWithGems) , string.Empty, MyDialog.POPSIZE.M) ;
        replenishCanvasGroup.alpha = 1;

        if (FileManager.myDialog.GetReturnYESNO())
        {
            WWWForm form = new WWWForm();
            form.AddField("usePoint", num);
            form.AddField("storyID", scenarioStatus.storyID );
            Debug.Log("storyID : " + scenarioStatus.storyID) ;

            form.AddField("lang", Config.GetLanguage().Split(new char[] { '_' })[1]);

            coroutine = MyWebRequest.Post("user/storypoint/addStoryPoint", MyWebRequest.ErrorDialogType.YESNO, form, true, null, null);

            replenishCanvasGroup.alpha = 0;
            yield return StartCoroutine(coroutine);
            replenishCanvasGroup.alpha = 1;

            if (!(bool)coroutine.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
            // Waits one frame after the request before activating the event system and spawning
            // the effect.
            yield return null;

            NBPTMainSystem.eventSystemObj.SetActive(true);
            // Keeps the panel hidden while the effect plays.
            replenishCanvasGroup.alpha = 0;

            GameObject obj = Instantiate(IncreasedAffection, new Vector3(0, 0), IncreasedAffection.transform.rotation);
            obj.GetComponent<IncrasedAffectionManager>().type = IncrasedAffectionManager.Type.ReplenishIncreased;
            // Unity's overloaded null check turns true once the spawned object is destroyed, so
            // this loop holds the coroutine until then; if the object is never destroyed, the
            // panel is never closed.
            while (obj != null)
            {
                yield return null;
            }

            InitReplenishAffrctionButton();
        }
        else
        {
            yield break;
        }

        if (storyManager != null)
        {
            storyManager.StatusUpdate(true);
        }
        replenishCanvasGroup.alpha = 1;
        parentObject.SetActive(false);
        NBPTMainSystem.eventSystemObj.SetActive(true);

    }

    public void ReplenishMission(int num)
    {
        StartCoroutine(ReplenishMissionCoroutine(num));
    }

    /// <summary>
    /// Mission version: posts to the mission point route and sets IncrasedMissionManager on the
    /// spawned prefab, so the assigned prefab must carry that component for this path.
    /// </summary>
    public IEnumerator ReplenishMissionCoroutine(int num)
    {
        NBPTMainSystem.ScenarioStatus   scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus() ;

        IEnumerator coroutine = null;

        if (NBPTMainSystem.userStatus.coin < num)
        {
            yield break;
        }
        replenishCanvasGroup.alpha = 0;

        yield return FileManager.myDialog.ShowDialogYESNO( SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.doYouIncreaseYourMissionPointWithGems) , string.Empty, MyDialog.POPSIZE.M) ;
        replenishCanvasGroup.alpha = 1;

        if (FileManager.myDialog.GetReturnYESNO())
        {
            WWWForm form = new WWWForm();
            form.AddField("usePoint", num);
            form.AddField("storyID", scenarioStatus.storyID);
            Debug.Log("storyID : " + scenarioStatus.storyID);

            form.AddField("lang", Config.GetLanguage().Split(new char[] { '_' })[1]);

            coroutine = MyWebRequest.Post("user/missionpoint/add", MyWebRequest.ErrorDialogType.YESNO, form, true, null, null);
            
            replenishCanvasGroup.alpha = 0;
            yield return StartCoroutine(coroutine);
            replenishCanvasGroup.alpha = 1;

            if (!(bool)coroutine.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
            yield return null;

            NBPTMainSystem.eventSystemObj.SetActive(true);
            replenishCanvasGroup.alpha = 0;

            GameObject obj = Instantiate(IncreasedAffection, new Vector3(0, 0), IncreasedAffection.transform.rotation);
            obj.GetComponent<IncrasedMissionManager>().type = IncrasedMissionManager.Type.ReplenishIncreased;
            while (obj != null)
            {
                yield return null;
            }

            InitReplenishMissionButton();
        }
        else
        {
            yield break;
        }

        if (storyManager != null)
        {
            storyManager.StatusUpdate(true);
        }
        replenishCanvasGroup.alpha = 1;
        parentObject.SetActive(false);
        NBPTMainSystem.eventSystemObj.SetActive(true);

    }

    public void ReplenishEventAffection(int num)
    {
        StartCoroutine(ReplenishEventAffectionCoroutine(num));
    }

    /// <summary>
    /// Event affection: sends the joined event's ID and the event route ID stored in PlayerPrefs
    /// under nbpt_event_route_id, and on success refreshes eventData's text and score before
    /// closing.
    /// </summary>
    public IEnumerator ReplenishEventAffectionCoroutine(int num)
    {
        IEnumerator coroutine = null;

        if (NBPTMainSystem.userStatus.coin < num)
        {
            yield break;
        }
        replenishCanvasGroup.alpha = 0;

        yield return FileManager.myDialog.ShowDialogYESNO( SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.doYouIncreaseYourAffectionWithGems) , string.Empty, MyDialog.POPSIZE.M) ;
        replenishCanvasGroup.alpha = 1;

        if (FileManager.myDialog.GetReturnYESNO())
        {
            WWWForm form = new WWWForm();
            form.AddField("usePoint", num);

            form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
            form.AddField("eventStoryID", PlayerPrefs.GetString("nbpt_event_route_id"));

            form.AddField("lang", Config.GetLanguage().Split(new char[] { '_' })[1]);

            coroutine = MyWebRequest.Post("event/storypoint/add", MyWebRequest.ErrorDialogType.YESNO, form, true, null, null);
            
            replenishCanvasGroup.alpha = 0;
            yield return StartCoroutine(coroutine);
            replenishCanvasGroup.alpha = 1;

            if (!(bool)coroutine.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
            yield return null;

            NBPTMainSystem.eventSystemObj.SetActive(true);
            replenishCanvasGroup.alpha = 0;

            GameObject obj = Instantiate(IncreasedAffection, new Vector3(0, 0), IncreasedAffection.transform.rotation);
            // This path needs IncrasedEventAffectionManager on the same prefab.
            obj.GetComponent<IncrasedEventAffectionManager>().type = IncrasedEventAffectionManager.Type.ReplenishIncreased;
            while (obj != null)
            {
                yield return null;
            }

            InitReplenishEventAffectionButton();
        }
        else
        {
            yield break;
        }

        if (eventData != null)
        {
            eventData.TextUpdate();
            eventData.SetScoreText();
        }
        replenishCanvasGroup.alpha = 1;
        parentObject.SetActive(false);
        NBPTMainSystem.eventSystemObj.SetActive(true);

    }

    public void ReplenishEventMission(int num)
    {
        StartCoroutine(ReplenishEventMissionCoroutine(num));
    }

    /// <summary>
    /// Event mission: same flow as event affection on the event mission route, but it does not
    /// deactivate parentObject; it calls eventMission's TextUpdate, ButtonUpdate and ReplenishEnd
    /// when that reference is set.
    /// </summary>
    public IEnumerator ReplenishEventMissionCoroutine(int num)
    {
        IEnumerator coroutine = null;

        if (NBPTMainSystem.userStatus.coin < num)
        {
            yield break;
        }
        replenishCanvasGroup.alpha = 0;

        yield return FileManager.myDialog.ShowDialogYESNO( SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.doYouIncreaseYourMissionPointWithGems) , string.Empty, MyDialog.POPSIZE.M) ;
        replenishCanvasGroup.alpha = 1;

        if (FileManager.myDialog.GetReturnYESNO())
        {
            WWWForm form = new WWWForm();
            form.AddField("usePoint", num);


            form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
            form.AddField("eventStoryID", PlayerPrefs.GetString("nbpt_event_route_id"));

            form.AddField("lang", Config.GetLanguage().Split(new char[] { '_' })[1]);

            coroutine = MyWebRequest.Post("event/missionpoint/add", MyWebRequest.ErrorDialogType.YESNO, form, true, null, null);

            replenishCanvasGroup.alpha = 0;
            yield return StartCoroutine(coroutine);
            replenishCanvasGroup.alpha = 1;

            if (!(bool)coroutine.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
            yield return null;

            NBPTMainSystem.eventSystemObj.SetActive(true);
            replenishCanvasGroup.alpha = 0;

            GameObject obj = Instantiate(IncreasedAffection, new Vector3(0, 0), IncreasedAffection.transform.rotation);
            // This path needs IncrasedEventMissionManager on the same prefab.
            obj.GetComponent<IncrasedEventMissionManager>().type = IncrasedEventMissionManager.Type.ReplenishIncreased;
            
            while (obj != null)
            {
                yield return null;
            }

            InitReplenishEventMissionButton();
        }
        else
        {
            yield break;
        }

        if (eventMission != null)
        {
            eventMission.TextUpdate();
            eventMission.ButtonUpdate();

            eventMission.ReplenishEnd();
        }
        replenishCanvasGroup.alpha = 1;
        NBPTMainSystem.eventSystemObj.SetActive(true);

    }

    public void ReplenishMiniGameGauge()
    {
        StartCoroutine(ReplenishMiniGameGaugeCoroutine());
    }

    /// <summary>
    /// Minigame stamina refill: posts a fixed usePoint of 1 to user/stamina/add with no
    /// confirmation dialog of its own and no change to the canvas group, then calls
    /// miniGameManager.ReplenishEnd on success.
    /// </summary>
    public IEnumerator ReplenishMiniGameGaugeCoroutine()
    {
        IEnumerator coroutine = null;

        WWWForm form = new WWWForm();
        form.AddField("usePoint", 1);
        form.AddField("lang", Config.GetLanguage().Split(new char[] { '_' })[1]);

        coroutine = MyWebRequest.Post("user/stamina/add", MyWebRequest.ErrorDialogType.YESNO, form , true , null , null );
        yield return StartCoroutine(coroutine);



        // On failure only the event system object is activated; ReplenishEnd is skipped.
        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        if (miniGameManager != null)
        {
            miniGameManager.ReplenishEnd();
        }
        NBPTMainSystem.eventSystemObj.SetActive(true);

    }
}
