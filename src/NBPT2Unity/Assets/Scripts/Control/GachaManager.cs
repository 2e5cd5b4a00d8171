/*
 * Runs the gacha screen for one character. SetGachaList filters the server gacha list by character
 * ID into gachaDataList and builds one thumbnail per match between header and footer objects.
 * Because the order matches, the thumbnail scroll index n refers to gachaDataList[n]. Update polls
 * that index and refreshes the owned/total counts and draw-button costs when it changes. A draw
 * checks coins, plays the gacha, refreshes the gacha list, uses each won present, rebuilds
 * gachaDataList in the same order and opens the draw result popup. ShowItemList fetches the
 * selected gacha's detail before opening the item list popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GachaManager : MonoBehaviour
{
    public Button oneDrawButton;
    public Text oneDrawButtonText;
    public Button allDrawButton;
    public Text allDrawButtonText;
    public Text scoreLeftText;
    public Text scoreRightText;
    public GameObject GachaThumnailObject;
    public GameObject GachaHeaderFooterObject;
    public MyScroll gachaThumnailMyScroll;
    public ScrollRect gachaScrollRect;
    public GameObject gachaContent;
    public GameObject ItemListPOPUP;
    public GameObject DrawItemListPOPUP;
    public TabManager tabManager;
    public GameObject purchaseGemsPOP;
    public Text commingSoonText;

    /// <summary>
    /// Last scroll index seen by Update; the draw request uses it as the selected gacha.
    /// </summary>
    private int prevMyScrollNum;

    /// <summary>
    /// Gachas for the current character, kept in the same order as the thumbnails.
    /// </summary>
    private List<NBPTMainSystem.GachaData> gachaDataList = new List<NBPTMainSystem.GachaData>();

    void Awake()
    {
        // Starts with character index 1, which matches tab 0 under the draw's tabNo + 1 mapping.
        SetGachaList(1);
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Labels are refreshed only when the scroll index changes, not every frame.
        if (prevMyScrollNum != gachaThumnailMyScroll.GetNum())
        {
            prevMyScrollNum = gachaThumnailMyScroll.GetNum();
            Debug.Log("prevMyScrollNum : " + prevMyScrollNum);
            SetScoreText(prevMyScrollNum);
            SetDrawButton(prevMyScrollNum);
        }
    }

    public void SetGachaList(int charaNo)
    {
        gachaDataList.Clear();

        // destroy child object
        List<GameObject> allChildren = GetAllChildren.GetAll(gachaContent);
        {
            foreach (GameObject child in allChildren)
            {
                Destroy(child);
            }
        }

        GameObject obj = null;

        // Copies of the same prefab before and after the thumbnails frame the row.
        obj = Instantiate(GachaHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation);
        obj.transform.SetParent(gachaContent.transform, false);
        obj.name = "header";
        obj.SetActive(true);

        for (int i = 0; i < NBPTMainSystem.gachaGet.gachas.Length; i++)
        {
            bool hit = false;
            for (int j = 0; j < NBPTMainSystem.gachaGet.gachas[i].characterIDs.Length; j++)
            {
                // The break adds a gacha once even if the character's ID appears more than once in
                // its list.
                if (NBPTMainSystem.gachaGet.gachas[i].characterIDs[j] == NBPTMainSystem.characterGet.characters[charaNo].characterID)
                {
                    gachaDataList.Add(NBPTMainSystem.gachaGet.gachas[i]);
                    hit = true;
                    break;
                }
            }

            if (!hit)
            {
                continue;
            }

            obj = null;
            obj = Instantiate(GachaThumnailObject, new Vector3(0, 0, 0), transform.rotation);
            obj.transform.SetParent(gachaContent.transform, false);
            obj.SetActive(true);

            ThumnailScript script = obj.GetComponent<ThumnailScript>();
            script.SetThumnailImage(Path.GetFileNameWithoutExtension(NBPTMainSystem.gachaGet.gachas[i].imagePath));
        }

        obj = null;
        obj = Instantiate(GachaHeaderFooterObject, new Vector3(0, 0, 0), transform.rotation);
        obj.transform.SetParent(gachaContent.transform, false);
        obj.name = "footer";
        obj.SetActive(true);

        // Labels, scroll index and scroll position are reset to the first gacha after each
        // rebuild.
        SetScoreText(0);
        SetDrawButton(0);

        if (gachaDataList.Count == 0)
        {
            commingSoonText.gameObject.SetActive(true);
            // No gacha matches this character, so a waiting message is shown and both draw buttons
            // are disabled.
            commingSoonText.text = "配信開始までお待ちください";
        }
        else 
        {
            commingSoonText.gameObject.SetActive(false);
        }

        gachaThumnailMyScroll.SetNum(0);
        prevMyScrollNum = 0;
        // With no gachas the maximum becomes -1.
        gachaThumnailMyScroll.SetMax(gachaDataList.Count - 1);

        gachaContent.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        gachaScrollRect.horizontalNormalizedPosition = 0;
    }

    public void SetScoreText(int no)
    {
        // Guards an empty list; otherwise no must be a valid index into gachaDataList.
        if (gachaDataList.Count == 0)
        {
            scoreLeftText.text = "0";
            scoreRightText.text = "0";
        }
        else
        {
            scoreLeftText.text = gachaDataList[no].haveItemCount.Value.ToString();
            scoreRightText.text = gachaDataList[no].itemCount.Value.ToString();
        }
    }

    public void SetDrawButton(int no)
    {
        if (gachaDataList.Count == 0)
        {
            oneDrawButtonText.text = "0" + "個";
            allDrawButtonText.text = "0" + "個";

            oneDrawButton.interactable = false;
            allDrawButton.interactable = false;
        }
        else if (gachaDataList[no].haveItemCount.Value == gachaDataList[no].itemCount.Value)
        {
            oneDrawButtonText.text = "0" + "個";
            allDrawButtonText.text = "0" + "個";

            oneDrawButton.interactable = false;
            allDrawButton.interactable = false;
        }
        else
        {
            oneDrawButtonText.text = gachaDataList[no].usePaidPoint.Value.ToString() + "個";
            // The "all" cost covers every unowned item. With 10 items, 3 owned and 50 per draw, it
            // shows 350個.
            allDrawButtonText.text = ((gachaDataList[no].itemCount.Value - gachaDataList[no].haveItemCount.Value) * gachaDataList[no].usePaidPoint.Value).ToString() + "個";

            oneDrawButton.interactable = true;
            allDrawButton.interactable = true;
        }
    }

    public void ShowItemList()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);
        StartCoroutine(ShowItemListCoroutine());
    }

    private IEnumerator ShowItemListCoroutine()
    {
        IEnumerator coroutine;

        NBPTMainSystem.eventSystemObj.SetActive(false);
        WWWForm form = new WWWForm();
        // Reads the live scroll index, while the draw uses prevMyScrollNum; they agree once Update
        // has seen the current index.
        form.AddField("gachaID", gachaDataList[gachaThumnailMyScroll.GetNum()].gachaID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        coroutine = MyWebRequest.Post(
            "user/gacha/detail",
            MyWebRequest.ErrorDialogType.YESNO,
            form,
            true,
            null,
            null);

        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current)
        {

            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        yield return null;
        ItemListPOPUP.SetActive(true);

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    public void GachaOneDraw()
    {
        StartCoroutine(GachaDrawCoroutine(false));
    }

    public void GachaAllDraw()
    {
        StartCoroutine(GachaDrawCoroutine(true));
    }

    private IEnumerator GachaDrawCoroutine(bool all = false)
    {
        IEnumerator coroutine;

        if (all)
        {
            // Same cost as the all-draw label. If it exceeds the coins, the purchase popup opens
            // and no request is sent.
            if ((gachaDataList[gachaThumnailMyScroll.GetNum()].itemCount.Value - gachaDataList[gachaThumnailMyScroll.GetNum()].haveItemCount.Value) * gachaDataList[gachaThumnailMyScroll.GetNum()].usePaidPoint.Value > NBPTMainSystem.userStatus.coin)
            {
                // Marks the purchase as started from the gacha screen before the popup opens.
                PurchaseManager.type = PurchaseManager.Type.Gacha;
                purchaseGemsPOP.SetActive(true);
                yield break;
            }
        }
        else
        {
            if (gachaDataList[gachaThumnailMyScroll.GetNum()].usePaidPoint.Value > NBPTMainSystem.userStatus.coin)
            {
                PurchaseManager.type = PurchaseManager.Type.Gacha;
                purchaseGemsPOP.SetActive(true);
                yield break;
            }
        }

        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm form = new WWWForm();
        form = new WWWForm();
        form.AddField("gachaID", gachaDataList[prevMyScrollNum].gachaID);
        Debug.Log("gachaID : " + gachaDataList[prevMyScrollNum].gachaID);
        if (all)
        {
            form.AddField("all", "true");
        }
        else
        {
            form.AddField("all", "false");
        }
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        coroutine = MyWebRequest.Post(
            "user/gacha/play",
            MyWebRequest.ErrorDialogType.YESNO,
            form,
            true,
            null,
            null);

        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current)
        {

            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // Fetches the gacha list again so the owned counts include the items just drawn.
        coroutine = MyWebRequest.Post(
            "user/gacha/get",
            MyWebRequest.ErrorDialogType.YESNO,
            null,
            true,
            null,
            null);

        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current)
        {

            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // Each won present is used in turn. A failure stops the loop, and any remaining presents
        // are left unused.
        for (int i = 0; i < NBPTMainSystem.gachaPlay.present.Length; i++)
        {
            NBPTMainSystem.GachaPresent subItem = NBPTMainSystem.gachaPlay.present[i];

            form = new WWWForm();
            form.AddField("presentID", subItem.presentID.ToString());
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            coroutine = MyWebRequest.Post(
                "user/present/use",
                MyWebRequest.ErrorDialogType.OK_RETRY,
                form,
                true,
                null,
                null);

            yield return StartCoroutine(coroutine);
            if (!(bool)coroutine.Current)
            {

                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }

        // Rebuilds the list with the same filter but keeps the existing thumbnails, so
        // prevMyScrollNum still points at the same gacha.
        int charaNo = tabManager.tabNo + 1;
        gachaDataList.Clear();
        for (int i = 0; i < NBPTMainSystem.gachaGet.gachas.Length; i++)
        {
            for (int j = 0; j < NBPTMainSystem.gachaGet.gachas[i].characterIDs.Length; j++)
            {
                if (NBPTMainSystem.gachaGet.gachas[i].characterIDs[j] == NBPTMainSystem.characterGet.characters[charaNo].characterID)
                {
                    gachaDataList.Add(NBPTMainSystem.gachaGet.gachas[i]);
                    break;
                }
            }
        }
        SetScoreText(prevMyScrollNum);
        SetDrawButton(prevMyScrollNum);

        yield return null;

        NBPTMainSystem.eventSystemObj.SetActive(true);
        // The popup's OnEnable rebuilds its rows from the gachaPlay data filled by the play
        // request.
        DrawItemListPOPUP.SetActive(true);
    }
    public void GachaInfo()
    {
        string title = "ガチャについて";
        string message = "テーマに沿ったショートストーリーをお楽しみいただけます。";
        message += "\n";
        message += "ダイヤを使って回すことができ、当選するストーリーはランダム、重複はありません。";
        message += "\n";
        message += "獲得したストーリーはストーリーアルバムに保存され、いつでも読み返すことができます。";
        // Shows a fixed explanation in a small dialog with only a close button.
        StartCoroutine(FileManager.myDialog.ShowDialogCLOSE(message, title, MyDialog.POPSIZE.SS));
    }
}
