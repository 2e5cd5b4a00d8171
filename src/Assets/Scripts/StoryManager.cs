/*
 * Drives a story-progress screen that is reused for five scene variants, chosen by the sceneName
 * field. Awake fills the labels and route buttons from the shared scenario state in
 * NBPTMainSystem, picks the end thumbnail and the visible character, and queues any pending
 * pop-ups. Update then redraws the story gauge whenever its value changes. Button handlers start
 * coroutines that either post progress to the server or move to the next variant scene, in the
 * order route selection, mission, affection, ticket check, and finally the Main scene. Route
 * scenario IDs stored by CheckAttention during Awake are read later by StartNextStoryCoroutine, so
 * StatusUpdate must run before the start button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class StoryManager : MonoBehaviour
{
    /// <summary>
    /// Each value selects one branch in StatusUpdate, CheckAttention, PurchaseOrReplenish,
    /// InitEndThumnail and StartNextStoryCoroutine. StorySelectRoute, StoryMission and
    /// StoryMissionAffection are also the scene names passed to LoadSceneAsync when moving between
    /// these screens.
    /// </summary>
    public enum SceneName
    {
        Story,
        StorySelectRoute,
        StorySelectEnd,
        StoryMission,
        StoryMissionAffection
    }
    /// <summary>
    /// Set per scene. It must match the labels and buttons that scene assigns, because most cases
    /// dereference them without null checks.
    /// </summary>
    public SceneName sceneName;

    public Button skipButton;

    public ChangeSceneAsync changeSceneAsync;

    /// <summary>
    /// Fill bar driven by Update. Its value is storyGauge divided by storyGaugeMax, capped at 1.
    /// </summary>
    public GaugeMaskScript StoryGauge_GaugeMaskScript;
    public Image endThumnail;

    public GameObject text_Story;
    public GameObject text_Ending;

    public Text nextStoryText;

    public Text trustText;
    
    public Text pointText;

    /// <summary>
    /// Indexed by NBPTMainSystem.selectCharaNumber in InitChara, and only the element at that index
    /// is shown.
    /// </summary>
    public GameObject[] charaGameObjects;
    
    /// <summary>
    /// Happy and normal route buttons are each paired with a gem-replenish button. Each case of
    /// CheckAttention that touches a pair shows one button of the pair and hides the other,
    /// depending on whether the player has enough points.
    /// </summary>
    public Button happyRouteButton;
    public Button replenishWithGemsButton;

    public Button normalRouteButton;
    public Button replenishWithGemsButton_NORMAL;

    /// <summary>
    /// In StorySelectRoute the happy label shows the route 2 requirement and the normal label the
    /// route 1 requirement.
    /// </summary>
    public Text requiredValueHappyText;
    public Text currentValueText;
    public Text requiredValueNormalText;

    /// <summary>
    /// PurchaseGemsCanvas opens when the player has no coins. Otherwise ReplenishCanvas opens for
    /// point shortfalls, or ReplenishCanvas_StoryGauge for a ticket shortfall.
    /// </summary>
    public GameObject PurchaseGemsCanvas;
    public GameObject ReplenishCanvas;
    public GameObject ReplenishCanvas_StoryGauge;

    /// <summary>
    /// Prefab spawned by POPUPCheck when an affection increase is pending.
    /// </summary>
    public GameObject IncreasedAffection;

    /// <summary>
    /// Scenario IDs for the stage 100 and stage 200 next scenarios. CheckAttention captures them in
    /// the StorySelectEnd scene and StartNextStoryCoroutine posts them. They stay null until
    /// CheckAttention finds a matching stage.
    /// </summary>
    private string happyScenarioID;
    private string normalScenarioID;

    /// <summary>
    /// Last gauge value drawn. Starting at -1 makes the first Update redraw for any non-negative
    /// gauge.
    /// </summary>
    private int prevGauge = -1;

    void Awake()
    {
        // Runs first so the labels and route buttons, including the stored route scenario IDs, are
        // set before the scene is shown.
        StatusUpdate();

        InitEndThumnail();

        InitChara();

        // Started as a coroutine so the tips dialog can be awaited before the affection effect
        // appears.
        StartCoroutine(POPUPCheck());

        if(NBPTMainSystem.isPrologue)
        {
            // The PlayerPrefs flag is set and saved before the notice opens. The prologue notice
            // therefore appears only once per saved preferences, even if the app quits while the
            // dialog is still open.
            if(PlayerPrefs.GetInt("nbpt_prologue_pop1", 0) == 0)
            {
                PlayerPrefs.SetInt("nbpt_prologue_pop1", 1);
                PlayerPrefs.Save();

                string ms = "次の画面で「START」ボタンをタップして、プロローグをお楽しみください。";
                ms += "\n後で読みたい場合は「SKIP」ボタンをタップしてください。";
                ms += "\nプロローグは「ストーリーアルバム」から、いつでも読み返すことができます。";
                string confirmButtonText = string.Empty;

                StartCoroutine(FileManager.myDialog.ShowDialogCLOSE(ms, confirmButtonText, MyDialog.POPSIZE.SS));
            }

            // The skip button is shown only while the prologue flag is set and hidden otherwise.
            // Both branches tolerate an unassigned button.
            if(skipButton != null)
            {
                skipButton.gameObject.SetActive(true);
            }
        }
        else
        {
            if(skipButton != null)
            {
                skipButton.gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {
        
    }

    /// <summary>
    /// Polls instead of reacting to events. The gauge is redrawn only on frames where storyGauge
    /// differs from the last drawn value, and never when no gauge is assigned.
    /// </summary>
    void Update()
    {
        if(StoryGauge_GaugeMaskScript != null)
        {
            if(NBPTMainSystem.storyGauge != prevGauge)
            {
                StoryGaugeUpdate();
            }
        }
    }

    /// <summary>
    /// Shows only the entry whose index equals selectCharaNumber, and a number outside the array
    /// hides every entry. Example: selectCharaNumber 2 with four entries activates element 2 and
    /// hides 0, 1 and 3.
    /// </summary>
    private void InitChara()
    {
        for(int i=0; i<charaGameObjects.Length; i++)
        {
            if(i == NBPTMainSystem.selectCharaNumber)
            {
                charaGameObjects[i].SetActive(true);
            }
            else
            {
                charaGameObjects[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Starts the skip coroutine on this component, so the skip stops if this GameObject is
    /// destroyed.
    /// </summary>
    public void PrologueSkip()
    {
        StartCoroutine(PrologueSkipCoroutine());
    }

    /// <summary>
    /// Finishes the common main story one scenario at a time on the server, then forces character 1
    /// and moves to character selection. Each pass posts user/scenario/finish for the first listed
    /// next scenario on route 1, then posts user/status and re-reads main_story_common. The loop
    /// ends only once the refreshed status reports no next scenarios.
    /// </summary>
    private IEnumerator PrologueSkipCoroutine()
    {
        WWWForm form = new WWWForm();

        IEnumerator coroutine = null;

        // Progress is read from the main_story_common status, not from the currently selected
        // scenario.
        NBPTMainSystem.ScenarioStatus currentScenarioStatus = NBPTMainSystem.GetUserStatusScenarioStatus("main_story_common");

        while(currentScenarioStatus.nextScenarios.Length > 0)
        {
            form = new WWWForm();
            
            form.AddField("scenarioID", currentScenarioStatus.nextScenarios[0].scenarioID);

            Debug.Log("scenarioID:" + currentScenarioStatus.nextScenarios[0].scenarioID);

            form.AddField("route", 1);
            // Sends the part of the language setting after the first underscore, so the setting
            // must contain an underscore or index 1 is out of range. Example: a value shaped xx_yy
            // sends yy.
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            coroutine = MyWebRequest.Post(
            "user/scenario/finish",
            MyWebRequest.ErrorDialogType.OK_RETRY,
            form);
            // Awaiting each request keeps finish and status strictly in order. The status refresh
            // must complete before the re-read at the end of the loop can see the advanced
            // scenario.
            yield return StartCoroutine(coroutine);

            coroutine = MyWebRequest.Post(
            "user/status",
            MyWebRequest.ErrorDialogType.OK_RETRY);
            yield return StartCoroutine(coroutine);

            currentScenarioStatus = NBPTMainSystem.GetUserStatusScenarioStatus("main_story_common");
        }

        // The chosen character is kept in memory and also saved to PlayerPrefs before the scene
        // changes, so the choice survives a restart.
        NBPTMainSystem.selectCharaNumber = 1;
        PlayerPrefs.SetInt("nbpt_select_chara_number", NBPTMainSystem.selectCharaNumber);
        PlayerPrefs.Save();

        changeSceneAsync.LoadSceneAsync("SelectCharacter");
    }

    /// <summary>
    /// Shows pending one-time pop-ups in order: the tips dialog is awaited to completion, then the
    /// affection effect is spawned. Each flag is cleared before its pop-up, so re-entering the
    /// scene does not repeat it.
    /// </summary>
    private IEnumerator POPUPCheck()
    {
        if(NBPTMainSystem.isShowMentalTips)
        {
            NBPTMainSystem.isShowMentalTips = false;

            // The tips text comes from scenarioFinish, so scenarioFinish must be set whenever the
            // tips flag is.
            yield return FileManager.myDialog.ShowDialogCLOSE(NBPTMainSystem.scenarioFinish.tips.content, string.Empty, MyDialog.POPSIZE.LL);
        }

        if(NBPTMainSystem.isShowAffectionPOP)
        {
            NBPTMainSystem.isShowAffectionPOP = false;

            // Spawned at the world origin with the prefab's own rotation.
            GameObject g = Instantiate(IncreasedAffection, new Vector3(0, 0, 0), IncreasedAffection.transform.rotation);
        }
    }

    /// <summary>
    /// Decides, per scene, whether each route button or its gem-replenish substitute is visible by
    /// comparing the required points with the player's current points. Every test reads !(required
    /// &gt; current), which means current &gt;= required, and a missing required or current value
    /// counts as not enough. Example: required 30 and current 30 shows the route button; current 29
    /// shows the replenish button instead.
    /// </summary>
    private void CheckAttention(bool checkUserStatus = false)
    {
        // Screens without any route or replenish buttons skip the check entirely.
        if(happyRouteButton == null && replenishWithGemsButton == null && normalRouteButton == null && replenishWithGemsButton_NORMAL == null)
        {
            return;
        }

        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();

        switch(sceneName)
        {
            // Route selection: the happy pair uses route2RequiredStoryPoint and the normal pair
            // uses route1RequiredStoryPoint, both from scenarioStart.
            case SceneName.StorySelectRoute:

                // Route2のストーリーがあってStoryPointが足りていたらボタなし可視
                if(NBPTMainSystem.scenarioStart.route2RequiredStoryPoint.HasValue && scenarioStatus.currentStoryPoint.HasValue && !(NBPTMainSystem.scenarioStart.route2RequiredStoryPoint.Value > scenarioStatus.currentStoryPoint.Value))
                {
                    happyRouteButton.gameObject.SetActive(true);
                    replenishWithGemsButton.gameObject.SetActive(false);
                }
                else
                {
                    happyRouteButton.gameObject.SetActive(false);
                    replenishWithGemsButton.gameObject.SetActive(true);
                }

                // Route1のストーリーがあってStoryPointが足りていたらボタなし可視
                if(NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.HasValue && scenarioStatus.currentStoryPoint.HasValue && !(NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.Value > scenarioStatus.currentStoryPoint.Value))
                {
                    normalRouteButton.gameObject.SetActive(true);
                    replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                }
                else
                {
                    normalRouteButton.gameObject.SetActive(false);
                    replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                }

                break;

            // End selection: the two candidate scenarios are told apart by stage. Stage 100 feeds
            // the happy pair and happyScenarioID, and stage 200 feeds the normal pair and
            // normalScenarioID. Both use the candidate's own route1RequiredStoryPoint.
            case SceneName.StorySelectEnd:

                // Without checkUserStatus, scenarioFinish is used when it lists more than one next
                // scenario, and it is compared against its own currentStoryPoint. Otherwise, and
                // always when checkUserStatus is true, the current scenario status supplies both
                // the list and the points.
                if(!checkUserStatus)
                {
                if(NBPTMainSystem.scenarioFinish != null && NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1)
                {
                    // If a stage appears more than once, the last matching entry decides the
                    // button state and the stored ID. Entries without a stage are ignored.
                    for(int i=0; i<NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++)
                    {
                        if(NBPTMainSystem.scenarioFinish.nextScenarios[i].stage.HasValue)
                        {
                            switch(NBPTMainSystem.scenarioFinish.nextScenarios[i].stage.Value)
                            {
                                case 100:
                                    happyScenarioID = NBPTMainSystem.scenarioFinish.nextScenarios[i].scenarioID;

                                    if(NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.HasValue && NBPTMainSystem.scenarioFinish.currentStoryPoint.HasValue && !(NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.Value > NBPTMainSystem.scenarioFinish.currentStoryPoint.Value))
                                    {
                                        happyRouteButton.gameObject.SetActive(true);
                                        replenishWithGemsButton.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        happyRouteButton.gameObject.SetActive(false);
                                        replenishWithGemsButton.gameObject.SetActive(true);

                                    }
                                    break;

                                case 200:
                                    normalScenarioID = NBPTMainSystem.scenarioFinish.nextScenarios[i].scenarioID;

                                    if(NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.HasValue && NBPTMainSystem.scenarioFinish.currentStoryPoint.HasValue && !(NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.Value > NBPTMainSystem.scenarioFinish.currentStoryPoint.Value))
                                    {
                                        normalRouteButton.gameObject.SetActive(true);
                                        replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        normalRouteButton.gameObject.SetActive(false);
                                        replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                                    }
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    for(int i=0; i<scenarioStatus.nextScenarios.Length; i++)
                    {
                        if(scenarioStatus.nextScenarios[i].stage.HasValue)
                        {
                            switch(scenarioStatus.nextScenarios[i].stage.Value)
                            {
                                case 100:
                                    happyScenarioID = scenarioStatus.nextScenarios[i].scenarioID;

                                    if(scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.HasValue && scenarioStatus.currentStoryPoint.HasValue && !(scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.Value > scenarioStatus.currentStoryPoint.Value))
                                    {
                                        happyRouteButton.gameObject.SetActive(true);
                                        replenishWithGemsButton.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        happyRouteButton.gameObject.SetActive(false);
                                        replenishWithGemsButton.gameObject.SetActive(true);
                                    }
                                    break;

                                case 200:
                                    normalScenarioID = scenarioStatus.nextScenarios[i].scenarioID;

                                    if(scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.HasValue && scenarioStatus.currentStoryPoint.HasValue && !(scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.Value > scenarioStatus.currentStoryPoint.Value))
                                    {
                                        normalRouteButton.gameObject.SetActive(true);
                                        replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        normalRouteButton.gameObject.SetActive(false);
                                        replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                                    }
                                    break;
                            }
                        }
                    }
                }
                }
                else
                {
                    for(int i=0; i<scenarioStatus.nextScenarios.Length; i++)
                    {
                        if(scenarioStatus.nextScenarios[i].stage.HasValue)
                        {
                            switch(scenarioStatus.nextScenarios[i].stage.Value)
                            {
                                case 100:
                                    happyScenarioID = scenarioStatus.nextScenarios[i].scenarioID;

                                    if(scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.HasValue && scenarioStatus.currentStoryPoint.HasValue && !(scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.Value > scenarioStatus.currentStoryPoint.Value))
                                    {
                                        happyRouteButton.gameObject.SetActive(true);
                                        replenishWithGemsButton.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        happyRouteButton.gameObject.SetActive(false);
                                        replenishWithGemsButton.gameObject.SetActive(true);
                                    }
                                    break;

                                case 200:
                                    normalScenarioID = scenarioStatus.nextScenarios[i].scenarioID;

                                    if(scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.HasValue && scenarioStatus.currentStoryPoint.HasValue && !(scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.Value > scenarioStatus.currentStoryPoint.Value))
                                    {
                                        normalRouteButton.gameObject.SetActive(true);
                                        replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        normalRouteButton.gameObject.SetActive(false);
                                        replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                                    }
                                    break;
                            }
                        }
                    }
                }

                break;

            // Mission screen: only the normal pair is set, by comparing route1RequiredMissionPoint
            // with currentMissionPoint.
            case SceneName.StoryMission:
                if(NBPTMainSystem.scenarioStart.route1RequiredMissionPoint.HasValue && scenarioStatus.currentMissionPoint.HasValue && !(NBPTMainSystem.scenarioStart.route1RequiredMissionPoint.Value > scenarioStatus.currentMissionPoint.Value))
                {
                    normalRouteButton.gameObject.SetActive(true);
                    replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                }
                else
                {
                    normalRouteButton.gameObject.SetActive(false);
                    replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                }

                break;

            // Affection screen: only the normal pair is set, by comparing route1RequiredStoryPoint
            // with currentStoryPoint.
            case SceneName.StoryMissionAffection:
                if(NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.HasValue && scenarioStatus.currentStoryPoint.HasValue && !(NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.Value > scenarioStatus.currentStoryPoint.Value))
                {
                    normalRouteButton.gameObject.SetActive(true);

                    replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                }
                else
                {
                    normalRouteButton.gameObject.SetActive(false);

                    replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                }

                break;
        }
    }

    /// <summary>
    /// Plain start button. It uses route 1 and lets StartNextStoryCoroutine redirect to route
    /// selection when a second route exists.
    /// </summary>
    public void StartNextStory()
    {
        StartCoroutine(StartNextStoryCoroutine());
    }

    /// <summary>
    /// Called with a chosen route number. Marking the route as selected skips the redirect back to
    /// the route selection screen.
    /// </summary>
    public void StartNextStorySelectedRoute(int route)
    {
        StartCoroutine(StartNextStoryCoroutine(route, true));
    }

    /// <summary>
    /// Walks the player through each gate before the story starts and leaves at the first one that
    /// applies: confirm replay, start the chosen end scenario, route selection, mission screen,
    /// affection screen, ticket check, and finally the Main scene. Example: in the Story scene with
    /// route2ScenarioData empty, route1RequiredMissionPoint 0, route1RequiredStoryPoint 0, gauge 3
    /// and requiredTicket 1, every gate passes and Main loads.
    /// </summary>
    private IEnumerator StartNextStoryCoroutine(int route = 1, bool routeSelected = false)
    {
        IEnumerator coroutine = null;

        // With no next scenario the story is finished, so the player must confirm a replay.
        // Choosing NO ends the coroutine before input is disabled, so nothing else changes.
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();

        // 次のストーリーがなくて終わっていたら
        if(scenarioStatus.nextScenarios == null || scenarioStatus.nextScenarios.Length == 0)
        {
            // トラストポイントをリセットします
            yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.whenRereadingTheStoryFromTheBeginningOnlyAffectionIsReset), string.Empty, MyDialog.POPSIZE.M);

            if(FileManager.myDialog.GetReturnYESNO())
            {
                // nop
            }
            else
            {
                yield break;
            }
        }

        // Input is blocked from here on. Each early exit that stays in this scene re-enables it,
        // while exits that load another scene leave it off.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // 選択肢を見終わって進む処理
        // 行くのボタンを押したらScenarioStartへ推移

        if(sceneName == SceneName.StorySelectEnd)
        {
            WWWForm form = new WWWForm();

            // Route 1 and any unknown route post the stage 200 ID, and route 2 posts the stage 100
            // ID. Both IDs come from CheckAttention.
            switch(route)
            {
                case 1:
                    form.AddField("scenarioID", normalScenarioID);
                    break;

                case 2:
                    form.AddField("scenarioID", happyScenarioID);
                    break;

                default:
                    form.AddField("scenarioID", normalScenarioID);
                    break;
            }
            
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            coroutine = MyWebRequest.Post(
            "user/scenario/start",
            MyWebRequest.ErrorDialogType.YESNO,
            form);
            yield return StartCoroutine(coroutine);

            // The value left in Current by the request coroutine is cast to bool as its success
            // flag. On false the player stays on this screen with input restored.
            if(!(bool)coroutine.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }

        if(!routeSelected)
        {
            // A non-empty second-route script means a choice exists, so the route selection screen
            // is shown first unless the route was already picked there.
            if(NBPTMainSystem.scenarioStart.route2ScenarioData != null && NBPTMainSystem.scenarioStart.route2ScenarioData != string.Empty)
            {
                // ルート選択画面へ
                changeSceneAsync.SetReturnScene();
                changeSceneAsync.LoadSceneAsync("StorySelectRoute");

                yield break;
            }
        }

        // From the plain Story screen, a missing or non-zero mission requirement sends the player
        // to the mission screen. Only an explicit 0 skips it.
        if(sceneName == SceneName.Story && (NBPTMainSystem.scenarioStart.route1RequiredMissionPoint == null ||  
           NBPTMainSystem.scenarioStart.route1RequiredMissionPoint.Value != 0))
        {
            changeSceneAsync.SetReturnScene();
            changeSceneAsync.LoadSceneAsync("StoryMission");

            yield break;
        }

        // From Story or StoryMission, a missing or non-zero story point requirement leads to the
        // affection screen. Example: route1RequiredStoryPoint 20 from StoryMission loads
        // StoryMissionAffection.
        if(sceneName == SceneName.Story || sceneName == SceneName.StoryMission)
        {
            if(NBPTMainSystem.scenarioStart.route1RequiredStoryPoint == null ||  
               NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.Value != 0)
            {
                changeSceneAsync.SetReturnScene();
                changeSceneAsync.LoadSceneAsync("StoryMissionAffection");

                yield break;
            }
        }

        // Ticket check, which requires requiredTicket to have a value. Example: gauge 0 with
        // requiredTicket 1 opens the purchase or replenish pop-up instead of starting the story.
        if(NBPTMainSystem.StoryGaugeGet() < NBPTMainSystem.scenarioStart.requiredTicket.Value)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);

            PurchaseOrReplenishStoryGauge(0);

            yield break;
        }

        // Waits one frame before recording the route choice and loading Main.
        yield return null;

        // Route選択シーンならroute番号をセットしてシーンをロード
        switch(sceneName)
        {
            // Only the route and end selection screens write routeChoice. The end screen always
            // records 1, and the other scenes keep whatever value it already holds.
            case SceneName.StorySelectRoute:
                NBPTMainSystem.scenarioStart.routeChoice = route;
                break;

            case SceneName.StorySelectEnd:
                NBPTMainSystem.scenarioStart.routeChoice = 1;
                break;
        }

        // Both play-mode flags are cleared before Main loads.
        NBPTMainSystem.isSideStoryPlay = false;
        NBPTMainSystem.isEventStoryPlay = false;

        changeSceneAsync.LoadSceneAsync("Main");
    }

    /// <summary>
    /// Converts the gauge to a fill ratio with float division and caps it at 1. It then records the
    /// drawn value so Update stops calling it until the gauge changes. Example: 3 of 5 gives 0.6; 7
    /// of 5 gives 1.4, capped to 1.
    /// </summary>
    private void StoryGaugeUpdate()
    {
        StoryGauge_GaugeMaskScript.value = (float)NBPTMainSystem.storyGauge / (float)NBPTMainSystem.storyGaugeMax;

        if(StoryGauge_GaugeMaskScript.value > 1)
        {
            StoryGauge_GaugeMaskScript.value = 1;
        }

        prevGauge = NBPTMainSystem.storyGauge;
    }

    /// <summary>
    /// Ticket shortfall handler. It resets both manager types to Normal, then opens gem purchase
    /// when the player has no coins, or the story gauge replenish canvas otherwise.
    /// </summary>
    public void PurchaseOrReplenishStoryGauge(int route)
    {
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();


        PurchaseManager.type = PurchaseManager.Type.Normal;
        ReplenishManager.type = ReplenishManager.Type.Normal;

        if(NBPTMainSystem.userStatus.coin == 0)
        {
            PurchaseGemsCanvas.SetActive(true);
        }
        else
        {
            ReplenishCanvas_StoryGauge.SetActive(true);
        }
    }

    /// <summary>
    /// Point shortfall handler for a route button. With no coins it opens gem purchase. Otherwise
    /// it sets the static ReplenishManager.limitAffection to the required value for the chosen
    /// route and scene, sets the manager types per scene, and opens ReplenishCanvas. Route numbers
    /// other than 1 and 2 leave limitAffection at its previous value.
    /// </summary>
    public void PurchaseOrReplenish(int route)
    {
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();

        // Types are reset first so that a value left by an earlier call on another screen does not
        // carry over.
        PurchaseManager.type = PurchaseManager.Type.Normal;
        ReplenishManager.type = ReplenishManager.Type.Normal;

        if(NBPTMainSystem.userStatus.coin == 0)
        {
            PurchaseGemsCanvas.SetActive(true);
        }
        else
        {
            switch(sceneName)
            {
                case SceneName.Story:
                    PurchaseManager.type = PurchaseManager.Type.Normal;
                    ReplenishManager.type = ReplenishManager.Type.Normal;
                    break;

                // Route selection keeps the Normal types and only sets the limit: route 1 from
                // route1RequiredStoryPoint, route 2 from route2RequiredStoryPoint.
                case SceneName.StorySelectRoute:

                    if(route == 1)
                    {
                        ReplenishManager.limitAffection = NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.Value;
                    }

                    if(route == 2)
                    {
                        ReplenishManager.limitAffection = NBPTMainSystem.scenarioStart.route2RequiredStoryPoint.Value;
                    }
                    
                    break;

                // Uses the same source choice as CheckAttention without checkUserStatus. Route 1
                // takes the stage 200 candidate and route 2 the stage 100 candidate, and the last
                // match wins.
                case SceneName.StorySelectEnd:
                    PurchaseManager.type = PurchaseManager.Type.Affection;
                    ReplenishManager.type = ReplenishManager.Type.Affection;

                    if(NBPTMainSystem.scenarioFinish != null && NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1)
                    {
                        if(route == 1)
                        {
                            for(int i=0; i<NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++)
                            {
                               if(NBPTMainSystem.scenarioFinish.nextScenarios[i].stage == 200)
                               {
                                    ReplenishManager.limitAffection = NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.Value;
                               }
                            }
                        }

                        if(route == 2)
                        {
                            for(int i=0; i<NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++)
                            {
                               if(NBPTMainSystem.scenarioFinish.nextScenarios[i].stage == 100)
                               {
                                    ReplenishManager.limitAffection = NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.Value;
                               }
                            }
                        }
                    }
                    else
                    {
                        if(route == 1)
                        {
                            for(int i=0; i<scenarioStatus.nextScenarios.Length; i++)
                            {
                               if(scenarioStatus.nextScenarios[i].stage == 200)
                               {
                                    ReplenishManager.limitAffection = scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.Value;
                               }
                            }
                        }

                        if(route == 2)
                        {
                            for(int i=0; i<scenarioStatus.nextScenarios.Length; i++)
                            {
                               if(scenarioStatus.nextScenarios[i].stage == 100)
                               {
                                    ReplenishManager.limitAffection = scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.Value;
                               }
                            }
                        }
                    }

                    break;

                // The mission screen pairs a Normal purchase type with a Mission replenish type
                // and takes the limit from the mission point requirement.
                case SceneName.StoryMission:
                    PurchaseManager.type = PurchaseManager.Type.Normal;
                    ReplenishManager.type = ReplenishManager.Type.Mission;

                    if(route == 1)
                    {
                        ReplenishManager.limitAffection = NBPTMainSystem.scenarioStart.route1RequiredMissionPoint.Value;
                    }

                    if(route == 2)
                    {
                        ReplenishManager.limitAffection = NBPTMainSystem.scenarioStart.route2RequiredMissionPoint.Value;
                    }
                    break;

                case SceneName.StoryMissionAffection:
                    PurchaseManager.type = PurchaseManager.Type.Affection;
                    ReplenishManager.type = ReplenishManager.Type.Affection;

                    if(route == 1)
                    {
                        ReplenishManager.limitAffection = NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.Value;
                    }

                    if(route == 2)
                    {
                        ReplenishManager.limitAffection = NBPTMainSystem.scenarioStart.route2RequiredStoryPoint.Value;
                    }
                    break;
            }

            ReplenishCanvas.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the screen's labels from the shared scenario state, then updates the route buttons
    /// through CheckAttention. checkUserStatus only affects the button step; the StorySelectEnd
    /// labels still choose their source by the length of the scenarioFinish list.
    /// </summary>
    public void StatusUpdate(bool checkUserStatus = false)
    {
        NBPTMainSystem.ScenarioStatus scenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();

        switch(sceneName)
        {
            // The Story screen tolerates a missing scenarioStart and unassigned labels, but the
            // point values themselves must be present.
            case SceneName.Story:
                if(NBPTMainSystem.scenarioStart != null)
                {
                    if(nextStoryText != null)
                    {
                        nextStoryText.text = NBPTMainSystem.scenarioStart.title;
                    }

                    if(trustText != null)
                    {
                            trustText.text = NBPTMainSystem.GetCurrentScenarioStatus().currentStoryPoint.Value.ToString();
                    }
                    
                    if(pointText != null)
                    {
                        pointText.text = NBPTMainSystem.GetCurrentScenarioStatus().currentMissionPoint.Value.ToString();
                    }
                }
                break;

            // The happy label shows the route 2 requirement and the normal label the route 1
            // requirement.
            case SceneName.StorySelectRoute:
                requiredValueHappyText.text = NBPTMainSystem.scenarioStart.route2RequiredStoryPoint.Value.ToString();
                requiredValueNormalText.text = NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.Value.ToString();

                currentValueText.text = scenarioStatus.currentStoryPoint.Value.ToString();

                break;

            case SceneName.StorySelectEnd:

                // Stage 100 fills the happy label and stage 200 the normal label. The current
                // value always comes from the current scenario status, even when the requirements
                // come from scenarioFinish.
                if(NBPTMainSystem.scenarioFinish != null && NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1)
                {
                    for(int i=0; i<NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++)
                    {
                        if(NBPTMainSystem.scenarioFinish.nextScenarios[i].stage.HasValue)
                        {
                            switch(NBPTMainSystem.scenarioFinish.nextScenarios[i].stage.Value)
                            {
                                case 100:
                                    requiredValueHappyText.text = NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.Value.ToString();
                                    break;

                                case 200:
                                    requiredValueNormalText.text = NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.Value.ToString();
                                    break;
                            }
                        }
                    }

                    currentValueText.text = scenarioStatus.currentStoryPoint.Value.ToString();
                }
                else
                {
                    for(int i=0; i<scenarioStatus.nextScenarios.Length; i++)
                    {
                        if(scenarioStatus.nextScenarios[i].stage.HasValue)
                        {
                            switch(scenarioStatus.nextScenarios[i].stage.Value)
                            {
                                case 100:
                                    requiredValueHappyText.text = scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.Value.ToString();
                                    break;

                                case 200:
                                    requiredValueNormalText.text = scenarioStatus.nextScenarios[i].route1RequiredStoryPoint.Value.ToString();
                                    break;
                            }
                        }
                    }

                    currentValueText.text = scenarioStatus.currentStoryPoint.Value.ToString();
                }

                break;

            case SceneName.StoryMission:
                requiredValueNormalText.text = NBPTMainSystem.scenarioStart.route1RequiredMissionPoint.Value.ToString();

                currentValueText.text = scenarioStatus.currentMissionPoint.Value.ToString();
                break;

            case SceneName.StoryMissionAffection:
                requiredValueNormalText.text = NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.Value.ToString();

                currentValueText.text = scenarioStatus.currentStoryPoint.Value.ToString();

                // Stage 100 or 200 with story 1 shows the ending caption, and every other
                // combination shows the story caption. InitEndThumnail applies the same rule to
                // the thumbnail.
                if(NBPTMainSystem.scenarioStart.stage == 100 || NBPTMainSystem.scenarioStart.stage == 200)
                {
                    if(NBPTMainSystem.scenarioStart.story == 1)
                    {
                        text_Story.SetActive(false);
                        text_Ending.SetActive(true);
                    }
                    else
                    {
                        text_Story.SetActive(true);
                        text_Ending.SetActive(false);
                    }
                }
                else
                {
                    text_Story.SetActive(true);
                    text_Ending.SetActive(false);
                }

                break;
        }

        CheckAttention(checkUserStatus);
    }

    /// <summary>
    /// Sets the end thumbnail's visibility on the affection screen and its sprite on every screen
    /// that has a thumbnail. Visibility follows the ending rule in StatusUpdate. The other four
    /// scenes leave the thumbnail's active state as the scene set it.
    /// </summary>
    private void InitEndThumnail()
    {
        if(endThumnail == null)
        {
            return;
        }

        switch(sceneName)
        {
            case SceneName.Story:
                break;

            case SceneName.StorySelectRoute:
                break;

            case SceneName.StorySelectEnd:
                break;

            case SceneName.StoryMission:
                break;

            case SceneName.StoryMissionAffection:
                if(NBPTMainSystem.scenarioStart.stage == 100 || NBPTMainSystem.scenarioStart.stage == 200)
                {
                    if(NBPTMainSystem.scenarioStart.story == 1)
                    {
                        endThumnail.gameObject.SetActive(true);
                    }
                    else
                    {
                        endThumnail.gameObject.SetActive(false);
                    }
                }
                else
                {
                    endThumnail.gameObject.SetActive(false);
                }
                break;
        }

        string endThumnailName = string.Empty;
        // The banner name depends only on the selected character. Numbers 1, 2, 3 and 5 have a
        // name, and any other number leaves the name empty.
        switch(NBPTMainSystem.selectCharaNumber)
        {
            case 1:
                endThumnailName = "endcheck_c1";
                break;
            case 2:
                endThumnailName = "endcheck_c2";
                break;
            case 3:
                endThumnailName = "endcheck_c3";
                break;
            case 5:
                endThumnailName = "endcheck_c5";
                break;
        }

        // The names have no extension, so GetFileNameWithoutExtension returns them unchanged.
        // SetNativeSize resizes the image to match the loaded sprite.
        endThumnail.sprite = MyAssetBundleManager.GetAssetBundleBANNER(System.IO.Path.GetFileNameWithoutExtension(endThumnailName));
        endThumnail.SetNativeSize();
    }
}
