/*
 * Drives the game from a returning player's title tap into MyPage and checks what MyPage and the
 * scenes it opens show and send. Each test calls ToMyPage, which seeds PlayerPrefs and the
 * server's canned answers, starts the game and taps through Top and Stopover. Checks read the
 * screen through Show and test for objects with Active. Posted reads form fields out of
 * GameServer.Requests, and Settle waits for a condition and then runs ten more frames so follow-up
 * work lands. Most tests end by asserting that no exception was logged.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TwitterKit.Unity;
using UnityEngine;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// MyPage and what hangs off it: header and footer, present box, login bonus, ad and Twitter rewards, profile.
public class MyPageTests : GameTest
{
    /// <summary>A player who has finished the prologue taps the title: Stopover fetches MyPage's data (and the day's login bonus).</summary>
    void ToMyPage(bool claimedToday = true)
    {
        // These keys are written before StartGame so the first frames already read them, matching
        // a player past the first start, privacy policy and prologue with a character chosen and a
        // user token.
        PlayerPrefs.SetInt("nbpt_first_startup", 1);
        PlayerPrefs.SetInt("nbpt_first_privacy_policy", 1);
        PlayerPrefs.SetInt("nbpt_prologue", 1);
        PlayerPrefs.SetInt("nbpt_select_chara_number", 1);
        PlayerPrefs.SetString("nbpt_user_token", "token-100001-new-player");
        // With claimedToday the saved bonus time is today, so Stopover goes on to MyPage; with
        // false and nothing saved in this data folder, the run lands on LoginBonus instead.
        if (claimedToday) NBPTMainSystem.SaveLoginBonusTime();
        PlayerPrefs.Save();
        // Every "read": false in the canned side story and story status answers is served as true,
        // as for a player who has read them.
        foreach (string api in new[] { "user/sidestory/get", "user/storystatus/get" })
            GameServer.Answer(api, File.ReadAllText(Path.Combine(GameServer.ApiFolder, api + ".json")).Replace("\"read\": false", "\"read\": true"));
        StartGame();
        RunUntilScene("Top");
        Click("TapToStart");
        RunUntilScene("Stopover");
        UnityHost.Exceptions.Clear();   // what the title screen left behind is not this area's
        // Either scene ends the wait, because which one comes depends on whether today's bonus was
        // recorded.
        RunUntil(() => Scene == "MyPage" || Scene == "LoginBonus", "MyPage or the login bonus");
        UnityHost.Frames(5);
    }

    static bool Active(string path) { return GameObject.Find(path) != null; }
    static string[] Posted(string endpoint, string field)
    {
        // One entry per request to the endpoint, in send order, with null where the form lacked
        // the field, so Length counts requests; the lists grow over the whole test until
        // GameServer.Reset.
        return GameServer.Requests.Where(r => r.Key == endpoint).Select(r => r.Value.TryGetValue(field, out string v) ? v : null).ToArray();
    }
    /// <summary>
    /// The ten extra frames let whatever the met condition sets off finish before the next check or
    /// click.
    /// </summary>
    void Settle(string what, Func<bool> done) { RunUntil(done, what); UnityHost.Frames(10); }

    [Xunit.Fact]
    public void MyPageGreetsAndShowsHeaderCountersSaleBadgeAndStamina()
    {
        ToMyPage();
        string screen = Show();
        Assert.Contains("Canvas/Home/Comment: \"おかえり。今日もお疲れさま。\"", screen);
        Assert.Equal("ID1_com001", AudioManager.voicename);   // the heroine's greeting voice
        Assert.Contains("Header/Status/Gem: \"50\"", screen);
        Assert.Contains("Header/Status/Heart: \"100\"", screen);   // user/status "point"
        Assert.True(Active("Header/Status/SaleIcon"));   // storeitem/get has an item on sale
        Assert.False(Active("Header/PageName"));          // MyPage shows the status, not a page name
        // A full stamina gauge reads 1.
        Assert.Equal(1f, GameObject.Find("Header/Status/StaminaGauge").GetComponent<GaugeMaskScript>().value);
        Assert.True(Active("Footer/EventButton"));
        // the gem button opens the buy-gems popup, whose rows buy through the billing stand-in (unpaid)
        Click("Header/Status/GemButton");
        Assert.Contains("PurchaseGems/diamond1/Title: \"diamond1 SALE\"", Show());
        Click("PurchaseGems/diamond1");
        RunUntil(() => PurchaseManager.isPurchaseFailed, "the purchase never failed");
        Assert.Empty(UnityHost.Exceptions);
    }

    [Xunit.Fact]
    public void BannersAndTheFootersEventButtonOpenTheirScenes()
    {
        ToMyPage();
        Assert.True(Active("Canvas/Banners/Banner") && Active("Canvas/Banners/EventBanner"));
        Click("Canvas/Banners/EventBanner");
        RunUntilScene("Event");
        UnityHost.Frames(5);
        Assert.Contains(GameServer.Requests, r => r.Key == "event/get");
        Click("MyPageButton");
        RunUntilScene("MyPage");
        // Counted before the footer click so its own event/get can be told from the one the banner
        // caused.
        int before = GameServer.Requests.Count(r => r.Key == "event/get");
        Click("Footer/EventButton");   // no event joined: the event list
        RunUntilScene("Event");
        Assert.True(GameServer.Requests.Count(r => r.Key == "event/get") > before);
    }

    [Xunit.Fact]
    public void PresentBoxListsReceivesOneReceivesAllAndShowsHistory()
    {
        ToMyPage();
        Assert.True(Active("Canvas/PresentButton/Badge"));
        Click("PresentButton");
        Settle("present list", () => Active("Canvas/PresentBox/MailCanvas"));
        string list = Show();
        Assert.Contains("Mail_Item_S(Clone)/Description: \"ダイヤ×50\"", list);
        Assert.Contains("Mail_Item_S(Clone)/Description: \"チケット×5\"", list);
        Click("ReceiveButton");   // the newest first: チケット×5
        Settle("received", () => !Show().Contains("チケット×5"));
        Assert.Equal(new[] { "pre_registration_benefits002" }, Posted("user/present/use", "presentID"));
        // Every status 1 becomes 0 and every null receivedDate gets a date, so the refreshed box
        // shows the presents as received once ReceiveAll has run.
        GameServer.Answer("user/present/get", File.ReadAllText(Path.Combine(GameServer.ApiFolder, "user/present/get.json"))
            .Replace("\"status\": 1", "\"status\": 0").Replace("\"receivedDate\": null", "\"receivedDate\": \"2024-04-02 10:00:00\""));
        Click("ReceiveAllButton");
        Settle("all received", () => !Active("Canvas/PresentButton/Badge"));
        // The first entry is the single receive from above; ReceiveAll adds the other two in this
        // order.
        Assert.Equal(new[] { "pre_registration_benefits002", "pre_registration_benefits001", "pre_registration_benefits002" }, Posted("user/present/use", "presentID"));
        Click("HistoryTab");
        string history = Show();
        Assert.Contains("Mail_Item_S_Recieved(Clone)/Description: \"ダイヤのかけら×10\"", history);
        Assert.Contains("HistoryText: \"過去14日間の履歴を表示しています。\"", history);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Xunit.Fact]
    public void LoginBonusIsGivenOnceADay()
    {
        ToMyPage(claimedToday: false);
        Assert.Contains("Canvas/LoginBonus/WatchPOP/Today/Text: \"ダイヤのかけら\"", Show());
        Assert.Contains("Canvas/LoginBonus/WatchPOP/Today/Num: \"×10\"", Show());
        // Day 1 of the bonus is claimed, and its present 2001 is used at once.
        Assert.Equal(new[] { "1" }, Posted("user/loginbonus/add", "day"));
        Assert.Equal(new[] { "2001" }, Posted("user/present/use", "presentID"));
        // The login bonus scene shows neither header nor footer.
        Assert.False(Active("Header") || Active("Footer"));
        Click("WatchPOP/CloseButton");
        RunUntilScene("MyPage");

        // the same day again (the game restarted): straight to MyPage, nothing claimed
        UnityHost.Reset(dataFolder);
        GameServer.Reset();
        // claimedToday is false, so nothing is written here and the time saved by the first claim
        // decides; the cleared request log must then stay empty.
        ToMyPage(claimedToday: false);
        Assert.Equal("MyPage", Scene);
        Assert.Empty(Posted("user/loginbonus/add", "day"));

        // the next day: the bonus again
        UnityHost.Reset(dataFolder);
        GameServer.Reset();
        // Day, month and year are saved separately; setting all three to yesterday makes the last
        // claim older than today.
        DateTime yesterday = DateTime.Now.AddDays(-1);
        PlayerPrefs.SetInt("nbpt_last_date_time_day_loginbonus", yesterday.Day);
        PlayerPrefs.SetInt("nbpt_last_date_time_month_loginbonus", yesterday.Month);
        PlayerPrefs.SetInt("nbpt_last_date_time_year_loginbonus", yesterday.Year);
        ToMyPage(claimedToday: false);
        Assert.Equal("LoginBonus", Scene);
        // Single holds because GameServer.Reset cleared the requests of the earlier runs.
        Assert.Single(Posted("user/loginbonus/add", "day"));
    }

    [Xunit.Fact]
    public void LoginBonusAdGivesTheExtraToTheLoginBonusOnly()
    {
        ToMyPage(claimedToday: false);
        Click("GetMoreButton");
        Settle("ad reward", () => Active("Canvas/LoginBonus/WatchedPOP"));
        Assert.Contains("Canvas/LoginBonus/WatchedPOP/Reward/Text: \"ダイヤ×5\"", Show());
        Assert.Equal(new[] { "login_reward_item001" }, Posted("user/present/add", "presentID"));
        // The ad reward is recorded in PlayerPrefs as taken.
        Assert.Equal(1, PlayerPrefs.GetInt("nbpt_loginbonus_ad_reward"));
        // Both flags are false again after the reward.
        Assert.False(FragmentManager.addFragmentStart || LoginBonusManager.showRewordedVideoStart);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Xunit.Fact]
    public void FreeFragmentsForAnAdThenTheCooldown()
    {
        ToMyPage();
        Click("Footer/FreeButton");
        RunUntilScene("FREE");
        Assert.True(Active("Header/PageName/free"));
        for (int i = 1; i <= 6; i++)
        {
            Click("WatchButton");
            // Each round waits until the i-th present/use has gone out, so the next press never
            // meets a reward still in flight.
            Settle("fragment " + i, () => Posted("user/present/use", "presentID").Length == i);
        }
        Assert.Equal(Enumerable.Repeat("free_reward_item001", 6), Posted("user/present/add", "presentID"));
        Assert.False(LoginBonusManager.addBonusItemStart);
        string screen = Show();
        // After the sixth reward the cooldown shows just under twelve hours and the watch button
        // is gone.
        Assert.Contains("Canvas/Free/TimeFrame/Text: \"11 時間 59 分\"", screen);
        Assert.Contains("Canvas/Free/PopUpL/After: \"50\"", screen);
        Assert.False(Active("WatchButton"));
        Click("ReturnButton");
        RunUntilScene("MyPage");
        UnityHost.Frames(5);
        Assert.Contains("Footer/FreeButton/NextTime/Text: \"11 時間 59 分\"", Show());
        Assert.Empty(UnityHost.Exceptions);
    }

    [Xunit.Fact]
    public void TweetGivesItsPresentOnce()
    {
        ToMyPage();
        Click("TweetButton");   // no Twitter here: the log-in fails, nothing is given
        UnityHost.Frames(30);
        Assert.Empty(Posted("user/present/add", "presentID"));
        for (int i = 0; i < 2; i++)
        {
            Twitter.TweetNext();
            Click("TweetButton");
            // Only the second round sees a tweet succeed here; each round waits for the incentive
            // flag and for the event system to be active again before going on.
            Settle("tweet", () => PlayerPrefs.GetInt("nbpt_share_incentive_recieve") == 1 && NBPTMainSystem.eventSystemObj.activeSelf);
        }
        // The second successful tweet adds no second present.
        Assert.Equal(new[] { "share_incentive" }, Posted("user/present/add", "presentID"));
        Assert.Equal(2, Posted("user/present/get", "lang").Length);   // MyPage's, then the present box refreshed once
        Assert.NotNull(Posted("user/present/get", "presentID").Last()); // with the form TwitterAction builds for it
        // The image shared with the tweet is written into the data folder.
        Assert.True(File.Exists(Path.Combine(dataFolder, "ShareImage.jpg")));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Xunit.Fact]
    public void ProfileShowsNameIdBirthdayAndEachHeroinesProgress()
    {
        string status = File.ReadAllText(Path.Combine(GameServer.ApiFolder, "user/status.json"));
        // Only the first "currentScenarioID": "" and the first "currentStoryPoint": 0 after
        // heroine 1's key are replaced, giving her c1_1_01 and trust 30 while heroine 2 keeps 0,
        // as the screen checks below show.
        int chara1 = status.IndexOf("\"main_story_chara_1\"");   // heroine 1 is on her route: its current scenario and trust
        string route = new Regex("\"currentStoryPoint\": 0").Replace(new Regex("\"currentScenarioID\": \"\"").Replace(status.Substring(chara1), "\"currentScenarioID\": \"c1_1_01\"", 1), "\"currentStoryPoint\": 30", 1);
        status = status.Substring(0, chara1) + route;
        // The birthday is served filled so the profile has one to show.
        GameServer.Answer("user/status", status.Replace("\"birthday\": null", "\"birthday\": \"2000-04-01\""));
        ToMyPage();
        Click("MyDataButton");
        // The profile scene is named MyDate as the game names it.
        RunUntilScene("MyDate");
        UnityHost.Frames(5);
        string screen = Show();
        Assert.Contains("Canvas/MyData/Name: \"家入 つかさ\"", screen);
        Assert.Contains("Canvas/MyData/ID: \"100001\"", screen);
        Assert.Contains("Canvas/MyData/Birthday: \"2000-04-01\"", screen);
        Assert.Contains("Canvas/MyData/Chara1: \"ストーリー：はじまりの朝\\n信頼度：30\"", screen);
        Assert.Contains("Canvas/MyData/Chara2: \"ストーリー：\\n信頼度：0\"", screen);
        // The profile header shows only a page name, without the status bar.
        Assert.True(Active("Header/PageNameOnly") && !Active("Header/Status"));
        Click("ReturnButton");
        RunUntilScene("MyPage");
        Assert.Empty(UnityHost.Exceptions);
    }
}
