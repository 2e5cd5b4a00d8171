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

    [Xunit.Fact]
    public void StoryAlbumListsReadStoriesSideStoriesAndTipsAndReplaysAStoryInMain()
    {
        GameServer.Answer("user/storystatus/get", "{\"scenarioData\":[{\"storyID\":\"main_story_chara_1\",\"stages\":[{\"stageID\":\"c1_stage1\",\"stage\":1,\"scenarios\":[{\"scenarioID\":\"c1_1_01\",\"story\":1,\"read\":true},{\"scenarioID\":\"c1_1_02\",\"story\":2,\"read\":false}]}]}]}");
        GameServer.Answer("user/stage/get", "{\"scenarios\":[{\"scenarioID\":\"c1_1_01\",\"title\":\"第1話\",\"story\":1,\"readRoute1\":true,\"readRoute2\":false},{\"scenarioID\":\"c1_1_02\",\"title\":\"第2話\",\"story\":2,\"readRoute1\":false,\"readRoute2\":false}]}");
        GameServer.Answer("user/sidestory/get", "{\"sideStories\":[{\"sideStoryID\":\"side_gacha_01\",\"characterIDs\":[\"chara_01\"],\"title\":\"雨の日の約束\",\"category\":\"gacha\",\"have\":true,\"read\":false},{\"sideStoryID\":\"side_event_01\",\"characterIDs\":[\"chara_02\"],\"title\":\"花火の夜\",\"category\":\"event\",\"have\":false,\"read\":false}]}");
        GameServer.Answer("user/scenario/start", "{\"scenarioID\":\"c1_1_01\",\"route1ScenarioData\":\"a\",\"route2ScenarioData\":\"b\",\"readRoute1\":true,\"readRoute2\":false}");
        Open("ScenarioAlbum");
        Assert.NotNull(GameObject.Find("Canvas/TAB1/GachaNew"));      // an unread side story marks its tab
        Assert.Null(GameObject.Find("Canvas/TAB1/EventNew"));        // one not had does not
        Click("Gacha"); UnityHost.Frames(2);
        Row("雨の日の約束").onClick.Invoke();
        RunUntilScene("Main");
        Assert.True(NBPTMainSystem.isSideStoryPlay);
        ReturnFromMain("ScenarioAlbum");                                        // Stopover reports the side story finished
        Assert.Contains(GameServer.Requests, r => r.Key == "user/sidestory/finish" && r.Value["sideStoryID"] == "side_gacha_01");
        Assert.Contains("雨の日の約束", Show());                                  // and the album comes back on the gacha tab
        Click("Story"); UnityHost.Frames(2);

        // stories: the common route (nothing read: locked) and 蒼真's route (stage 1 begun)
        Button[] stages = Object.FindObjectsOfTypeAll<Text>().Where(t => t.gameObject.activeInHierarchy).Where(t => t.text == "第1章").Select(t => t.transform.parent.GetComponent<Button>()).ToArray();
        Assert.Equal(new[] { false, true }, stages.Select(b => b.interactable).OrderBy(b => b).ToArray());
        stages.First(b => b.interactable).onClick.Invoke();
        RunUntil(() => Show().Contains("第2話"), "the stage's scenarios");
        Assert.Contains(GameServer.Requests, r => r.Key == "user/stage/get" && r.Value["stageID"] == "c1_stage1");
        Assert.False(Row("第2話").interactable);
        Row("第1話").onClick.Invoke();                                          // both routes exist: the route choice pops up
        RunUntil(() => GameObject.Find("Canvas/POPUP_SelectRoute") != null, "route choice");
        Click("NormalRouteButton");
        RunUntilScene("Main");
        Assert.Equal(1, NBPTMainSystem.scenarioStart.routeChoice);
        Assert.Equal("ScenarioAlbum", ADVManager.returnScene);
        ReturnFromMain("ScenarioAlbum");                                        // back on the stage's scenario list
        Assert.Contains("第1話", Show());

        Click("Gacha"); Click("All"); UnityHost.Frames(2);
        Assert.Contains("雨の日の約束", Show());
        Click("Event"); UnityHost.Frames(2);
        Assert.Contains("獲得済みのストーリーはありません", Show());
        Click("Tips"); Click("Chara2"); UnityHost.Frames(2);
        Assert.DoesNotContain("心のヒント1", Show());
        Row("心のヒント2").onClick.Invoke(); UnityHost.Frames(2);
        Assert.Contains("深呼吸をして", Show());                                  // a tip opens in the dialog
        Click("CloseButton");

    }

    [Xunit.Fact]
    public void ImageAlbumShowsEachHeroinesStillsAndOpensAnUnlockedOne()
    {
        GameServer.Answer("user/still/get", "{\"stills\":[{\"stillID\":\"still_01\",\"title\":\"蒼真との思い出\",\"characterID\":\"chara_01\",\"characterIDs\":[\"chara_01\"],\"imagePath\":\"still/still_01.png\",\"enable\":true},{\"stillID\":\"still_02\",\"title\":\"律との思い出\",\"characterID\":\"chara_02\",\"characterIDs\":[\"chara_02\"],\"imagePath\":\"still/still_02.png\",\"enable\":false}]}");
        Open("ImageAlbum");
        Assert.Contains("StillFrame(Clone)/Button/Text: \"蒼真との思い出\"", Show());
        Click("Chara2"); UnityHost.Frames(2);
        Assert.Contains("StillFrameUnhave(Clone)/Button/Text: \"律との思い出\"", Show());
        Assert.DoesNotContain("蒼真", Show());
        Click("Chara1"); UnityHost.Frames(2);
        Row("蒼真との思い出").onClick.Invoke();
        Assert.True(GameObject.Find("Canvas/CGView").activeSelf);
        Click("CGView");
        Assert.Null(GameObject.Find("Canvas/CGView"));
    }

    [Xunit.Fact]
    public void CGGalleryShowsUnlockedStillsPagesThroughThemAndReplaysAStillSceneBackToTheGallery()
    {
        StartGame();
        ADVManager.AlreadyRead_CG["still_01"] = 1; ADVManager.AlreadyRead_CG["still_03"] = 1; // as Main records a still it shows
        SceneManager.LoadScene("CGmode"); UnityHost.Frames(40);
        Assert.Contains("Canvas/Show/Count: \"2\"", Show());
        Image locked = GameObject.Find("Buttons/still_02").GetComponent<Image>(), open = GameObject.Find("Buttons/still_01").GetComponent<Image>();
        Assert.NotSame(locked.sprite, open.sprite);                              // the locked one shows noImage

        Click("still_02"); UnityHost.Frame();
        Assert.Null(GameObject.Find("Canvas/CGView"));                           // locked: no viewer
        Command("key T"); UnityHost.Frame();                                     // next page: 律 (one still)
        Assert.NotNull(GameObject.Find("Page2"));
        Click("still_03"); UnityHost.Frames(40);
        Assert.NotNull(GameObject.Find("Canvas/CGView"));
        Command("key T"); UnityHost.Frames(40);                                  // next still wraps within this page's one still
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
        Assert.Contains("Canvas/Show/Count: \"2\"", Show());
        ADVManager.isNormalPlay = true;
    }

    [Xunit.Fact]
    public void SceneReplayRoomListsEachHeroinesReadScenesAndReplaysOneInMain()
    {
        StartGame();
        ADVManager.AlreadyRead_Scenario["replay_c2_2_02"] = 1;                 // as Main's @replayflag records it
        SceneManager.LoadScene("SceneReplayRoom"); UnityHost.Frames(2);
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
