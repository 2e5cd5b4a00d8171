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
            GameObject[] items = { PadMenuItem(normal, "NewGame", explanation), PadMenuItem(normal, "Config", explanation), PadMenuItem(normal, "Extra", explanation) };
            Button(items[0], () => normalUI.ChangeUI(toName));
            Button(items[1], () => normalUI.ChangeUI(toConfig));
            Button(items[2], () => normalUI.ChangeUI(extra));
            ObjectActive appear = normal.AddComponent<ObjectActive>();
            Set(appear, "obj", items);
            Set(appear, "delayframe", new[] { 0, 5, 10 });
            EXTRA extraMenu = extra.GetComponent<EXTRA>();
            extraMenu.returnFocusButtons = new[] { PadMenuItem(extra, "CharaList", null).GetComponent<Button>(), PadMenuItem(extra, "Back", null).GetComponent<Button>() };
            Button(extraMenu.returnFocusButtons[0].gameObject, () => { extraMenu.SetReturnFocus(0); extraUI.ChangeUI(toChara); });
            Button(extraMenu.returnFocusButtons[1].gameObject, () => extraUI.ChangeUI(normal));
            foreach (GameObject panel in new[] { show, hide, toName, toConfig, extra, toChara }) panel.SetActive(false);
        });

        Scene("Movie", () => UnityHost.SceneObject("Movie", typeof(Movie)));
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
    static GameObject PadMenuItem(GameObject panel, string name, Image explanation)
    {
        GameObject item = UnityHost.SceneObject(panel.name == "Extra" ? "Canvas/Title/Extra/" + name : "Canvas/Title/Normal/" + name,
            typeof(Button), typeof(MyImageSpriteChangeButtonEvent), typeof(OnMovePlaySysSEButtonEvent));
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
