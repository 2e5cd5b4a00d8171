/*
 * Runs the free-reward screen, where watching a rewarded video grants a coin fragment. Every frame
 * TimeCheck compares the cached recovery time with the clock. It switches between the watch button
 * with normal character art and a countdown with cool-time art, and shows only the selected
 * character's objects. Update consumes the static addFragmentStart flag and starts a server chain:
 * add a fixed present, use the present recorded in NBPTMainSystem.presentAdd, then refresh user
 * status. Afterwards it redraws the fragment display, renews the recovery time and opens a result
 * popup. Input is switched off through the shared event system object for the whole chain.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FragmentManager : MonoBehaviour
{

    public Button watchButton;
    public GameObject timeFrame;
    public Text timeFrameText;
    public GameObject[] FragmentObjects;
    public GameObject[] POPUPFragmentObjects;
    public GameObject popUpObject_SS;
    public GameObject popUpObject_L;
    public Text LeftText;
    public Text RightText;

    public ShowRewardedVideoScript showRewordedVideoScript;

    public GameObject charaLayerObj;
    public GameObject[] charaImageObj;
    public GameObject[] charaCommentObj;

    public GameObject CoolTimeLayerObj;
    public GameObject[] charaCoolTimeImageObj;
    public GameObject[] charaCommentCoolTimeObj;

    /// <summary>
    /// Polled by Update; it is cleared right after AddFragment starts, so each set launches one
    /// reward chain.
    /// </summary>
    public static bool addFragmentStart = false;
    public static int fragmentCount;

    private int prevFragmentCount = -1;
    /// <summary>
    /// Set to true just before the free video is requested; this class never resets it.
    /// </summary>
    public static bool showRewordedVideoStart = false;

    /// <summary>
    /// Cached copy of the free recovery time, read in Awake and re-read only after a reward chain
    /// succeeds.
    /// </summary>
    private DateTime recoveryTime;
    private bool isCool = false;

    void Awake()
    {
        // next time
        recoveryTime = NBPTMainSystem.GetWatchRecoveryTime_FREE();

        CheckFragment();
        // TimeCheck must run before PlayVoice, because PlayVoice picks its clip from the isCool
        // value that TimeCheck sets.
        TimeCheck();
        PlayVoice();
    }

    void Update()
    {
        if (addFragmentStart)
        {
            AddFragment();
            addFragmentStart = false;
        }

        TimeCheck();
    }

    private void TimeCheck()
    {
        var diff = recoveryTime - DateTime.Now;
        // now
        if (diff.TotalMinutes < 0)
        {
            isCool = false;
            watchButton.gameObject.SetActive(true);
            timeFrame.SetActive(false);

            charaLayerObj.SetActive(true);
            CoolTimeLayerObj.SetActive(false);

            for (int i = 0; i < charaImageObj.Length; i++)
            {
                // selectCharaNumber is 1-based, so character 2 shows the objects at index 1 and
                // hides all others. The four arrays are indexed in parallel and must be at least
                // as long as charaImageObj.
                if (i == NBPTMainSystem.selectCharaNumber - 1)
                {
                    charaImageObj[i].SetActive(true);
                    charaCommentObj[i].SetActive(true);

                    charaCoolTimeImageObj[i].SetActive(false);
                    charaCommentCoolTimeObj[i].SetActive(false);

                    continue;
                }
                else
                {
                    charaImageObj[i].SetActive(false);
                    charaCommentObj[i].SetActive(false);

                    charaCoolTimeImageObj[i].SetActive(false);
                    charaCommentCoolTimeObj[i].SetActive(false);

                }
            }
        }
        else
        {
            // Still cooling down; PlayVoice reads this to choose the cool-time voice.
            isCool = true;

            // not next time
            charaLayerObj.SetActive(false);
            CoolTimeLayerObj.SetActive(true);

            for (int i = 0; i < charaImageObj.Length; i++)
            {
                if (i == NBPTMainSystem.selectCharaNumber - 1)
                {
                    charaCoolTimeImageObj[i].SetActive(true);
                    charaCommentCoolTimeObj[i].SetActive(true);

                    charaImageObj[i].SetActive(false);
                    charaCommentObj[i].SetActive(false);

                    continue;
                }
                else
                {
                    charaCoolTimeImageObj[i].SetActive(false);
                    charaCommentCoolTimeObj[i].SetActive(false);

                    charaImageObj[i].SetActive(false);
                    charaCommentObj[i].SetActive(false);

                }
            }
            watchButton.gameObject.SetActive(false);
            timeFrame.SetActive(true);

            // Only the Hours and Minutes components are shown. A wait of 2 h 5 min 40 s reads "02
            // 時間 05 分".
            timeFrameText.text = diff.Hours.ToString("00") + " 時間 " + diff.Minutes.ToString("00") + " 分";
        }
    }

    public void ShowAds()
    {
        if (showRewordedVideoScript != null)
        {
            showRewordedVideoStart = true;
            // "FREE" selects which reward the video script grants; nothing happens if no video
            // script is assigned.
            showRewordedVideoScript.ShowRewardedVideo("FREE");
        }
    }

    public void AddFragment()
    {
        StartCoroutine(AddFragmentCoroutine());
    }

    public IEnumerator AddFragmentCoroutine()
    {
        IEnumerator coroutine;

        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm form = new WWWForm();
        // The fixed present ID that the free video grants.
        form.AddField("presentID", "free_reward_item001");
        // Sends the part of the language string after its first underscore, so the string must
        // contain one.
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        coroutine = MyWebRequest.Post(
            "user/present/add",
            MyWebRequest.ErrorDialogType.OK_RETRY,
            form,
            true,
            null,
            null);

        yield return StartCoroutine(coroutine);
        // A failed add request restores input and stops; the later steps never run.
        if (!(bool)coroutine.Current)
        {

            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // Started without waiting; input stays disabled until AddFragmentCoroutine2 finishes or
        // fails.
        StartCoroutine(AddFragmentCoroutine2());
    }
    private IEnumerator AddFragmentCoroutine2()
    {
        IEnumerator coroutine;
        WWWForm form = new WWWForm();
        // Uses the presentID held in NBPTMainSystem.presentAdd, read only after the add request
        // has succeeded.
        form.AddField("presentID", NBPTMainSystem.presentAdd.presentID);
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

        // The status is refreshed before CheckFragment and the popup, so coinFragments and coin
        // reflect the reward.
        coroutine = MyWebRequest.Post(
            "user/status",
            MyWebRequest.ErrorDialogType.OK_RETRY,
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

        CheckFragment();

        // watchRecoveryTime  
        NBPTMainSystem.UpdateWatchRecoveryTime_FREE();
        recoveryTime = NBPTMainSystem.GetWatchRecoveryTime_FREE();

        // Zero fragments after a reward means the fragments became a coin. The large popup shows
        // the coin count before and after, e.g. coin 5 is shown as 4 → 5.
        if (NBPTMainSystem.userStatus.coinFragments == 0)
        {
            LeftText.text = (NBPTMainSystem.userStatus.coin.Value - 1).ToString();
            RightText.text = NBPTMainSystem.userStatus.coin.Value.ToString();
            popUpObject_L.SetActive(true);
        }
        else
        {
            popUpObject_SS.SetActive(true);
        }

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    public void CheckFragment()
    {
        // Only the object whose index equals coinFragments is shown in both arrays; a count at or
        // beyond the array length shows none.
        for (int i = 0; i < FragmentObjects.Length; i++)
        {
            if (i == NBPTMainSystem.userStatus.coinFragments)
            {
                FragmentObjects[i].SetActive(true);
                POPUPFragmentObjects[i].SetActive(true);
            }
            else
            {
                FragmentObjects[i].SetActive(false);
                POPUPFragmentObjects[i].SetActive(false);
            }
        }
    }

    public void PlayVoice()
    {
        int idx = 0;
        if (isCool)
        {
            idx = 1;
        }

        // cmVoiceArray is indexed by 0-based character, then 0 for the normal voice or 1 for the
        // cool-time voice.
        AudioManager.Instance.PlayVoiceStart(
            NBPTMainSystem.cmVoiceArray[NBPTMainSystem.selectCharaNumber - 1][idx],
            "",
            0
            );
    }

}
