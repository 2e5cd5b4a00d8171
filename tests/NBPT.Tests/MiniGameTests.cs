using UnityEngine;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The mind-check mini game (lobby, question, result) and the stress check, reached as MyPage's buttons reach them.
public class MiniGameTests : ShopGame
{
    [Xunit.Fact]
    public void MindCheckIsPlayedFromTheLobbyToItsResult()
    {
        Open("MiniGame");
        // A full gauge of 5.
        Assert.Contains("Canvas/MiniGame/Stamina: \"5\"", Show());
        Click("StartButton");
        RunUntilScene("MiniGameMain");
        UnityHost.Frames(5);
        Assert.Contains("Answer2/Text: \"好きな音楽を聴く\"", Show());
        Click("Answer2");
        RunUntilScene("MiniGameResult");
        UnityHost.Frames(5);
        // The answer's index is posted as given, so Answer2 posts "2".
        Assert.Equal("2", Posted("user/minigame/play", "selection"));
        string screen = Show();
        Assert.Contains("MainOnly/Point: \"5\"", screen);
        // One play costs 1 stamina, 5 -> 4, and the gauge saved in PlayerPrefs matches it.
        Assert.Contains("MainOnly/Stamina: \"4\"", screen);
        Assert.Contains("Tips/Text: \"体を動かすと気持ちも軽くなります。\"", screen);
        Assert.Equal(4, PlayerPrefs.GetInt("nbpt_minigame_gauge"));

        // the ad bonus: the rewarded video's reward posts the bonus play and shows the result again
        Click("MainOnly/AdRewardButton");
        // The second request is the bonus play. isAdReward marks the result as the ad's.
        RunUntil(() => Count("user/minigame/play") == 2 && MiniGameManager.isAdReward, "no ad bonus");
        Assert.Equal("999", Posted("user/minigame/play", "skipCount"));
        // play again
        UnityHost.Frames(10);
        Click("MainOnly/PlayMoreButton");
        RunUntilScene("MiniGameMain");
    }

    [Xunit.Fact]
    public void StaminaRulesSkipRefillAndRefusal()
    {
        Open("MiniGame");
        // skip three times: three plays posted at once, stamina 5 -> 2, the result without its tips
        Click("SkipButton");
        Assert.True(UnityEngine.GameObject.Find("Canvas/POPUP_Skip") != null);
        // The third tab is three skips: a skipCount of 3 and stamina 5 - 3 = 2.
        Click("Tab3");
        UnityHost.Frames(2);
        Click("DecideButton");
        RunUntilScene("MiniGameResult");
        Assert.Equal("3", Posted("user/minigame/play", "skipCount"));
        Assert.Equal(2, NBPTMainSystem.miniGameGauge);
        Assert.True(MiniGameManager.isSkip);

        // no stamina, gems left: the refill popup; one gem refills to the maximum
        NBPTMainSystem.MiniGameGaugeSet(0);
        Go("MiniGame");
        Click("StartButton");
        UnityHost.Frames(2);
        // No minigame/get request, so the start stopped before any fetch.
        Assert.Equal(0, Count("minigame/get"));
        Assert.Contains("所持ダイヤ：50個", Show());
        Click("RecoverButton");
        RunUntil(() => NBPTMainSystem.miniGameGauge == 5, "no refill");
        // One gem spent, 50 -> 49, and the gauge back to 5.
        Assert.Equal(49, NBPTMainSystem.userStatus.coin);
        Assert.Equal("1", Posted("user/stamina/add", "usePoint"));

        // no stamina and no gems: the start is refused with the buy-gems popup
        NBPTMainSystem.MiniGameGaugeSet(0);
        // No gems, so the refill cannot be offered.
        NBPTMainSystem.userStatus.coin = 0;
        Click("StartButton");
        UnityHost.Frames(2);
        Assert.NotNull(UnityEngine.GameObject.Find("Canvas/PurchaseGems"));
        Assert.Equal(0, Count("minigame/get"));

        // the daily recovery: past the next reset time (5:00 / 17:00 after the last one), stamina is back to 5
        PlayerPrefs.SetInt("nbpt_last_date_time_year_minigame", 2000);
        NBPTMainSystem.SetMiniGameGaugeResetNextTime();
        Assert.Equal(5, NBPTMainSystem.MiniGameGaugeGet());
    }

    [Xunit.Fact]
    public void StressCheckGoesFromConsentToResultAndHistory()
    {
        Open("StressCheckTop");
        // Opening the top fetches the incentive once.
        Assert.Equal(1, Count("user/check/incentive"));
        Click("A");
        Click("StartButton");
        UnityHost.Frames(2);
        Assert.Contains("個人情報の取扱い", Show());
        Click("NoButton");
        UnityHost.Frames(2);
        // Declining the consent starts no check.
        Assert.Equal(0, Count("user/check/start"));
        Click("StartButton");
        UnityHost.Frames(2);
        Click("YesButton");
        RunUntilScene("StressCheckMain");
        // Consent, once given, is kept in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("nbpt_mental_privacy_policy"));
        Assert.Equal("A", Posted("user/check/start", "category"));
        UnityHost.Frames(5);
        Assert.Contains("Question: \"あなたの仕事について\\n非常にたくさんの仕事をしなければならない\"", Show());
        Click("Answer3");
        Click("NextButton");
        Click("BackButton"); // going back to the first question keeps its answer
        for (int i = 0; i < 8; i++) Click("NextButton");
        RunUntilScene("StressCheckResult");
        // The first question's answer of 3 survives the Back and is in the posted answers.
        Assert.Contains("3", Posted("user/check/finish", "answerA"));
        UnityHost.Frames(5);
        Click("CloseButton");
        UnityHost.Frames(2);
        Assert.Contains("ハートを10個獲得しました", Show());
        Click("CloseButton");
        Assert.Contains("Result: \"大きな問題はありません。", Show());
        Command("type MemoInput tired today");
        // Typing alone sends the memo; no button is pressed.
        RunUntil(() => Count("user/check/memo/add") == 1, "the memo was never sent");
        Assert.Equal("tired today", Posted("user/check/memo/add", "memo"));
        Assert.Equal("1", Posted("user/check/memo/add", "id"));

        // the history shows the check with the memo the server kept
        string history = System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.ApiFolder, "user", "check", "get.json"));
        // The answer must be set before the history is fetched on the way back.
        GameServer.Answer("user/check/get", history.Replace("\"memo\": \"\"", "\"memo\": \"tired today\""));
        UnityHost.Frames(5);
        Click("BackButton");
        RunUntilScene("StressCheckTop");
        UnityHost.Frames(5);
        Click("HistoryButton");
        RunUntil(() => GameObject.Find("Canvas/HistoryPOPUP") != null, "no history");
        Assert.Contains("Tab1/Date: \"4 / 1\"", Show());
        Assert.Contains("Content/Memo: \"tired today\"", Show());
    }
}
