// The scene table's part for the console (Vita) port: its title (CommonUI panels, the attract movie, the menu with the pad
// navigation helpers), the name entry grid (NameInput), the character list (CharaList), Movie, and WebTest (ErrorBackTitle's title).
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static partial void PadScenes()
    {
        // the EventSystem prefab that Startup instantiates: the event system that pads, keys and dialogs select through
        UnityHost.RegisterPrefab("Prefab/EventSystem", go => go.AddComponent<UnityEngine.EventSystems.EventSystem>());

        Scene("Title", () =>
        {
            GameObject title = UnityHost.SceneObject("Canvas/Title", typeof(CommonUI), typeof(InputFunction), typeof(SpriteManager), typeof(PreLoad));
            CommonUI titleUI = title.GetComponent<CommonUI>();
            ClearPlaceholder(titleUI, "automove");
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
            extraMenu.returnFocusButtons = new[] { PadItem(extra, "CharaList", null).GetComponent<Button>(), PadItem(extra, "Back", null).GetComponent<Button>() };
            PadNavigation(extraMenu.returnFocusButtons[0].gameObject, extraMenu.returnFocusButtons[1].gameObject);
            ReturnButtonScript returnTo = UnityHost.SceneObject("Canvas/Title/Extra/Return", typeof(ReturnButtonScript)).GetComponent<ReturnButtonScript>();
            Button(extraMenu.returnFocusButtons[0].gameObject, () => { extraMenu.SetReturnFocus(0); returnTo.SetReturnScene(); extraUI.ChangeUI(toChara); });
            Button(extraMenu.returnFocusButtons[1].gameObject, () => extraUI.ChangeUI(normal));
            foreach (GameObject panel in new[] { show, hide, toName, toConfig, extra, toChara }) panel.SetActive(false);
        });

        Scene("NameInput", () =>
        {
            GameObject screen = UnityHost.SceneObject("Canvas/NameInput", typeof(CanvasGroup), typeof(AlphaMotion), typeof(NameInput));
            NameInput input = screen.GetComponent<NameInput>();
            foreach (string f in new[] { "nameinputalphamotion", "nameinputcursor", "nameinputcursor2", "selectname", "selectnametext" }) ClearPlaceholder(input, f);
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
            UnityHost.SceneObject("Canvas/CharaList", typeof(SpriteManager), typeof(PrefabManager));
            GameObject normal = PadPanel("Canvas/CharaList/Normal", "Title");
            GameObject hide = ConfigHidePanel("Canvas/CharaList/Hide", string.Empty);
            GameObject back = PadItem(normal, "Back", null);
            ReturnButtonScript returnTo = back.AddComponent<ReturnButtonScript>();
            Button(back, () => { returnTo.ReturnScene(hide.GetComponent<CommonUI>()); normal.GetComponent<CommonUI>().ChangeUI(hide); });
            PadFirstSelected(back);
            hide.SetActive(false);
        });

        Scene("Movie", () => UnityHost.SceneObject("Movie", typeof(Movie)));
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
        ClearPlaceholder(ui, "automove");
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
