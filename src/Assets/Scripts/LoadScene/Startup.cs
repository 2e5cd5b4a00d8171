/*
 * Runs once before the first scene loads and sets up process-wide state: LitJson conversions,
 * gauges, config, singletons, system text, purchasing, and the persistent UI and SDK objects.
 * Header, footer, outer frame and EventSystem are instantiated from Resources, stored in static
 * fields and kept alive across scene loads, so later scenes and the Loading coroutine share them.
 * It then reads saved preferences, counts launches, and starts loading either the language
 * selection scene or the asset download scene, depending on the first-startup flag.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using LitJson;

public class Startup {

    public static GameObject outFrameObj = null;

    /// <summary>
    /// BeforeSceneLoad makes Unity call this once per launch, before the first scene's objects are
    /// awakened.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void RuntimeInit()
    {
        //内部でコンバートを試行するとき用のコード
        JsonMapper.RegisterExporter<float>((obj, writer) => writer.Write(Convert.ToDouble(obj)));
        // These importers let LitJson fill float fields from JSON doubles, long from int, int and
        // bool from strings, and string from int; Convert.ToInt32 and Convert.ToBoolean throw on
        // strings they cannot parse. The exporter above writes floats as doubles.
        JsonMapper.RegisterImporter<double, float>(Convert.ToSingle);
        JsonMapper.RegisterImporter<int, long>(Convert.ToInt64);
        JsonMapper.RegisterImporter<string, int>(Convert.ToInt32);
        JsonMapper.RegisterImporter<string, bool>(Convert.ToBoolean);
        JsonMapper.RegisterImporter<int, string>(Convert.ToString);

        NBPTMainSystem.StoryGaugeInit();
        NBPTMainSystem.MiniGameGaugeInit();
        QualitySettings.vSyncCount = 1;

        //----コンフィグ読み込みクラス BEGIN----
        Config.LoadConfig();
        //----コンフィグ読み込みクラス END----


        //----シングルトンインスタンス BEGIN----
        FrameManager      frameManager      = FrameManager     .Instance;
        // Each singleton's Instance property is read here at startup, before any scene loads.
        AudioManager      audioManager      = AudioManager     .Instance;
        FileManager       fileManager       = FileManager      .Instance;
        ApplicationManager applicationManager = ApplicationManager.Instance;

        //----シングルトンインスタンス END----



        //----初期値----

        //ADV専用Dictionary<>
        ADVManager.BoolDic["isNormalPlay()"] = true;



        //----システムテキスト----
        SystemTextManager.InitSystemText();


        NBPTMainSystem.unityIAP    = UnityIAP.Instance;
        NBPTMainSystem.purchaser   = Purchaser .Instance;

        GameObject myIronSourceEventsPrefab = Resources.Load<GameObject>("Prefab/MyIronSourceEventsPrefab");
        // The variable first holds the prefab and then its scene instance; the static Instance
        // below is read only after that instance exists.
        myIronSourceEventsPrefab = GameObject.Instantiate(myIronSourceEventsPrefab, new Vector3(0, 0, 0), myIronSourceEventsPrefab.transform.rotation);
        ShowInterstitialScript script = ShowInterstitialScript.Instance;

        // Begin purchasing process or connection to Biling framework
        NBPTMainSystem.purchaser.ConsumableProducts = NBPTMainSystem.purchaseProducts;
        // ConsumableProducts is assigned before Initialize, and the Loading coroutine repeats this
        // same order.
        NBPTMainSystem.purchaser.Initialize();

        //Twitter
        GameObject twitterInitObject = Resources.Load<GameObject>("Prefab/TwitterInitObject");
        GameObject obj = GameObject.Instantiate(twitterInitObject);

        //----------------------------------------

        SpriteAtlasManager.SpriteAtlasCache_InitialData();

        //----各フレームを生成(初回のみ)----
        HeaderManager.headerObj = Resources.Load<GameObject>("Prefab/Canvas/Header_Normal");
        // headerObj first holds the prefab and is then replaced by its instance; DontDestroyOnLoad
        // keeps that instance across scene changes, as it does for the footer, outer frame and
        // EventSystem below.
        HeaderManager.headerObj = GameObject.Instantiate(HeaderManager.headerObj, new Vector3(0, 0, 0), HeaderManager.headerObj.transform.rotation);
        HeaderManager.headerObj.name = "Header";
        GameObject.DontDestroyOnLoad(HeaderManager.headerObj);

        FooterManager.footerObj = Resources.Load<GameObject>("Prefab/Canvas/Footer_Normal");
        FooterManager.footerObj = GameObject.Instantiate(FooterManager.footerObj, new Vector3(0, 0, 0), FooterManager.footerObj.transform.rotation);
        FooterManager.footerObj.name = "Footer";
        GameObject.DontDestroyOnLoad(FooterManager.footerObj);

        GameObject obj_outFrame = Resources.Load<GameObject>("Prefab/OutFrameCanvas");
        outFrameObj = GameObject.Instantiate(obj_outFrame, new Vector3(0, 0, 0), obj_outFrame.transform.rotation);
        outFrameObj.name = "OutFrameCanvas";
        GameObject.DontDestroyOnLoad(outFrameObj);

        // The EventSystem instance is stored globally so other code can turn input off and on by
        // toggling it.
        NBPTMainSystem.eventSystemObj = Resources.Load<GameObject>("Prefab/EventSystem");
        NBPTMainSystem.eventSystemObj = GameObject.Instantiate(NBPTMainSystem.eventSystemObj, new Vector3(0, 0, 0), NBPTMainSystem.eventSystemObj.transform.rotation);
        NBPTMainSystem.eventSystemObj.name = "EventSystem";
        GameObject.DontDestroyOnLoad(NBPTMainSystem.eventSystemObj);

        ADVManager.BoolDic["StoryManager"] = false;


        GameObject obj_tapjoyUnity = Resources.Load<GameObject>("Prefab/TapjoyUnity");
        GameObject tapjoyUnity = GameObject.Instantiate(obj_tapjoyUnity, new Vector3(0, 0, 0), obj_tapjoyUnity.transform.rotation);
        tapjoyUnity.name = "TapjoyUnity";
        GameObject.DontDestroyOnLoad(tapjoyUnity);

        //ヒロインキャラナンバーをプレイヤープリフから取ってくる
        NBPTMainSystem.selectCharaNumber = PlayerPrefs.GetInt("nbpt_select_chara_number", 0);


        // アプリを復帰させた回数を記録する
        PlayerPrefs.SetInt("nbpt_resume_count", PlayerPrefs.GetInt("nbpt_resume_count", 0) + 1);
        // The counter goes up and is saved on every launch, because this method runs once per
        // process.
        PlayerPrefs.Save();

        //どのシーンへ飛ばすか

        int isFirst = 0;
        // A value of 0, also the default when nothing is saved, sends the player to LanguageSelect
        // and any other value goes to DownloadAssets; this method never writes the flag.
        isFirst = PlayerPrefs.GetInt("nbpt_first_startup", 0);

        //userTokenを保持      
        NBPTMainSystem.userToken = PlayerPrefs.GetString("nbpt_user_token", string.Empty);


        if (isFirst == 0) {
            SceneManager.LoadSceneAsync ("LanguageSelect");
		} else {
            SceneManager.LoadSceneAsync ("DownloadAssets");
		}

    }


}
