/*
 * Drives the settings screens through a full game start: Started boots the game and waits for
 * first start-up to finish, then each test opens a screen, moves its items with pad keys and
 * checks the static settings and the audio mixer. Volumes reach the mixer in decibels as 20 ×
 * log10 of the slider value, so the default 0.8 reads about -1.94 and 0.7 about -3.10.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The settings: the pad screen (Config_Main, from the console title), the touch screen (Config, by ChangeSceneAsync),
// the language (LanguageSelect) and where each value takes effect.
public class ConfigTests : GameTest
{
    /// <summary>
    /// Reads an exposed parameter of the game's mixer by name.
    /// </summary>
    static float Mixer(string name) { AudioManager.Mixer.GetFloat(name, out float v); return v; }

    /// <summary>
    /// Three frames after the click let the dialog close and its choice take effect before the next
    /// check.
    /// </summary>
    static void Yes() { Click("YesButton"); UnityHost.Frames(3); }

    /// <summary>
    /// The three flags are static and keep their values between tests in one process, so they are
    /// cleared first; the wait needs the first-start flag saved and neither LanguageSelect nor
    /// DownloadAssets on screen, and 120 more frames let the landing screen settle.
    /// </summary>
    void Started() { Config.upDateStop = Config.changeParam = ChangeSceneAsync.isProcessing = false; StartGame(); RunUntil(() => PlayerPrefs.GetInt("nbpt_first_startup") == 1 && Scene != "LanguageSelect" && Scene != "DownloadAssets", "start never finished"); UnityHost.Frames(120); }

    /// <summary>
    /// Each key is followed by 12 frames so the screen has acted on it before the next.
    /// </summary>
    void Keys(params string[] keys) { foreach (string k in keys) { Command("key " + k); UnityHost.Frames(12); } }

    /// <summary>The touch settings screen, as a menu's button opens it (ChangeSceneAsync), until its input is back on.</summary>
    static void OpenConfig()
    {
        Command("call ChangeSceneAsync.LoadSceneAsync Config");
        // Waits for the EventSystem as well as the scene, since the game keeps input off while a
        // screen loads.
        RunUntil(() => Scene == "Config" && NBPTMainSystem.eventSystemObj.activeSelf, "no Config screen");
    }

    /// <summary>
    /// Two left presses drop BGM by over 1 dB and Circle saves it; discarding on the text page
    /// later restores forceskip off and speed 0.8 but leaves BGM at its saved level.
    /// </summary>
    [Xunit.Fact]
    public void PadScreenChangesSavesResetsAndDiscards()
    {
        Started();
        Command("scene Title");
        UnityHost.Frames(30);
        Click("Config");
        RunUntilScene("Config_Main");
        UnityHost.Frames(5);
        float bgm = Mixer("BGMVolume");
        Click("BGM");
        Keys("Dleft", "Dleft");
        Assert.True(Mixer("BGMVolume") < bgm - 1f, "BGM volume " + Mixer("BGMVolume"));
        float saved = Mixer("BGMVolume");
        Keys("Circle");
        Assert.Contains("設定を変更します", Show());
        Yes();
        Assert.False(Config.changeParam);
        Keys("T");                              // next page: text settings
        Click("SkipMode");
        Keys("Dleft");
        Assert.True(ADVManager.forceskip);
        Click("MessageSpeed");
        Keys("Dright");
        Assert.Equal(1f, ADVManager.messageSpeed);
        Keys("Cross");                          // leave with changes: discard?
        Assert.Contains("破棄", Show());
        Yes();
        Assert.False(ADVManager.forceskip);
        Assert.Equal(0.8f, ADVManager.messageSpeed);
        Assert.Equal(saved, Mixer("BGMVolume"));
        RunUntilScene("Title");
    }

    /// <summary>
    /// With ADVManager._config set and Config_Main loaded additively, Triangle's reset brings back
    /// transparency 0.8, the face window on and BGM at 0.8, which the mixer shows as 20 ×
    /// log10(0.8); leaving with Cross unloads Config_Main and clears _config.
    /// </summary>
    [Xunit.Fact]
    public void ResetPutsTheDefaultsBackAndTheAdvUnloadsTheScreen()
    {
        Started();
        ADVManager.messageTransparent = 0.2f;
        PlayerFaceConfig.faceON = false;
        ADVManager._config = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Config_Main", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        UnityHost.Frames(5);
        Keys("Triangle");
        Assert.Contains("初期化", Show());
        Yes();
        UnityHost.Frames(2);
        Assert.Equal(0.8f, ADVManager.messageTransparent);
        Assert.True(PlayerFaceConfig.faceON);
        Assert.Equal(20f * Mathf.Log10(0.8f), Mixer("BGMVolume"), 3);
        Keys("Cross");
        Yes();
        RunUntil(() => !UnityEngine.SceneManagement.SceneManager.GetSceneByName("Config_Main").isLoaded, "Config_Main stays");
        Assert.False(ADVManager._config);
    }

    /// <summary>
    /// One left press steps the BGM slider from 0.8 to 0.7 and the mixer to about -3.10 dB; moved
    /// left, the system voice lands on sysvoiceCharaMax and shows that number's image.
    /// </summary>
    [Xunit.Fact]
    public void TouchScreenSlidersTogglesAndTheSystemVoiceHeroine()
    {
        Started();
        OpenConfig();
        Command("click BGM");                                  // a tap selects the slider; the pad moves it
        Keys("Dleft");
        Assert.Equal(0.7f, GameObject.Find("BGM").GetComponent<Slider>().value, 3);
        Assert.Equal(20f * Mathf.Log10(0.7f), Mixer("BGMVolume"), 3);
        Command("click MessageTransparent");
        Keys("Dleft");
        Assert.Equal(0.9f, ADVManager.messageTransparent, 3);
        Click("FaceWindow");
        Keys("Dright");
        Assert.False(PlayerFaceConfig.faceON);
        Assert.Equal("config_on_off", GameObject.Find("FaceWindow/On").GetComponent<Image>().sprite.name);
        Click("SystemVoice");
        Keys("Dleft");
        Assert.Equal(AudioManager.sysvoiceCharaMax, AudioManager.sysvoiceCharaNo);   // before the first: random
        Assert.Equal("config_sysvoice_" + AudioManager.sysvoiceCharaMax, GameObject.Find("SystemVoice/Heroine").GetComponent<Image>().sprite.name);
    }

    /// <summary>
    /// English, once picked, must survive a restart: Reset and languageType 3 set in memory before
    /// Started, so reading _en back shows the saved value was loaded, and again after
    /// Config.LoadConfig following a transfer.
    /// </summary>
    [Xunit.Fact]
    public void TheLanguageChosenIsShownAndKeptAfterARestartAndATransfer()
    {
        PlayerPrefs.SetInt("nbpt_prologue", 1);                // a player past the prologue: Top stays Top
        PlayerPrefs.Save();
        Started();
        OpenConfig();
        Assert.DoesNotContain(AudioManager.Instance.sysaudioClip, c => c != null && c.name == "sysse_ok");
        Click("LanguageButton");                                // its sound through CommonPlayAudio and AudioManager
        Assert.Contains(AudioManager.Instance.sysaudioClip, c => c != null && c.name == "sysse_ok");
        RunUntilScene("LanguageSelect");
        Assert.Equal("_ja", Config.GetLanguage());            // Start picks Japanese
        Command("call ConfigLanguageSelect.SetLanguageType 2");  // the user picks English
        RunUntil(() => Scene != "LanguageSelect" && Scene != "DownloadAssets", "language select never left");
        Assert.Equal("_en", Config.GetLanguage());
        Assert.StartsWith("By using this app", SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.termsOfService));
        UnityHost.Reset(dataFolder);
        Config.languageType = 3;
        Started();                                              // a restart reads it back
        Assert.Equal("_en", Config.GetLanguage());
        RunUntilScene("Top");
        Click("TransferButton");
        Command("type InputID NBPT200002");
        Command("type InputPassword password1");
        Click("DecideButton");
        RunUntil(() => PlayerPrefs.GetString("nbpt_user_token") == "token-100001-transferred", "no transfer");
        Config.LoadConfig();
        Assert.Equal("_en", Config.GetLanguage());              // the transfer keeps the language
    }
}
