// The scene table's part for the start: LanguageSelect, DownloadAssets, PrivacyPolicy, Top, Stopover.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class SceneTable
{
    static partial void StartScenes()
    {
        // assets that the game loads untyped and casts
        Resources.AssetTypes["NewAudioMixer"] = typeof(AudioMixer);

        Scene("LanguageSelect", () => UnityHost.SceneObject("Canvas/LanguageSelect", typeof(ConfigLanguageSelect)));

        Scene("DownloadAssets", () =>
        {
            GameObject loading = UnityHost.SceneObject("Canvas/Loading", typeof(Loading), typeof(nowloading));
            Set(loading.GetComponent<nowloading>(), "images", Children<Image>(loading, "Dot1", "Dot2", "Dot3", "Dot4"));
            Gauge(loading, loading.GetComponent<Loading>());
        });

        Scene("PrivacyPolicy", () =>
        {
            UnityHost.SceneObject("Canvas/PrivacyPolicy", typeof(SystemTextManager));
            ChangeSceneAsync change = UnityHost.SceneObject("ChangeSceneAsync", typeof(ChangeSceneAsync)).GetComponent<ChangeSceneAsync>();
            Button(UnityHost.SceneObject("Canvas/AgreeButton"), () => change.LoadSceneAsync("Top"));
        });

        Scene("Top", () =>
        {
            TopManager top = UnityHost.SceneObject("Canvas/Top", typeof(TopManager)).GetComponent<TopManager>();
            top.DataTransferCanvas = UnityHost.SceneObject("Canvas/DataTransferCanvas");
            top.inputField_id = UnityHost.SceneObject("Canvas/DataTransferCanvas/InputID", typeof(InputField)).GetComponent<InputField>();
            top.inputField_password = UnityHost.SceneObject("Canvas/DataTransferCanvas/InputPassword", typeof(InputField)).GetComponent<InputField>();
            top.notes = UnityHost.SceneObject("Canvas/DataTransferCanvas/Notes", typeof(Text)).GetComponent<Text>();
            top.ReadText = UnityHost.SceneObject("Canvas/DataTransferCanvas/ReadText", typeof(Text)).GetComponent<Text>();
            Button(UnityHost.SceneObject("Canvas/DataTransferCanvas/DecideButton"), top.DecideTransfer);
            top.DataTransferCanvas.SetActive(false);
            Button(UnityHost.SceneObject("Canvas/TransferButton"), top.ShowTransferCanvas);
            Button(UnityHost.SceneObject("Canvas/ContactButton"), top.ContactButton);
            // the title's tap area: only its TitlePushStart (a plain object, so no placeholder ADVManager is made for its empty field)
            GameObject tap = new GameObject("TapToStart", typeof(ButtonTapEvent), typeof(TitlePushStart));
            tap.transform.SetParent(UnityHost.SceneObject("Canvas").transform, false);
            Set(tap.GetComponent<ButtonTapEvent>(), "titlePushStart", tap.GetComponent<TitlePushStart>());
        });

        Scene("Stopover", () =>
        {
            GameObject stopover = UnityHost.SceneObject("Canvas/Stopover", typeof(Stopover));
            Gauge(stopover, stopover.GetComponent<Stopover>());
        });
    }

    /// <summary>A loading screen's percent text and gauge (Loading, Stopover: fields text and gaugeMaskScript).</summary>
    static void Gauge(GameObject screen, object loader)
    {
        Set(loader, "text", UnityHost.SceneObject("Canvas/" + screen.name + "/Percent", typeof(Text)).GetComponent<Text>());
        GaugeMaskScript gauge = UnityHost.SceneObject("Canvas/" + screen.name + "/Gauge", typeof(GaugeMaskScript)).GetComponent<GaugeMaskScript>();
        gauge.slider = null;
        Set(loader, "gaugeMaskScript", gauge);
    }

    /// <summary>A scene's button wired to the method it calls.</summary>
    static void Button(GameObject go, UnityEngine.Events.UnityAction onClick)
    {
        go.GetComponent<Button>().onClick.AddListener(onClick);
    }
}
