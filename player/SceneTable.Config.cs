// The scene table's part for the settings: Config_Main (the pad settings screen: two pages of Config, ChangeCur, ConfigBar,
// ConfigOnOff, ConfigSystemVoice; the Hide panel that CommonUI leaves by, or unloads when the ADV opened it) and Config
// (the touch settings screen: MySlider + ConfigSlider, ConfigOnOff, ConfigSystemVoice, the language button, button sounds).
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Registers the two settings scenes by name, each with the action that builds it: the pad
    /// screen with two pages and a Hide panel, and the touch screen with sliders and buttons.
    /// </summary>
    static partial void ConfigScenes()
    {
        Scene("Config_Main", () =>
        {
            // The Hide panel is made first because both pages take it as their cancel UI. Its own
            // CommonUI holds the scene the screen goes on to, here "Title".
            GameObject hide = ConfigHidePanel("ConfigCanvas/Hide", "Title");
            // Items are listed in cursor order. ConfigPage adds a Button and a MyButtonSliderEvent
            // to each one, and the bar, on/off and system voice builders below read that
            // MyButtonSliderEvent back, so the pages must be built before them.
            GameObject sound = ConfigPage("ConfigCanvas/Sound", hide, "BGM", "SE", "Voice", "SystemVoice");
            GameObject text = ConfigPage("ConfigCanvas/Text", hide, "MessageSpeed", "MessageTransparent", "AutoSpeed", "SkipSpeed", "SkipMode", "FaceWindow");
            // Only three of the four sound items are bars; SystemVoice gets its own component a
            // few lines down.
            foreach (string bar in new[] { "BGM", "SE", "Voice" }) ConfigBarItem(sound, bar);
            // The other two text items, SkipMode and FaceWindow, are on/off toggles and are set up
            // separately.
            foreach (string bar in new[] { "MessageSpeed", "MessageTransparent", "AutoSpeed", "SkipSpeed" }) ConfigBarItem(text, bar);
            ConfigSystemVoiceItem(sound.transform.Find("SystemVoice").gameObject);
            ConfigOnOffItem(text.transform.Find("SkipMode").gameObject, "isSkipMode");
            ConfigOnOffItem(text.transform.Find("FaceWindow").gameObject, "isFaceWindow");
            // Both the left and the right switch of each page point at the other page, so either
            // direction flips between Sound and Text.
            foreach (GameObject page in new[] { sound, text })
            {
                Config config = page.GetComponent<Config>();
                config.ChangeUI_L = config.ChangeUI_R = page == sound ? text : sound;
            }
            // Sound is left as the page that shows at the start; Text and the Hide panel begin
            // inactive.
            text.SetActive(false);
            hide.SetActive(false);
        });

        Scene("Config", () =>
        {
            GameObject screen = UnityHost.SceneObject("Canvas/Config", typeof(CommonPlayAudio));
            CommonPlayAudio sounds = screen.GetComponent<CommonPlayAudio>();
            ChangeSceneAsync change = UnityHost.SceneObject("ChangeSceneAsync", typeof(ChangeSceneAsync)).GetComponent<ChangeSceneAsync>();
            // Each name both finds the slider object and, through ConfigFlag, picks its flag:
            // "BGM" gives "bgm", "VOICE" gives "voice" (five letters, so all lower case), and
            // "MessageTextTransparent" gives "messageTextTransparent".
            string[] sliders = { "BGM", "SE", "VOICE", "MessageSpeed", "MessageTransparent", "MessageTextTransparent" };
            foreach (string name in sliders)
            {
                GameObject go = UnityHost.SceneObject("Canvas/Config/" + name, typeof(MySlider), typeof(ConfigSlider));
                ConfigSlider cs = go.GetComponent<ConfigSlider>();
                Set(cs, ConfigFlag(name), true);
                Slider slider = go.GetComponent<Slider>();
                // The handler is found by name, so "SE" uses ConfigSlider.Slider_SE. It is looked
                // up once per slider, outside the listener.
                System.Reflection.MethodInfo m = typeof(ConfigSlider).GetMethod("Slider_" + name);
                // The listener ignores the float value and passes the Slider itself, which is the
                // argument the Slider_ method is invoked with. m, cs and slider are declared
                // inside the loop body, so each listener keeps its own slider.
                slider.onValueChanged.AddListener(v => m.Invoke(cs, new object[] { slider }));
            }
            ConfigOnOffItem(UnityHost.SceneObject("Canvas/Config/SkipMode"), "isSkipMode");
            ConfigOnOffItem(UnityHost.SceneObject("Canvas/Config/FaceWindow"), "isFaceWindow");
            ConfigSystemVoiceItem(UnityHost.SceneObject("Canvas/Config/SystemVoice"));
            // Each button plays its system sound before the scene change: OK for the language
            // screen, Cancel for going back to the return scene.
            Button(UnityHost.SceneObject("Canvas/Config/LanguageButton"), () => { sounds.PlaySysSE_OK(); change.LoadSceneAsync("LanguageSelect"); });
            Button(UnityHost.SceneObject("Canvas/Config/BackButton"), () => { sounds.PlaySysSE_Cancel(); change.LoadReturnSceneAsync(); });
        });
    }

    /// <summary>A page of the pad settings screen: Config, its cursor (ChangeCur over the items) and the CommonUI it leaves by.</summary>
    static GameObject ConfigPage(string path, GameObject hide, params string[] items)
    {
        // The three components go on the same page object, and Config and ChangeCur are wired
        // below to that page's own CommonUI and items.
        GameObject page = UnityHost.SceneObject(path, typeof(CommonUI), typeof(Config), typeof(ChangeCur));
        CommonUI ui = page.GetComponent<CommonUI>();
        Set(ui, "automove", null);
        // An empty nextscene and the Hide panel as the cancel UI mean that leaving a page goes
        // through the Hide panel, which holds the real next scene.
        ui.nextscene = string.Empty;
        ui.cancelUI = new[] { hide };
        page.GetComponent<Config>().commonUI = ui;
        ChangeCur cur = page.GetComponent<ChangeCur>();
        // The cursor array has one entry per item, in the same order, so cursor i marks item i.
        cur._curobject = new GameObject[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            UnityHost.SceneObject(path + "/" + items[i], typeof(Button), typeof(MyButtonSliderEvent));
            cur._curobject[i] = UnityHost.SceneObject(path + "/" + items[i] + "/Cursor");
        }
        // Navigation is given the item objects in the order listed by the caller.
        PadNavigation(Array.ConvertAll(items, i => page.transform.Find(i).gameObject));
        // Both text arrays are the same empty array, so ChangeCur has no on/off texts to switch.
        cur._onText = cur._offText = new GameObject[0];
        Set(cur, "setumei_mage", null);
        Set(cur, "inheritanceChangeCur", null);
        return page;
    }

    /// <summary>The panel a settings screen leaves by: fades out, then CommonUI goes on to the next scene (or unloads Config_Main for the ADV).</summary>
    static GameObject ConfigHidePanel(string path, string nextScene)
    {
        GameObject hide = UnityHost.SceneObject(path, typeof(CanvasGroup), typeof(AlphaMotion), typeof(CommonUI));
        AlphaMotion fade = hide.GetComponent<AlphaMotion>();
        // The fade runs on the CanvasGroup and fades out, using 0.05 as its alpha step.
        fade._canvasgroup = true;
        fade.motiontype = MotionType.FADE_OUT;
        fade.addalpha = 0.05f;
        CommonUI ui = hide.GetComponent<CommonUI>();
        Set(ui, "automove", null);
        // The panel, not the pages, carries the scene change and the scene to load.
        ui.changescene = true;
        ui.nextscene = nextScene;
        return hide;
    }

    /// <summary>The flag that picks what a slider or bar sets: BGM -> bgm, MessageSpeed -> messageSpeed.</summary>
    static string ConfigFlag(string item) { return item.Length <= 5 ? item.ToLower() : char.ToLower(item[0]) + item.Substring(1); }

    /// <summary>
    /// The ConfigBar goes on the item's "Bar" child, but its MyButtonSliderEvent comes from the
    /// item itself, the one ConfigPage added.
    /// </summary>
    static void ConfigBarItem(GameObject page, string item)
    {
        GameObject go = page.transform.Find(item).gameObject;
        ConfigBar bar = go.transform.Find("Bar").gameObject.AddComponent<ConfigBar>();
        bar.mybutontslider = go.GetComponent<MyButtonSliderEvent>();
        Set(bar, ConfigFlag(item), true);
        // The Bar's RectTransform is given a fixed 500 by 30 size delta, whatever size the scene
        // gave it.
        go.transform.Find("Bar").GetComponent<RectTransform>().sizeDelta = new Vector2(500, 30);
    }

    /// <summary>
    /// The flag is passed as given, for example "isSkipMode", unlike bars and sliders, which go
    /// through ConfigFlag.
    /// </summary>
    static void ConfigOnOffItem(GameObject go, string flag)
    {
        go.GetComponent<Button>();
        ConfigOnOff onoff = go.AddComponent<ConfigOnOff>();
        onoff.mybutontslider = go.GetComponent<MyButtonSliderEvent>();
        Set(onoff, flag, true);
        // Each side image points at the same ConfigOnOff. Only "On" gets isOn true. The sprite
        // names follow from the side: "On" gets config_on_on and config_on_off, "Off" gets
        // config_off_on and config_off_off.
        foreach (string side in new[] { "On", "Off" })
        {
            ChangeOnOffImage image = go.transform.Find(side).gameObject.AddComponent<ChangeOnOffImage>();
            image.configonoff = onoff;
            image.isOn = side == "On";
            image.on = new Sprite { name = "config_" + side.ToLower() + "_on" };
            image.off = new Sprite { name = "config_" + side.ToLower() + "_off" };
        }
    }

    static void ConfigSystemVoiceItem(GameObject go)
    {
        go.GetComponent<Button>();
        ConfigSystemVoice voice = go.AddComponent<ConfigSystemVoice>();
        voice.mybutontslider = go.GetComponent<MyButtonSliderEvent>();
        // The image that the system voice switches is the Image on the "Heroine" child.
        Set(voice, "targetImage", go.transform.Find("Heroine").GetComponent<Image>());
        // There is one sprite for each index from 0 up to sysvoiceCharaMax, hence the +1. If the
        // max were 3, there would be four sprites, config_sysvoice_0 to config_sysvoice_3.
        Sprite[] sprites = new Sprite[AudioManager.sysvoiceCharaMax + 1];
        for (int i = 0; i < sprites.Length; i++) sprites[i] = new Sprite { name = "config_sysvoice_" + i };
        Set(voice, "sprites", sprites);
    }
}
