/*
 * Starts the game with server answers edited from the API folder's JSON and checks the story hub:
 * the next story and gauge, route choice and its point requirements, gem refills of the gauge,
 * affection and mission points, the prologue skip and heroine choice, the player name, and the
 * one-time birthday entry. Api loads an endpoint's file, Answer applies a change to it and sets
 * the result as the reply, and Status finds one story in a user/status body, so each test alters
 * only the fields it needs. Tap, Yes and Close wait for input or for the dialog before clicking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The story hub (Story and its route/requirement scenes), gems to refill, route choice, player name and birthday.
public class StoryTests : GameTest
{
    static JObject Api(string endpoint) { return JObject.Parse(File.ReadAllText(Path.Combine(GameServer.ApiFolder, endpoint + ".json"))); }
    /// <summary>
    /// The change runs on a fresh parse of the file, so changes never build on each other; a later
    /// Answer for the same endpoint is relied on to replace the earlier reply.
    /// </summary>
    static void Answer(string endpoint, Action<JObject> change) { JObject j = Api(endpoint); change(j); GameServer.Answer(endpoint, j.ToString()); }
    /// <summary>
    /// First throws when no story in scenarioStatus has the storyID, failing the test.
    /// </summary>
    static JToken Status(JObject status, string storyID) { return status["scenarioStatus"].First(s => (string)s["storyID"] == storyID); }
    static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
    static bool Active(string name) { return GameObject.Find(name) != null; }
    /// <summary>
    /// Last throws when the endpoint was never posted.
    /// </summary>
    static Dictionary<string, string> Posted(string endpoint) { return GameServer.Requests.Last(r => r.Key == endpoint).Value; }

    /// <summary>A player who has seen the prologue and the digest, not the common story: Top -> Stopover -> Story.</summary>
    void StartAtStory(Action<JObject> status = null)
    {
        // An empty nextScenarios for prologue_story_1 marks the prologue done; the caller's own
        // change then runs on the same body, so it can override this.
        Answer("user/status", s => { Status(s, "prologue_story_1")["nextScenarios"] = new JArray(); status?.Invoke(s); });
        // Every side story is marked read so no digest is played on the way to Story.
        Answer("user/sidestory/get", s => { foreach (JToken x in s["sideStories"]) x["read"] = true; });
        StartGame();
        RunUntilScene("PrivacyPolicy");
        Tap("AgreeButton");
        RunUntilScene("Top");
        Tap("TapToStart");
        RunUntilScene("Story");
        Close(); // the prologue's first-time note
        UnityHost.Frames(5);
    }

    /// <summary>A tap, once the screen takes input again (the game turns its EventSystem off while it loads or posts).</summary>
    static void Tap(string name) { RunUntil(() => NBPTMainSystem.eventSystemObj.activeSelf && !ChangeSceneAsync.isProcessing, "input never came back"); Click(name); }
    /// <summary>
    /// The wait is for the YES button inside Dialog/Panel, so the tap never lands before the dialog
    /// exists.
    /// </summary>
    void Yes() { RunUntil(() => Active("Dialog/Panel/YesButton"), "no YES/NO dialog"); Tap("YesButton"); }
    void Close() { RunUntil(() => Active("Dialog/Panel/CloseButton"), "no dialog"); Tap("CloseButton"); }

    [Xunit.Fact]
    public void StoryHubShowsTheNextStoryAndGaugeThenAChosenRouteStartsMain()
    {
        StartAtStory();
        Assert.Contains("Canvas/NextStory: \"はじまりの朝\"", Show());
        Assert.Equal(1f, Get<GaugeMaskScript>("Canvas/StoryGauge").value);
        // Only the first character slot is shown, and the skip button is offered.
        Assert.True(Active("Canvas/SkipButton") && Active("Canvas/Chara/Chara0") && !Active("Canvas/Chara/Chara1"));
        Tap("StartButton"); // the story has a second route: choose it first
        RunUntilScene("StorySelectRoute");
        UnityHost.Frames(2);
        Assert.Contains("Canvas/Happy/RequiredValue: \"50\"", Show());
        // The Happy route needs 50 points, so it offers only its gem refill, while Normal can be
        // chosen.
        Assert.True(Active("Canvas/Happy/ReplenishWithGemsButton") && !Active("Canvas/Happy/RouteButton") && Active("Canvas/Normal/RouteButton"));
        Tap("Normal/RouteButton");
        RunUntilScene("Main");
        Assert.Equal("mc_1_01", NBPTMainSystem.scenarioStart.scenarioID);
        // Choosing Normal starts mc_1_01 with routeChoice 1.
        Assert.Equal(1, NBPTMainSystem.scenarioStart.routeChoice);
    }

    [Xunit.Fact]
    public void FinishedStoryShowsItsAffectionPopupAndTips()
    {
        StartAtStory();
        // The finish answer gains a tips object; back in Story its content shows as a dialog
        // before the affection popup.
        Answer("user/scenario/finish", f => f["tips"] = JObject.Parse("{\"tipsID\":\"t1\",\"title\":\"T\",\"content\":\"ひと休みしましょう\"}"));
        Tap("StartButton");
        RunUntilScene("StorySelectRoute");
        Tap("Normal/RouteButton");
        PlayScenario();
        RunUntil(() => Scene == "Story" && Show().Contains("ひと休みしましょう"), "no tips");
        Close();
        RunUntil(() => Show().Contains("IncreasedAffection(Clone)/Now"), "no affection popup");
        // The choice made in the scenario raised affection by 10.
        Assert.Contains("IncreasedAffection(Clone)/YourChoice: \"あなたの選択で好感度が10アップしました！\"", Show());
        Assert.Equal("mc_1_01", Posted("user/scenario/finish")["scenarioID"]);
    }

    [Xunit.Fact]
    public void GaugeRefillsAtFiveAfterTheLastDayAndGemsRefillItOtherwise()
    {
        // a spent gauge, last used yesterday: refilled on the next start
        DateTime y = DateTime.Now.AddDays(-1);
        PlayerPrefs.SetInt("nbpt_story_gauge", 0);
        PlayerPrefs.SetInt("nbpt_last_date_time_year", y.Year); PlayerPrefs.SetInt("nbpt_last_date_time_month", y.Month);
        PlayerPrefs.SetInt("nbpt_last_date_time_day", y.Day); PlayerPrefs.SetInt("nbpt_last_date_time_hour", 4);
        PlayerPrefs.Save();
        // Emptying route2ScenarioData and the route 1 requirement makes StartButton depend only on
        // the gauge.
        Answer("user/scenario/start", s => { s["route2ScenarioData"] = ""; s["route1RequiredStoryPoint"] = 0; });
        StartAtStory();
        Assert.Equal(5, NBPTMainSystem.StoryGaugeGet());
        // spent again today: no refill before the next 5 o'clock, so starting asks for gems
        NBPTMainSystem.StoryGaugeSet(0);
        // Checking right after spending does not refill, as no 5 o'clock has passed since.
        NBPTMainSystem.StoryGaugeRecoverTimeCheck();
        Assert.Equal(0, NBPTMainSystem.storyGauge);
        Tap("StartButton");
        RunUntil(() => Active("ReplenishCanvas_StoryGauge"), "no gauge refill");
        // The player holds 50 gems at this point.
        Assert.Contains("ReplenishCanvas_StoryGauge/Replenish/Text: \"所持ダイヤ：50個\"", Show());
        Tap("ReplenishCanvas_StoryGauge/Replenish/Gauge2");
        Yes();
        RunUntil(() => !Active("ReplenishCanvas_StoryGauge"), "refill never ended");
        // Gauge2 posts usePoint 2 and gives 1 gauge, and the coins go from 50 to 40, a cost of 10
        // gems.
        Assert.Equal("2", Posted("user/storypoint/addStoryGauge")["usePoint"]);
        Assert.Equal(1, NBPTMainSystem.storyGauge);
        Assert.Equal(40, NBPTMainSystem.userStatus.coin);
    }

    [Xunit.Fact]
    public void GemsRaiseAffectionAndMissionPointsAndTooFewGemsAreRefused()
    {
        StartAtStory();
        Tap("StartButton");
        RunUntilScene("StorySelectRoute");
        Tap("Happy/ReplenishWithGemsButton");
        Tap("ReplenishCanvas/Replenish/Point3");
        Yes();
        RunUntil(() => Show().Contains("IncreasedAffection(Clone)/Now"), "no popup");
        Assert.Contains("IncreasedAffection(Clone)/YourChoice: \"好感度が10アップしました！\"", Show());
        // Point3 posts usePoint 3 and raises affection by 10, so CurrentValue reads 10 once the
        // refill canvas is gone.
        Assert.Equal("3", Posted("user/storypoint/addStoryPoint")["usePoint"]);
        // The popup is closed through IncrasedAffectionManager.DestroyObject, and only then does
        // the refill canvas close.
        Assert.Equal("", Command("call IncrasedAffectionManager.DestroyObject IncreasedAffection(Clone)"));
        RunUntil(() => !Active("ReplenishCanvas"), "refill never ended");
        Assert.Contains("Canvas/CurrentValue: \"10\"", Show());

        // a story behind mission points: StoryMission, refilled with gems
        Answer("user/scenario/start", s => { s["route2ScenarioData"] = ""; s["route1RequiredMissionPoint"] = 30; });
        Command("call ChangeSceneAsync.LoadSceneAsync Story");
        RunUntilScene("Story");
        Tap("StartButton");
        RunUntilScene("StoryMission");
        Tap("Normal/ReplenishWithGemsButton");
        Tap("ReplenishCanvas/Replenish/Point1");
        Yes();
        RunUntil(() => Show().Contains("IncreasedMission(Clone)/Now"), "no mission popup");
        Assert.Contains("IncreasedMission(Clone)/YourChoice: \"ミッションポイントが10アップしました！\"", Show());
        Command("call IncrasedMissionManager.DestroyObject IncreasedMission(Clone)");
        RunUntil(() => !Active("ReplenishCanvas"), "mission refill never ended");

        // gems short: a refill costing more than the player holds is not offered and does nothing; none at all opens the gem shop
        NBPTMainSystem.userStatus.coin = 1;
        Tap("Normal/ReplenishWithGemsButton");
        Assert.False(Get<Button>("ReplenishCanvas/Replenish/Point2").interactable);
        int posts = GameServer.Requests.Count;
        Command("call ReplenishManager.ReplenishMission 2");
        UnityHost.Frames(10);
        Assert.False(Active("Dialog/Panel"));
        Assert.Equal(posts, GameServer.Requests.Count);
        Tap("ReplenishCanvas/CloseButton");
        // With no gems at all the refill canvas is not opened and the gem shop canvas is.
        NBPTMainSystem.userStatus.coin = 0;
        Tap("Normal/ReplenishWithGemsButton");
        Assert.True(Active("PurchaseGemsCanvas") && !Active("ReplenishCanvas"));
    }

    [Xunit.Fact]
    public void PrologueSkipFinishesTheCommonStoryAndTheChosenHeroineIsSaved()
    {
        StartAtStory();
        Tap("SkipButton");
        RunUntil(() => GameServer.Requests.Any(r => r.Key == "user/scenario/finish"), "no finish");
        Answer("user/status", s => Status(s, "main_story_common")["nextScenarios"] = new JArray()); // the server after that finish
        RunUntilScene("SelectCharacter");
        Assert.Equal("mc_1_01", Posted("user/scenario/finish")["scenarioID"]);
        Close(); // the first-time note
        Tap("Chara2");
        RunUntil(() => Show().Contains("東雲 律でよろしいですか？"), "no confirmation");
        Tap("NoButton");
        // NO leaves the saved heroine number at 1; only YES stores 2 for Chara2.
        Assert.Equal(1, PlayerPrefs.GetInt("nbpt_select_chara_number"));
        Tap("Chara2");
        Yes();
        UnityHost.Frames(2);
        Assert.Equal(2, PlayerPrefs.GetInt("nbpt_select_chara_number"));
        // Choosing a heroine ends the prologue and points Stopover at MyPage.
        Assert.Equal("MyPage", Stopover.nextScene);
        Assert.False(NBPTMainSystem.isPrologue);
    }

    [Xunit.Fact]
    public void PlayerNameIsRefusedWhenEmptyThenSavedAndThePrologueFollows()
    {
        Answer("user/status", s => Status(s, "prologue_story_1")["nextScenarios"] = new JArray());
        StartGame();
        RunUntilScene("PrivacyPolicy");
        Tap("AgreeButton");
        RunUntilScene("Top");
        Tap("TapToStart");
        PlayScenario(); // the digest; at its end Main hands on to Stopover
        RunUntilScene("ChangeName");
        UnityHost.Frames(2);
        int saves = GameServer.Requests.Count(r => r.Key == "user/name/save");
        // A blank last name is typed, and after 30 frames EnterButton has still not posted
        // name/save.
        Command("type LastName ");
        UnityHost.Frames(2);
        Tap("EnterButton");
        UnityHost.Frames(30);
        Assert.Equal(saves, GameServer.Requests.Count(r => r.Key == "user/name/save"));
        Command("type LastName 山田");
        Command("type FirstName 花子");
        UnityHost.Frames(2);
        Tap("EnterButton");
        RunUntil(() => Show().Contains("名前の変更が完了しました。"), "no completion");
        Assert.Equal("山田", Posted("user/name/save")["lastName"]);
        // ADVManager.playername holds the first name after the save.
        Assert.Equal("花子", ADVManager.playername);
        Close();
        RunUntilScene("Story");
        // After the name, Story follows with isPrologue still set.
        Assert.True(NBPTMainSystem.isPrologue);
    }

    [Xunit.Fact]
    public void PlayingOnFromTheStartReachesTheBirthdayEntryOnceAtTheTenthStory()
    {
        StartGame();
        RunUntilScene("PrivacyPolicy");
        Tap("AgreeButton");
        PlayScenario(); // the prologue
        RunUntilScene("SelectCharacter");
        Close();
        Tap("Chara1");
        Yes();
        PlayScenario(); // the digest
        RunUntilScene("ChangeName");
        UnityHost.Frames(2);
        Tap("EnterButton");
        Close();
        RunUntilScene("Story");
        Close();
        Tap("StartButton");
        Yes(); // the heroine's own story has no next scenario yet: read again
        RunUntilScene("StorySelectRoute");
        Tap("Normal/RouteButton");
        Yes();
        PlayScenario(); // stage 1 story 1; Stopover starts the next one, stage 1 story 10
        RunUntilScene("Story");
        Tap("StartButton");
        Yes();
        PlayScenario();
        RunUntilScene("BirthDayRegist"); // a player without a birthday, after the story 10 of stage 1
        Close();
        UnityHost.Frames(2);
        // DecideButton stays off until all three dropdowns have a value.
        Assert.False(Get<Button>("DecideButton").interactable);
        // Each pair opens a dropdown and clicks one item; the picks give 2000, 2 and 29, a date
        // that exists only because 2000, divisible by 400, is a leap year.
        foreach (string[] pick in new[] { new[] { "DropdownYear", "Item 81: 2000年" }, new[] { "DropdownMonth", "Item 2: 2月" }, new[] { "DropdownDay", "Item 29: 29日" } })
        {
            Click(pick[0]);
            Click(pick[1]);
            UnityHost.Frames(2);
        }
        // The day label keeps 29 after the pick, so 29 February is accepted.
        Assert.Contains("DropdownDay/Label: \"29日\"", Show());
        Tap("DecideButton");
        RunUntilScene("Story");
        // The birthday is posted as year-month-day, and the finish before it was mc_1_02.
        Assert.Equal("2000-02-29", Posted("user/birthday/save")["birthday"]);
        Assert.Equal("mc_1_02", Posted("user/scenario/finish")["scenarioID"]);
        // the next story 10 goes on to the story: the birthday is asked once
        Tap("StartButton");
        Yes();
        PlayScenario();
        RunUntilScene("Story");
        // Only one birthday/save in all the requests, so the second story 10 did not ask again.
        Assert.Single(GameServer.Requests, r => r.Key == "user/birthday/save");
    }
}
