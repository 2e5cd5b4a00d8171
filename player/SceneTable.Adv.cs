// The scene table's part for the scenario engine: Main (ADVManager plays a scenario) and ScriptWorkTitle (a local file or a server scenario ID).
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Registers two panel prefabs and two scene builders. Each builder lambda creates its objects
    /// by path and hands their references to the scene's components through Set, using member names
    /// given as strings. A renamed field in ADVManager or ScriptWorkTitle must be renamed in those
    /// strings too.
    /// </summary>
    static partial void AdvScenes()
    {
        // the system menu panel (Prefab/SystemMenuPanel): its close button hands input back to the scenario;
        // skip to the scenario's end (ADVManager.SkipAPP) and mute (MutoOnOff)
        Action<GameObject> menu = go =>
        {
            go.AddComponent<SystemMenu>();
            // The three buttons are created as children of the panel so that wire can find them by
            // name.
            foreach (string button in new[] { "CloseButton", "SkipToEndButton", "MuteButton" }) UnityHost.Placeholder(button, 0, go.transform);
            go.AddComponent<PrefabButtons>().wire = m =>
            {
                // The ADVManager is looked up each time wire runs, not when the prefab is
                // registered, so the buttons act on the ADVManager present when the panel is
                // wired.
                ADVManager adv = UnityEngine.Object.FindObjectOfType<ADVManager>();
                Button(m.transform.Find("CloseButton").gameObject, m.GetComponent<SystemMenu>().SystemMenuHide);
                Button(m.transform.Find("SkipToEndButton").gameObject, adv.SkipAPP);
                Button(m.transform.Find("MuteButton").gameObject, adv.MutoOnOff);
            };
        };
        UnityHost.RegisterPrefab("Prefab/SystemMenuPanel", menu);
        // The replay-mode panel uses the same builder, so it has the same three buttons.
        UnityHost.RegisterPrefab("Prefab/SystemMenuPanel_ReplayMode", menu);

        Scene("Main", () =>
        {
            // Builds the objects of the scenario scene and fills in ADVManager's references before
            // anything else uses them.
            ADVManager adv = UnityHost.SceneObject("ADVManager", typeof(ADVManager)).GetComponent<ADVManager>();
            GameObject canvas = UnityHost.SceneObject("Canvas", typeof(CanvasScaler), typeof(CanvasGroup));
            Set(adv, "_canvasobj", canvas);
            // Each image object is named after the ADVManager member it fills, in pairs of
            // previous and current layers for the background, CG and effect.
            foreach (string image in new[] { "bgimage_prev", "bgimage", "cgimage_prev", "cgimage", "efimage_prev", "efimage" })
                Set(adv, image, UnityHost.SceneObject("Canvas/BG/" + image, typeof(Image)).GetComponent<Image>());
            Set(adv, "_CharaLayer", UnityHost.SceneObject("Canvas/CharaLayer"));
            Set(adv, "_CharaLayer_PreLoad", UnityHost.SceneObject("Canvas/CharaLayer_PreLoad"));
            Set(adv, "_windowCharaLayer", UnityHost.SceneObject("Canvas/WindowCharaLayer"));
            Set(adv, "_CharaRenderer", UnityHost.SceneObject("CharaRenderer"));
            // The reference given is the UITransition object itself, taken as the parent of the
            // Effect child created by this path.
            Set(adv, "_UITransition", UnityHost.SceneObject("UITransition/Effect").transform.parent.gameObject);

            // the message window: name plate, message, the wait mark (MessageWindow shows and hides its children)
            GameObject window = UnityHost.SceneObject("Canvas/MessageWindow", typeof(MessageWindow), typeof(CanvasGroup));
            Set(adv, "messageui", window);
            Set(adv, "messagescript", window.GetComponent<MessageWindow>());
            Set(adv, "messageCanvasGroup", window.GetComponent<CanvasGroup>());
            Set(adv, "nameplate", UnityHost.SceneObject("Canvas/MessageWindow/NamePlate"));
            Set(adv, "charaname", UnityHost.SceneObject("Canvas/MessageWindow/NamePlate/Name", typeof(Text)).GetComponent<Text>());
            Set(adv, "maintext", UnityHost.SceneObject("Canvas/MessageWindow/Message", typeof(Text)).GetComponent<Text>());
            Set(adv, "messagewait", UnityHost.SceneObject("Canvas/MessageWindow/MessageWait"));
            GameObject autoskip = UnityHost.SceneObject("Canvas/AutoSkip", typeof(AutoSkip));
            // The Text child is created before AutoSkip is deactivated, so it exists and stays
            // hidden with its parent.
            UnityHost.SceneObject("Canvas/AutoSkip/Text", typeof(Text));
            autoskip.SetActive(false);
            // The reference is still set while the object is inactive.
            Set(adv, "autoskipscript", autoskip.GetComponent<AutoSkip>());

            // a tap anywhere advances the text; holding it down is the long press (ButtonTapEvent)
            GameObject tap = UnityHost.SceneObject("Canvas/TapButton", typeof(Button), typeof(ButtonTapEvent));
            // The tap button reports to this scene's ADVManager. Its two title push-start members
            // are set to null, because this scene creates no objects for them.
            Set(tap.GetComponent<ButtonTapEvent>(), "advManager", adv);
            Set(tap.GetComponent<ButtonTapEvent>(), "titlePushStart", null);
            Set(tap.GetComponent<ButtonTapEvent>(), "titlePushStart2", null);
            adv.tapButton = tap.GetComponent<Button>();
            // The skip and auto buttons call CheckSkip and CheckAuto with true.
            Button(UnityHost.SceneObject("Canvas/Menu/SkipButton"), () => adv.CheckSkip(true));
            Button(UnityHost.SceneObject("Canvas/Menu/AutoButton"), () => adv.CheckAuto(true));
            Button(UnityHost.SceneObject("Canvas/Menu/BackLogButton"), adv.Button_BackLogChangeActive);
            Button(UnityHost.SceneObject("Canvas/Menu/SystemMenuButton"), adv.Button_SystemMenuShow);
            Button(UnityHost.SceneObject("Canvas/Menu/VoiceButton"), adv.PlayVoice);
            UnityHost.SceneObject("SystemMenu");

            // choices: Canvas_depth1/Select holds the instance of the prefab for 2 or 3 choices
            Set(adv, "_selectobj", UnityHost.SceneObject("Canvas_depth1/Select", typeof(CanvasGroup)));
            GameObject prefabs = UnityHost.SceneObject("Prefabs");
            GameObject[] selects = new GameObject[2];
            // Builds two choice templates. With n = 0, Select0 gets SelectButton0 and
            // SelectButton1. With n = 1, Select1 gets three buttons. Each button has an Image, a
            // Button and a Text child.
            for (int n = 0; n < selects.Length; n++)
            {
                selects[n] = UnityHost.Placeholder("Select" + n, 0, prefabs.transform);
                for (int i = 0; i < n + 2; i++)
                {
                    GameObject button = UnityHost.Placeholder("SelectButton" + i, 0, selects[n].transform);
                    button.AddComponent<Image>();
                    button.AddComponent<Button>();
                    UnityHost.Placeholder("Text", 0, button.transform).AddComponent<Text>();
                }
            }
            Set(adv, "_selectprefab", selects);
            // The templates are hidden under the inactive Prefabs object, so they are not shown
            // and take no input.
            prefabs.SetActive(false);

            // the backlog: three rows (name, message, voice mark) over a slider and a scrollbar
            GameObject backlog = UnityHost.SceneObject("BackLogUI/BackLog");
            Set(adv, "backlogui", backlog);
            Slider slider = UnityHost.SceneObject("BackLogUI/BackLog/Slider", typeof(Slider), typeof(BackLogSlider)).GetComponent<Slider>();
            Set(slider.GetComponent<BackLogSlider>(), "advmanager", adv);
            Set(adv, "backlogslider", slider);
            UnityHost.SceneObject("BackLogUI/BackLog/Scrollbar", typeof(Scrollbar), typeof(BackLogScrollber));
            GameObject[] rows = new GameObject[3];
            // Exactly one of the three rows is marked top (Log0) and one is marked bottom (Log2);
            // the middle row is neither.
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = UnityHost.SceneObject("BackLogUI/BackLog/Log" + i, typeof(Image), typeof(Button), typeof(BackLogOnMoveAction));
                Set(rows[i].GetComponent<BackLogOnMoveAction>(), "advmanager", adv);
                rows[i].GetComponent<BackLogOnMoveAction>().top = i == 0;
                rows[i].GetComponent<BackLogOnMoveAction>().bottom = i == rows.Length - 1;
                UnityHost.SceneObject("BackLogUI/BackLog/Log" + i + "/BackName", typeof(Text));
                UnityHost.SceneObject("BackLogUI/BackLog/Log" + i + "/BackMessage", typeof(Text));
                UnityHost.SceneObject("BackLogUI/BackLog/Log" + i + "/Voice");
            }
            Set(adv, "backlogpanel", rows);
            Button(UnityHost.SceneObject("BackLogUI/BackLog/CloseButton"), adv.Button_BackLogChangeActive);
            // The backlog is hidden only after all of its references have been set.
            backlog.SetActive(false);

            // The date cut-in is created, handed to ADVManager and then hidden.
            Set(adv, "DateCutIn", UnityHost.SceneObject("Canvas/DateCutIn"));
            UnityHost.SceneObject("Canvas/DateCutIn").SetActive(false);
        });

        // the script tool's title: a local scenario file (ExternalResources/scenario/) chosen in the dropdown is played
        Scene("ScriptWorkTitle", () =>
        {
            // The caption Text is assigned so the dropdown can show the chosen option.
            GameObject dropdown = UnityHost.SceneObject("Canvas/Dropdown", typeof(Dropdown));
            dropdown.GetComponent<Dropdown>().captionText = UnityHost.SceneObject("Canvas/Dropdown/Label", typeof(Text)).GetComponent<Text>();
            ScriptWorkTitle title = UnityHost.SceneObject("Canvas/ScriptWorkTitle", typeof(ScriptWorkTitle)).GetComponent<ScriptWorkTitle>();
            Set(title, "dropdown", dropdown.GetComponent<Dropdown>());
            Button(UnityHost.SceneObject("Canvas/LocalLayer/DecideButton"), title.Decide);
            // LocalLayer stays active here, while ServerLayer is hidden below. The scene therefore
            // starts on the local layer, and the Local button reactivates it.
            title.LocalLayer = UnityHost.SceneObject("Canvas/LocalLayer");
            Button(UnityHost.SceneObject("Canvas/LocalButton"), () => title.LocalLayer.SetActive(true));
            // a server scenario ID (user/scenario/start) in a language and a route; the normal start
            title.ServerLayer = UnityHost.SceneObject("Canvas/ServerLayer");
            Set(title, "inputField", UnityHost.SceneObject("Canvas/ServerLayer/InputField", typeof(InputField)).GetComponent<InputField>());
            // The option index follows the order given here: for languages, 0 is ja and 3 is de;
            // for routes, 0 is route1 and 1 is route2.
            AdvDropdown(title, "LanguageSelectDropdown", title.SetLanguage, "ja", "fr", "en", "de");
            AdvDropdown(title, "RouteSelectDropdown", title.SetRoute, "route1", "route2");
            Button(UnityHost.SceneObject("Canvas/ServerLayer/DecideButton"), title.API_Decide);
            // ServerLayer is hidden only after its input field, dropdowns and button exist. The
            // Server button shows it again.
            title.ServerLayer.SetActive(false);
            Button(UnityHost.SceneObject("Canvas/ServerButton"), () => title.ServerLayer.SetActive(true));
            title.startNormalMode = UnityHost.SceneObject("Canvas/StartNormalMode");
            Button(title.startNormalMode, title.StartNormalMode);
        });
    }

    /// <summary>A ScriptWorkTitle dropdown under Canvas/ServerLayer: its options, its field and the method its change calls.</summary>
    static void AdvDropdown(ScriptWorkTitle title, string field, UnityEngine.Events.UnityAction changed, params string[] options)
    {
        // The field name is used twice: as the object's name under Canvas/ServerLayer, and as the
        // ScriptWorkTitle member that Set fills.
        Dropdown d = UnityHost.SceneObject("Canvas/ServerLayer/" + field, typeof(Dropdown)).GetComponent<Dropdown>();
        d.captionText = UnityHost.SceneObject("Canvas/ServerLayer/" + field + "/Label", typeof(Text)).GetComponent<Text>();
        d.AddOptions(new System.Collections.Generic.List<string>(options));
        // The new index is dropped. The listener only calls changed, which takes no argument.
        d.onValueChanged.AddListener(v => changed());
        Set(title, field, d);
    }

}
