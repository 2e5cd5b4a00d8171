/*
 * Shows the result screen after a mini-game play or skip, and offers another play or an ad bonus.
 * Start picks the event or main-only layout, then reads the static flags of MiniGameManager:
 * isAdReward disables the ad buttons and isSkip hides play-more. Either flag also hides the tips
 * area, raises both layouts and swaps to the small popup. Start then fills the point and stamina
 * texts and stores the mission points in NBPTMainSystem. The ad bonus runs through the static
 * addBonusPointStart flag, which Update polls to start AddBonusPoint. That request sets isAdReward
 * and reloads this same scene, so Start redraws it with the ad buttons off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameResult : MonoBehaviour
{
    public GameObject textSpaceObject;
    public Text tipsText;
    public GameObject mainOnlyLayer;
    public GameObject mainAndEventLayer;
    public static bool showRewordedVideoStart = false;

    public GameObject POPUP_LL;
    public GameObject POPUP_S;
    public Text pointText;
    public Text staminaText;

    public Text event_pointText;
    public Text event_eventPointText;
    public Text event_staminaText;

    public Button playMoreButton;
    public Button adRewardButton;

    public Button event_PlayMoreButton;
    public Button event_GoEventButton;
    public Button event_AdRewardButton;

    public ShowRewardedVideoScript showRewordedVideoScript;
    public ChangeSceneAsync changeSceneAsync;

    // Use this for initialization
    void Start()
    {
        // The tips area starts visible; either flag below hides it again.
        textSpaceObject.SetActive(true);
        //レイアウトの切り替え
        if (NBPTMainSystem.GetJoiningEvent() != null) //イベント合流
        {
            mainOnlyLayer.SetActive(false);
            mainAndEventLayer.SetActive(true);
        }
        else
        {
            mainOnlyLayer.SetActive(true);
            mainAndEventLayer.SetActive(false);
        }
        //スキップ・広告報酬によって、ボタンの有効無効を切り替える
        if (MiniGameManager.isAdReward)
        {
            textSpaceObject.SetActive(false);
            adRewardButton.interactable = false;
            event_AdRewardButton.interactable = false;
            //高さ調整
            mainOnlyLayer.transform.SetLocalPositionY(240);
            mainAndEventLayer.transform.SetLocalPositionY(240);
            //主人公評価変更ポップアップ表示
            POPUP_LL.SetActive(false);
            POPUP_S.SetActive(true);
        }
        if (MiniGameManager.isSkip)
        {
            textSpaceObject.SetActive(false);
            playMoreButton.gameObject.SetActive(false);
            //高さ調整
            mainOnlyLayer.transform.SetLocalPositionY(240);
            mainAndEventLayer.transform.SetLocalPositionY(240);
            //主人公評価変更ポップアップ表示
            POPUP_LL.SetActive(false);
            POPUP_S.SetActive(true);
        }
        else
        {
            // Tips show only after a real play, and the text's height is set to its preferred
            // height so the whole tip fits.
            tipsText.text = NBPTMainSystem.miniGamePlay.tips;
            tipsText.rectTransform.sizeDelta = new Vector2(tipsText.rectTransform.sizeDelta.x, tipsText.preferredHeight);
        }

        //ミニゲームゲージが0以下(負になる場合があるため)の場合、遊ぶボタンを押せないようにする
        if (NBPTMainSystem.miniGameGauge <= 0)
        {
            playMoreButton.interactable = false;
            event_PlayMoreButton.interactable = false;
        }

        // Both layouts are filled, though only one of them is active.
        pointText.text = NBPTMainSystem.miniGamePlay.mainStoryMissionPoint.ToString();
        staminaText.text = NBPTMainSystem.miniGameGauge.ToString();
        event_pointText.text = NBPTMainSystem.miniGamePlay.mainStoryMissionPoint.ToString();
        event_staminaText.text = NBPTMainSystem.miniGameGauge.ToString();
        event_eventPointText.text = NBPTMainSystem.miniGamePlay.eventStoryMissionPoint.ToString();

        NBPTMainSystem.SetCurrentScenarioStatus_CurrentMissionPoint(NBPTMainSystem.miniGamePlay.mainStoryMissionPoint);

        // The event point is nullable and is stored only when the play returned one.
        if (NBPTMainSystem.miniGamePlay.eventStoryMissionPoint != null)
        {
            NBPTMainSystem.SetEventCurrentMissionPoint((int)NBPTMainSystem.miniGamePlay.eventStoryMissionPoint);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is cleared right after starting, so each raise starts the request once.
        if (addBonusPointStart)
        {
            StartCoroutine(AddBonusPoint());
            addBonusPointStart = false;
        }
    }

    /// <summary>
    /// Public and static, so it can be raised from outside this screen; only Update here reads and
    /// clears it.
    /// </summary>
    public static bool addBonusPointStart;

    /// <summary>
    /// 広告アイテム使用
    /// </summary>
    public void ShowAds()
    {
        if (showRewordedVideoScript != null)
        {
            // The static flag is raised before the video is requested; nothing happens when no
            // video script is assigned.
            showRewordedVideoStart = true;
            showRewordedVideoScript.ShowRewardedVideo(null);
        }
    }

    private IEnumerator AddBonusPoint()
    {
        IEnumerator coroutine = null;
        WWWForm form = new WWWForm();

        // Sent with a fixed skip count of 999 and the same language part that a skip sends.
        form.AddField("skipCount", 999);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);

        // Errors here use the OK/retry dialog, while play and skip use the yes/no dialog.
        coroutine = MyWebRequest.Post("user/minigame/play", MyWebRequest.ErrorDialogType.OK_RETRY, form);
        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current) { NBPTMainSystem.eventSystemObj.SetActive(true); yield break; }


        // Set before reloading, so the new Start disables the ad buttons and shows the small
        // popup.
        MiniGameManager.isAdReward = true;

        // Reloads this scene so that Start runs again with the new flag.
        UnityEngine.SceneManagement.SceneManager.LoadScene("MiniGameResult");
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    //ここからミニゲームを周回する際の処理

    public void PlayMore()
    {
        // スキップ中だったら押せない
        if(MiniGameManager.isSkip)
        {
            return;
        }

        StartCoroutine(PlayMoreCoroutine());
    }

    private IEnumerator PlayMoreCoroutine()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator coroutine = null;
        WWWForm form = new WWWForm();

        coroutine = MyWebRequest.Post("minigame/get", MyWebRequest.ErrorDialogType.YESNO, null);
        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current) { NBPTMainSystem.eventSystemObj.SetActive(true); yield break; }

        // Cleared only after the request succeeds, so the next result screen starts with the ad
        // buttons enabled.
        MiniGameManager.isAdReward = false;

        changeSceneAsync.LoadSceneAsync("MiniGameMain");
    }
}
