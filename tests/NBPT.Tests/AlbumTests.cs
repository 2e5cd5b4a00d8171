using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The albums and rooms: story album, image album and CG gallery, scene replay room, voice album, music room, movie room,
// and the unlock records (AlreadyRead_*) that feed the rooms.
public class AlbumTests : GameTest
{
    /// <summary>A player past the prologue at Top; MyPage's fetch (character/get), then its button: ChangeSceneAsync.LoadSceneAsync.</summary>
    void Open(string scene)
    {
        foreach (string key in new[] { "nbpt_first_startup", "nbpt_first_privacy_policy", "nbpt_prologue" }) PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
        StartGame();
        RunUntilScene("Top");
        ChangeSceneAsync change = new GameObject("MyPage").AddComponent<ChangeSceneAsync>();
        change.StartCoroutine(MyWebRequest.Post("character/get", MyWebRequest.ErrorDialogType.YESNO));
        RunUntil(() => NBPTMainSystem.characterGet != null, "character/get");
        change.LoadSceneAsync(scene);
        RunUntilScene(scene);
        UnityHost.Frames(5);
    }

    /// <summary>Main plays to its end, which goes back through Stopover to the scene it came from.</summary>
    static string ReturnFromMain(string scene)
    {
        string shown = PlayScenario();
        RunUntilScene(scene);
        UnityHost.Frames(5);
        return shown;
    }

    static Button Row(string title)
    {
        return Object.FindObjectsOfTypeAll<Text>().Where(t => t.gameObject.activeInHierarchy).First(t => t.text == title && t.gameObject.activeInHierarchy).transform.parent.GetComponent<Button>();
    }

    /// <summary>A new player's start: the prologue, the heroine (蒼真), the digest, the name kept, then the story hub reads 蒼真's
    /// first story (c1_1_01) in Main; the heroine confirmed again, MyPage, and the footer's menu.</summary>
    void ReadFirstStory()
    {
        NBPTMainSystem.SaveLoginBonusTime();
        StartGame();
        RunUntilScene("PrivacyPolicy");
        Tap("AgreeButton");
        PlayScenario();                                                         // the prologue
        RunUntilScene("SelectCharacter");
        Tap("CloseButton");                                                     // the first-time note
        PickSoma();
        PlayScenario();                                                         // the digest
        RunUntilScene("ChangeName");
        UnityHost.Frames(5);
        Tap("EnterButton");
        Tap("CloseButton");
        RunUntilScene("Story");
        Tap("CloseButton");
        Tap("StartButton");
        Tap("YesButton");                                                       // "read it again?": the server counts the common route read
        RunUntilScene("StorySelectRoute");
        Tap("Normal/RouteButton");
        Tap("YesButton");
        PlayScenario();
        RunUntilScene("Story");
        RunUntil(() => GameObject.Find("IncreasedAffection(Clone)") != null, "the affection popup");
        Command("call IncrasedAffectionManager.DestroyObject IncreasedAffection(Clone)");
        Tap("SelectCharacterButton");
        PickSoma();
        RunUntilScene("MyPage");
        UnityHost.Frames(30);
        ToMenu();
    }

    static void PickSoma() { RunUntilScene("SelectCharacter"); Tap("SelectCharacter/Chara1"); Tap("YesButton"); }

    /// <summary>A tap, once the screen takes input again (the game turns its EventSystem off while it loads or posts).</summary>
    static void Tap(string name)
    {
        RunUntil(() => NBPTMainSystem.eventSystemObj.activeSelf && !ChangeSceneAsync.isProcessing && GameObject.Find(name) != null, name + " never came");
        Click(name);
    }

    static void ToMenu() { Tap("Footer/MenuTab"); To("Menu"); }
    static void To(string scene) { RunUntilScene(scene); UnityHost.Frames(30); }

    [Xunit.Fact]
    public void StoryReadInPlayReplaysFromTheStoryAlbumAndComesBack()
    {
        ReadFirstStory();
        Tap("ScenarioAlbumButton");
        RunUntilScene("ScenarioAlbum");
        UnityHost.Frames(5);
        Click("UnReadButton"); UnityHost.Frames(2);                            // unread only: 蒼真's first stage, begun
        Row("第1章").onClick.Invoke();
        RunUntil(() => Show().Contains("第2話") && !Show().Contains("第1話"), "the stage's unread stories");
        Click("UnReadButton");                                                  // all of them
        RunUntil(() => Show().Contains("第1話"), "the stage's stories");
        Assert.False(Row("第2話").interactable);                                 // not read yet
        Row("第1話").onClick.Invoke();
        RunUntil(() => GameObject.Find("Canvas/POPUP_SelectRoute") != null, "route choice");
        Assert.False(GameObject.Find("Canvas/POPUP_SelectRoute/HappyRouteButton").GetComponent<Button>().interactable);
        Click("NormalRouteButton");
        RunUntilScene("Main");
        Assert.Equal("c1_1_01", NBPTMainSystem.scenarioStart.scenarioID);
        Assert.Contains("「じゃあ、行こうか。」", ReturnFromMain("ScenarioAlbum"));
        Assert.Contains("第1話", Show());                                        // back on the stage's stories
        Click("Tips"); Click("Chara2"); UnityHost.Frames(2);
        Assert.DoesNotContain("心のヒント1", Show());
        Row("心のヒント2").onClick.Invoke(); UnityHost.Frames(2);
        Assert.Contains("深呼吸をして", Show());                                  // a tip opens in the dialog
    }

    [Xunit.Fact]
    public void SideStoriesWonAtTheGachaOrTradedShowInTheirAlbumTabsAndReplay()
    {
        ReadFirstStory();
        Tap("Footer/GachaTab");
        To("Gacha");
        Tap("OneDrawButton");
        RunUntil(() => Show().Contains("DrawItemListPOPUP/Scroll/Content/Enable(Clone)/Title: \"雨の日の約束\""), "no draw result");
        Tap("DrawItemListPOPUP/CloseButton");
        ToMenu();
        Tap("TradeButton");
        To("Trade");
        Tap("TradeButton");                                                     // 蒼真's side story for 100 points
        RunUntil(() => GameObject.Find("Canvas/TradePOPUP") != null, "no trade");
        ToMenu();
        Tap("ScenarioAlbumButton");
        RunUntilScene("ScenarioAlbum");
        UnityHost.Frames(5);
        Assert.NotNull(GameObject.Find("Canvas/TAB1/GachaNew"));                // unread: the tabs are marked
        Assert.NotNull(GameObject.Find("Canvas/TAB1/TradeNew"));
        Click("Trade"); Click("All"); UnityHost.Frames(2);
        Assert.Contains("放課後の図書室", Show());
        Click("Event"); UnityHost.Frames(2);
        Assert.Contains("獲得済みのストーリーはありません", Show());
        Click("Gacha"); Click("Chara1"); UnityHost.Frames(2);
        Row("雨の日の約束").onClick.Invoke();
        RunUntilScene("Main");
        Assert.True(NBPTMainSystem.isSideStoryPlay);
        ReturnFromMain("ScenarioAlbum");                                        // Stopover reports the side story finished
        Assert.Contains(GameServer.Requests, r => r.Key == "user/sidestory/finish" && r.Value["sideStoryID"] == "side_gacha_01");
        Assert.Contains("雨の日の約束", Show());                                  // and the album comes back on the gacha tab
        Click("Trade"); Click("All"); UnityHost.Frames(2);
        Row("放課後の図書室").onClick.Invoke();                                   // a side story with a second route
        RunUntil(() => GameObject.Find("Canvas/POPUP_SelectRoute") != null, "route choice");
        Assert.True(GameObject.Find("Canvas/POPUP_SelectRoute/HappyRouteButton").GetComponent<Button>().interactable);
        Click("HappyRouteButton");
        Assert.Contains("「この本、一緒に読もうか。」", ReturnFromMain("ScenarioAlbum"));
        Assert.Contains("放課後の図書室", Show());                                // back on the trade tab
        Click("Story"); Click("Chara1"); UnityHost.Frames(2);
        Click("UnReadButton"); UnityHost.Frames(2);
        Row("第1章").onClick.Invoke();                                           // 蒼真's first stage, as above
        RunUntil(() => Show().Contains("第2話"), "the stage's unread stories");
        Click("UnReadButton");
        RunUntil(() => Show().Contains("第1話"), "the stage's stories");
        Row("第1話").onClick.Invoke();
        RunUntil(() => GameObject.Find("Canvas/POPUP_SelectRoute") != null, "route choice");
        Click("NormalRouteButton");
        Assert.Contains("「じゃあ、行こうか。」", ReturnFromMain("ScenarioAlbum")); // a main story after a side story plays itself
    }

    [Xunit.Fact]
    public void ImageAlbumUnlocksTheStillOfAStoryReadAndOpensIt()
    {
        ReadFirstStory();                                                       // its ending shows still_01
        Tap("ImageAlbumButton");
        RunUntilScene("ImageAlbum");
        UnityHost.Frames(5);
        Assert.Contains("StillFrame(Clone)/Button/Text: \"蒼真との思い出\"", Show());
        Click("Chara2"); UnityHost.Frames(2);
        Assert.Contains("StillFrameUnhave(Clone)/Button/Text: \"律との思い出\"", Show());
        Click("Chara1"); UnityHost.Frames(2);
        Row("蒼真との思い出").onClick.Invoke();
        Assert.True(GameObject.Find("Canvas/CGView").activeSelf);
        Click("CGView");
        Assert.Null(GameObject.Find("Canvas/CGView"));
    }

    /// <summary>The console title's test scenario hook (CommonUI.TestScenarioButton) plays a scenario in Main from its start;
    /// its end goes back to the title, whose Extra panel opens the rooms.</summary>
    static void PlayOnTitleAndOpen(string scenario, string room)
    {
        Command("scene Title"); UnityHost.Frames(30);
        Command("call CommonUI.TestScenarioButton " + scenario);
        Command("scene Main");
        PlayScenario();
        RunUntilScene("Title"); UnityHost.Frames(30);
        Click("Extra"); UnityHost.Frames(3);
        Click(room);
        RunUntilScene(room); UnityHost.Frames(40);
    }

    [Xunit.Fact]
    public void CGGalleryShowsTheStillsSeenPagesThroughThemAndReplaysAStillSceneBackToTheGallery()
    {
        StartGame();
        RunUntilScene("PrivacyPolicy");
        PlayOnTitleAndOpen("c3_2_02", "CGmode");                                // its [ev file=still_03] records the still
        Assert.Contains("Canvas/Show/Count: \"1\"", Show());
        Image locked = GameObject.Find("Buttons/still_01").GetComponent<Image>();
        Click("still_01"); UnityHost.Frame();
        Assert.Null(GameObject.Find("Canvas/CGView"));                           // locked: no viewer
        Command("key T"); UnityHost.Frame();                                     // next page: still_03
        Assert.NotNull(GameObject.Find("Page2"));
        Assert.NotSame(locked.sprite, GameObject.Find("Buttons/still_03").GetComponent<Image>().sprite);   // the locked one shows noImage
        Click("still_03"); UnityHost.Frames(40);
        Assert.NotNull(GameObject.Find("Canvas/CGView"));
        Command("key T"); UnityHost.Frames(40);                                  // next still: still_04 is locked, so back to still_03
        Assert.Empty(UnityHost.Exceptions);

        Command("key A");                                                       // replay the still's scene
        RunUntil(() => Show().Contains("スチルシーン再生"), "replay dialog");
        Click("YesButton");
        RunUntilScene("Main");
        Assert.Equal(new object[] { "c3_2_02", true, false }, new object[] { ADVManager.scenario, ADVManager.isStillRePlay, ADVManager.isNormalPlay });
        string shown = ReturnFromMain("CGmode");                                // from the still's label; [stillreplayend] goes back to the gallery
        Assert.Contains("「きれいだろう？」", shown);
        Assert.DoesNotContain("見せたいもの", shown);
        Assert.DoesNotContain("また来よう", shown);
        Assert.Contains("Canvas/Show/Count: \"1\"", Show());
        ADVManager.isNormalPlay = true;
    }

    [Xunit.Fact]
    public void SceneReplayRoomListsEachHeroinesReadScenesAndReplaysOneInMain()
    {
        StartGame();
        RunUntilScene("PrivacyPolicy");
        PlayOnTitleAndOpen("c2_2_02", "SceneReplayRoom");                       // its @replayflag unlocks the scene
        Assert.Contains("bt01/Text: \"？？？？？？？？？？？？？\"", Show());
        Click("CharaR"); UnityHost.Frame();
        Assert.NotNull(GameObject.Find("Canvas/Show/Chara2"));
        Assert.Contains("bt02/Text: \"律との思い出\"", Show());
        Assert.Contains("bt01/Text: \"？？？？？？？？？？？？？\"", Show());
        Click("bt02");
        RunUntilScene("Main");
        Assert.Equal(new object[] { "c2_2_02", false }, new object[] { ADVManager.scenario, ADVManager.isNormalPlay });
        string shown = ReturnFromMain("SceneReplayRoom");                       // from the scene's label; [replayend] goes back to the room
        Assert.Contains("「律との思い出。」", shown);
        Assert.DoesNotContain("どこへ行こうか", shown);
        Assert.DoesNotContain("また明日", shown);
        ADVManager.isNormalPlay = true;
    }

    [Xunit.Fact]
    public void VoiceAlbumPlaysAnUnlockedVoiceAndClearsItsNewMark()
    {
        Open("VoiceAlbum");
        Assert.NotNull(GameObject.Find("Canvas/TAB1/Chara1New"));
        Assert.Contains("VoiceFrame(Clone)/Button/Text: \"ホームボイス\"", Show());
        Row("ホームボイス").onClick.Invoke();
        RunUntil(() => GameObject.Find("Canvas/TAB1/Chara1New") == null, "the new mark cleared");
        Assert.Contains(GameServer.Requests, r => r.Key == "user/albumvoice/listen" && r.Value["voiceID"] == "voice_album_01");
        Assert.Null(GameObject.Find("VoiceFrame(Clone)/Button/Icon"));
        Click("Chara2"); UnityHost.Frames(2);
        Assert.Contains("VoiceFrameUnhave(Clone)/Button/Text", Show());
    }

    [Xunit.Fact]
    public void MusicRoomPlaysUnlockedBgmAndChangesPlayModes()
    {
        StartGame();
        UnityHost.Frames(200);
        AudioManager.Instance.StartCoroutine(AudioManager.Instance.PlayBGM("bgm_02", false, false, true)); // as Main's [bgm] plays one
        UnityHost.Frames(120);
        Assert.Equal(1, ADVManager.AlreadyRead_BGM["BGM_02"]);
        AudioManager.Instance.StopAllAudio(); UnityHost.Frames(2);              // and stops it when the scenario ends
        SceneManager.LoadScene("MusicRoom"); UnityHost.Frames(2);
        Assert.Contains("bgm_01/Text: \"？？？？？？\"", Show());
        Assert.Contains("bgm_02/Text: \"放課後\"", Show());
        Click("bgm_01"); UnityHost.Frames(2);
        Assert.DoesNotContain("PlayingTitle", Show());                          // locked: nothing plays
        Click("bgm_02"); UnityHost.Frames(60);
        Assert.Contains("PlayingTitle: \"放課後\"", Show());
        RunUntil(() => AudioManager.Instance.GetBGMisPlaying(), "bgm_02 playing", 600);
        Command("key E"); Command("key E");                                     // play modes: order, then loop
        Assert.Equal("mode_loop_on", GameObject.Find("Canvas/Show/Mode2").GetComponent<Image>().sprite.name);
        Command("key B"); UnityHost.Frames(60);                                 // stop
        Assert.DoesNotContain("PlayingTitle", Show());
    }

    [Xunit.Fact]
    public void MoviePlayedRecordsItAndTheMovieRoomPlaysItAndComesBack()
    {
        StartGame();
        UnityHost.Frames(200);
        SceneManager.LoadScene("MovieRoom"); UnityHost.Frames(2);
        Assert.Contains("Count: \"0\"", Show());
        Movie.nextscene = "MovieRoom";                                          // as CommonLogo starts the opening movie
        SceneManager.LoadScene("Movie");
        RunUntilScene("Movie");
        RunUntilScene("MovieRoom");
        Assert.Equal(1, ADVManager.AlreadyRead_Movie["_kbo_op"]);
        UnityHost.Frames(2);
        Assert.Contains("Count: \"1\"", Show());
        Handheld.PlayedMovies.Clear();
        Click("Movie2"); UnityHost.Frames(30);
        Assert.Equal("MovieRoom", Scene);                                       // locked
        Click("Movie1");
        RunUntilScene("Movie");
        RunUntilScene("MovieRoom");
        Assert.Equal(new[] { "_kbo_op.mp4" }, Handheld.PlayedMovies);
    }
}
