using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The console (Vita) port: its title's panels and attract movie, the name entry grid, the pad navigation helpers.
public class PadTests : GameTest
{
    /// <summary>
    /// Config.upDateStop, Config.changeParam and ChangeSceneAsync.isProcessing are static, so an
    /// earlier test in the same process can leave them set. Each title test clears them before it
    /// starts the game.
    /// </summary>
    void Title()
    {
        Config.upDateStop = Config.changeParam = ChangeSceneAsync.isProcessing = false;
        StartGame();
        // The first start is over only once the first-run flag is stored and neither the language
        // select nor the download screen is showing.
        RunUntil(() => PlayerPrefs.GetInt("nbpt_first_startup") == 1 && Scene != "LanguageSelect" && Scene != "DownloadAssets", "start never finished");
        UnityHost.Frames(60);
        // The console title is reached by command only. It waits 30 frames so the panels can
        // finish appearing.
        Command("scene Title");                 // the console title: the mobile start has no way there
        UnityHost.Frames(30);
    }

    /// <summary>
    /// Each key is followed by 12 frames, so a move has taken effect before the next key is sent.
    /// </summary>
    static void Keys(params string[] keys) { foreach (string k in keys) { Command("key " + k); UnityHost.Frames(12); } }
    /// <summary>
    /// This is null when nothing has focus, so Selected.name throws instead of comparing.
    /// </summary>
    static GameObject Selected { get { return EventSystem.current.currentSelectedGameObject; } }
    static bool Shown(string path) { return GameObject.Find(path) != null; }

    [Xunit.Fact]
    public void TitlePanelsAttractMovieAndTheWayBackFromTheCharacterList()
    {
        Title();
        Assert.True(Shown("Canvas/Title/Normal/Extra"));      // ObjectActive shows the menu, item by item
        RunUntilScene("Movie", 2400);                          // left alone, the title plays its movie
        RunUntilScene("Title");                                // and comes back
        UnityHost.Frames(30);
        Click("Extra");
        UnityHost.Frames(2);
        Assert.True(Shown("Canvas/Title/Extra/CharaList"));
        Assert.False(Shown("Canvas/Title/Normal"));
        // A false result means no scene change happened in 1500 frames.
        Assert.False(UnityHost.RunUntil(() => Scene != "Title", 1500));   // AutoMovieDisable: no movie in a submenu
        Click("CharaList");
        RunUntilScene("CharaList");
        UnityHost.Frames(30);
        Click("Back");                                         // ReturnButtonScript gives the Hide panel its scene
        RunUntilScene("Title");
        UnityHost.Frames(30);
        Click("Extra");
        UnityHost.Frames(3);
        // After the CharaList round trip, the focus is restored to the item that was left, not to
        // the panel's first item.
        Assert.Equal("CharaList", Selected.name);              // EXTRA puts the focus back where it was
    }

    [Xunit.Fact]
    public void ExtraOpensByPadOnItsFirstItemAndLeadsToTheRooms()
    {
        Title();
        // Nothing has focus at first, and the first Ddown only selects NewGame. The next two land
        // on Config and then Extra.
        Keys("Ddown", "Ddown", "Ddown", "Submit");             // NewGame, Config, Extra: the panel opens
        Assert.Equal("CharaList", Selected.name);              // on its first item
        Keys("Ddown", "Ddown", "Ddown");                       // CGmode, SceneReplayRoom, MusicRoom
        Assert.Equal("MusicRoom", Selected.name);
        Keys("Submit");
        RunUntilScene("MusicRoom");
        Command("scene Title"); UnityHost.Frames(30);
        Click("Extra"); UnityHost.Frames(3);
        // The room entered last, MusicRoom, gets the focus when the panel opens again. CharaList
        // from the earlier visit does not.
        Assert.Equal("MusicRoom", Selected.name);              // EXTRA keeps each room's return focus
        Click("MovieRoom");
        RunUntilScene("MovieRoom");
    }

    [Xunit.Fact]
    public void NameEntryGridTypesDeletesAndDecides()
    {
        Title();
        Click("NewGame");
        RunUntilScene("NameInput");
        UnityHost.Frames(20);
        Keys("Circle");                                        // the name is full (らんたん): nothing opens
        Assert.False(Shown("SelectName"));
        Keys("Cross", "Cross", "Cross", "Cross");              // delete it
        Assert.DoesNotContain("Name/Char0", Show());
        Keys("Circle");                                        // あ-row: its kana and kanji
        Assert.Contains("SelectName/Text: \"<color=#FFFFFF>ぁ</color>あァア", Show());
        // Right once, then down twice between the picks. Both expected characters show on the next
        // two lines.
        Keys("Dright", "Circle", "Ddown", "Circle", "Ddown", "Circle");
        Assert.Contains("Name/Char0: \"あ\"", Show());
        Assert.Contains("Name/Char1: \"下\"", Show());
        Keys("Triangle");                                      // back to the first name
        Assert.Contains("Name/Char3: \"ん\"", Show());
        // Two deletes leave "らん". The two Circles add "か", and Start asks for confirmation.
        Keys("Cross", "Cross", "Circle", "Circle", "Start");
        RunUntil(() => Show().Contains("名前は『らんか』"), "no decide dialog");
        Click("YesButton");
        UnityHost.Frames(5);
        Assert.Equal("らんか", ADVManager.playername);
        RunUntilScene("RouteSelect");                          // the route choice: SelectCharacter's first-time note
        RunUntil(() => Show().Contains("次の画面でストーリーを進めたいキャラクターを選んでください。"), "no route choice");
        Click("CloseButton");
        UnityHost.Frames(60);
        Click("Canvas/SelectCharacter/Chara1");                // Stopover fetched character/get on the way
        RunUntil(() => Show().Contains("桐生 蒼真でよろしいですか？"), "no route dialog");
        Click("YesButton");
        RunUntilScene("Story");
    }

    [Xunit.Fact]
    public void PadMovesTheHighlightExplanationAndSoundAndSubmits()
    {
        Title();
        Image explanation = GameObject.Find("Canvas/Title/Normal/Explanation").GetComponent<Image>();
        Keys("Ddown");                                         // the first direction selects the first item
        Assert.Equal("NewGame", Selected.name);
        Assert.True(Shown("Canvas/Title/Normal/NewGame/On"));
        Assert.Equal("explanation_NewGame", explanation.sprite.name);
        AudioManager.Instance.sysaudioClip.Clear();
        // The list becomes eight null slots. The check below skips nulls, so only a clip played by
        // the move can match.
        AudioManager.Instance.sysaudioClip.AddRange(new AudioClip[8]);
        Keys("Ddown");
        Assert.Equal("Config", Selected.name);
        Assert.False(Shown("Canvas/Title/Normal/NewGame/On"));
        Assert.True(Shown("Canvas/Title/Normal/NewGame/Off"));
        Assert.Equal("explanation_Config", explanation.sprite.name);
        Assert.Contains(AudioManager.Instance.sysaudioClip, c => c != null && c.name == "sysse_select");
        // From Config, the first Ddown reaches Extra and the second one does not move. Dup then
        // lands back on Config.
        Keys("Ddown", "Ddown", "Dup");                         // the list ends at Extra
        Assert.Equal("Config", Selected.name);
        Keys("Submit");
        RunUntilScene("Config_Main");
    }

    [Xunit.Fact]
    public void TheCharacterListsTouchLayerFollowsItsProfileScrollView()
    {
        Title();
        Click("Extra"); UnityHost.Frames(3);
        Click("CharaList");
        RunUntilScene("CharaList");
        ScrollRect profile = GameObject.Find("Canvas/CharaList/Normal/Profile").GetComponent<ScrollRect>();
        profile.verticalScrollbar.value = 0.3f;                // scrolled by the pad
        profile.content.localPosition = new Vector3(0f, 120f, 0f);
        UnityHost.Frames(2);
        Transform copy = GameObject.Find("Canvas/CharaList/Touch/Profile").transform;
        // The float comparison is exact, so the copy must take the value unchanged.
        Assert.Equal(0.3f, copy.Find("Scrollbar").GetComponent<Scrollbar>().value);   // the touch layer's copy follows
        Assert.Equal(120f, copy.Find("Content").localPosition.y);
    }

    [Xunit.Fact]
    public void CharacterViewerTurnsBustUpsWithTheirFaceAndLaysRubyOverItsHeading()
    {
        Title();
        Click("Extra"); UnityHost.Frames(3);
        Click("CharaList");
        RunUntilScene("CharaList");
        UnityHost.Frames(5);
        Transform chara = GameObject.Find("Canvas/CharaList/Chara").transform;
        // The viewer starts at index 0, so chara_00.
        Assert.Equal("chara_00(Clone)", chara.GetChild(0).name);   // the selected character (none yet: 0)
        RawImage face = chara.GetChild(0).Find("base/face").GetComponent<RawImage>();
        Assert.Same(GameObject.Find("FaceRender/chara_00_face(Clone)/Camera").GetComponent<CharacterRenderer>().GetRenderTexture(), face.texture);
        Assert.Equal(new Vector2(200, 200), face.rectTransform.sizeDelta);
        Keys("Ddown", "Dup", "Submit");                        // Back, then Next
        Assert.Equal("next_on", GameObject.Find("Canvas/CharaList/Normal/Next").GetComponent<Image>().sprite.name);
        Assert.Equal("chara_01(Clone)", chara.GetChild(0).name);
        Assert.Equal(1, chara.childCount);                     // the last one goes
        // From chara_01, Prev goes to chara_00 and then wraps to chara_06. That makes seven
        // characters, 00 to 06.
        Keys("Dup", "Submit", "Submit");                       // Prev twice: round to the last
        Assert.Equal("chara_06(Clone)", chara.GetChild(0).name);
        Assert.Equal("next_off", GameObject.Find("Canvas/CharaList/Normal/Next").GetComponent<Image>().sprite.name);
        Assert.Contains("Canvas/CharaList/Heading: \"登場人物\"", Show());
        Transform ruby = GameObject.Find("Canvas/CharaList/Heading/ruby_prefab(Clone)").transform;
        Assert.Equal("とうじょうじんぶつ", ruby.GetComponent<Text>().text);
        // Four characters at 30 px each make 120 px, and the middle is 120 / 2 = 60.
        Assert.Equal(new Vector3(60, 9, 0), ruby.localPosition);   // over the middle of its four characters (30 px each)
    }

    [Xunit.Fact]
    public void ConsoleStartErrorTransitionAndDisplayFrameScenes()
    {
        Title();
        Assert.True(Shown("Canvas/Frame/UI169") && !Shown("Canvas/Frame/UI43") && !Shown("Canvas/Frame/UI32"));
        Screen.SetResolution(1024, 768, true);                 // a 4:3 display
        // The frame is chosen when the scene loads, so Title is loaded again after the resolution
        // change.
        Command("scene Title"); UnityHost.Frames(2);
        Assert.True(Shown("Canvas/Frame/UI43") && !Shown("Canvas/Frame/UI169"));
        Command("scene ChangeScene"); UnityHost.Frames(2);
        Assert.Equal("CharaList", Scene);
        Command("scene ChangeScene2"); UnityHost.Frames(2);
        Assert.Equal("Title", Scene);
        Command("scene ErrorBackTitle");
        UnityHost.Frames(100);
        Assert.Equal("ErrorBackTitle", Scene);
        // This is 100 frames on ErrorBackTitle, then at most 40 more before WebTest must be
        // showing.
        RunUntilScene("WebTest", 40);                          // back after 2 s
        Command("scene TestTransition"); UnityHost.Frames(2);
        TestTransition test = GameObject.Find("Canvas/TestTransition").GetComponent<TestTransition>();
        // _material is private and read by name. Renaming the field breaks this test.
        Material material = (Material)typeof(TestTransition).GetField("_material", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(test);
        Assert.Equal("TransitionTexture", material.GetTexture("_BlendTex").name);   // each frame blends the render texture
        Assert.Equal(0f, material.GetFloat("_AlphaRange"));
    }

    [Xunit.Fact]
    public void ReplayRoomTurnsPagesByPadAndTheTouchLayerPassesOnItsClicks()
    {
        Title();
        Command("scene SceneReplayRoom"); UnityHost.Frames(2);
        // bt10 sits right of bt01, so each column holds nine buttons and a page holds 18.
        Keys("Ddown", "Dright");                               // bt01, then the right column
        Assert.Equal("bt10", Selected.name);
        Assert.Contains("bt18/Text", Show());
        Keys("Dright");                                        // right in the right column: the next page
        Assert.Equal("bt01", Selected.name);
        Assert.Contains("bt01/Text", Show());
        // Nineteen scenes at 18 per page leave one on page 2, in bt01. No next-page arrow is shown
        // on the last page.
        Assert.DoesNotContain("bt02/Text", Show());            // page 2 holds the 19th scene only
        Assert.False(Shown("Canvas/Show/PageR"));
        Keys("Dleft");                                         // left in the left column: back
        Assert.Equal("bt10", Selected.name);
        Assert.Contains("bt18/Text", Show());
        Command("scene CharaList"); UnityHost.Frames(5);
        // The touch layer sits over the pad buttons. The click must move the list and also mark
        // the pad's Next as pressed.
        Click("Canvas/CharaList/Touch/Next"); UnityHost.Frames(2);
        Assert.Equal("chara_01(Clone)", GameObject.Find("Canvas/CharaList/Chara").transform.GetChild(0).name);
        Assert.Equal("Next", Selected.name);                   // the press reached the pad button below
        Assert.Equal("next_on", Selected.GetComponent<Image>().sprite.name);
    }
}
