/*
 * Builds the point-exchange list for the character chosen by a TabManager tab and lets the player
 * trade points for the item at the scroll position. Each shop item tied to that character becomes
 * an entry in itemDataList and a thumbnail in content, between a header and a footer. Both follow
 * the same order, so the scroll index from thumnailMyScroll is used directly as an index into
 * itemDataList. Update watches the tab and the scroll index, rebuilding the list or refreshing the
 * point texts and buttons when either changes. A trade posts to shopitem/buy and then shows a
 * popup that can start a side story through user/sidestory/start.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class TradeManager : MonoBehaviour
{

    public ChangeSceneAsync changeSceneAsync;
    public Button tradeButton;
    public Button checkButton;
    public Text needPointText;
    public Text currentText;
    public Text limitText;
    public GameObject thumnailObject;
    public GameObject headerFooterObject;
    public MyScroll thumnailMyScroll;
    public ScrollRect scrollRect;
    public GameObject content;
    public TabManager tabManager;
    public int tabNo;
    /// <summary>
    /// Last scroll index seen by Update. It is reset to 0 on each rebuild, so texts and buttons
    /// refresh only when the index moves.
    /// </summary>
    private int prevMyScrollNum;
    /// <summary>
    /// Items for the current tab in thumbnail order, so entry i matches scroll position i.
    /// </summary>
    private List<NBPTMainSystem.ShopItemData> itemDataList = new List<NBPTMainSystem.ShopItemData>();
    public GameObject POPUPObject;
    public GachaItemScript gachaItemScript;
    public Text commingSoonText;

    // Use this for initialization
    void Start()
    {
        tabNo = tabManager.tabNo;
        InitTradeItemList();
    }

    // Update is called once per frame
    void Update()
    {
        // Switching tabs rebuilds the whole list for the new character.
        if (tabNo != tabManager.tabNo)
        {
            tabNo = tabManager.tabNo;
            InitTradeItemList();
        }

        if (prevMyScrollNum != thumnailMyScroll.GetNum())
        {
            prevMyScrollNum = thumnailMyScroll.GetNum();

            Debug.Log("prevMyScrollNum : " + prevMyScrollNum);

            SetScoreText(prevMyScrollNum);
            ButtonUpdate();
        }
    }

    private void InitTradeItemList()
    {

        // Input is blocked through the shared event-system object while old thumbnails are
        // destroyed and new ones created. It is unblocked at the end.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        itemDataList.Clear();

        List<GameObject> allchildren = GetAllChildren.GetAll(content);
        foreach (GameObject game in allchildren)
        {
            Destroy(game);
        }

        // スクロールパーツ生成
        GameObject thumnailObj = null;

        // ヘッダー作成
        thumnailObj = null;
        thumnailObj = Instantiate(headerFooterObject, new Vector3(0, 0, 0), transform.rotation);
        thumnailObj.transform.SetParent(content.transform, false);
        thumnailObj.name = "header";
        thumnailObj.SetActive(true);

        // 各サムネイル作成
        for (int i = 0; i < (NBPTMainSystem.shopItemGet.shopitems.Length); i++)
        {
            NBPTMainSystem.ShopItemData shopItemData = NBPTMainSystem.shopItemGet.shopitems[i];

            // Entries without a character list are skipped, so they never appear on any tab.
            if (shopItemData == null || shopItemData.characterIDs == null)
            {
                continue;
            }

            for (int ii = 0; ii < shopItemData.characterIDs.Length; ii++)
            {
                // キャラ判定
                if(shopItemData.characterIDs[ii] == NBPTMainSystem.characterGet.characters[tabManager.tabNo + 1].characterID)
                {
                    // データ格納
                    itemDataList.Add(shopItemData);

                    // スクロールパーツ生成
                    thumnailObj = null;
                    thumnailObj = Instantiate(thumnailObject, new Vector3(0, 0, 0), transform.rotation);
                    thumnailObj.transform.SetParent(content.transform, false);
                    thumnailObj.SetActive(true);
                    ThumnailScript tn = thumnailObj.GetComponent<ThumnailScript>();
                    // imagePath holds ';'-separated paths. The thumbnail uses the first path's
                    // file name without extension, so "a/b.png;c/d.png" gives "b". The trade popup
                    // uses the second path.
                    tn.SetThumnailImage(Path.GetFileNameWithoutExtension(shopItemData.imagePath.Split(';')[0]));
                }
            }
        }

        // フッター作成
        thumnailObj = null;
        thumnailObj = Instantiate(headerFooterObject, new Vector3(0, 0, 0), transform.rotation);
        thumnailObj.transform.SetParent(content.transform, false);
        thumnailObj.name = "footer";
        thumnailObj.SetActive(true);

        // Shows the first item's amounts, matching the scroll reset below.
        SetScoreText(0);

        // With no items, a notice is shown in place of the list. chara_05 gets a different fixed
        // message from the other characters.
        if (itemDataList.Count == 0)
        {
            commingSoonText.gameObject.SetActive(true);
            if (NBPTMainSystem.characterGet.characters[tabManager.tabNo + 1].characterID == "chara_05")
            {
                commingSoonText.text = "事前登録特典としてプレゼント済です";
            }
            else
            {
                commingSoonText.text = "配信開始までお待ちください";
            }
        }
        else
        {
            commingSoonText.gameObject.SetActive(false);
        }


        // 位置を初期化しておく
        thumnailMyScroll.SetNum(0);

        prevMyScrollNum = 0;
        // The maximum index is Count - 1, which is -1 when the list is empty.
        thumnailMyScroll.SetMax(itemDataList.Count - 1);

        ButtonUpdate();
        NBPTMainSystem.eventSystemObj.SetActive(true);

    }

    /// <summary>
    /// no is an index into itemDataList. A null price or point total shows as 0 through
    /// GetValueOrDefault, and both amounts get the 個 suffix.
    /// </summary>
    public void SetScoreText(int no)
    {
        if (itemDataList.Count == 0)
        {
            needPointText.text = "0個";
            currentText.text = "0個";
            limitText.text = string.Empty;
        }
        else
        {
            needPointText.text = itemDataList[no].pointPrice.GetValueOrDefault().ToString() + "個";
            currentText.text = NBPTMainSystem.userStatus.point.GetValueOrDefault().ToString() + "個";
        }
    }

    public void ButtonUpdate()
    {
        // An empty list leaves a visible but disabled trade button and hides the check button.
        if (itemDataList.Count == 0)
        {
            checkButton.gameObject.SetActive(false);
            tradeButton.gameObject.SetActive(true);
            tradeButton.interactable = false;
        }
        else
        {

            checkButton.gameObject.SetActive(false);
            tradeButton.gameObject.SetActive(true);

            // 上限突破判定
            if (itemDataList[thumnailMyScroll.GetNum()].purchaseLimit != null && itemDataList[thumnailMyScroll.GetNum()].purchasedCount != null &&
                itemDataList[thumnailMyScroll.GetNum()].purchaseLimit <= itemDataList[thumnailMyScroll.GetNum()].purchasedCount)
            {
                checkButton.gameObject.SetActive(true);
                tradeButton.gameObject.SetActive(false);
                checkButton.interactable = true;
            }
            else
            {
                checkButton.gameObject.SetActive(false);
                tradeButton.gameObject.SetActive(true);
                tradeButton.interactable = true;
            }

            // Disables trading when the price is above the player's points, for example a price of
            // 300 against 200 points. If either value is null, the button stays enabled.
            if (itemDataList[thumnailMyScroll.GetNum()].pointPrice != null && NBPTMainSystem.userStatus.point != null &&
                itemDataList[thumnailMyScroll.GetNum()].pointPrice > NBPTMainSystem.userStatus.point)
            {
                tradeButton.interactable = false;
            }
            else
            {
                tradeButton.interactable = true;
            }
        }
    }

    public void TradeItem()
    {
        StartCoroutine(TradeItemCoroutine());

    }

    /// <summary>
    /// Posts a one-unit point purchase for the item at the current scroll index. On failure, input
    /// is restored and nothing else changes.
    /// </summary>
    private IEnumerator TradeItemCoroutine()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator coroutine = null;

        {
            // フォームにデータを作成
            WWWForm form = new WWWForm(); // Post用のForm

            // shopItemIDを格納
            form.AddField("shopItemID", itemDataList[thumnailMyScroll.GetNum()].shopItemID);

            // 交換を格納
            form.AddField("purchaseType", "point");

            form.AddField("amount", 1);
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);

            // 認証サーバーに送信
            coroutine = MyWebRequest.Post("shopitem/buy", MyWebRequest.ErrorDialogType.YESNO, form);
            yield return StartCoroutine(coroutine);
            if ((bool)(coroutine.Current) == false)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }

        NBPTMainSystem.ShopItemData itemData = itemDataList[thumnailMyScroll.GetNum()];

        // シナリオボタンのみ変化させる
        for (int ii = 0; ii < itemData.items.Length; ii++)
        {
            if (itemData.items[ii].sideStoryID != null)
            {
                // サイドストーリーボタンイベント追加
                gachaItemScript.button.onClick.RemoveAllListeners();
                gachaItemScript.button.onClick.AddListener(() =>
                {
                    // The lambda reads itemData.items[ii] when clicked. The loop breaks right
                    // after, so ii still points at the reward with the side story.
                    StartCoroutine(SideStoryScenarioStart(itemData.items[ii].sideStoryID));
                });
                // アクティブにする
                gachaItemScript.button.gameObject.SetActive(true);
                break;
            }
            else
            {
                gachaItemScript.button.gameObject.SetActive(false);
            }
        }

        // Needs at least two ';'-separated parts in imagePath, because the second part names the
        // popup image.
        gachaItemScript.SetItemImage(Path.GetFileNameWithoutExtension(itemData.imagePath.Split(';')[1]));
        gachaItemScript.SetTitleText(itemData.shopItemName);
        gachaItemScript.SetSubText(itemData.shopItemDescription);

        POPUPObject.SetActive(true);
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    public void GoScenarioAlbum()
    {
        // Passes the tab pair 3 and the current character tab to ScenarioAlbunManager through its
        // static fields before the scene loads.
        ScenarioAlbunManager.retTab1No = 3;
        ScenarioAlbunManager.retTab2No = tabManager.tabNo;
        changeSceneAsync.LoadSceneAsync("ScenarioAlbum");
    }

    /// <summary>
    /// Asks the server to start the side story. On success, it marks side-story play, stores the
    /// same return tabs as GoScenarioAlbum, and sets ScenarioAlbum as ADVManager's return scene
    /// before loading Main. Input is re-enabled only on failure.
    /// </summary>
    private IEnumerator SideStoryScenarioStart(string sideStoryID)
    {
        IEnumerator coroutine = null;

        NBPTMainSystem.eventSystemObj.SetActive(false);

        // フォームにデータを作成
        WWWForm form = new WWWForm(); // Post用のForm

        // キャラクターのIDを格納
        form.AddField("sideStoryID", sideStoryID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);

        // 認証サーバーに送信
        coroutine = MyWebRequest.Post("user/sidestory/start", MyWebRequest.ErrorDialogType.YESNO, form);
        yield return StartCoroutine(coroutine);
        if ((bool)(coroutine.Current) == false)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        NBPTMainSystem.isSideStoryPlay = true;
        ScenarioAlbunManager.retTab1No = 3;
        ScenarioAlbunManager.retTab2No = tabManager.tabNo;
        ADVManager.returnScene = "ScenarioAlbum";
        changeSceneAsync.LoadSceneAsync("Main");
    }
}
