// The scene table's part for the albums and rooms: ScenarioAlbum (story album), ImageAlbum and CGmode (still galleries),
// VoiceAlbum, SceneReplayRoom, MusicRoom, MovieRoom and Movie.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// These six names are shared: they are the character tab names and the SceneReplayRoom page
    /// names. Index c matches the replay list "replay/replay_chara" + (c + 1).
    /// </summary>
    static readonly string[] albumCharas = { "Chara1", "Chara2", "Chara3", "Chara4", "Chara5", "Chara6" };

    /// <summary>
    /// Builds the album and room scenes. Each builder creates its objects by path, fills in the
    /// public members directly, and uses Set for members given by name as strings.
    /// </summary>
    static partial void AlbumScenes()
    {
        Scene("ScenarioAlbum", () =>
        {
            ScenarioAlbunManager album = AlbumObject<ScenarioAlbunManager>("Canvas/ScenarioAlbum");
            album.debug = false;
            // TAB1 gets five tabs and TAB2 gets seven, the last being All. Tab numbers follow this
            // order.
            album.TAB1 = AlbumTabs("Canvas/TAB1", "Story", "Gacha", "Event", "Trade", "Tips");
            album.TAB2 = AlbumTabs("Canvas/TAB2", "Chara1", "Chara2", "Chara3", "Chara4", "Chara5", "Chara6", "All");
            album.scenarioScrollRect = UnityHost.SceneObject("Canvas/Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
            album.scenarioContent = UnityHost.SceneObject("Canvas/Scroll/Content", typeof(ContentSizeFitter));
            album.scenario_frame_prefab = AlbumFrame("Prefabs/ScenarioFrame");
            album.changeSceneAsync = UnityHost.SceneObject("ChangeSceneAsync", typeof(ChangeSceneAsync)).GetComponent<ChangeSceneAsync>();
            album.returnStageButton = UnityHost.SceneObject("Canvas/ReturnStageButton", typeof(Button)).GetComponent<Button>();
            Button(album.returnStageButton.gameObject, album.InitScenarioList);
            album.unReadButton = UnityHost.SceneObject("Canvas/UnReadButton", typeof(Button)).GetComponent<Button>();
            Button(album.unReadButton.gameObject, album.PushUnRead);
            album.noHaveText = UnityHost.SceneObject("Canvas/NoHaveText", typeof(Text)).GetComponent<Text>();
            album.POPUP_SelectRoute = UnityHost.SceneObject("Canvas/POPUP_SelectRoute");
            album.normalRouteButton = UnityHost.SceneObject("Canvas/POPUP_SelectRoute/NormalRouteButton", typeof(Button)).GetComponent<Button>();
            album.happyRouteButton = UnityHost.SceneObject("Canvas/POPUP_SelectRoute/HappyRouteButton", typeof(Button)).GetComponent<Button>();
            // The route buttons pass 1 for the normal route and 2 for the happy route.
            Button(album.normalRouteButton.gameObject, () => album.SelectRouteDecide(1));
            Button(album.happyRouteButton.gameObject, () => album.SelectRouteDecide(2));
            // The route popup and the row templates under Prefabs start hidden.
            album.POPUP_SelectRoute.SetActive(false);
            UnityHost.SceneObject("Prefabs").SetActive(false);
        });

        Scene("ImageAlbum", () =>
        {
            // The image album uses CGmode_NBPT, and its character tab bar is reachable only
            // through the tab manager's cgmode reference.
            CGmode_NBPT cg = AlbumObject<CGmode_NBPT>("Canvas/ImageAlbum");
            cg.scrollRect = UnityHost.SceneObject("Canvas/Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
            cg.content = UnityHost.SceneObject("Canvas/Scroll/Content", typeof(ContentSizeFitter));
            cg.still_frame_prefab = AlbumFrame("Prefabs/StillFrame");
            cg.still_frame_unhave_prefab = AlbumFrame("Prefabs/StillFrameUnhave");
            cg.CGView = UnityHost.SceneObject("Canvas/CGView", typeof(Button));
            cg.cgimage = UnityHost.SceneObject("Canvas/CGView/CG", typeof(Image)).GetComponent<Image>();
            Button(cg.CGView, cg.CGHide);
            cg.CGView.SetActive(false);
            AlbumTabs("Canvas/TAB1", albumCharas).cgmode = cg;
            UnityHost.SceneObject("ChangeSceneAsync", typeof(ChangeSceneAsync));
            UnityHost.SceneObject("Prefabs").SetActive(false);
        });

        Scene("VoiceAlbum", () =>
        {
            VoiceAlbum voice = AlbumObject<VoiceAlbum>("Canvas/VoiceAlbum");
            voice.debug = false;
            voice.TAB1 = AlbumTabs("Canvas/TAB1", albumCharas);
            voice.scrollRect = UnityHost.SceneObject("Canvas/Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
            voice.content = UnityHost.SceneObject("Canvas/Scroll/Content", typeof(ContentSizeFitter));
            voice.voice_frame_prefab = AlbumFrame("Prefabs/VoiceFrame");
            voice.voice_frame_unhave_prefab = AlbumFrame("Prefabs/VoiceFrameUnhave");
            voice.commingSoonText = UnityHost.SceneObject("Canvas/CommingSoonText", typeof(Text)).GetComponent<Text>();
            UnityHost.SceneObject("ChangeSceneAsync", typeof(ChangeSceneAsync));
            UnityHost.SceneObject("Prefabs").SetActive(false);
        });

        // The pad rooms (reached from the title's CommonUI): what they unlock comes from ADVManager.AlreadyRead_*.
        Scene("CGmode", () =>
        {
            // Show is the visible panel. Hide changes to Main once its fade has ended.
            CGmode cg = AlbumObject<CGmode>("Canvas/CGmode");
            CommonUI show = AlbumCommonUI("Canvas/Show", null), hide = AlbumCommonUI("Canvas/Hide", "Main");
            // every page holds as many stills as the first: the viewer's page turn wraps at P1files.Length
            string[][] files = { new[] { "still_01", "still_02" }, new[] { "still_03", "still_04" }, new[] { "still_05", "still_06" }, new[] { "still_07", "still_08" }, new[] { "still_09", "still_10" }, new[] { "still_11", "still_complete" } };
            // Each page has one entry per still in files, in the same order. Pages 4 to 6 hold
            // empty strings.
            string[][] replays = { new[] { "c1_2_02,*still_01", "c1_2_02,*still_02" }, new[] { "c3_2_02,*still_03", "c4_2_02,*still_04" }, new[] { "c5_2_02,*still_05", "c6_2_02,*still_06" }, new[] { "", "" }, new[] { "", "" }, new[] { "", "" } };
            GameObject[] pages = new GameObject[6], holders = new GameObject[6];
            SetFocusButton[] focus = new SetFocusButton[6];
            // Page p is named Page(p + 1), and its buttons are named after their stills. For
            // example, p = 1 gives Canvas/Show/Page2/Buttons/still_03 and still_04.
            for (int p = 0; p < 6; p++)
            {
                pages[p] = UnityHost.SceneObject("Canvas/Show/Page" + (p + 1));
                holders[p] = UnityHost.SceneObject("Canvas/Show/Page" + (p + 1) + "/Buttons", typeof(SetFocusButton));
                focus[p] = holders[p].GetComponent<SetFocusButton>();
                Button[] buttons = new Button[files[p].Length];
                for (int i = 0; i < buttons.Length; i++)
                {
                    GameObject b = UnityHost.SceneObject("Canvas/Show/Page" + (p + 1) + "/Buttons/" + files[p][i], typeof(Image), typeof(Button), typeof(CGmode_AlreadyReadCheck));
                    b.GetComponent<CGmode_AlreadyReadCheck>().filename = files[p][i];
                    // no and file are copied inside the loop. A C# for loop shares i and p across
                    // iterations, so without the copies every button would see the final values.
                    int no = i; string file = files[p][i];
                    Button(b, () => { cg.SetButtonNo(no); cg.CGShowStart(file); });
                    buttons[i] = b.GetComponent<Button>();
                }
                // The member names are built from the page number: p = 0 fills P1files, P1buttons
                // and P1Scenario.
                Set(cg, "P" + (p + 1) + "files", files[p]);
                Set(cg, "P" + (p + 1) + "buttons", buttons);
                Set(cg, "P" + (p + 1) + "Scenario", replays[p]);
                // Only Page1 starts active.
                if (p > 0) pages[p].SetActive(false);
            }
            Set(cg, "Pages", pages); Set(cg, "Buttons", holders); Set(cg, "SetFocusButtons", focus);
            // HidePages is given an empty array rather than being left unset.
            Set(cg, "HidePages", new GameObject[0]);
            Set(cg, "commonui", show); Set(cg, "commonui_hide", hide);
            Set(cg, "CGView", UnityHost.SceneObject("Canvas/CGView"));
            Set(cg, "Setumei", UnityHost.SceneObject("Canvas/CGView/Setumei", typeof(Image)).GetComponent<Image>());
            Set(cg, "cgimage", UnityHost.SceneObject("Canvas/CGView/CG", typeof(Image)).GetComponent<Image>());
            Set(cg, "cgimage_prev", UnityHost.SceneObject("Canvas/CGView/CGPrev", typeof(Image)).GetComponent<Image>());
            UnityHost.SceneObject("Canvas/CGView").SetActive(false);
            UnityHost.SceneObject("Canvas/Show/Count", typeof(Text), typeof(CGmode_AlreadyReadNumCheck));
            // The counter checks only still_01 to still_06, not all twelve stills.
            Set(UnityHost.SceneObject("Canvas/Show/Count").GetComponent<CGmode_AlreadyReadNumCheck>(), "filenames", new[] { "still_01", "still_02", "still_03", "still_04", "still_05", "still_06" });
        });

        Scene("SceneReplayRoom", () =>
        {
            SceneReplayRoom room = AlbumObject<SceneReplayRoom>("Canvas/SceneReplayRoom");
            CommonUI show = AlbumCommonUI("Canvas/Show", null);
            Button[] buttons = new Button[18];
            Text[] texts = new Text[18];
            // The names are zero-padded to two digits: i = 8 gives "bt09" and i = 17 gives "bt18".
            for (int i = 0; i < 18; i++)
            {
                string name = "Canvas/Show/List/bt" + (i + 1).ToString("00");
                buttons[i] = UnityHost.SceneObject(name, typeof(Button)).GetComponent<Button>();
                texts[i] = UnityHost.SceneObject(name + "/Text", typeof(Text)).GetComponent<Text>();
            }
            GameObject[] charaPages = new GameObject[6];
            room.replaylistpath = new string[6];
            for (int c = 0; c < 6; c++)
            {
                charaPages[c] = UnityHost.SceneObject("Canvas/Show/" + albumCharas[c]);
                // Only the first character page starts visible.
                charaPages[c].SetActive(c == 0);
                room.replaylistpath[c] = "replay/replay_chara" + (c + 1);
            }
            Set(room, "buttons", buttons); Set(room, "buttonTexts", texts); Set(room, "charaPageObject", charaPages);
            Set(room, "commonUI_show", show); Set(room, "commonUI_hide", AlbumCommonUI("Canvas/Hide", "Main"));
            Set(room, "pageL", UnityHost.SceneObject("Canvas/Show/PageL", typeof(Button)));
            Set(room, "pageR", UnityHost.SceneObject("Canvas/Show/PageR", typeof(Button)));
            // Called after the buttons, texts and pages have been handed to the room, and before
            // the page and character arrows are wired.
            PadReplayPages(room, buttons);
            // The arrows move one page or one character back with -1 and forward with 1.
            Button(UnityHost.SceneObject("Canvas/Show/PageL"), () => room.AddScenarioPage(-1));
            Button(UnityHost.SceneObject("Canvas/Show/PageR"), () => room.AddScenarioPage(1));
            Button(UnityHost.SceneObject("Canvas/Show/CharaL", typeof(Button)), () => room.AddCharaPage(-1));
            Button(UnityHost.SceneObject("Canvas/Show/CharaR", typeof(Button)), () => room.AddCharaPage(1));
        });

        Scene("MusicRoom", () =>
        {
            MusicRoom music = AlbumObject<MusicRoom>("Canvas/MusicRoom");
            Set(music, "commonUI", AlbumCommonUI("Canvas/Show", null));
            music.bgmlist = new[] { "bgm_01", "bgm_02", "bgm_03" };
            music.titlelist = new[] { "はじまりの朝", "放課後", "夜の約束" };
            music.PlayingTitle = UnityHost.SceneObject("Canvas/Show/PlayingTitle", typeof(Text)).GetComponent<Text>();
            music.pageObjects = new[] { UnityHost.SceneObject("Canvas/Show/Page1") };
            music.pageButtonObjects = new[] { UnityHost.SceneObject("Canvas/Show/PageButton1") };
            // Index i pairs bgmlist[i] with titlelist[i]. Its button object is named after the
            // track, and the Text's check receives both the title and the hidden text.
            for (int i = 0; i < music.bgmlist.Length; i++)
            {
                GameObject b = UnityHost.SceneObject("Canvas/Show/Page1/" + music.bgmlist[i], typeof(Button));
                MusicRoom_AlreadyReadCheck check = UnityHost.SceneObject("Canvas/Show/Page1/" + music.bgmlist[i] + "/Text", typeof(Text), typeof(MusicRoom_AlreadyReadCheck)).GetComponent<MusicRoom_AlreadyReadCheck>();
                check.filename = music.bgmlist[i]; check.showtext = music.titlelist[i]; check.hidetext = "？？？？？？";
                int no = i;
                // no is copied so each button keeps its own index. The track name is read from
                // bgmlist when the button is clicked.
                Button(b, () => { music.SetBGMNo(no); music.PlayBGM(music.bgmlist[no]); });
            }
            Image[] modes = new Image[4];
            // The four mode icons Mode0 to Mode3 line up by index with both sprite arrays below:
            // off, order, loop, random.
            for (int i = 0; i < 4; i++) modes[i] = UnityHost.SceneObject("Canvas/Show/Mode" + i, typeof(Image)).GetComponent<Image>();
            Set(music, "playState", UnityHost.SceneObject("Canvas/Show/PlayState", typeof(Image)).GetComponent<Image>());
            // The play-state sprites are in the order stop, play, pause.
            Set(music, "playStateIcon", AlbumSprites("play_stop", "play_play", "play_pause"));
            Set(music, "modeIcon", modes);
            Set(music, "modeIcon_On", AlbumSprites("mode_off_on", "mode_order_on", "mode_loop_on", "mode_random_on"));
            Set(music, "modeIcon_Off", AlbumSprites("mode_off", "mode_order", "mode_loop", "mode_random"));
        });

        Scene("MovieRoom", () =>
        {
            MovieRoom room = AlbumObject<MovieRoom>("Canvas/MovieRoom");
            Set(room, "commonui_Show", AlbumCommonUI("Canvas/Show", null));
            room.filename = new[] { "_kbo_op.mp4", "_kbo_ed.mp4" };
            // There is one button per movie file, so Movie1 and Movie2 are created for the two
            // files.
            room.Buttons = new Button[room.filename.Length];
            for (int i = 0; i < room.Buttons.Length; i++)
                room.Buttons[i] = UnityHost.SceneObject("Canvas/Show/Movie" + (i + 1), typeof(Image), typeof(Button)).GetComponent<Button>();
            room.setfocusbutton = UnityHost.SceneObject("Canvas/Show", typeof(SetFocusButton)).GetComponent<SetFocusButton>();
            room.noImage = Resources.Load<Sprite>("movie/noimage");
            // Hide changes to the Movie scene.
            Set(room, "commonui_Hide", AlbumCommonUI("Canvas/Hide", "Movie"));
            UnityHost.SceneObject("Canvas/Show/Count", typeof(Text), typeof(MovieRoom_AlreadyReadNumCheck));
            // The counter's names are the movie files without their .mp4 extension.
            Set(UnityHost.SceneObject("Canvas/Show/Count").GetComponent<MovieRoom_AlreadyReadNumCheck>(), "filenames", new[] { "_kbo_op", "_kbo_ed" });
        });

        Scene("Movie", () => UnityHost.SceneObject("Canvas/Movie", typeof(Movie)));
    }

    /// <summary>A tab bar: each tab's OFF object is the button that turns it on.</summary>
    static TabManager AlbumTabs(string path, params string[] names)
    {
        // For the name "Story" under Canvas/TAB1, ON is Canvas/TAB1/StoryOn, OFF is
        // Canvas/TAB1/Story with a Button, and Icon is Canvas/TAB1/StoryNew.
        TabManager tabs = AlbumObject<TabManager>(path);
        for (int i = 0; i < names.Length; i++)
        {
            // no is copied so each OFF button changes to its own tab. The tabs are added in the
            // order of names, which makes that order the tab number.
            int no = i;
            TabManager.Tab tab = new TabManager.Tab { ON = UnityHost.SceneObject(path + "/" + names[i] + "On"), OFF = UnityHost.SceneObject(path + "/" + names[i], typeof(Button)), Icon = UnityHost.SceneObject(path + "/" + names[i] + "New") };
            Button(tab.OFF, () => tabs.ChangeTab(no));
            tabs.tabList.Add(tab);
        }
        return tabs;
    }

    /// <summary>A list row prefab (kept under an inactive "Prefabs" object): Button with its Text and its "new" Icon.</summary>
    static GameObject AlbumFrame(string path)
    {
        // Returns the frame's root object, with its Button, Text and Icon children already
        // referenced.
        CommonReferenceScript refs = AlbumObject<CommonReferenceScript>(path);
        refs.button = UnityHost.SceneObject(path + "/Button", typeof(Image), typeof(Button)).GetComponent<Button>();
        refs.text = UnityHost.SceneObject(path + "/Button/Text", typeof(Text)).GetComponent<Text>();
        refs.markIcon = UnityHost.SceneObject(path + "/Button/Icon", typeof(Image)).GetComponent<Image>();
        return refs.gameObject;
    }

    /// <summary>A CommonUI panel (Show stays; Hide changes scene to nextscene once its fade has ended).</summary>
    static CommonUI AlbumCommonUI(string path, string nextscene)
    {
        CommonUI ui = AlbumObject<CommonUI>(path, typeof(CanvasGroup), typeof(AlphaMotion));
        // With no next scene the panel keeps its default alpha and stays active.
        if (nextscene == null) return ui;
        ui.nextscene = nextscene; ui.changescene = true;
        ui.GetComponent<CanvasGroup>().alpha = 0f;           // Hide: a cover that fades in, then the scene changes
        AlphaMotion fade = ui.GetComponent<AlphaMotion>();
        // The fade runs on the CanvasGroup, stepping by 0.1. The panel is then deactivated until
        // something turns it on.
        fade.motiontype = 1; fade._canvasgroup = true; fade.addalpha = 0.1f;
        ui.gameObject.SetActive(false);
        return ui;
    }

    /// <summary>A scene object holding a project component whose references the scene sets (no placeholders filled in).</summary>
    static T AlbumObject<T>(string path, params Type[] more) where T : Component
    {
        // Always makes a new object named after the last path segment: "Canvas/Show" gives "Show"
        // under Canvas. A path without a slash gets no parent. SetParent with false keeps the new
        // object's local position.
        int slash = path.LastIndexOf('/');
        GameObject go = new GameObject(path.Substring(slash + 1));
        if (slash > 0) go.transform.SetParent(UnityHost.SceneObject(path.Substring(0, slash)).transform, false);
        // The extra components are added before T, so they are already on the object when T is
        // added.
        foreach (Type t in more) go.AddComponent(t);
        return go.AddComponent<T>();
    }

    static Sprite[] AlbumSprites(params string[] names)
    {
        // Loads each sprite from ui/ in the order given. A name with no sprite gives a null entry
        // at its index.
        return Array.ConvertAll(names, n => Resources.Load<Sprite>("ui/" + n));
    }
}
