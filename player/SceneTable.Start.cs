// The scene table's part for the start: LanguageSelect, DownloadAssets, PrivacyPolicy, Top, Stopover.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Sets up the asset lookups and the event-system prefab before the scene setups, which only
    /// run when their scene loads.
    /// </summary>
    static partial void StartScenes()
    {
        // assets that the game loads untyped and casts
        Resources.AssetTypes["NewAudioMixer"] = typeof(AudioMixer);
        // the prefab Startup makes the one event system of (EventSystem.current)
        UnityHost.RegisterPrefab("Prefab/EventSystem", go => go.AddComponent<UnityEngine.EventSystems.EventSystem>());

        Scene("LanguageSelect", () =>
        {
            // StartObject always makes a new object under Canvas rather than finding one.
            ConfigLanguageSelect select = StartObject("Canvas", "LanguageSelect", typeof(ConfigLanguageSelect)).GetComponent<ConfigLanguageSelect>();
            select.changeSceneAsync = UnityHost.SceneObject("ChangeSceneAsync", typeof(ChangeSceneAsync)).GetComponent<ChangeSceneAsync>();
            select.initialActivationHeaderObj = UnityHost.SceneObject("Canvas/LanguageSelect/InitialHeader");
            // The three arrays share one order (German, French, English), so position 0, 1, 2 ties
            // each button's text to the language type it passes.
            Text[] texts = new Text[3];
            string[] names = { "German", "French", "English" };
            for (int i = 0; i < names.Length; i++)
            {
                // A copy of `i` per iteration; the for-loop variable itself is shared, so every
                // lambda capturing it would see 3 after the loop.
                int type = i;
                texts[i] = UnityHost.SceneObject("Canvas/LanguageSelect/" + names[i] + "/Text", typeof(Text)).GetComponent<Text>();
                Button(UnityHost.SceneObject("Canvas/LanguageSelect/" + names[i]), () => select.SetLanguageType(type));
            }
            // Indices follow the order of `names`: 0 is German, 1 French, 2 English.
            select.buttonText_de = texts[0];
            select.buttonText_fr = texts[1];
            select.buttonText_en = texts[2];
        });

        Scene("DownloadAssets", () =>
        {
            GameObject loading = UnityHost.SceneObject("Canvas/Loading", typeof(Loading), typeof(nowloading));
            // The four dots are handed over in the order Dot1 to Dot4.
            Set(loading.GetComponent<nowloading>(), "images", Children<Image>(loading, "Dot1", "Dot2", "Dot3", "Dot4"));
            // The Loading object's name gives the paths, i.e. "Canvas/Loading/Percent" and
            // "Canvas/Loading/Gauge".
            Gauge(loading, loading.GetComponent<Loading>());
        });

        Scene("PrivacyPolicy", () =>
        {
            UnityHost.SceneObject("Canvas/PrivacyPolicy", typeof(SystemTextManager));
            ChangeSceneAsync change = UnityHost.SceneObject("ChangeSceneAsync", typeof(ChangeSceneAsync)).GetComponent<ChangeSceneAsync>();
            // Agreeing is the only way this screen moves on, straight to Top.
            Button(UnityHost.SceneObject("Canvas/AgreeButton"), () => change.LoadSceneAsync("Top"));
        });

        Scene("Top", () =>
        {
            TopManager top = StartObject("Canvas", "Top", typeof(TopManager)).GetComponent<TopManager>();
            top.DataTransferCanvas = UnityHost.SceneObject("Canvas/DataTransferCanvas");
            top.inputField_id = UnityHost.SceneObject("Canvas/DataTransferCanvas/InputID", typeof(InputField)).GetComponent<InputField>();
            top.inputField_password = UnityHost.SceneObject("Canvas/DataTransferCanvas/InputPassword", typeof(InputField)).GetComponent<InputField>();
            top.notes = UnityHost.SceneObject("Canvas/DataTransferCanvas/Notes", typeof(Text)).GetComponent<Text>();
            top.ReadText = UnityHost.SceneObject("Canvas/DataTransferCanvas/ReadText", typeof(Text)).GetComponent<Text>();
            Button(UnityHost.SceneObject("Canvas/DataTransferCanvas/DecideButton"), top.DecideTransfer);
            // The transfer form is hidden after its fields are set; TransferButton opens it again.
            top.DataTransferCanvas.SetActive(false);
            Button(UnityHost.SceneObject("Canvas/TransferButton"), top.ShowTransferCanvas);
            Button(UnityHost.SceneObject("Canvas/ContactButton"), top.ContactButton);
            // the title's tap area: only its TitlePushStart (no placeholder ADVManager for its empty field)
            GameObject tap = StartObject("Canvas", "TapToStart", typeof(ButtonTapEvent), typeof(TitlePushStart));
            // The tap handler is pointed at the TitlePushStart on its own object.
            Set(tap.GetComponent<ButtonTapEvent>(), "titlePushStart", tap.GetComponent<TitlePushStart>());
        });

        Scene("Stopover", () =>
        {
            GameObject stopover = UnityHost.SceneObject("Canvas/Stopover", typeof(Stopover));
            Gauge(stopover, stopover.GetComponent<Stopover>());
        });
    }

    /// <summary>A scene object whose empty fields stay empty (no placeholders): the scene sets every field its screen uses.</summary>
    static GameObject StartObject(string parent, string name, params Type[] components)
    {
        // The components are added as the object is created, in the order given.
        GameObject go = new GameObject(name, components);
        // With false, the new object keeps its own local transform under the parent.
        go.transform.SetParent(UnityHost.SceneObject(parent).transform, false);
        return go;
    }

    /// <summary>A loading screen's percent text and gauge (Loading, Stopover: fields text and gaugeMaskScript).</summary>
    static void Gauge(GameObject screen, object loader)
    {
        // Set works by field name, so this works for any loader with a `text` field; for Stopover
        // the path is "Canvas/Stopover/Percent".
        Set(loader, "text", UnityHost.SceneObject("Canvas/" + screen.name + "/Percent", typeof(Text)).GetComponent<Text>());
        GaugeMaskScript gauge = UnityHost.SceneObject("Canvas/" + screen.name + "/Gauge", typeof(GaugeMaskScript)).GetComponent<GaugeMaskScript>();
        gauge.slider = null;
        Set(loader, "gaugeMaskScript", gauge);
    }

    /// <summary>A scene's button wired to the method it calls.</summary>
    static void Button(GameObject go, UnityEngine.Events.UnityAction onClick)
    {
        // `go` must already carry a Button; every call adds another listener, so wiring one button
        // twice runs both actions.
        go.GetComponent<Button>().onClick.AddListener(onClick);
    }
}
