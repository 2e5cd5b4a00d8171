// The scene table's part for the console (Vita) port: its title (CommonUI panels, the attract movie, the menu with the pad
// navigation helpers, the frame for the display's shape), the name entry grid (NameInput), the character list (CharaList: the bust-up
// viewer, ruby text, the touch layer and its copy of the profile's scroll view), the replay room's page turn, and the scenes nothing
// loads (ChangeScene, ChangeScene2, ErrorBackTitle, TestTransition).
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static partial void PadScenes()
    {
        Scene("Title", () =>
        {
            GameObject title = UnityHost.SceneObject("Canvas/Title", typeof(CommonUI), typeof(InputFunction), typeof(SpriteManager), typeof(PreLoad));
            CommonUI titleUI = title.GetComponent<CommonUI>();
            Set(titleUI, "automove", null);
            titleUI.automovie = true;
            titleUI.moviestarttime = 20;
            GameObject show = UnityHost.SceneObject("Canvas/Title/Show");
            GameObject normal = PadPanel("Canvas/Title/Normal", "Title");
            GameObject hide = ConfigHidePanel("Canvas/Title/Hide", "Title");
            GameObject toName = ConfigHidePanel("Canvas/Title/NameHide", "NameInput");
            GameObject toConfig = ConfigHidePanel("Canvas/Title/ConfigHide", "Config_Main");
            GameObject extra = PadPanel("Canvas/Title/Extra", "Title", typeof(AutoMovieDisable), typeof(EXTRA));
            extra.GetComponent<AutoMovieDisable>().commonui = titleUI;
            GameObject toChara = ConfigHidePanel("Canvas/Title/CharaHide", "CharaList");
            CommonUI normalUI = normal.GetComponent<CommonUI>(), extraUI = extra.GetComponent<CommonUI>();
            Image explanation = UnityHost.SceneObject("Canvas/Title/Normal/Explanation", typeof(Image)).GetComponent<Image>();
            GameObject[] items = { PadItem(normal, "NewGame", explanation), PadItem(normal, "Config", explanation), PadItem(normal, "Extra", explanation) };
            PadNavigation(items);
            PadFirstSelected(items[0]);
            Button(items[0], () => normalUI.ChangeUI(toName));
            Button(items[1], () => normalUI.ChangeUI(toConfig));
            Button(items[2], () => normalUI.ChangeUI(extra));
            ObjectActive appear = normal.AddComponent<ObjectActive>();
            Set(appear, "obj", items);
            Set(appear, "delayframe", new[] { 0, 5, 10 });
            EXTRA extraMenu = extra.GetComponent<EXTRA>();
            string[] rooms = { "CGmode", "SceneReplayRoom", "MusicRoom", "MovieRoom" };
            GameObject[] extraItems = new GameObject[rooms.Length + 2], toRooms = new GameObject[rooms.Length];
            extraItems[0] = PadItem(extra, "CharaList", null);
            for (int i = 0; i < rooms.Length; i++) { extraItems[i + 1] = PadItem(extra, rooms[i], null); toRooms[i] = ConfigHidePanel("Canvas/Title/" + rooms[i] + "Hide", rooms[i]); }
            extraItems[rooms.Length + 1] = PadItem(extra, "Back", null);
            extraMenu.returnFocusButtons = Array.ConvertAll(extraItems, item => item.GetComponent<Button>());
            PadNavigation(extraItems);
            ReturnButtonScript returnTo = UnityHost.SceneObject("Canvas/Title/Extra/Return", typeof(ReturnButtonScript)).GetComponent<ReturnButtonScript>();
            Button(extraItems[0], () => { extraMenu.SetReturnFocus(0); returnTo.SetReturnScene(); extraUI.ChangeUI(toChara); });
            for (int i = 0; i < rooms.Length; i++) { int no = i; Button(extraItems[i + 1], () => { extraMenu.SetReturnFocus(no + 1); extraUI.ChangeUI(toRooms[no]); }); }
            Button(extraItems[rooms.Length + 1], () => extraUI.ChangeUI(normal));
            foreach (GameObject panel in new[] { show, hide, toName, toConfig, extra, toChara }) panel.SetActive(false);
            foreach (GameObject panel in toRooms) panel.SetActive(false);
            extra.AddComponent<SetFocusButton>().SetfocusValue(extraMenu.returnFocusButtons[0]);   // opened, the panel selects its first item
            // the frame for the display's shape (4:3, 3:2, 16:9): ChangeUICheckDisplay shows the one that fits
            ChangeUICheckDisplay frames = UnityHost.SceneObject("Canvas/Frame", typeof(ChangeUICheckDisplay)).GetComponent<ChangeUICheckDisplay>();
            foreach (string f in new[] { "UI43", "UI32", "UI169" }) Set(frames, f, UnityHost.SceneObject("Canvas/Frame/" + f));
        });

        Scene("NameInput", () =>
        {
            GameObject screen = UnityHost.SceneObject("Canvas/NameInput", typeof(CanvasGroup), typeof(AlphaMotion), typeof(NameInput));
            NameInput input = screen.GetComponent<NameInput>();
            foreach (string f in new[] { "nameinputalphamotion", "nameinputcursor", "nameinputcursor2", "selectname", "selectnametext" }) Set(input, f, null);
            input.nameinputalphamotion = screen.GetComponent<AlphaMotion>();
            input.nameinputalphamotion._canvasgroup = true;
            input.initname = "らんたん";
            input.hiragana = PadTexts("Canvas/NameInput/Grid/Kana", 15);
            input.text = PadTexts("Canvas/NameInput/Name/Char", 4);
            input.underbar = new GameObject[4];
            for (int i = 0; i < 4; i++) input.underbar[i] = UnityHost.SceneObject("Canvas/NameInput/Name/Underbar" + i);
            input.nameinputcursor = UnityHost.SceneObject("Canvas/NameInput/Grid/Cursor", typeof(NameInputCursor)).GetComponent<NameInputCursor>();
            input.nameinputcursor.moveposx = new[] { -500, -420, -340, -260, -180, -60, 20, 100, 180, 260, 400 };
            input.nameinputcursor.moveposy = new[] { 160, 80, 0, -80, -160 };
            input.selectname = UnityHost.SceneObject("Canvas/NameInput/SelectName", typeof(CanvasGroup));
            input.selectnametext = UnityHost.SceneObject("Canvas/NameInput/SelectName/Text", typeof(Text)).GetComponent<Text>();
            input.nameinputcursor2 = UnityHost.SceneObject("Canvas/NameInput/SelectName/Cursor", typeof(NameInputCursor2)).GetComponent<NameInputCursor2>();
            input.nameinputcursor2.moveposx = new int[13];
            for (int i = 0; i < 13; i++) input.nameinputcursor2.moveposx[i] = -480 + 80 * i;
            input.nameinputcursor2.moveposy = new[] { 160, 80, 0, -80, -160 };
            input.selectname.SetActive(false);
        });

        Scene("CharaList", () =>
        {
            GameObject screen = UnityHost.SceneObject("Canvas/CharaList", typeof(SpriteManager), typeof(PrefabManager), typeof(CommonCharacterBustUpShow));
            // the character viewer: each character's bust-up prefab (its face prefab is <name>_face), by character number
            CommonCharacterBustUpShow viewer = screen.GetComponent<CommonCharacterBustUpShow>();
            viewer.CharaCreateParent = UnityHost.SceneObject("Canvas/CharaList/Chara");
            viewer.FaceCreateParent = UnityHost.SceneObject("FaceRender");
            for (int i = 0; i <= 6; i++) viewer.fileList.Add(new CommonCharacterBustUpShow.File { FileName = "chara_0" + i + ".prefab" });
            Text heading = UnityHost.SceneObject("Canvas/CharaList/Heading", typeof(Text)).GetComponent<Text>();
            heading.fontSize = 30;
            heading.text = "[登場人物'とうじょうじんぶつ]";
            heading.gameObject.AddComponent<ruby_text>();
            GameObject normal = PadPanel("Canvas/CharaList/Normal", "Title");
            GameObject hide = ConfigHidePanel("Canvas/CharaList/Hide", string.Empty);
            // the profile's scroll view, and its copy in the touch layer that ByPassScrollView keeps over it
            ScrollRect profile = PadScrollView("Canvas/CharaList/Normal/Profile"), touchProfile = PadScrollView("Canvas/CharaList/Touch/Profile");
            ByPassScrollView mirror = profile.gameObject.AddComponent<ByPassScrollView>();
            // prev/next: the arrow's sprite lights while selected or pressed
            GameObject[] arrows = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                int add = i == 0 ? -1 : 1;
                arrows[i] = UnityHost.SceneObject("Canvas/CharaList/Normal/" + (i == 0 ? "Prev" : "Next"), typeof(Image), typeof(Button), typeof(TargetImageSprigeChangeButtonEvent), typeof(OnMovePlaySysSEButtonEvent));
                TargetImageSprigeChangeButtonEvent light = arrows[i].GetComponent<TargetImageSprigeChangeButtonEvent>();
                Set(light, "targetImage", arrows[i].GetComponent<Image>());
                Set(light, "sprite_ON", new Sprite { name = arrows[i].name.ToLower() + "_on" });
                Set(light, "sprite_OFF", arrows[i].GetComponent<Image>().sprite = new Sprite { name = arrows[i].name.ToLower() + "_off" });
                Button(arrows[i], () => viewer.ChangeBustUpAddNum(add));
            }
            GameObject back = PadItem(normal, "Back", null);
            ReturnButtonScript returnTo = back.AddComponent<ReturnButtonScript>();
            Button(back, () => { returnTo.ReturnScene(hide.GetComponent<CommonUI>()); normal.GetComponent<CommonUI>().ChangeUI(hide); });
            Set(mirror, "thisParentLayer", normal); Set(mirror, "targetParentLayer", touchProfile.transform.parent.gameObject);
            Set(mirror, "targetScrollViewObj", touchProfile.gameObject); Set(mirror, "returnbutton", returnTo);
            Set(mirror, "commonui_show", normal.GetComponent<CommonUI>()); Set(mirror, "commonui_hide", hide.GetComponent<CommonUI>());
            PadNavigation(arrows[0], arrows[1], back);
            PadFirstSelected(back);
            // the touch layer over the pad buttons: its buttons hand their events on to the ones below (prev, next)
            UnityHost.SceneObject("Canvas/CharaList/Touch/Prev", typeof(Button));
            Set(UnityHost.SceneObject("Canvas/CharaList/Touch/Next", typeof(Button)).transform.parent.gameObject.AddComponent<ChildrenAddBypassButtonEvent>(), "targetGameObject", normal);
            hide.SetActive(false);
        });

        // scenes that nothing in the code loads (named here after their script; `scene NAME` opens them):
        // a start that goes straight to the character list, one that goes to the scene set in it (the console title),
        // an error screen that goes back to WebTest after 2 s, and the transition shader test (a masked RawImage)
        Scene("ChangeScene", () => UnityHost.SceneObject("ChangeScene", typeof(ChangeScene)));
        Scene("ChangeScene2", () => UnityHost.SceneObject("ChangeScene2").AddComponent<ChangeScene2>().scene = "Title");
        Scene("ErrorBackTitle", () => UnityHost.SceneObject("Canvas/ErrorBackTitle", typeof(ErrorBackTitle)));
        Scene("TestTransition", () =>
        {
            GameObject test = UnityHost.SceneObject("Canvas/TestTransition", typeof(RawImage), typeof(Mask), typeof(TestTransition));
            test.GetComponent<RawImage>().enabled = false;
            Set(test.GetComponent<TestTransition>(), "_rendertex", new RenderTexture(960, 544, 0, RenderTextureFormat.ARGB32) { name = "TransitionTexture" });
        });
    }

    /// <summary>The scene replay room's pad page turn: left in the left column turns back, right in the right column on.</summary>
    static void PadReplayPages(SceneReplayRoom room, Button[] buttons)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            ChangePageButtonEvent page = buttons[i].gameObject.AddComponent<ChangePageButtonEvent>();
            Set(page, "sceneReplayRoom", room);
            page.isLeft = i < 9;
            page.isRight = i >= 9;
            buttons[i].navigation = new Navigation
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = i % 9 > 0 ? buttons[i - 1] : null,
                selectOnDown = i % 9 < 8 ? buttons[i + 1] : null,
                selectOnLeft = i >= 9 ? buttons[i - 9] : null,
                selectOnRight = i < 9 ? buttons[i + 9] : null,
            };
        }
        PadFirstSelected(buttons[0].gameObject);
    }

    /// <summary>A scroll view: its content and both scrollbars.</summary>
    static ScrollRect PadScrollView(string path)
    {
        ScrollRect rect = UnityHost.SceneObject(path, typeof(ScrollRect)).GetComponent<ScrollRect>();
        rect.content = UnityHost.SceneObject(path + "/Content").GetComponent<RectTransform>();
        rect.verticalScrollbar = UnityHost.SceneObject(path + "/Scrollbar", typeof(Scrollbar)).GetComponent<Scrollbar>();
        rect.horizontalScrollbar = UnityHost.SceneObject(path + "/Scrollbar Horizontal", typeof(Scrollbar)).GetComponent<Scrollbar>();
        return rect;
    }

    /// <summary>The scene's event system setting "First Selected": the first pad direction selects it.</summary>
    static void PadFirstSelected(GameObject first)
    {
        if (NBPTMainSystem.eventSystemObj != null) NBPTMainSystem.eventSystemObj.GetComponent<UnityEngine.EventSystems.EventSystem>().firstSelectedGameObject = first;
    }

    /// <summary>A vertical list's explicit navigation, as the scene sets it: up and down select the neighbours.</summary>
    static void PadNavigation(params GameObject[] items)
    {
        for (int i = 0; i < items.Length; i++)
            items[i].GetComponent<Selectable>().navigation = new Navigation
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = i > 0 ? items[i - 1].GetComponent<Selectable>() : null,
                selectOnDown = i < items.Length - 1 ? items[i + 1].GetComponent<Selectable>() : null,
            };
    }

    static Text[] PadTexts(string path, int count)
    {
        Text[] texts = new Text[count];
        for (int i = 0; i < count; i++) texts[i] = UnityHost.SceneObject(path + i, typeof(Text)).GetComponent<Text>();
        return texts;
    }

    /// <summary>A panel of a pad screen: its CommonUI (next scene) and the components it carries.</summary>
    static GameObject PadPanel(string path, string nextScene, params Type[] components)
    {
        GameObject panel = UnityHost.SceneObject(path, components);
        CommonUI ui = panel.GetComponent<CommonUI>();
        Set(ui, "automove", null);
        ui.nextscene = nextScene;
        ui.cancelUI = new GameObject[0];
        return panel;
    }

    /// <summary>A menu button with the pad helpers: its On/Off highlight, the select sound, and the explanation it shows when selected.</summary>
    static GameObject PadItem(GameObject panel, string name, Image explanation)
    {
        string path = name;
        for (Transform t = panel.transform; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
        GameObject item = UnityHost.SceneObject(path, typeof(Button), typeof(MyImageSpriteChangeButtonEvent), typeof(OnMovePlaySysSEButtonEvent));
        MyImageSpriteChangeButtonEvent highlight = item.GetComponent<MyImageSpriteChangeButtonEvent>();
        highlight.ON = item.transform.Find("On").gameObject;
        highlight.OFF = item.transform.Find("Off").gameObject;
        highlight.ON.SetActive(false);
        if (explanation != null)
        {
            ChangeExplanatoryTextButtonEvent explain = item.AddComponent<ChangeExplanatoryTextButtonEvent>();
            Set(explain, "targetImage", explanation);
            Set(explain, "sprite", new Sprite { name = "explanation_" + name });
        }
        return item;
    }
}
