/*
 * Each test starts the game and drives it only through the GameTest helpers: clicks, console
 * commands such as "key R", and frames run by UnityHost. It then checks the text Show() reports
 * for the scene, or the ADVManager statics and the GameServer request log. StartPrologue is the
 * shared opening, and most tests need it to have already waited for the first line. ShowsLine and
 * Tap depend on Show() printing each UI text as its path, a colon and the text in quotes.
 */
using System.Linq;
using UnityEngine;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The scenario engine: scene Main plays the prologue (server scenario/start), choices, backlog, skip, quick save/load,
// and a Resources scenario/ file.
public class AdvTests : GameTest
{
    /// <summary>
    /// Show() prints the message text after this path; if the prefix is absent, the window is
    /// hidden or closed.
    /// </summary>
    const string Message = "Canvas/MessageWindow/Message: ";

    /// <summary>A fresh start up to the prologue's first line (AgreeButton -> Top -> scenario/start -> Main).</summary>
    void StartPrologue()
    {
        StartGame();
        RunUntilScene("PrivacyPolicy");
        Click("AgreeButton");
        RunUntilScene("Main");
        ShowsLine("「おはよう、つかさ。今日からよろしくね。」");
    }

    static void ShowsLine(string text)
    {
        // The match includes the quotes Show() wraps around text, so the whole line must be shown,
        // not just a prefix of it.
        RunUntil(() => Show().Contains(Message + "\"" + text + "\""), "line " + text);
    }

    /// <summary>
    /// Five frames after the click let the next line start before the caller checks the screen.
    /// </summary>
    static void Tap() { Click("TapButton"); UnityHost.Frames(5); }

    [Xunit.Fact]
    public void TheProloguePlaysWithAChoiceToItsEndAndReturns()
    {
        StartPrologue();
        Assert.Contains("NamePlate/Name: \"蒼真\"", Show());
        Tap();
        ShowsLine("（新しい毎日が始まる。）");
        Assert.DoesNotContain("NamePlate/Name", Show());
        Tap();
        RunUntil(() => Show().Contains("SelectButton1/Text: \"……おはよう\""), "the choice");
        Click("Canvas_depth1/Select/Select0/SelectButton1");
        ShowsLine("「眠そうだね。」");
        // Picking SelectButton1 must add 5 to the first trust point. The backlog's last voice
        // entry must then be that line's file, and the other branch's reply must not be in the
        // backlog.
        Assert.Equal(5, ADVManager.trustPoint[0]);
        Assert.Equal("souma_001.wav", ADVManager.backlogVoice.Last()[0]);
        Assert.DoesNotContain(ADVManager.backlogText, t => t.Contains("こちらこそ"));
        Tap();
        ShowsLine("「じゃあ、行こうか。」");
        Tap();
        RunUntilScene("SelectCharacter");                                   // the prologue has no next scenario: on to the heroine
        // The last finish request is read, so a repeated finish would be checked on its latest
        // values; clicking SelectButton1 is expected to report choice "2".
        var finish = GameServer.Requests.Last(r => r.Key == "user/scenario/finish").Value;
        Assert.Equal("pr_1_01", finish["scenarioID"]);
        Assert.Equal("2", finish["choice"]);
        // Read lines are recorded under keys made of the scenario's ID followed by an underscore.
        Assert.Contains(ADVManager.AlreadyRead.Keys, k => k.StartsWith(ADVManager.ScenarioID["pr_1_01"] + "_"));
    }

    [Xunit.Fact]
    public void TheBacklogListsTheLinesReadAndSkipStopsAtTheChoice()
    {
        StartPrologue();
        Tap();
        ShowsLine("（新しい毎日が始まる。）");
        Click("Canvas/Menu/BackLogButton");
        string log = Show();
        Assert.Contains("BackLogUI/BackLog/Log0/BackName: \"蒼真\"", log);
        Assert.Contains("BackLogUI/BackLog/Log0/BackMessage: \"「おはよう、つかさ。今日からよろしくね。」\"", log);
        Assert.Contains("BackLogUI/BackLog/Log1/BackMessage: \"（新しい毎日が始まる。）\"", log);
        // Choosing the first backlog entry, then F12 and Yes, rewinds to that line and closes the
        // backlog.
        Click("BackLogUI/BackLog/Log0");
        Command("key F12");
        UnityHost.Frames(5);
        Click("YesButton");
        ShowsLine("「おはよう、つかさ。今日からよろしくね。」");
        Assert.DoesNotContain("BackLogUI", Show());
        // After the rewind, the backlog's first text is the rewind marker rather than the replayed
        // line.
        Assert.Equal("巻き戻し", ADVManager.backlogText[0]);
        Click("Canvas/Menu/SkipButton");
        RunUntil(() => Show().Contains("SelectButton0/Text"), "skip to the choice");
        Assert.Contains("（新しい毎日が始まる。）", ADVManager.backlogText);
        Click("Canvas_depth1/Select/Select0/SelectButton0");
        ShowsLine("「こちらこそ。」");
        // Skip is expected to turn itself off once a choice is answered.
        Assert.False(ADVManager.skip);
    }

    [Xunit.Fact]
    public void QuickLoadGoesBackToTheQuickSavedLine()
    {
        StartPrologue();
        Tap();
        ShowsLine("（新しい毎日が始まる。）");
        // Key R at the second line asks to quick save, and Yes confirms it; key T later loads it
        // back.
        Command("key R");
        UnityHost.Frames(5);
        Click("YesButton");
        UnityHost.Frames(5);
        Tap();
        RunUntil(() => Show().Contains("SelectButton0/Text"), "the choice");
        Command("key T");
        UnityHost.Frames(5);
        Click("YesButton");
        ShowsLine("（新しい毎日が始まる。）");
        // The choice buttons are gone, which shows the load left the choice behind and returned to
        // the saved line.
        Assert.DoesNotContain("SelectButton0", Show());
    }

    [Xunit.Fact]
    public void AutoReadsOnToTheChoiceWithoutATap()
    {
        StartPrologue();
        Click("Canvas/Menu/AutoButton");
        Assert.True(ADVManager.auto);
        RunUntil(() => Show().Contains("SelectButton0/Text"), "auto to the choice");
        Assert.Contains("（新しい毎日が始まる。）", ADVManager.backlogText);
    }

    [Xunit.Fact]
    public void KeyBHidesAndShowsTheWindow()
    {
        StartPrologue();
        Command("key B");
        UnityHost.Frames(2);
        Assert.DoesNotContain(Message, Show());
        Command("key B");
        ShowsLine("「おはよう、つかさ。今日からよろしくね。」");
    }

    [Xunit.Fact]
    public void TheSystemMenuMutesAndSkipsToTheEndUnlessAChoiceIsAhead()
    {
        StartPrologue();
        Click("Canvas/Menu/SystemMenuButton");
        Assert.DoesNotContain(Message, Show());
        Click("SystemMenuPanel/MuteButton");
        // Mute drops MasterVolume to -80, and a second click puts it back to 0.
        AudioManager.Mixer.GetFloat("MasterVolume", out float volume);
        Assert.Equal(-80f, volume);
        Click("SystemMenuPanel/MuteButton");
        AudioManager.Mixer.GetFloat("MasterVolume", out volume);
        Assert.Equal(0f, volume);
        Click("SystemMenuPanel/SkipToEndButton");
        // On a first read a choice lies ahead, so skip-to-end is refused with a notice, and the
        // prologue stays on its first line.
        RunUntil(() => Show().Contains("スキップは次回から可能になります。"), "the first read's choice ahead");
        Click("OkButton");
        Click("SystemMenuPanel/CloseButton");
        ShowsLine("「おはよう、つかさ。今日からよろしくね。」");
        // the digest (after the prologue and the heroine) has no choice: skipped to its end, on to the name entry
        PlayScenario();
        RunUntil(() => GameObject.Find("Dialog/Panel/CloseButton") != null, "the heroine's note");
        Click("CloseButton");
        Click("Chara1");
        RunUntil(() => GameObject.Find("Dialog/Panel/YesButton") != null, "the heroine's confirmation");
        Click("YesButton");
        RunUntilScene("Main");
        Click("Canvas/Menu/SystemMenuButton");
        Click("SystemMenuPanel/SkipToEndButton");
        RunUntilScene("ChangeName");
        Assert.Equal("main_digest_01", GameServer.Requests.Last(r => r.Key == "user/sidestory/finish").Value["sideStoryID"]);
    }

    /// <summary>Main loaded the way the tools and the album load it, with the statics they set.</summary>
    static void PlayMain(string scenario)
    {
        // Main plays the scenario set in this static, so it has to be set before the load.
        ADVManager.scenario = scenario;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
    }

    [Xunit.Fact]
    public void AResourcesScenarioPlays()
    {
        StartGame();
        RunUntilScene("PrivacyPolicy");
        // Main is loaded straight from the privacy policy screen, without agreeing, so only the
        // named Resources scenario decides what plays.
        PlayMain("pr_1_01");
        ShowsLine("「おはよう、つかさ。今日からよろしくね。」");
        Assert.Contains("Canvas/MessageWindow/NamePlate/Name: \"蒼真\"", Show());
    }
}
