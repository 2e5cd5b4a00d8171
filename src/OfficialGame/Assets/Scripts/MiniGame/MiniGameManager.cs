/*
 * Runs the mini-game menu: it shows the current gauge each frame, enables the decide button once a
 * tab is chosen, and starts either a play or a skip. Both actions first check the gauge; at zero
 * or below they open the gem purchase popup when coin is zero or below, and the replenish popup
 * otherwise. A play posts minigame/get and loads MiniGameMain, while a skip posts
 * user/minigame/play, lowers the local gauge and loads MiniGameResult. The static flags isSkip and
 * isAdReward are reset in Awake and read by the result screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameManager : MonoBehaviour
{
    public GameObject POPUP_PurchaseGems;
    public GameObject POPUP_Replenish;
    public Text NowMiniGameGaugeText;
    public Text NeedMiniGameGaugeText;
    public GameObject POPUP_Skip;
    public ChangeSceneAsync changeSceneAsync;
    public static bool isAdReward;    // 広告でスキップ回数の増加を行ったらtrue

    public static bool isSkip = false;    // スキップしたらtrue

    public Button[] SkipTimesButtons;

    void Awake()
    {
        isSkip = false;
        isAdReward = false;
    }

    /// <summary>
    /// Set by ReplenishEnd and consumed by the next Update, which closes the replenish popup.
    /// </summary>
    private bool isReplenishEnd;

    public TabManager tabManager;
    public Button decideButton;
    void Start()
    {
        // No tab is chosen yet, so deciding stays off until Update sees a tabNo of 0 or more;
        // nothing in this class turns it off again.
        if(tabManager.tabNo < 0)
        {
            decideButton.interactable = false;
        }
        NeedMiniGameGaugeText.text = 1.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        NowMiniGameGaugeText.text = NBPTMainSystem.miniGameGauge.ToString();
        if (isReplenishEnd)
        {
            POPUP_Replenish.SetActive(false);
            isReplenishEnd = false;
        }

        if (tabManager.tabNo >= 0)
        {
            decideButton.interactable = true;
        }
    }

    public void MiniGameStart()
    {
        StartCoroutine(MiniGameStartCoroutine());
    }

    private IEnumerator MiniGameStartCoroutine()
    {
        if (NBPTMainSystem.MiniGameGaugeGet() <= 0)
        {
            if (NBPTMainSystem.userStatus.coin <= 0)
            {
                POPUP_PurchaseGems.SetActive(true);
            }
            else
            {
                ReplenishManager.type = ReplenishManager.Type.MiniGame;
                POPUP_Replenish.SetActive(true);
            }
            yield break;
        }

        // Input is blocked during the request and given back only on failure; on success the scene
        // change follows with input still off.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator coroutine = null;
        WWWForm form = new WWWForm();

        coroutine = MyWebRequest.Post("minigame/get", MyWebRequest.ErrorDialogType.YESNO, null);
        yield return StartCoroutine(coroutine);
        // coroutine.Current holds the last value the request yielded, read here as its success
        // flag.
        if (!(bool)coroutine.Current) { NBPTMainSystem.eventSystemObj.SetActive(true); yield break; }

        changeSceneAsync.LoadSceneAsync("MiniGameMain");
    }

    public void POPUPShowMiniGameSkip()
    {
        if (NBPTMainSystem.MiniGameGaugeGet() <= 0)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            if (NBPTMainSystem.userStatus.coin <= 0)
            {
                POPUP_PurchaseGems.SetActive(true);
            }
            else
            {
                ReplenishManager.type = ReplenishManager.Type.MiniGame;
                POPUP_Replenish.SetActive(true);
            }
            return;
        }

        // Button i costs i + 1 gauge, so with a gauge of 2 the first two buttons are usable and
        // the rest are not.
        for (int i = 0; i < SkipTimesButtons.Length; ++i)
        {
            if (NBPTMainSystem.MiniGameGaugeGet() < i + 1)
            {
                SkipTimesButtons[i].interactable = false;
            }
            else
            {
                SkipTimesButtons[i].interactable = true;
            }
        }

        POPUP_Skip.SetActive(true);
    }

    public void MiniGameSkip()
    {
        // Tab index 0 means a skip count of 1.
        StartCoroutine(MiniGameSkipCoroutine(tabManager.tabNo + 1));
    }

    private IEnumerator MiniGameSkipCoroutine(int num)
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);
        POPUP_Skip.SetActive(false);

        // スキップ処理
        IEnumerator coroutine = null;
        WWWForm form = new WWWForm();

        form.AddField("skipCount", num);
        // The language string is split on underscores and its second part is sent, so the string
        // must contain at least one underscore.
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);

        coroutine = MyWebRequest.Post("user/minigame/play", MyWebRequest.ErrorDialogType.YESNO, form);
        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current) { NBPTMainSystem.eventSystemObj.SetActive(true); yield break; }

        // The local gauge is lowered only after the server has accepted the skip.
        NBPTMainSystem.MiniGameGaugeDec(num);
        isSkip = true;
        POPUP_Skip.SetActive(false);
        changeSceneAsync.LoadSceneAsync("MiniGameResult");
    }

    /// <summary>
    /// The replenish popup is not closed here but in the next Update, through isReplenishEnd.
    /// </summary>
    public void ReplenishEnd()
    {
        isReplenishEnd = true;
    }
}
