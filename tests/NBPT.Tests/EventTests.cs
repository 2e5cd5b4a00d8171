using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The events: list and join, route choice, event main, event data, the point gates, the ending.
public class EventTests : GameTest
{
    /// <summary>A player past the prologue taps the title and reaches MyPage, then the footer's EventButton (the event list, or
    /// the route choice once joined) or, with a route chosen, the event banner (the event list). joined: event/get says so.</summary>
    void Start(bool joined, string route = null)
    {
        // A start-up, privacy consent and prologue already done, so Top leads on to MyPage.
        foreach (string key in new[] { "nbpt_first_startup", "nbpt_first_privacy_policy", "nbpt_prologue" }) PlayerPrefs.SetInt(key, 1);
        if (route != null) PlayerPrefs.SetString("nbpt_event_route_id", route);
        // Today's login bonus marked as claimed, so Stopover goes to MyPage, not LoginBonus.
        NBPTMainSystem.SaveLoginBonusTime();
        PlayerPrefs.Save();
        // Answers are set before StartGame because the fetches happen during start-up. Replace
        // changes every "read" entry, not just the first.
        foreach (string api in new[] { "user/sidestory/get", "user/storystatus/get" }) GameServer.Answer(api, Api(api).Replace("\"read\": false", "\"read\": true"));
        // Set before start-up, so the first event/get already reports the player as joined.
        if (joined) Joined();
        StartGame();
        RunUntilScene("Top");
        Click("TapToStart");
        RunUntilScene("MyPage");
        RunUntil(() => NBPTMainSystem.eventSystemObj.activeSelf, "MyPage's input");
        Click(route != null ? "Canvas/Banners/EventBanner" : "Footer/EventButton");
        // Joined with no route chosen lands on the route choice; every other case lands on the
        // event list.
        To(joined && route == null ? "EventRoute" : "Event");
    }

    /// <summary>A player past the prologue taps the title, reads the digest, keeps the name, reads the first story, picks 蒼真 and
    /// reaches MyPage; the footer's EventButton opens the event list, where the player joins and reads the event's prologue: the
    /// route choice.</summary>
    void JoinFromTheStart()
    {
        foreach (string key in new[] { "nbpt_first_startup", "nbpt_first_privacy_policy", "nbpt_prologue" }) PlayerPrefs.SetInt(key, 1);
        NBPTMainSystem.SaveLoginBonusTime();
        PlayerPrefs.Save();
        StartGame();
        RunUntilScene("Top");
        Click("TapToStart");
        PlayScenario();                                        // the digest
        To("ChangeName");
        Tap("EnterButton");
        Tap("CloseButton");
        To("Story");
        Tap("CloseButton");
        Tap("StartButton");                                    // the common route's first story
        To("StorySelectRoute");
        Tap("Normal/RouteButton");
        PlayScenario();
        To("Story");
        Tap("SelectCharacterButton");
        To("SelectCharacter");
        Tap("CloseButton");
        Tap("Chara1");
        Tap("YesButton");
        To("MyPage");
        Tap("Footer/EventButton");
        To("Event");
        Tap("JoinButton");
        PlayScenario();
        To("EventRoute");
    }

    /// <summary>A tap, once the screen takes input again (the game turns its EventSystem off while it loads or posts).</summary>
    static void Tap(string name)
    {
        // ChangeSceneAsync.isProcessing is checked too, since the EventSystem can be on for a
        // frame while a scene change is still under way.
        RunUntil(() => NBPTMainSystem.eventSystemObj.activeSelf && !ChangeSceneAsync.isProcessing && GameObject.Find(name) != null, name + " never came");
        Click(name);
    }

    /// <summary>EventMain's next story behind its story points: refilled with a gem, then read.</summary>
    static void ReadNextStory()
    {
        Tap("StoryButton");
        To("EventAffection");
        Tap("ReplenishButton");
        // The name is the manager whose DestroyObject closes the points-up popup.
        Refill("IncrasedEventAffectionManager");
        Tap("ClearButton");
        PlayScenario();
    }

    /// <summary>The server has the player in the event (its answers are a new player's).</summary>
    static void Joined() { GameServer.Answer("event/get", Api("event/get").Replace("\"status\": 0", "\"status\": 1")); }
    static void To(string scene) { RunUntilScene(scene); UnityHost.Frames(3); }
    static string Api(string endpoint) { return File.ReadAllText(Path.Combine(GameServer.ApiFolder, endpoint + ".json")); }
    /// <summary>
    /// The latest request to the endpoint. Last throws when there is none, which fails the test.
    /// </summary>
    static string Posted(string endpoint, string field) { return GameServer.Requests.Last(r => r.Key == endpoint).Value[field]; }

    /// <summary>event/status with the chosen route's next scenarios (null: the route has ended) and story points.</summary>
    static string Status(string next, int storyPoint)
    {
        JObject status = JObject.Parse(Api("event/status"));
        // Only the first scenarioStatus entry is edited. Newtonsoft accepts the single-quoted JSON
        // the tests pass, and a null route becomes a JSON null.
        status["scenarioStatus"][0]["nextScenarios"] = next == null ? null : JToken.Parse(next);
        status["scenarioStatus"][0]["currentStoryPoint"] = storyPoint;
        return status.ToString();
    }

    /// <summary>A refill in the open gem popup: one gem, yes, then the points-up popup closed.</summary>
    static void Refill(string increased)
    {
        Click("Button1");
        UnityHost.Frames(2);
        Click("YesButton");
        RunUntil(() => GameObject.Find("Increased(Clone)") != null, "the points-up popup");
        // The command returns nothing on success, as Click expects.
        Assert.Equal(string.Empty, Command("call " + increased + ".DestroyObject Increased(Clone)"));
        UnityHost.Frames(3);
    }

    [Xunit.Fact]
    public void EventListJoinsPayingCoinsAndPlaysThePrologue()
    {
        Start(false);
        Assert.Contains("Canvas/NeedCoin: \"5\"", Show());
        Assert.Contains("期間：参加から7日0時間", Show());
        // This refused join must show the buy-gems popup. The stock answer is restored before the
        // second try.
        GameServer.Answer("event/start", "{\"accept\": \"short coin\"}");
        Click("JoinButton");
        RunUntil(() => Show().Contains("POPUP_PurchaseGems/Text: \"ダイヤを購入しよう！\""), "the buy-gems popup");
        Click("POPUP_PurchaseGems/CloseButton");
        GameServer.Answer("event/start", Api("event/start"));
        Click("JoinButton");
        // Set after the join, so the event/get that follows the prologue sees the player in the
        // event.
        Joined();
        Assert.Contains("Canvas/MessageWindow/Message: \"「屋台、見て回ろうか。」\"", PlayScenario());
        Assert.Equal("event01", Posted("event/start", "eventID"));
        Assert.Equal("event01_prologue_1_01", Posted("event/scenario/start", "scenarioID"));
        Assert.Contains(GameServer.Requests, r => r.Key == "user/storystatus/get"); // what ChangeSceneAsync fetches for Main
        To("EventRoute");
        Assert.Equal("event01_prologue_1_01", Posted("event/scenario/end", "scenarioID"));
        // PlayScenario always takes the first choice, so route and choice are posted as "1".
        Assert.Equal("1", Posted("event/scenario/end", "route"));
        Assert.Equal("1", Posted("event/scenario/end", "choice"));
    }

    [Xunit.Fact]
    public void RouteChoiceOfAHeroineLeadsToEventMainAndHerFirstStory()
    {
        JoinFromTheStart();
        Assert.Contains("クリア状況", Show());
        // The second tab is the second heroine, so the route id ends in _02.
        Click("Tab2");
        UnityHost.Frames(2);
        Click("DecideButton");
        To("EventMain");
        Assert.Equal("event01_chara_02", PlayerPrefs.GetString("nbpt_event_route_id"));
        Assert.Contains("Canvas/HeadLine: \"東雲律ルート　祭りの始まり\"", Show());
        ReadNextStory();
        Assert.Equal("event01_chara_02_1_01", NBPTMainSystem.eventScenarioEnd_Post.scenarioID);
        To("EventMain");
        Assert.Empty(UnityHost.Exceptions);
    }

    [Xunit.Fact]
    public void EventMainCountsDownShowsRewardsAndPlaysTheNextScenario()
    {
        // 10 story points against 10 required and no mission points needed: the gate is already
        // met, and StoryButton plays the scenario with no EventAffection step.
        GameServer.Answer("event/status", Status("[{'eventScenarioID':'event01_chara_01_1_02','route1RequiredMissionPoint':0,'route1RequiredStoryPoint':10}]", 10));
        Start(true, "event01_chara_01");
        Click("JoiningButton");
        To("EventMain");
        Assert.Contains("Canvas/LimitTime: \"あと7日00時間\"", Show());
        Assert.Contains("Canvas/Item: \"あと7日00時間\"", Show());
        MyScroll carousel = Object.FindObjectOfType<MyScroll>();
        // The carousel starts at 0, and Prev there leaves it at 0, so one Next gives 1.
        Click("PrevButton");                                   // the reward carousel: no page before the first
        Click("NextButton");
        UnityHost.Frames(2);
        Assert.Equal(1, carousel.GetNum());
        // Twenty presses are taken to be enough to reach the last page, so there must be fewer
        // than 21 pages.
        for (int i = 0; i < 20; i++) Click("NextButton");      // nor after the last
        int last = carousel.GetNum();
        Click("NextButton");
        Assert.Equal(last, carousel.GetNum());
        Assert.False(GameObject.Find("NextButton").GetComponent<UnityEngine.UI.Button>().interactable);
        Click("StoryButton");
        PlayScenario();
        Assert.Equal("event01_chara_01_1_02", NBPTMainSystem.eventScenarioStart.eventScenarioID);
        To("EventMain");
        Assert.Equal("event01_chara_01_1_02", Posted("event/scenario/end", "scenarioID"));
    }

    [Xunit.Fact]
    public void EventDataShowsTheRouteAddsPointsEndsTheEventAndOpensTheAlbum()
    {
        Start(true, "event01_chara_01");
        Click("JoiningButton");
        To("EventMain");
        Click("EventDataButton");
        To("EventData");
        Assert.Contains("Canvas/Route: \"桐生　蒼真\"", Show());
        Assert.Contains("Canvas/Progress: \"クリア状況　100%　0pt\"", Show());
        Click("AddPointButton");
        Refill("IncrasedEventAffectionManager");
        // One refill raises the stock 0 points to 10.
        Assert.Contains("Canvas/Point: \"10\"", Show());
        Assert.Equal("event01_chara_01", Posted("event/storypoint/add", "eventStoryID"));
        Click("EndButton");
        To("Event");
        Assert.Equal("event01", Posted("event/end", "eventID"));
        Click("JoiningButton");
        To("EventMain");
        Click("EventDataButton");
        To("EventData");
        Click("AlbumButton");
        RunUntil(() => GameServer.Requests.Any(r => r.Key == "user/mentaltips/get"), "the album's fetches");
        Assert.Equal(2, ScenarioAlbunManager.retTab1No);
        Assert.Equal(0, ScenarioAlbunManager.retTab2No);
    }

    [Xunit.Fact]
    public void StoryGateRefusesWithTooFewPointsAndOpensAfterARefill()
    {
        Start(true, "event01_chara_01");
        Click("JoiningButton");
        To("EventMain");
        Click("StoryButton");
        To("EventAffection");
        // The stock status has 0 points against 10 required, so only the refill is offered.
        Assert.Contains("Canvas/Required: \"10\"\nCanvas/Current: \"0\"", Show());
        Assert.Contains("ReplenishButton", Show());
        Assert.DoesNotContain("ClearButton", Show());
        Click("ReplenishButton");
        Assert.Contains("ReplenishCanvas/Text: \"所持ダイヤ：50個\"", Show());
        Refill("IncrasedEventAffectionManager");
        Assert.Contains("Canvas/Current: \"10\"", Show());
        Assert.Contains("ClearButton/Text: \"ストーリーへ\"", Show());
        Click("ClearButton");
        PlayScenario();
        Assert.Equal("event01_chara_01_1_01", NBPTMainSystem.eventScenarioEnd_Post.scenarioID);
    }

    [Xunit.Fact]
    public void GateRule()
    {
        // mission points are checked before story points; a refill too small keeps the gate shut; without gems the refill
        // offers the gem shop; the mini game earns mission points
        GameServer.Answer("event/status", Status("[{'eventScenarioID':'event01_chara_01_1_01','route1RequiredMissionPoint':10,'route1RequiredStoryPoint':10}]", 0));
        // The scenario start answer gets the same mission requirement, so both answers agree on
        // 10.
        GameServer.Answer("event/scenario/start", Api("event/scenario/start").Replace("\"route1RequiredMissionPoint\": 0", "\"route1RequiredMissionPoint\": 10"));
        // Each refill adds 5 mission points: one refill leaves 5 of the 10, and the gate stays
        // shut.
        GameServer.Answer("event/missionpoint/add", "{\"point\": 0, \"addMissionPoint\": 5, \"currentMissionPoint\": 5}");
        Start(true, "event01_chara_01");
        Click("JoiningButton");
        To("EventMain");
        Click("StoryButton");
        To("EventMission");
        Assert.Contains("Canvas/Required: \"10\"\nCanvas/Current: \"0\"", Show());
        Click("ReplenishButton");
        Refill("IncrasedEventMissionManager");
        // One gem per refill.
        Assert.Equal("1", Posted("event/missionpoint/add", "usePoint"));
        Assert.Contains("Canvas/Current: \"5\"", Show());
        Assert.DoesNotContain("ClearButton", Show());
        Click("ReplenishButton");
        Assert.Contains("PurchaseGemsCanvas/Text: \"ダイヤを購入しよう！\"", Show());
        Click("CheckButton");
        RunUntilScene("MiniGame");
    }

    [Xunit.Fact]
    public void EndingRouteChoiceAndTheEndingsRewards()
    {
        JoinFromTheStart();
        Click("DecideButton");                                 // 蒼真's route
        To("EventMain");
        ReadNextStory();                                       // its last story: the endings are offered
        To("EventEndRoute");
        // The ending's required points are 0, so it can be picked at once.
        Assert.Contains("NeedPoint/Text: \"必要ポイント　0\"", Show());
        Click("Tab2"); // the normal ending
        UnityHost.Frames(2);
        Click("DecideButton");
        PlayScenario();
        Assert.Equal("event01_chara_01_normal_01", NBPTMainSystem.eventScenarioEnd_Post.scenarioID);
        To("EventEndingAfter");
        Assert.Contains("Thumnail(Clone)/Title: \"ノーマルエンド報酬\"", Show());
        Assert.Contains("Thumnail(Clone)/Description: \"蒼真のスチル\"", Show());
        Assert.Contains("Thumnail(Clone)/Title: \"ダイヤ\"", Show());
    }
}
