/*
 * Runs the language selection screen. Awake shows a header object only while the saved
 * first-startup flag is 0, and labels three buttons with language names written in the current
 * configured language. Start then runs the selection with type 3, which every switch here sends to
 * its default branch. Each selection stores the language through Config and, when no user token is
 * saved, registers a user on the server and makes follow-up posts with UI input disabled. It then
 * sets the first-startup flag, loads the DownloadAssets scene and turns input back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ConfigLanguageSelect : MonoBehaviour
{
    /// <summary>
    /// Used at the end of the selection coroutine to load the next scene.
    /// </summary>
    public ChangeSceneAsync changeSceneAsync;

    /// <summary>
    /// Labels for the German, French and English buttons; their order matches the type values 0, 1
    /// and 2 that SetLanguageType takes.
    /// </summary>
    public Text buttonText_de;
    public Text buttonText_fr;
    public Text buttonText_en;

    /// <summary>
    /// Shown only while the first-startup flag has not been saved as 1.
    /// </summary>
    public GameObject initialActivationHeaderObj;

    void Awake()
    {
        // GetInt returns the fallback 0 when the key was never written, so a fresh install shows
        // the header.
        if(PlayerPrefs.GetInt( "nbpt_first_startup" , 0 ) == 0)
        initialActivationHeaderObj.SetActive( true );
        else
        initialActivationHeaderObj.SetActive( false );

        //言語テキストを取得
        buttonText_de.text = GetLangageText(0);
        buttonText_fr.text = GetLangageText(1);
        buttonText_en.text = GetLangageText(2);
    }

    void Start()
    {
        //言語設定ページ表示時にデフォルト言語をセットしておく
        SetLanguageType(3);
    }

    /// <summary>
    /// Starts the selection as a coroutine, so the caller returns before any request or scene load
    /// finishes; types 0, 1 and 2 pick German, French and English, and any other value picks
    /// Japanese.
    /// </summary>
    public void SetLanguageType(int type)
    {
        StartCoroutine(SetLanguageTypeCoroutine(type));
    }

    IEnumerator SetLanguageTypeCoroutine(int type)
    {
        IEnumerator coroutine = null;

        string lang = string.Empty;

        // The suffix form (for example "_fr") is what GetLangageText compares against; the default
        // "ja" matches none of those cases, so it gets the Japanese names.
        switch(type)
        {
            case 0:
                lang = "_de";
                break;
            case 1:
                lang = "_fr";
                break;
            case 2:
                lang = "_en";
                break;
            default:
                lang = "ja";
                break;
        }

        string languageText = string.Empty;
        // For type 3 no outer case matches, so this is an empty string and "[language]" is
        // replaced with nothing.
        languageText = GetLangageText(type,lang);

        string dialogText = SystemTextManager.GetSystemTextLanguageSelect(SystemTextManager.systemTextJson.etc.startLanguageSelect,lang);
        dialogText = SystemTextManager.TextReplace(dialogText, "[language]", new string[] { languageText });

        // Read before the requests so it reflects the state on entry; the flag is written only
        // after the server steps succeed or are skipped.
        int firstStartUp = PlayerPrefs.GetInt("nbpt_first_startup",0);

        Config.SetLanguageType (type);

        string token=PlayerPrefs.GetString("nbpt_user_token", string.Empty);
        // An empty token means this device has not registered; with a saved token all server calls
        // are skipped.
        if(token==string.Empty)
        {
			// Blocks UI input while the requests run; each early exit below turns it back on.
			NBPTMainSystem.eventSystemObj.SetActive(false);
            WWWForm form;
            // Format "N" yields 32 hex digits without hyphens, and only the first 16 are kept as
            // the device ID.
            string deviceID =System.Guid.NewGuid().ToString("N").Substring(0,16);
            NBPTMainSystem.deviceID=deviceID;
            string platform ="android";
            string language ="ja";
            // Same mapping as above but without the underscore, the form sent to the server as
            // "lang".
            switch(type)
            {
                case 0:
                    language ="de";
                    break;
                case 1:
                    language ="fr";
                    break;
                case 2:
                    language ="en";
                    break;
                default:
                    language = "ja";
                    break;
            }

            form = new WWWForm();
            form.AddField("deviceID",deviceID);
            form.AddField("platform",platform);
            form.AddField("lang", language);
            coroutine = MyWebRequest.Post("user/register", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
            yield return StartCoroutine(coroutine);
            // After the nested coroutine ends, Current still holds the last value Post yielded,
            // read here as success; on false the user stays on this screen with input restored.
            if(!(bool) coroutine.Current)
            {
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
            // The results of the two present posts and the status post are not checked, so the
            // flow continues whichever way they end.
            form= new WWWForm();
            form.AddField("presentID","pre_registration_benefits001");
            coroutine = MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.OK_RETRY, form,true);
            yield return StartCoroutine(coroutine);

            form = new WWWForm();
            form.AddField("presentID", "pre_registration_benefits002");
            coroutine = MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
            yield return StartCoroutine(coroutine);

            coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY,null,true);
            yield return StartCoroutine(coroutine);
            
            form= new WWWForm();
            form.AddField("firstName","つかさ");
            form.AddField("lastName","家入");
            form.AddField("lang", language);
            coroutine = MyWebRequest.Post("user/name/save", MyWebRequest.ErrorDialogType.OK_RETRY, form ,true);
            yield return StartCoroutine(coroutine);
            // Registration and name saving are the only server steps that can stop the flow.
            if(!(bool) coroutine.Current)
            {
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
		}

        // Reached after registration or when a token already exists, so the flag is set once and
        // PlayerPrefs.Save writes it out immediately.
        if(firstStartUp == 0)
        {
            firstStartUp = 1;
            PlayerPrefs.SetInt( "nbpt_first_startup" , 1 );
            PlayerPrefs.Save();
        }

        SpriteAtlasManager.SpriteAtlasCache_InitialData();
        // Waits for the scene-change coroutine; input is re-enabled only after it ends.
        yield return changeSceneAsync.LoadSceneAsyncCoroutine("DownloadAssets");
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// Returns the name of language type in the language Config currently reports; for example,
    /// type 1 while Config.GetLanguage() gives "_de" yields "Französisch". Any other current
    /// language gives the Japanese name, and a type outside 0 to 2 gives an empty string.
    /// </summary>
    string GetLangageText(int type)
    {
        string languageText = string.Empty;

        switch (type)
        {
            case 0:
                switch(Config.GetLanguage())
                {
                    case ("_en"):
                        languageText = "German";
                        break;
                    case ("_fr"):
                        languageText = "Allemand";
                        break;
                    case ("_de"):
                        languageText = "Deutsch";
                        break;
                    default:
                        languageText = "ドイツ語";
                        break;
                }
                break;
            case 1:
                switch (Config.GetLanguage())
                {
                    case ("_en"):
                        languageText = "French";
                        break;
                    case ("_fr"):
                        languageText = "Français";
                        break;
                    case ("_de"):
                        languageText = "Französisch";
                        break;
                    default:
                        languageText = "フランス語";
                        break;
                }
                break;
            case 2:
                switch (Config.GetLanguage())
                {
                    case ("_en"):
                        languageText = "English";
                        break;
                    case ("_fr"):
                        languageText = "Anglais";
                        break;
                    case ("_de"):
                        languageText = "Englisch";
                        break;
                    default:
                        languageText = "英語";
                        break;
                }
                break;
        }

        return languageText;
    }

    /// <summary>
    /// Same table as the one-argument overload but keyed on the passed suffix instead of Config, so
    /// the dialog text is built in the newly chosen language before Config.SetLanguageType runs.
    /// </summary>
    string GetLangageText(int type,string lang)
    {
        string languageText = string.Empty;

        switch (type)
        {
            case 0:
                switch (lang)
                {
                    case ("_en"):
                        languageText = "German";
                        break;
                    case ("_fr"):
                        languageText = "Allemand";
                        break;
                    case ("_de"):
                        languageText = "Deutsch";
                        break;
                    default:
                        languageText = "ドイツ語";
                        break;
                }
                break;
            case 1:
                switch (lang)
                {
                    case ("_en"):
                        languageText = "French";
                        break;
                    case ("_fr"):
                        languageText = "Français";
                        break;
                    case ("_de"):
                        languageText = "Französisch";
                        break;
                    default:
                        languageText = "フランス語";
                        break;
                }
                break;
            case 2:
                switch (lang)
                {
                    case ("_en"):
                        languageText = "English";
                        break;
                    case ("_fr"):
                        languageText = "Anglais";
                        break;
                    case ("_de"):
                        languageText = "Englisch";
                        break;
                    default:
                        languageText = "英語";
                        break;
                }
                break;
        }

        return languageText;
    }
}
