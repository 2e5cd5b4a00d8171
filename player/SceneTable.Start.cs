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
            Button(UnityHost.SceneObject("Canvas/DataTransferCanvas/DecideButton"), top.DecideTransfer);
            top.DataTransferCanvas.SetActive(false);
            Button(UnityHost.SceneObject("Canvas/TransferButton"), top.ShowTransferCanvas);
            Button(UnityHost.SceneObject("Canvas/ContactButton"), top.ContactButton);
            ButtonTapEvent tap = UnityHost.SceneObject("Canvas/TapToStart", typeof(ButtonTapEvent), typeof(TitlePushStart)).GetComponent<ButtonTapEvent>();
            Set(tap, "titlePushStart2", null);
            Set(tap, "advManager", null);
        });

        Scene("Stopover", () => UnityHost.SceneObject("Canvas/Stopover", typeof(Stopover)));
    }

    /// <summary>A scene's button wired to the method it calls.</summary>
    static void Button(GameObject go, UnityEngine.Events.UnityAction onClick)
    {
        go.GetComponent<Button>().onClick.AddListener(onClick);
    }
}
