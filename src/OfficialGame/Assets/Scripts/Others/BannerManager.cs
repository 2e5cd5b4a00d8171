/*
 * Builds the home banners once in Awake from the enabled entries of bannerGet. Each banner's
 * category is the first non-empty segment of its scene path: event goes to the event list, trade
 * and gacha go to the normal list, and any other category is left out. Each non-empty list becomes
 * parallel arrays of sprites, loaded by image file name, and target scene names. These arrays are
 * passed to that list's ScrollSpriteChange before its object is shown, and an empty list hides its
 * object instead.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BannerManager : MonoBehaviour
{
    // イベントを開催してないときはfalseにしてオブジェクトをオフにする
    public GameObject eventBanner;
    public GameObject banner;

    // バナーアイコンを左右ループさせるスクリプト
    public ScrollSpriteChange scrollSpriteChange_Banner;
    public ScrollSpriteChange scrollSpriteChange_EventBanner;

    private List<NBPTMainSystem.BannerData> bannerDataList = new List<NBPTMainSystem.BannerData>();
    private List<NBPTMainSystem.BannerData> eventBannerDataList = new List<NBPTMainSystem.BannerData>();

    void Awake()
    {
        InitBanner();
    }

    void Start()
    {
        
    }
    
    void Update()
    {
        
    }

    void InitBanner()
    {
        // Clearing first keeps a repeat call from adding the same banners twice.
        bannerDataList.Clear();
        eventBannerDataList.Clear();

        // eventとgachaをリストに分ける
        for (int i = 0; i < NBPTMainSystem.bannerGet.banners.Length; ++i)
        {
            NBPTMainSystem.BannerData bannerData = NBPTMainSystem.bannerGet.banners[i];

            // 無効なら終了
            if (bannerData.enable == 0)
            {
                continue;
            }

            // category = trade or eventの文字列を切り取る
            string[] afterStr = bannerData.scene.Split('/');
            string category = string.Empty;
            if (afterStr[0] != string.Empty)
            {
                category = afterStr[0];
            }
            else
            {
                category = afterStr[1];
            }

            switch (category)
            {
                // eventBannerと判定
                case "event":
                    {
                        eventBannerDataList.Add(bannerData);
                    }
                    break;

                // bannerと判定
                case "trade":
                    {
                        bannerDataList.Add(bannerData);
                    }
                    break;

                // gacha画面も対応（Trade画面で合流するので同じ処理でいい）
                case "gacha":
                    {
                        bannerDataList.Add(bannerData);
                    }
                    break;
            }
        }

        // 通常のバナー設定
        Sprite[] sprites = null;    // バナーに使うスプライト配列
        string[] sceneStrs = null;  // 遷移先のシーンの文字列配列
        if (bannerDataList.Count != 0)
        {
            sprites = new Sprite[bannerDataList.Count];
            sceneStrs = new string[bannerDataList.Count];

            for (int i = 0; i < bannerDataList.Count; ++i)
            {
                // Index i of sprites and sceneStrs belongs to the same banner, so the two arrays
                // stay in step.
                sprites[i] = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(bannerDataList[i].imagePath));

                // カテゴリを取得
                string[] afterStr = bannerDataList[i].scene.Split('/');
                // The category is extracted again the same way, since only the banner data was
                // kept in the list.
                string category = string.Empty;
                if (afterStr[0] != string.Empty)
                {
                    category = afterStr[0];
                }
                else
                {
                    category = afterStr[1];
                }

                Debug.Log("category = " + category);

                // Only trade and gacha banners reach this list, so every entry gets a scene name,
                // either Trade or Gacha.
                switch (category)
                {
                    // trade
                    case "trade":
                        sceneStrs[i] = "Trade";
                        break;

                    // gacha
                    case "gacha":
                        sceneStrs[i] = "Gacha";
                        break;
                }
            }

            scrollSpriteChange_Banner.SetSprites(sprites);
            scrollSpriteChange_Banner.SetChangeSceneList(sceneStrs);

            banner.SetActive(true);
        }
        else
        {
            banner.SetActive(false);
        }

        // イベントバナー設定
        if (eventBannerDataList.Count != 0)
        {
            // New arrays are allocated here, so the arrays already passed to the normal banner are
            // not overwritten.
            sprites = new Sprite[eventBannerDataList.Count];
            sceneStrs = new string[eventBannerDataList.Count];

            for (int i = 0; i < eventBannerDataList.Count; ++i)
            {
                sprites[i] = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(eventBannerDataList[i].imagePath));
                // Every event banner leads to the Event scene.
                sceneStrs[i] = "Event";
            }

            scrollSpriteChange_EventBanner.SetSprites(sprites);
            scrollSpriteChange_EventBanner.SetChangeSceneList(sceneStrs);

            eventBanner.SetActive(true);
        }
        else
        {
            eventBanner.SetActive(false);
        }
    }
}
