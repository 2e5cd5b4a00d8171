using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The console (Vita) port: its title's panels and attract movie, the name entry grid, the pad navigation helpers.
public class PadTests : GameTest
{
    void Title()
    {
        Config.upDateStop = Config.changeParam = ChangeSceneAsync.isProcessing = false;
        StartGame();
        RunUntil(() => PlayerPrefs.GetInt("nbpt_first_startup") == 1 && Scene != "LanguageSelect" && Scene != "DownloadAssets", "start never finished");
        UnityHost.Frames(60);
        Command("scene Title");                 // the console title: the mobile start has no way there
        UnityHost.Frames(30);
    }

    static void Keys(params string[] keys) { foreach (string k in keys) { Command("key " + k); UnityHost.Frames(12); } }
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
        Assert.False(UnityHost.RunUntil(() => Scene != "Title", 1500));   // AutoMovieDisable: no movie in a submenu
        Click("CharaList");
        RunUntilScene("CharaList");
        UnityHost.Frames(30);
        Click("Back");                                         // ReturnButtonScript gives the Hide panel its scene
        RunUntilScene("Title");
        UnityHost.Frames(30);
        Click("Extra");
        UnityHost.Frames(3);
        Assert.Equal("CharaList", Selected.name);              // EXTRA puts the focus back where it was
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
        Keys("Dright", "Circle", "Ddown", "Circle", "Ddown", "Circle");
        Assert.Contains("Name/Char0: \"あ\"", Show());
        Assert.Contains("Name/Char1: \"下\"", Show());
        Keys("Triangle");                                      // back to the first name
        Assert.Contains("Name/Char3: \"ん\"", Show());
        Keys("Cross", "Cross", "Circle", "Circle", "Start");
        RunUntil(() => Show().Contains("名前は『らんか』"), "no decide dialog");
        Click("YesButton");
        UnityHost.Frames(5);
        Assert.Equal("らんか", ADVManager.playername);
        RunUntil(() => Stopover.nextScene == "RouteSelect", "never left for the route select");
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
        AudioManager.Instance.sysaudioClip.AddRange(new AudioClip[8]);
        Keys("Ddown");
        Assert.Equal("Config", Selected.name);
        Assert.False(Shown("Canvas/Title/Normal/NewGame/On"));
        Assert.True(Shown("Canvas/Title/Normal/NewGame/Off"));
        Assert.Equal("explanation_Config", explanation.sprite.name);
        Assert.Contains(AudioManager.Instance.sysaudioClip, c => c != null && c.name == "sysse_select");
        Keys("Ddown", "Ddown", "Dup");                         // the list ends at Extra
        Assert.Equal("Config", Selected.name);
        Keys("Submit");
        RunUntilScene("Config_Main");
    }

    [Xunit.Fact]
    public void ByPassScrollViewCopiesEachScrollbarToItsOwn()
    {
        Title();
        Scrollbar vertical = null, horizontal = null, target = null;
        LoadScene("ScrollCopy", () =>
        {
            GameObject view = UnityHost.SceneObject("Canvas/View", typeof(ScrollRect));
            ScrollRect rect = view.GetComponent<ScrollRect>();
            rect.content = UnityHost.SceneObject("Canvas/View/Content").GetComponent<RectTransform>();
            rect.verticalScrollbar = vertical = UnityHost.SceneObject("Canvas/View/Scrollbar Vertical", typeof(Scrollbar)).GetComponent<Scrollbar>();
            rect.horizontalScrollbar = horizontal = UnityHost.SceneObject("Canvas/View/Scrollbar Horizontal", typeof(Scrollbar)).GetComponent<Scrollbar>();
            GameObject other = UnityHost.SceneObject("Canvas/Target", typeof(ScrollRect));
            other.GetComponent<ScrollRect>().content = UnityHost.SceneObject("Canvas/Target/Content").GetComponent<RectTransform>();
            target = UnityHost.SceneObject("Canvas/Target/Scrollbar", typeof(Scrollbar)).GetComponent<Scrollbar>();
            ByPassScrollView copy = view.AddComponent<ByPassScrollView>();
            Set(copy, "targetScrollViewObj", other);
        });
        vertical.value = 0.3f;
        horizontal.value = 0.9f;
        UnityHost.Frames(2);
        Assert.Equal(0.3f, target.value);                      // the vertical bar follows the vertical one
    }

    static void Set(object o, string field, object value) { o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(o, value); }
}
