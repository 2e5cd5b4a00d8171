/*
 * Drives the loading scene: one coroutine, started from Start, runs each startup step in order and
 * waits for it before moving on. It fetches store items, resets mixer levels and ADV settings,
 * maps scenario names to indices, sorts the asset bundle list into per-category name lists while
 * starting loads for some categories, retries each manifest load, and shows combined bundle and
 * sprite-atlas progress on the gauge and text. It then requests user status, picks the next scene,
 * and loads it with activation held back. The switch happens only after the purchaser has
 * initialized and pending purchases are confirmed. A failed server request re-enables the event
 * system and ends the coroutine, so the scene stays put.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour {

    FileManager FileManager;
    AsyncOperation loadsceneasync = null;
    private bool check = false;
    public Text text;
    public GaugeMaskScript gaugeMaskScript;

    void Awake()
    {
        // Cached in Awake so it is ready before StartLoad, which uses its dialog while waiting for
        // store initialization.
        FileManager = FileManager.Instance;
        SpriteAtlasManager.SpriteAtlasCache_InitialData();
    }

    // Use this for initialization
    void Start () {
        StartCoroutine(StartLoad());
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    IEnumerator StartLoad()
    {
        IEnumerator coroutine = null;


        // storeitem取得 
        coroutine = MyWebRequest.Post("storeitem/get", MyWebRequest.ErrorDialogType.OK_RETRY, null as WWWForm, false);
        // The request coroutine's last yielded value is read as a bool success flag; false stops
        // loading here with the event system re-enabled.
        yield return StartCoroutine(coroutine);
        if (false == (bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // The product list is assigned before Initialize is called, the same order Startup uses.
        NBPTMainSystem.purchaser.ConsumableProducts = NBPTMainSystem.purchaseProducts;
        NBPTMainSystem.purchaser.Initialize();



        // Cached bundles and atlases are cleared before any of the loads below start.
        MyAssetBundleManager.CacheClear();
        SpriteAtlasManager.CacheClear();

        MyAssetBundleManager.LoadedDataCacheClear();
        // マスターボリュームに社内設定を反映している
        float volume = Mathf.Clamp(AudioManager.bgmMaxVol * 0.8f, 0.0001f, AudioManager.bgmMaxVol);
        float volumeDB = 20f * Mathf.Log10(volume);
        AudioManager.Mixer.SetFloat("BGMVolume", Mathf.Clamp(volumeDB, -80, 0));

        volume = Mathf.Clamp(AudioManager.seMaxVol * 0.8f, 0.0001f, 1f);
        volumeDB = 20f * Mathf.Log10(volume);
        AudioManager.Mixer.SetFloat("SEVolume", Mathf.Clamp(volumeDB, -80, 0));

        // Voice has no stored max, so it always gets 0.8, about -1.94 dB; ETC is set to 0 dB.
        volume = Mathf.Clamp(1.0f * 0.8f, 0.0001f, 1f);
        volumeDB = 20f * Mathf.Log10(volume);
        AudioManager.Mixer.SetFloat("VOICEVolume", Mathf.Clamp(volumeDB, -80, 0));

        AudioManager.Mixer.SetFloat("ETCVolume", 0);


        AudioManager.sysvoiceCharaNo = 0;

        ADVManager.messageSpeed = 0.8f;
        ADVManager.messageTransparent = 1f;
        ADVManager.autoSpeed = 1f;
        ADVManager.skipSpeed = 1f;
        ADVManager.forceskip = false;
        PlayerFaceConfig.faceON = true;

        yield return null;

        //Resources内をひっくり返して各プロパティの値を初期化
        TextAsset[] scenariotext = Resources.LoadAll<TextAsset>("scenario/");

        // Each scenario TextAsset name maps to its index in the order LoadAll returns; a repeated
        // name keeps the later index.
        for (int i = 0; i < scenariotext.Length; i++)
        {
            ADVManager.ScenarioID[scenariotext[i].name] = i;
        }
        //-----


        QualitySettings.vSyncCount = 1;






        //アセットバンドルリストを読み込む
        if (NBPTMainSystem.assetBundleList == null)
        {
            // The list is fetched only when nothing has set it yet; the loop below reads its list
            // field, so this load has to assign assetBundleList.
            yield return MyAssetBundleManager.AssetBundleListLoadAsync();
        }

        if (NBPTMainSystem.assetBundleList.list != null)
        {
            for (int i = 0; i < NBPTMainSystem.assetBundleList.list.Length; i++)
            {

                // Every entry starts out marked for immediate loading; the switch clears that mark
                // for the categories that are only recorded by name.
                bool isLoadAssetBundle = true;
                //スプライトを含んだ動的アセットバンドルは除外して読み込む
                switch (NBPTMainSystem.assetBundleList.list[i].category)
                {
                    // cg, bg, banner, adv_bt and ui entries are only added to their name lists and
                    // are not loaded here.
                    case "cg":
                        isLoadAssetBundle = false;
                        MyAssetBundleManager.bundleName_CG.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
                        break;
                    case "bg":
                        isLoadAssetBundle = false;
                        MyAssetBundleManager.bundleName_BG.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
                        break;
                    // bgm, se, sysse and voice are both recorded and loaded now; a category not
                    // listed in the switch is loaded without being recorded.
                    case "bgm":
                        MyAssetBundleManager.bundleName_BGM.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
                        break;
                    case "se":
                        MyAssetBundleManager.bundleName_SE.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
                        break;
                    case "sysse":
                        MyAssetBundleManager.bundleName_SYSSE.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
                        break;
                    case "voice":
                        MyAssetBundleManager.bundleName_VOICE.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
                        break;
                    case "banner":
                        isLoadAssetBundle = false;
                        MyAssetBundleManager.bundleName_BANNER.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
                        break;
                    case "adv_bt":
                        isLoadAssetBundle = false;
                        MyAssetBundleManager.bundleName_ADVBT.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
                        break;
                    case "ui":
                        isLoadAssetBundle = false;
                        MyAssetBundleManager.bundleName_UI.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
                        break;
                    default:
                        break;
                }

                if (isLoadAssetBundle)
                {
                    // Loads start side by side and are not awaited here; their completion is
                    // tracked later through MyAssetBundleManager.isDone.
                    StartCoroutine( MyAssetBundleManager.Load(NBPTMainSystem.assetBundleList.list[i].fileName, NBPTMainSystem.assetBundleList.list[i].category) );
                }

            }
        }



        //----アセットバンドルマニフェスト取得 BEGIN----
        yield return MyAssetBundleManager.BG_AssetBundleManifestLoadAsync();
        // Each manifest is requested, then requested again until its dictionary is non-null; the
        // six are fetched one after another in this fixed order.
        while (MyAssetBundleManager.assetBundleManifestDic_BG == null)
        {
            yield return MyAssetBundleManager.BG_AssetBundleManifestLoadAsync();
        }

        yield return MyAssetBundleManager.BGM_AssetBundleManifestLoadAsync();
        while (MyAssetBundleManager.assetBundleManifestDic_BGM == null)
        {
            yield return MyAssetBundleManager.BGM_AssetBundleManifestLoadAsync();
        }

        yield return MyAssetBundleManager.CG_AssetBundleManifestLoadAsync();
        while (MyAssetBundleManager.assetBundleManifestDic_CG == null)
        {
            yield return MyAssetBundleManager.CG_AssetBundleManifestLoadAsync();
        }

        yield return MyAssetBundleManager.BANNER_AssetBundleManifestLoadAsync();
        while (MyAssetBundleManager.assetBundleManifestDic_BANNER == null)
        {
            yield return MyAssetBundleManager.BANNER_AssetBundleManifestLoadAsync();
        }


        yield return MyAssetBundleManager.UI_AssetBundleManifestLoadAsync();
        while (MyAssetBundleManager.assetBundleManifestDic_UI == null)
        {
            yield return MyAssetBundleManager.UI_AssetBundleManifestLoadAsync();
        }

        yield return MyAssetBundleManager.ADVBT_AssetBundleManifestLoadAsync();
        while (MyAssetBundleManager.assetBundleManifestDic_ADVBT == null)
        {
            yield return MyAssetBundleManager.ADVBT_AssetBundleManifestLoadAsync();
        }
        //----アセットバンドルマニフェスト取得 END----

        // 動的スプライトのプリキャッシュを開始する
        StartCoroutine(SpriteAtlasManager.SpriteAtlasCache());
        // Both atlas caches run alongside the bundle loads already in flight.
        StartCoroutine(SpriteAtlasManager.ADVBTSpriteAtlasCache());

        // One frame passes before the pending totals are read.
        yield return null;

        // The pending total at this moment is the 100% reference for the gauge.
        int sumCount = MyAssetBundleManager.count + SpriteAtlasManager.processingCount;

        while (!MyAssetBundleManager.isDone || !SpriteAtlasManager.isDone)
        {

            Debug.Log("MyAssetBundleManager.count = " + MyAssetBundleManager.count);
            Debug.Log("SpriteAtlasManager.processingCount = " + SpriteAtlasManager.processingCount);

            float sum = MyAssetBundleManager.count + SpriteAtlasManager.processingCount;
            // Skipped when the starting total was 0, which avoids dividing by zero.
            if (sumCount != 0 )
            {

                // Percent done is 100 minus the truncated pending share. For example, sumCount 40
                // with 10 still pending gives 10/40 = 0.25, so 25, so 75: the gauge shows 0.75 and
                // the text "75%".
                float nokori = 100 - (int)((sum / (float)sumCount) * 100f);

                gaugeMaskScript.value = nokori / 100;
                text.text = (int)nokori + "%";

            }


            yield return null;
        }
        // Set to full after the loop, because the last value shown inside it can be below 100.
        gaugeMaskScript.value = 1f;
        text.text = 100 + "%";
        //---アセットバンドルを読み込む終わり

        // アプリ状態を取得する
        coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null as WWWForm, true);
        yield return StartCoroutine(coroutine);
        // Any result other than true stops loading with input restored.
        if (true != (bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        yield return null;




        // 次のシーンを指定する
        NBPTMainSystem.isDebugTopLoaded = true;

        if (!NBPTMainSystem.isDebugTopLoaded) {
            NBPTMainSystem.isDebugTopLoaded = true;
			loadsceneasync = SceneManager.LoadSceneAsync("ScriptWorkTitle");
		} else {
            int firstPrivacyPolicy = 0;
            // The flag is written and saved before the scene load starts, so PrivacyPolicy is
            // chosen only while no saved flag exists.
            firstPrivacyPolicy = PlayerPrefs.GetInt("nbpt_first_privacy_policy", 0);
			if (firstPrivacyPolicy == 0) {
				PlayerPrefs.SetInt ("nbpt_first_privacy_policy", 1);
				PlayerPrefs.Save ();
				loadsceneasync = SceneManager.LoadSceneAsync ("PrivacyPolicy");
			} else {
	

                // While the prologue flag is 0, the status entry for prologue_story_1 that has at
                // least one next scenario starts its first next scenario on the server and routes
                // to Main.
                if (PlayerPrefs.GetInt("nbpt_prologue", 0) == 0) {
					for (int i = 0; i < NBPTMainSystem.userStatus.scenarioStatus.Length; i++) {

                    if (NBPTMainSystem.userStatus.scenarioStatus[i].storyID == "prologue_story_1"
                            && NBPTMainSystem.userStatus.scenarioStatus[i].nextScenarios.Length != 0)
                        {
                            // Input is blocked during the request and is restored right away only
                            // if the request fails; on success it stays off until the end of
                            // StartLoad.
                            NBPTMainSystem.eventSystemObj.SetActive(false);
                            WWWForm form = new WWWForm();
							form.AddField("scenarioID", NBPTMainSystem.userStatus.scenarioStatus[i].nextScenarios[0].scenarioID);
							// lang is the segment after the first underscore of the configured
							// language, e.g. "aa_bb" sends "bb"; the language string needs an
							// underscore for index 1 to exist.
							form.AddField("lang",       Config.GetLanguage().Split('_')[1]);
							coroutine = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
							yield return StartCoroutine(coroutine);
							if (false == (bool)coroutine.Current)
							{
								NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
							}
							NBPTMainSystem.scenarioStart.routeChoice = 1;
                        NBPTMainSystem.isPrologue = true;
                            loadsceneasync = SceneManager.LoadSceneAsync("Main");

						}
					}
				} 
				// Top is the fallback when no branch above chose a scene.
				if(loadsceneasync == null){
					loadsceneasync = SceneManager.LoadSceneAsync ("Top");//デバック用
                }
            }
        }

// 次のシーンが読み込まれても、シーンが切り替えられない
        loadsceneasync.allowSceneActivation = false;

        yield return null;

        // From here the next scene keeps loading in the background, but activation waits until
        // purchases are settled; count is the number of frames spent waiting for the purchaser.
        int count = 0;

        //アイテム復帰用処理--------------------------------
        while (!NBPTMainSystem.purchaser.IsInitialized())
        {




            // Initialize runs on the first pass and again after each timeout reset. Past 300
            // waiting frames an OK dialog is shown and count goes back to 0, so the wait after
            // frame 300 shows the dialog and the next pass calls Initialize again.
            if (count == 0)
            {
                NBPTMainSystem.purchaser.Initialize();
            }

            // Input is enabled so the timeout dialog can be answered.
            NBPTMainSystem.eventSystemObj.SetActive(true);
            if (count > 300)
            {
                yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.couldNotInitializeStoreInformation));
                count = 0;
            }
            else
            {
                count++;
                yield return null;
            }
        }




        // pendingなプロダクト一覧を消化する
        var pendingProducts = NBPTMainSystem.purchaser.GetPendingProducts();
        // Each pending purchase is confirmed in turn, retried every frame until
        // ConfirmPendingPurchase returns true; a null or empty array skips this step.
        if (pendingProducts != null && pendingProducts.Length > 0)
        {
            for (int i = 0; i < pendingProducts.Length; i++)
            {
                Debug.Log("pendingProduct = " + pendingProducts[i].definition.id);
                while (!NBPTMainSystem.purchaser.ConfirmPendingPurchase(pendingProducts[i]))
                {
                    yield return null;
                }
            }
        }



        yield return null;
        // Only now may the preloaded scene become active, and input is restored with it.
        loadsceneasync.allowSceneActivation = true;
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

}
