/*
 * Runs the choice buttons and the message backlog of the scenario player, and also plays the movie
 * scene and the timed text waits. SetSelectButton builds one prefab whose buttons call
 * PushSelectButton. That coroutine applies the trust bonus, marks the choice as read, writes the
 * choice into the backlog and then destroys the prefab. The backlog is kept as sixteen parallel
 * lists that share one index, so every add and every remove must touch all of them. BackLogUpDate
 * shows three entries from those lists at the slider position, and LoadBackScene restores state
 * from a chosen entry, trims the lists and restarts script reading through LoadScene.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using LitJson;
using System;

public partial class ADVManager : MonoBehaviour
{
    //Coroutineなどのメソッド//

    //動画再生中は他のインプットを受け付けない
    private IEnumerator PlayMovie()
    {
        // If the Movie scene is already loaded, nothing is played and the coroutine ends at once.
        if (!SceneManager.GetSceneByName("Movie").isLoaded)
        {
            // The scene is loaded additively so the scenario scene and its state stay alive under
            // the movie.
            yield return SceneManager.LoadSceneAsync("Movie", LoadSceneMode.Additive);
            // Waits one extra frame after loading before the movie object is looked up by its
            // path.
            yield return null;
            Movie movie = GameObject.Find("Movie/RawImage").GetComponent<Movie>();
            // Polls once per frame until playback stops. The enter key breaks out early, which
            // lets the player skip the movie.
            while (movie.MovieisPlaying())
            {
                if (enterkey)
                {
                    break;
                }
                yield return null;
            }
            yield return SceneManager.UnloadScene("Movie");
            yield return null;
        }
    }

    /// <summary>
    /// テキスト送り瞬間経過時間の待機
    /// </summary>
    /// <param name="time">待機秒格納変数</param>
    /// <returns></returns>
    private IEnumerator Wait(int time)
    {
        // Counts down in milliseconds, using the target frame rate as the frame length rather than
        // measured time. Example: time 500 at 60 fps subtracts (int)16.67 = 16 per frame, leaving
        // 4 after 31 frames, so the 32nd pass reaches -12 and ends the wait.
        while (time > 0)
        {
            //クリック処理(ミリ秒単位)
            if (enterkey || skip || _config)
            {
                // A click, skip mode or the config screen ends the wait at once.
                yield break;
            }
            time -= (int)(1000f / Application.targetFrameRate);
            if (time <= 0)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// 選択肢ボタン配置をセットする
    /// </summary>
    private void SetSelectButton()
    {
        //選択肢を表示したらメッセージを非表示にする
        messagescript.MessageHide();

        //スクリプトデータに書かれた選択肢のボタン数を取得
        int count = 0;
        // The prefab index is the choice count minus two, so two choices use _selectprefab[0] and
        // three use _selectprefab[1]. An empty list also uses index 0.
        if (seltextList.Count > 0)
        {
            count = seltextList.Count - 2;
        }

        //ボタンのプレハブを生成して親ノードをキャンバスにセットする
        GameObject SelectObj = Instantiate(_selectprefab[count], new Vector3(0, 0, 0), transform.rotation);
        // Passing false keeps the prefab's local layout instead of its world position.
        SelectObj.transform.SetParent(_selectobj.transform, false);
        // Later code finds and destroys this object by the name "Select" + (seltextList.Count -
        // 2), so that name and the list must not change while the buttons are on screen.
        SelectObj.name = "Select" + count;
        SelectObj.transform.localScale = new Vector3(1, 1, 1);

        //選択肢の個数分ボタンを作る
        for (int i = 0; i < seltextList.Count; i++)
        {
            //個別のボタンのコンポーネントを取得
            GameObject button = SelectObj.transform.Find("SelectButton" + i).gameObject;

            //中のテキストや飛ぶジャンプラベル名の配列に値を入れる
            button.transform.Find("Text").GetComponent<Text>().text = seltextList[i];

            string scenario_ = Path.GetFileNameWithoutExtension(scenario);
            // The read key is the scenario's ID, looked up by file name without extension, plus
            // "_" and the jump label. Example: with ID "12" and target "A", the key is "12_A".
            string label = ScenarioID[scenario_] + "_" + seltargetList[i];
            int flag;
            // A key that is not found leaves flag at 0, so an unseen choice counts as unread.
            AlreadyRead_Select.TryGetValue(label, out flag);
            if (flag != 1)
            {
                Color newColor;
                string html = "#ffffff";
                if (ColorUtility.TryParseHtmlString(html, out newColor))
                {
                    button.transform.Find("Text").GetComponent<Text>().color = newColor;
                }
                else
                {
                    button.transform.Find("Text").GetComponent<Text>().color = Color.white;
                }
            }
            else
            {
                Color newColor;
                string html = "#ffffff";
                if (ColorUtility.TryParseHtmlString(html, out newColor))
                {
                    button.transform.Find("Text").GetComponent<Text>().color = newColor;
                }
                else
                {
                    button.transform.Find("Text").GetComponent<Text>().color = Color.white;
                }
            }
            button.transform.Find("Text").GetComponent<Text>().fontSize = 36;
            // Copies the loop index so each lambda keeps its own button number; a for-loop
            // variable captured directly would be shared by all the lambdas.
            int no = i;
            button.GetComponent<Button>().onClick.AddListener(() => PushSelectButton(no));
            // The second listener swaps in the pressed sprite, so the chosen button keeps its
            // pressed look during the one-second delay before the buttons are destroyed.
            button.GetComponent<Button>().onClick.AddListener(() => button.GetComponent<Image>().sprite = button.GetComponent<Button>().spriteState.pressedSprite);
        }
    }

    /// <summary>
    /// 選択肢のボタンが押された際の処理
    /// </summary>
    /// <param name="no">ボタンに対応したJumpラベル番号</param>
    public void PushSelectButton(int no)
    {
        // Runs as a coroutine because handling a choice waits one second before it cleans up.
        StartCoroutine(PushSelectButtonCoroutine(no));
    }

    /// <summary>
    /// 選択肢のボタンが押された際の処理
    /// </summary>
    /// <param name="no">ボタンに対応したJumpラベル番号</param>
    /// <returns></returns>
    private IEnumerator PushSelectButtonCoroutine(int no)
    {
        // Turns off the event system object so nothing else can be clicked until the end of the
        // coroutine turns it back on.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        //SEを鳴らす
        audiomanager.PlaySysSEStart("sysse_ok");

        //iラベル番号を格納
        target = seltargetList[no];
        // Adds the chosen entry's trust amount to the score named by its trust target. All four
        // sel lists are read at the same index, so they must hold the same number of entries.
        trustPoint[seltrustTargetList[no]] += seltrustList[no];
        Debug.Log(trustPoint[seltrustTargetList[no]]);
        string data = string.Empty;

        string scenario_ = Path.GetFileNameWithoutExtension(scenario);
        // Uses the same key as SetSelectButton, so the read state stays in step with the button
        // colouring.
        string label = ScenarioID[scenario_] + "_" + target;
        int _AlreadyRead;
        AlreadyRead_Select.TryGetValue(label, out _AlreadyRead);
        if (_AlreadyRead != 1)
        {
            //未読選択肢に触れたら強制的にシナリオを終了させる
            if (!forceskip)
            {
                // Taking a choice for the first time sets skipend unless forceskip is on.
                skipend = true;
            }
            //ラベルを既読に移行
            AlreadyRead_Select.Add(label, 1);
        }
        //選択肢ボタンが押されたら、バックログのテキストを保存する
        //押した行の頭にマークを付ける(※テキストは改行ごとの配列に入っているため、改行ごとにマークをつける)
        int num = 0;
        foreach (var item in seltextList)
        {
            if (num == 0)
            {
                if (num == no)
                {
                    data = data + "→" + item;
                }
                else
                {
                    data = data + "　" + item;
                }
            }
            else
            {
                if (num == no)
                {
                    data = data + "\n→" + item;
                }
                else
                {
                    data = data + "\n　" + item;
                }
            }

            num++;
        }

        // Appends one entry to each of the sixteen backlog lists. The name is the label for a
        // choice, and the voice is a single empty string, so BackLogUpDate shows no voice icon for
        // it.
        backlogText.Add(data);
        backlogName.Add("選択肢");
        backlogVoice.Add(new string[] { string.Empty });
        backlogLine.Add(selline - 1);
        backlogBlock.Add(loadblock);
        backlogScenario.Add(scenario);
        backlogSelectJumpScenario.Add(selJumpScenario);
        backlogSelectJumpLabel.Add(selJumpLabel);
        backLogSelectJumpFlag.Add(selJumpFlag);
        backLogSelectJumpMonth.Add(selJump_date_month);
        backLogSelectJumpDay.Add(selJump_date_day);
        backLogSelectJumpTime.Add(selJump_date_time);
        scenarioTitle_back.Add(scenarioTitle);
        date_month_back.Add(date_month);
        date_day_back.Add(date_day);
        date_time_back.Add(date_time);

        //各種変数を初期化
        yield return new WaitForSeconds(1.0f);
        // seltextList has not changed since SetSelectButton, so this path finds the prefab that
        // SetSelectButton named.
        GameObject _selectObj = GameObject.Find("Canvas_depth1/Select/Select" + (seltextList.Count - 2));
        Destroy(_selectObj);
        enterkey = false;
        select = false;

        //選んだ選択肢の番号を送信データに記録する
        if (no < 3)
        {
            if (NBPTMainSystem.isEventStoryPlay)
            {
                NBPTMainSystem.eventScenarioEnd_Post.choice = no + 1;
            }
            else
            {
                NBPTMainSystem.scenarioFinish_Post.choice = no + 1;
            }
        }
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    ///バックログ表示選択
    ///表示倍には今回シナリオとそのシナリオ中のシーン数のリストが表示される
    ///というのも、今回のシナリオシステムは全てのシナリオを同一シーン内に格納しているため、
    ///シナリオ名とシーン名を保存しておき、巻き戻った時にどのシーンからロードすれば良いか分かるようにしている。
    public void BackLogChangeActive()
    {
        // Resets the -1 markers so that BackLogUpDate takes the current slider state as its
        // starting point.
        backlogslider_prevvalue = -1;
        backlog_prevno = -1;
        backlog_prevfocusObj = null;
        EventSystem.current.SetSelectedGameObject(null);
        // The contents are refreshed only when the panel is opening, so the newest entries appear.
        if (!backlogui.activeSelf)
        {
            BackLogUpDate();
        }
        // The slider's maximum is Count - 3, so setting it to the maximum shows the last three
        // entries.
        backlogslider.value = backlogslider.maxValue;
        backlogui.SetActive(!backlogui.activeSelf);
        if (backlogui.activeSelf)
        {
            messagescript.MessageHide();
        }
        else
        {
            // The message window comes back only if no choice is on screen, because
            // SetSelectButton hides it while the buttons are up.
            if (!select)
            {
                messagescript.MessageShow();
            }
        }
        if (backlogui.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(null);
            // Focuses the newest filled panel: panel 0 for one entry, panel 1 for two, and the
            // bottom panel 2 for every other count, including zero.
            if (backlogText.Count == 1)
            {
                backlogpanel[0].GetComponent<Button>().Select();
                backlog_prevfocusObj = backlogpanel[0];
            }
            else if (backlogText.Count == 2)
            {
                backlogpanel[1].GetComponent<Button>().Select();
                backlog_prevfocusObj = backlogpanel[1];
            }
            else
            {
                backlogpanel[2].GetComponent<Button>().Select();
                backlog_prevfocusObj = backlogpanel[2];
            }
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// Does the same as BackLogChangeActive, but it loads the backlog prefab when it is needed and
    /// destroys it on close. Input stays disabled the whole time.
    /// </summary>
    public IEnumerator BackLogChangeActiveCoroutine()
    {
        inputDisable = true;
        if (backlogui == null)
        {
            // Loads the prefab asynchronously and polls once per frame until the load is done.
            ResourceRequest _resReq = Resources.LoadAsync<GameObject>("Prefab/BackLog");
            while (!_resReq.isDone)
            {
                yield return 0;
            }
            // Yielding the assigned object waits one frame. The next line replaces the asset
            // reference with the scene instance.
            yield return backlogui = _resReq.asset as GameObject;
            yield return backlogui = Instantiate(backlogui, new Vector3(0, 0, 0), transform.rotation);
            backlogui.name = "BackLog";
            // The instance is parented under the object named BackLogUI and keeps its local
            // layout.
            backlogui.transform.SetParent(GameObject.Find("BackLogUI").transform, false);
            backlogslider = backlogui.transform.Find("Slider").GetComponent<Slider>();
            // Code here indexes panels 0 to 2 directly, so backlogpanel needs at least three
            // slots, matching the prefab's Log0 to Log2.
            backlogpanel[0] = backlogui.transform.Find("Log0").gameObject;
            backlogpanel[1] = backlogui.transform.Find("Log1").gameObject;
            backlogpanel[2] = backlogui.transform.Find("Log2").gameObject;
        }
        backlogslider_prevvalue = -1;
        backlog_prevno = -1;
        backlog_prevfocusObj = null;
        EventSystem.current.SetSelectedGameObject(null);
        if (!backlogui.activeSelf)
        {
            BackLogUpDate();
        }
        backlogslider.value = backlogslider.maxValue;
        backlogui.SetActive(!backlogui.activeSelf);
        if (backlogui.activeSelf)
        {
            messagescript.MessageHide();
        }
        else
        {
            if (!select)
            {
                messagescript.MessageShow();
            }
        }
        if (backlogui.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(null);
            if (backlogText.Count == 1)
            {
                backlogpanel[0].GetComponent<Button>().Select();
                backlog_prevfocusObj = backlogpanel[0];
            }
            else if (backlogText.Count == 2)
            {
                backlogpanel[1].GetComponent<Button>().Select();
                backlog_prevfocusObj = backlogpanel[1];
            }
            else
            {
                backlogpanel[2].GetComponent<Button>().Select();
                backlog_prevfocusObj = backlogpanel[2];
            }
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
        // On close, the UI is destroyed and all references are cleared so the next call loads it
        // again. Nothing then refers to the prefab, so UnloadUnusedAssets can free it before the
        // collector runs.
        if (!backlogui.activeSelf)
        {
            Destroy(backlogui);
            Destroy(backlogslider);
            backlogui = null;
            backlogslider = null;
            for (int i = backlogpanel.Length - 1; i >= 0; i--)
            {
                Destroy(backlogpanel[i]);
                backlogpanel[i] = null;
            }
            yield return null;
            yield return Resources.UnloadUnusedAssets();
            GC.Collect();
        }
        inputDisable = false;
    }

    //バックログ操作
    //バックログのスライダーを操作する
    public void ChangeBackLogSliderValue(Vector2 move)
    {
        // Moving up lowers the slider toward older entries, and moving down raises it toward the
        // newest. Horizontal input moves three steps, one full page of panels. BackLogUpDate sets
        // maxValue to Count - 3, so each step is 1 once there are more than three entries.
        // Example: 10 entries give a maximum of 7; up moves from 7 to 6 and left moves from 7 to
        // 4. The Slider itself clamps the result.
        if (move.y > 0)
        {
            if (backlogslider.value > 0)
            {
                backlogslider.value -= backlogslider.maxValue / (backlogText.Count - 3);
            }
        }
        else if (move.y < 0)
        {
            if (backlogslider.value < backlogslider.maxValue)
            {
                backlogslider.value += backlogslider.maxValue / (backlogText.Count - 3);
            }
        }
        else if (move.x > 0)
        {
            if (backlogslider.value < backlogslider.maxValue)
            {
                backlogslider.value += (backlogslider.maxValue / (backlogText.Count - 3)) * 3;
            }
        }
        else if (move.x < 0)
        {
            if (backlogslider.value > 0)
            {
                backlogslider.value -= (backlogslider.maxValue / (backlogText.Count - 3)) * 3;
            }
        }
    }

    public void BackLogUpDate()
    {
        // A value of -1 means no previous state, so the current value is taken as the previous one
        // and no focus move happens on this pass.
        if (backlogslider_prevvalue == -1)
        {
            backlogslider_prevvalue = backlogslider.value;
        }
        if (backlog_prevno == -1)
        {
            backlog_prevno = (int)backlogslider.value;
        }

        // The slider range is the number of possible top rows, never below 0. Example: 2 entries
        // give 0, and 10 entries give 7.
        int now_value = backlogText.Count - 3;

        if (now_value < 0)
        {
            now_value = 0;
        }

        backlogslider.maxValue = now_value;
        // The integer part of the slider is the index of the top panel's entry. The panels show
        // entries no, no + 1 and no + 2.
        int no = (int)backlogslider.value;

        // Clears all three panels first, so a panel past the end of the log shows nothing instead
        // of old text.
        for (int i = 0; i < backlogpanel.Length; i++)
        {
            var text_ = backlogpanel[i].transform.Find("BackName").gameObject.GetComponent<Text>();
            text_.text = string.Empty;
            text_ = backlogpanel[i].transform.Find("BackMessage").gameObject.GetComponent<Text>();
            text_.gameObject.SetActive(false);
            text_.text = string.Empty;
            text_.gameObject.SetActive(true);
        }

        for (int i = 0; i < backlogpanel.Length; i++)
        {
            var text_ = backlogpanel[i].transform.Find("BackName").gameObject.GetComponent<Text>();
            // The bounds check lets fewer than three entries fill only the top panels.
            if (backlogName.Count > (no + i)) text_.text = backlogName[no + i];

            text_ = backlogpanel[i].transform.Find("BackMessage").gameObject.GetComponent<Text>();
            text_.gameObject.SetActive(false);

            if (backlogText.Count > (no + i)) text_.text = backlogText[no + i];

            text_.gameObject.SetActive(true);

            // Removes old listeners before adding new ones, so voice handlers do not pile up on
            // each refresh.
            backlogpanel[i].GetComponent<Button>().onClick.RemoveAllListeners();
            int _no = i;
            // A panel is clickable only when an entry exists at its index. Panels past the end are
            // disabled and also stop catching raycasts.
            if (backlogVoice.Count > (no + i))
            {
                backlogpanel[i].GetComponent<Button>().enabled = true;
                backlogpanel[i].GetComponent<Image>().raycastTarget = true;
                // Hands the entry's line, block and scenario to the panel's BackLogOnMoveAction
                // component.
                backlogpanel[i].GetComponent<BackLogOnMoveAction>().SetBackScene(backlogLine[no + _no], backlogBlock[no + _no], backlogScenario[no + i]);
                // An empty first voice element means the entry has no voice, as with choices and
                // rewind markers, so the voice icon is hidden.
                if (backlogVoice[no + _no][0] != string.Empty)
                {
                    backlogpanel[i].transform.Find("Voice").gameObject.SetActive(true);
                    backlogpanel[i].GetComponent<Button>().onClick.AddListener(() => StartCoroutine(audiomanager.PlayVoice(backlogVoice[no + _no][0], backlogName[no + _no], 0)));
                }
                else
                {
                    backlogpanel[i].transform.Find("Voice").gameObject.SetActive(false);
                }
            }
            else
            {
                backlogpanel[i].GetComponent<Button>().enabled = false;
                backlogpanel[i].GetComponent<Image>().raycastTarget = false;
            }
        }

        // Focus moves only when the top index changed and a panel already had focus. Scrolling up
        // focuses the top panel. Scrolling down focuses the lowest enabled panel, trying 2, then
        // 1, then 0. An unchanged value focuses the middle panel or the top one. Only the two
        // scrolling cases play the select sound.
        if (backlog_prevno != no)
        {
            if (backlog_prevfocusObj != null)
            {
                if (backlogslider_prevvalue > backlogslider.value)
                {
                    if (backlogpanel[0].GetComponent<Button>().enabled)
                    {
                        audiomanager.PlaySysSEStart("sysse_select");
                        EventSystem.current.SetSelectedGameObject(null);
                        backlogpanel[0].GetComponent<Button>().Select();
                        EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                    }
                }
                else if (backlogslider_prevvalue < backlogslider.value)
                {
                    if (backlogpanel[2].GetComponent<Button>().enabled)
                    {
                        audiomanager.PlaySysSEStart("sysse_select");
                        EventSystem.current.SetSelectedGameObject(null);
                        backlogpanel[2].GetComponent<Button>().Select();
                        EventSystem.current.SetSelectedGameObject(backlogpanel[2]);
                    }
                    else if (backlogpanel[1].GetComponent<Button>().enabled)
                    {
                        audiomanager.PlaySysSEStart("sysse_select");
                        EventSystem.current.SetSelectedGameObject(null);
                        backlogpanel[1].GetComponent<Button>().Select();
                        EventSystem.current.SetSelectedGameObject(backlogpanel[1]);
                    }
                    else
                    {
                        audiomanager.PlaySysSEStart("sysse_select");
                        EventSystem.current.SetSelectedGameObject(null);
                        backlogpanel[0].GetComponent<Button>().Select();
                        EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                    }
                }
                else
                {
                    if (backlogpanel[1].GetComponent<Button>().enabled)
                    {
                        EventSystem.current.SetSelectedGameObject(null);
                        backlogpanel[1].GetComponent<Button>().Select();
                        EventSystem.current.SetSelectedGameObject(backlogpanel[1]);
                    }
                    else
                    {
                        EventSystem.current.SetSelectedGameObject(null);
                        backlogpanel[0].GetComponent<Button>().Select();
                        EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                    }
                }
            }
        }
        // Stores the focus, top index and slider value so the next call can compare against them.
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            backlog_prevfocusObj = EventSystem.current.currentSelectedGameObject;
        }
        backlog_prevno = no;
        backlogslider_prevvalue = backlogslider.value;
    }

    /// <summary>
    /// Handles slider moves that leave the top index where it was and applies the same focus rules
    /// as BackLogUpDate. It does not store the new top index or slider value.
    /// </summary>
    public void BackLogSliderPushUpDate()
    {
        int no = (int)backlogslider.value;
        if (backlog_prevno == no)
        {
            if (backlogslider_prevvalue > backlogslider.value)
            {
                if (backlogpanel[0].GetComponent<Button>().enabled)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[0].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                }
            }
            else if (backlogslider_prevvalue < backlogslider.value)
            {
                if (backlogpanel[2].GetComponent<Button>().enabled)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[2].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[2]);
                }
                else if (backlogpanel[1].GetComponent<Button>().enabled)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[1].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[1]);
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[0].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                }
            }
            else
            {
                if (backlogpanel[1].GetComponent<Button>().enabled)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[1].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[1]);
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    backlogpanel[0].GetComponent<Button>().Select();
                    EventSystem.current.SetSelectedGameObject(backlogpanel[0]);
                }
            }

            if (backlog_prevno == no)
            {
                // The select sound plays only when focus has just moved to the middle panel from a
                // different panel.
                if (EventSystem.current.currentSelectedGameObject == backlogpanel[1] && backlog_prevfocusObj != null && backlog_prevfocusObj != backlogpanel[1])
                {
                    audiomanager.PlaySysSEStart("sysse_select");
                }
            }

            if (EventSystem.current.currentSelectedGameObject != null)
            {
                backlog_prevfocusObj = EventSystem.current.currentSelectedGameObject;
            }
        }
    }

    public void LoadBackScene(int line, int block, string _scenario)
    {
        bool _sceneback = false;
        // The scenario in use before the rewind is saved so LoadScene can tell whether the file
        // changed and the image cache must be cleared.
        scenario_bak = scenario;

        // A negative block does nothing. Rewind markers store -1, so clicking a marker does
        // nothing.
        if (block >= 0)
        {
            // Takes the first entry from the same scenario whose block is at or after the
            // requested one, and restores the saved jump, title and date state from it. If no
            // entry matches, the state stays as it is, but the marker is still added and the
            // reload still runs.
            for (int i = 0; i < backlogBlock.Count; i++)
            {
                //選択されたブロックとそのシナリオ名格納変数の番号取得
                if (backlogBlock[i] >= block && backlogScenario[i] == _scenario)
                {
                    //取得した番号の配列番号をロード変数に渡してバックログのクリックイベントを完了
                    //シーン移行がアクティブになったら、現在の前の図柄要素、テキスト、人格要素を削除して渡す
                    _loadline = backlogLine[i];
                    _loadblock = backlogBlock[i];
                    scenario = backlogScenario[i];
                    selJumpScenario = backlogSelectJumpScenario[i];
                    selJumpLabel = backlogSelectJumpLabel[i];
                    selJumpFlag = backLogSelectJumpFlag[i];
                    selJump_date_month = backLogSelectJumpMonth[i];
                    selJump_date_day = backLogSelectJumpDay[i];
                    selJump_date_time = backLogSelectJumpTime[i];
                    scenarioTitle = scenarioTitle_back[i];
                    date_month = date_month_back[i];
                    date_day = date_day_back[i];
                    date_time = date_time_back[i];
                    if (i == 0)
                    {
                        _sceneback = true;
                    }
                    else
                    {
                        // Removes the matched entry and everything after it. Example: with 10
                        // entries and a match at index 4, entries 4 to 9 are removed and 4 remain.
                        int range = backlogBlock.Count - i;
                        BackLogRemoveRange(i, range);
                    }
                    break;
                }
            }

            //履歴が吐き出される前にバックログの履歴に文言を追加してclearメソッドが動いた後に画面に登場するようにする
            backlogText.Add("巻き戻し");
            backlogName.Add(string.Empty);
            backlogVoice.Add(new string[] { string.Empty });
            backlogLine.Add(-1);
            backlogBlock.Add(-1);
            backlogScenario.Add(scenario);
            backlogSelectJumpScenario.Add(selJumpScenario);
            backlogSelectJumpLabel.Add(selJumpLabel);
            backLogSelectJumpFlag.Add(selJumpFlag);
            backLogSelectJumpMonth.Add(selJump_date_month);
            backLogSelectJumpDay.Add(selJump_date_day);
            backLogSelectJumpTime.Add(selJump_date_time);
            scenarioTitle_back.Add(scenarioTitle);
            date_month_back.Add(date_month);
            date_day_back.Add(date_day);
            date_time_back.Add(date_time);

            if (_sceneback)
            {
                // When the match was the first entry, every entry except the new marker is
                // removed. Example: 5 entries plus the marker make 6, and RemoveRange(0, 5) leaves
                // only the marker.
                BackLogRemoveRange(0, backlogLine.Count - 1);
            }

            //クイックロードフラグを立ててクリックしれた際にシナリオ移行時に変数を初期化しないようにする
            quickloadflag = true;
            inputDisable = true;
            sceneback = true;

            //指定行から再読込
            StopAllCoroutines();
            StartCoroutine(LoadScene(_scenario));
        }
    }
    //バックログの巻き戻しのシステム

    private IEnumerator LoadScene(string _scenario)
    {
        //バックログシーンを閉じる
        if (backlogui.activeSelf)
        {
            // This is a toggle, so the call closes the backlog, and the next line hides the
            // message that closing may have shown.
            BackLogChangeActive();
        }
        messagescript.MessageHide();

        //変数の初期化
        yield return null;
        audiomanager.StopAllAudio();
        voicedata = string.Empty;
        showname = false;
        // The leftover choice prefab is found using seltextList before the list is cleared;
        // clearing it first would make the name lookup point at the wrong object.
        if (_selectobj.transform.Find("Select" + (seltextList.Count - 2)) != null)
        {
            GameObject _selectObj = _selectobj.transform.Find("Select" + (seltextList.Count - 2)).gameObject;
            Destroy(_selectObj);
        }
        yield return null;
        // Lets the choice container catch clicks again and turns it back on for the reloaded
        // script.
        _selectobj.GetComponent<CanvasGroup>().blocksRaycasts = true;
        _selectobj.SetActive(true);
        selline = 0;
        seltextList.Clear();
        seltargetList.Clear();
        seltrustList.Clear();
        seltrustTargetList.Clear();
        select = false;
        //appendimageをリセット
        yield return AllImageDelete("[allimage delete]");
        yield return null;

        //画像キャッシュをクリア
        if (scenario_bak != scenario)
        {
            yield return CacheClear();
        }

        // Reading starts again from the restored scenario field.
        StartCoroutine(ReadScript(scenario));
    }

    //バックログデータ削除
    private void BackLogRemoveRange(int index, int range)
    {
        // Removes the same index range from all sixteen lists so they stay the same length. A
        // range past the end throws before the lists that follow are touched.
        backlogText.RemoveRange(index, range);
        backlogName.RemoveRange(index, range);
        backlogVoice.RemoveRange(index, range);
        backlogLine.RemoveRange(index, range);
        backlogBlock.RemoveRange(index, range);
        backlogScenario.RemoveRange(index, range);
        backlogSelectJumpScenario.RemoveRange(index, range);
        backlogSelectJumpLabel.RemoveRange(index, range);
        backLogSelectJumpFlag.RemoveRange(index, range);
        backLogSelectJumpMonth.RemoveRange(index, range);
        backLogSelectJumpDay.RemoveRange(index, range);
        backLogSelectJumpTime.RemoveRange(index, range);
        scenarioTitle_back.RemoveRange(index, range);
        date_month_back.RemoveRange(index, range);
        date_day_back.RemoveRange(index, range);
        date_time_back.RemoveRange(index, range);
    }

    //バックログ読取
    public List<string> GetBackLogText()
    {
        // Returns the live list, not a copy, so a caller that changes it changes the backlog
        // itself.
        return backlogText;
    }
    public List<string> GetBackLogName()
    {
        return backlogName;
    }
    public List<string[]> GetBackLogVoice()
    {
        return backlogVoice;
    }

    private void BackSceneSetStatus()
    {
    }

    //重たいリソースも非同期で呼ぶ
    private IEnumerator LoadAsyncAsset(string path, Action<object> callback)
    {
        // Loads any Resources asset without blocking and polls once per frame until it is done.
        // The callback then receives the loaded asset and is skipped if it is null.
        ResourceRequest resReq = Resources.LoadAsync(path);
        while (!resReq.isDone)
        {
            yield return 0;
        }

        callback?.Invoke(resReq.asset);
    }
}
