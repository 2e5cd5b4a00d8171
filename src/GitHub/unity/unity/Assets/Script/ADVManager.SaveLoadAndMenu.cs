/*
 * Runs quick save and quick load, the jump to the next choice, the controls help overlay, the
 * capture effect, backlog reset, scenario prefetch, cache release and the menu button handlers for
 * ADVManager. QuickSave copies the live position, in-game date, character dictionaries, layer
 * order, background, CG and audio names into quick_* fields. QuickLoad copies the position and
 * date fields back, clears the backlog, stops all coroutines and restarts LoadScene. SelectJump
 * scans the target scenario text to work out the line and block counters for a label, then
 * restarts LoadScene the same way. Button handlers that fire while skip is on only record a call
 * string in skipend_afterfunction, and SkipEndAfterFunction later matches that string and runs the
 * deferred action after switching skip and auto off.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class ADVManager : MonoBehaviour {

    //クイックセーブ
    IEnumerator QuickSave()
    {
        // messageshow records whether this coroutine hid the message window, so only a window that
        // was open before the dialog is shown again afterwards.
        var messageshow = false;
        // Outside normal play only the error sound plays, and the coroutine ends without touching
        // any saved state.
        if (!isNormalPlay)
        {
            yield return audiomanager.PlaySysSE("sysse_error");
            yield break;
        }

        // While a choice list is on screen, the choices are hidden instead of the message window,
        // and the EventSystem selection is cleared so a hidden choice button does not keep focus
        // while the dialog is open.
        if (select)
        {
            _selectobj.SetActive(false);
            if (!_selectobj.activeSelf)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            }
        }
        else if (MessageWindow.show)
        {
            messageshow = true;
            messagescript.MessageHide();
        }

        // The focused UI object is captured after hiding and is reselected at the end, so
        // controller navigation returns to where it was.
        GameObject obj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        audiomanager.PlaySysSEStart("sysse_ok");
        // Waits until the YES/NO dialog closes; GetReturnYESNO then reads the answer the dialog
        // stored.
        yield return FileManager.myDialog.ShowDialogYESNO("クイックセーブしますか？",string.Empty,MyDialog.POPSIZE.M);
        if (FileManager.myDialog.GetReturnYESNO())
        {
            // The saved line comes from saveloadline rather than the current read position, and is
            // stored with the player name, scenario file, root, title and in-game date.
            quickloadline = saveloadline;
            quickloadname = playername;
            quickloadscenario = scenario;
            quick_scenarioRoot = scenarioRoot;
            quick_scenarioTitle = scenarioTitle;
            quick_date_month = date_month;
            quick_date_day = date_day;
            quick_date_time = date_time;
            // Each dictionary is copied into a new instance, so later adds and removes on the live
            // dictionaries do not change the snapshot; GameObject values are references, so both
            // dictionaries point at the same scene objects.
            Quick_BodyObjDic = new Dictionary<string, GameObject>(BodyObjDic);
            Quick_FaceObjDic = new Dictionary<string, GameObject>(FaceObjDic);
            Quick_CharaStateDic = new Dictionary<string, string[]>(CharaStateDic);
            Quick_CharaPosXDic = new Dictionary<string, int>(CharaPosXDic);
            Quick_CharaPosYDic = new Dictionary<string, int>(CharaPosYDic);
            Quick_CharaFaceDic = new Dictionary<string, int>(CharaFaceDic);
            Quick_CharaCheekDic = new Dictionary<string, int>(CharaCheekDic);
            // For each character index whose face object exists under CharaRenderer, the face and
            // cheek ranges read from ChangeFace and ChangeCheek overwrite the copied values, so
            // the snapshot holds what is on screen; characters without a face object keep the
            // value copied from the dictionary.
            for (int i = 0; i < CharaList.Count; i++)
            {
                if (GameObject.Find("CharaRenderer/chara" + i + "_face") != null)
                {
                    GameObject obj_face = GameObject.Find("CharaRenderer/chara" + i + "_face");
                    Quick_CharaFaceDic[CharaList[i]] = obj_face.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range;
                    Quick_CharaCheekDic[CharaList[i]] = obj_face.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range;
                }
            }

            Quick_CharaImageDic = new Dictionary<string, string>(CharaImageDic);
            Quick_CharaFaceImageDic = new Dictionary<string, string>(CharaFaceImageDic);
            quick_windowface = windowface;

            // Rebuilds the layer order from scratch: children of _CharaLayer first, then children
            // of _windowCharaLayer, each in hierarchy order, leaving out any child named 写本.
            quick_layerlist.Clear();
            foreach (Transform value in _CharaLayer.transform)
            {
                if (value.name == "写本") { continue; } //写本はスキップ
                quick_layerlist.Add(value.name);
            }
            foreach (Transform value in _windowCharaLayer.transform)
            {
                if (value.name == "写本") { continue; } //写本はスキップ
                quick_layerlist.Add(value.name);
            }

            // Sprite and BGM names are written only when something is assigned, so with no
            // background sprite the earlier quick_bgsprite_name is kept.
            if (bgimage.sprite != null) { quick_bgsprite_name = bgimage.sprite.name; }
            if (cgimage.sprite != null) { quick_cgsprite_name = cgimage.sprite.name; }
            if (audiomanager.bgm.clip != null)
            {
                quick_bgm_name = audiomanager.bgm.clip.name;
            }

            AudioSource[] _se = audiomanager.GetPlaySE();
            for (var i = 0; i < 8; i++)
            {
                if (_se[i] == null) { continue; }
            }

            // Looping sounds are stored by slot index 0 to 7; a slot that is null or not playing
            // leaves whatever name was already in quick_lse_name at that index. GetPlayLSE must
            // return at least eight entries for this loop.
            _se = audiomanager.GetPlayLSE();
            for (var i = 0; i < 8; i++)
            {
                if (_se[i] != null && _se[i].isPlaying == true)
                {
                    quick_lse_name[i] = _se[i].clip.name;
                }
            }

            // The block counter is stored both as the quick value and in _loadblock.
            quick_loadblock = loadblock;
            _loadblock = quick_loadblock;
        }

        // The choice list or message window is restored whether or not the save was confirmed.
        if (select)
        {
            _selectobj.SetActive(true);
            if (!_selectobj.activeSelf)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            }
        }
        else if (messageshow)
        {
            messagescript.MessageShow();
        }

        // Reselects the object that had focus before the dialog.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(obj);
    }
    //クイックロード
    IEnumerator QuickLoad()
    {
        var messageshow = false;
        // Without a stored scenario, or outside normal play, only the error sound plays and
        // nothing changes.
        if (quickloadscenario == null || isNormalPlay==false)
        {
            yield return audiomanager.PlaySysSE("sysse_error");
            yield break;
        }

        // Hides the choice list or message window exactly as QuickSave does before showing the
        // dialog.
        if (select)
        {
            _selectobj.SetActive(false);
            if (!_selectobj.activeSelf)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            }
        }
        else if (MessageWindow.show)
        {
            messageshow = true;
            messagescript.MessageHide();
        }

        GameObject obj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        audiomanager.PlaySysSEStart("sysse_ok");
        yield return FileManager.myDialog.ShowDialogYESNO("クイックロードしますか？\n（保存していないデータは失われます）",string.Empty,MyDialog.POPSIZE.M);
        if (FileManager.myDialog.GetReturnYESNO())
        {
            // Only the position, name, scenario and date fields are copied back here; the
            // character, sprite, layer and audio snapshot fields are not read in this method.
            playername = quickloadname;
            scenario = quickloadscenario;
            _loadline = quickloadline;
            _loadblock = quick_loadblock;
            scenarioRoot = quick_scenarioRoot;
            scenarioTitle = quick_scenarioTitle;
            date_month = quick_date_month;
            date_day = quick_date_day;
            date_time = quick_date_time;

            // Input is disabled and the backlog emptied, then every coroutine started on this
            // MonoBehaviour is stopped before LoadScene is started with the restored scenario.
            quickloadflag = true;
            inputDisable = true;
            sceneback = true;
            InitBackLog();
            StopAllCoroutines();
            StartCoroutine(LoadScene(scenario));
        }
        else
        {
            // On NO the hidden choice list or message window and the earlier focus are restored;
            // on YES they are left for the reloaded scene.
            if(select)
            {
                _selectobj.SetActive(true);
                if (!_selectobj.activeSelf)
                {
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                }
            }
            else if (messageshow)
            {
                messagescript.MessageShow();
            }

            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(obj);
        }
    }

    //次の選択肢までスキップして進める
    IEnumerator SelectJump()
    {
        // A stored jump scenario and normal play are both required.
        if (selJumpScenario == null || selJumpScenario == string.Empty || isNormalPlay==false)
        {
            yield return audiomanager.PlaySysSE("sysse_error");
            yield break;
        }

        // selJumpFlag is a comma-separated list of keys, and every key must be in
        // AlreadyRead_SelectJump with value 1. TryGetValue leaves intKeyDic at 0 for a missing
        // key, so an unknown key blocks the jump the same as an unread one; for "a,b" with a=1 and
        // b absent, the error sound plays and the coroutine returns.
        if (selJumpFlag != null && selJumpFlag != string.Empty)
        {
            int intKeyDic = 0;
            string[] strings = selJumpFlag.Split(','); //カンマで分割（や/等に変更できるよう）

            foreach (string conditionsString in strings) 
            {
                AlreadyRead_SelectJump.TryGetValue(conditionsString, out intKeyDic);
                if (intKeyDic != 1) //ALLで既読フラグあり
                {
                    yield return audiomanager.PlaySysSE("sysse_error"); //１つでも未読があるとエラー音しか出ない
                    yield break;
                }
            }
        }

        // Unlike QuickSave, the choice list is not hidden here; only an open message window is.
        var messageshow = false;
        if (MessageWindow.show)
        {
            messageshow = true;
            messagescript.MessageHide();
        }

        GameObject obj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        audiomanager.PlaySysSEStart("sysse_ok");
        yield return FileManager.myDialog.ShowDialogYESNO("次の選択肢までジャンプしますか？", string.Empty, MyDialog.POPSIZE.M);
        if (FileManager.myDialog.GetReturnYESNO())
        {
            // loadblock restarts at zero and is counted up while scanning towards the label;
            // selJumpScenario is emptied once its value is in scenario.
            loadblock = 0;
            scenario = selJumpScenario; //描画シナリオ変更
            selJumpScenario = string.Empty; //ジャンプ先のシナリオ格納済

            //選択肢ジャンプ先をシナリオ読み込みを行い探し出す
            TextReader tr = null;
            // Reads from filemanager's scenario path when FileExists reports the file, otherwise
            // from the TextAsset under Resources/scenario with the same base name; both branches
            // run the same scan.
            if (filemanager.FileExists(scenario))
            {
                var fi = new FileInfo(filemanager.ScenarioFilePath(scenario));
                using (var sr = new StreamReader(fi.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.UTF8))
                {
                    tr = sr;
                    string tmp = null;
                    int i = 0;
                    // i counts every physical line read, starting at 1 and including blank and
                    // skipped lines, so _loadline ends up as the number of the label line.
                    while ((tmp = tr.ReadLine()) != null)
                    {
                        i++;
                        if (tmp.TrimStart().Length == 0) { continue; }
                        if (selJumpLabel != null && selJumpLabel != string.Empty)
                        {
                            // A label must start with "*"; otherwise it is emptied at the first
                            // non-blank line, no match is searched, and _loadline keeps its
                            // previous value.
                            if (selJumpLabel.Substring(0, 1) != "*")
                            {
                                selJumpLabel = string.Empty;
                            }
                            else if (selJumpLabel == tmp.Split('|')[0])
                            {
                                // A line matches when the text before its first '|' equals the
                                // label; _loadline takes the current count and ReadToEnd consumes
                                // the rest, so the loop ends on the next read.
                                selJumpLabel = string.Empty;
                                _loadline = i;
                                string tmp2 = tr.ReadToEnd(); //残りを読み込む
                            }
                            else
                            {
                                // Before the label, lines whose first character is ;, *, #, @ or [
                                // are not counted, and any other non-blank line starts a text
                                // block.
                                if (tmp.Substring(0, 1) == ";") { continue; }
                                if (tmp.Substring(0, 1) == "*")
                                {
                                    continue;
                                }
                                if (tmp.Substring(0, 1) == "#") { continue; }
                                if (tmp.Substring(0, 1) == "@") { continue; }
                                if (tmp.Substring(0, 1) == "[") { continue; }
                                loadblock++;

                                // In this branch quick_loadblock equals loadblock and _loadblock
                                // is one less: with three text blocks before the label, loadblock
                                // is 3, quick_loadblock 3 and _loadblock 2.
                                quick_loadblock = loadblock; //スキップ中に「クイックセーブ・クイックロード」を押しても最新ブロックが取れるように

                                //保存用ブロック数
                                _loadblock = quick_loadblock - 1; //スキップ終了時にコールされる場合があるからブロックを１つ減らす

                                // The rest of the block is read up to and including its next blank
                                // line, still advancing i so later line numbers stay right;
                                // command lines inside a block are not counted as blocks.
                                while ((tmp = tr.ReadLine()) != null)
                                {
                                    i++;
                                    if (tmp.TrimStart().Length == 0) { break; } //空白行で１ブロック終了
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The Resources lookup drops the directory and extension of scenario.
                TextAsset scenarioFile = Resources.Load("scenario/" + Path.GetFileNameWithoutExtension(scenario)) as TextAsset;
                using (var sr = new StringReader(scenarioFile.text))
                {
                    tr = sr;
                    string tmp = null;
                    int i = 0;
                    while ((tmp = tr.ReadLine()) != null)
                    {
                        i++;
                        if (tmp.TrimStart().Length == 0) { continue; }
                        if (selJumpLabel != null && selJumpLabel != string.Empty)
                        {
                            if (selJumpLabel.Substring(0, 1) != "*")
                            {
                                selJumpLabel = string.Empty;
                            }
                            else if (selJumpLabel == tmp.Split('|')[0])
                            {
                                selJumpLabel = string.Empty;
                                _loadline = i;
                                string tmp2 = tr.ReadToEnd(); //残りを読み込む
                            }
                            else
                            {
                                if (tmp.Substring(0, 1) == ";") { continue; }
                                if (tmp.Substring(0, 1) == "*")
                                {
                                    continue;
                                }
                                if (tmp.Substring(0, 1) == "#") { continue; }
                                if (tmp.Substring(0, 1) == "@") { continue; }
                                if (tmp.Substring(0, 1) == "[") { continue; }
                                loadblock++;

                                // In this branch quick_loadblock is loadblock+1 and _loadblock
                                // equals loadblock: with three text blocks before the label that
                                // gives 4 and 3.
                                quick_loadblock = loadblock+1; //スキップ終了時にコールされる場合があるから＋１しておく
                                //保存用ブロック数
                                _loadblock = quick_loadblock-1 ; //スキップ終了時にコールされる場合があるからブロックを１つ減らす
                                while ((tmp = tr.ReadLine()) != null)
                                {
                                    i++;
                                    if (tmp.TrimStart().Length == 0) { break; } //空白行で１ブロック終了
                                }
                            }
                        }
                    }
                }
            }

            //日付関連の変数を取得
            date_month = selJump_date_month;
            // The in-game date becomes the one stored with the jump target.
            date_day = selJump_date_day;
            date_time = selJump_date_time;

            //バックログ関連
            backlogText.Add("選択肢スキップ");
            // Adds one backlog entry, with one item in each parallel list so all of them stay
            // index-aligned; -1 for line and block marks it as no scenario position.
            // selJumpScenario was emptied above and selJumpLabel is empty once matched, so those
            // entries hold their current values.
            backlogName.Add(string.Empty);
            backlogVoice.Add(new string[] { string.Empty });
            backlogLine.Add(-1); //行番号
            backlogBlock.Add(-1); //ブロック
            backlogScenario.Add(selJumpScenario); //DB保存用

            backlogSelectJumpScenario.Add(selJumpScenario); //DB保存用
            backlogSelectJumpLabel.Add(selJumpLabel); //DB保存用
            backLogSelectJumpFlag.Add(selJumpFlag); //DB保存用
            backLogSelectJumpMonth.Add(selJump_date_month);
            backLogSelectJumpDay.Add(selJump_date_day);
            backLogSelectJumpTime.Add(selJump_date_time);

            scenarioTitle_back.Add(scenarioTitle);
            date_month_back.Add(date_month);
            date_day_back.Add(date_day);
            date_time_back.Add(date_time);

            // Same restart sequence as QuickLoad, but without InitBackLog, so the entry just added
            // is kept.
            quickloadflag = true;
            inputDisable = true;
            sceneback = true;
            StopAllCoroutines();
            StartCoroutine(LoadScene(scenario));
        }
        else
        {
            // On NO only the message window and the earlier focus are restored.
            if (messageshow)
            {
                messagescript.MessageShow();
            }

            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(obj);
        }
    }

    void CheckTrophyBattle()
    {
        List<string> checkPoint = new List<string>();

        int intKeyDic = 0;
        bool readFlagOn = true;
        foreach (string conditionsString in checkPoint)
        {
            AlreadyRead_Battle.TryGetValue(conditionsString, out intKeyDic);
            if (intKeyDic != 1)
            {
                readFlagOn = false;
                break;
            }
        }
        if (readFlagOn)
        {
        }
    }


    //基本操作説明
    IEnumerator KihonSousa()
    {
        // Input stays disabled while the overlay is up and is enabled again only after it is
        // destroyed.
        inputDisable = true;

        yield return audiomanager.PlaySysSE("sysse_ok");

        // Resoucesフォルダから読み込んでプレハブを作る
        ResourceRequest _resReq = Resources.LoadAsync<GameObject>("Prefab/KihonSousa");
        // Polls the asynchronous load once per frame until it finishes.
        while (!_resReq.isDone)
        {
            yield return 0;
        }
        // Parented to the scene object named KihonSousa with worldPositionStays false, so it keeps
        // the prefab's local layout.
        GameObject nObj = Instantiate(_resReq.asset as GameObject, new Vector3(0, 0, 0), this.transform.rotation);
        nObj.name = "KihonSousaView";

        nObj.transform.SetParent(GameObject.Find("KihonSousa").transform, false);
        CanvasGroup _canvasGroup = nObj.GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0f;

        // Fades in by 0.1 per frame, about ten frames; CanvasGroup alpha is clamped to 0 to 1, so
        // the loop ends at 1.
        while (_canvasGroup.alpha < 1)
        {
            _canvasGroup.alpha += 0.1f;
            yield return null;
        }

        //×ボタンで戻る
        while (!Input.GetKeyDown(KeyCode.B) && !Input.GetButtonDown("Cross"))
        {
            // Checks once per frame until the B key or the Cross button is pressed; no other input
            // closes the overlay.
            yield return null;
        }

        yield return audiomanager.PlaySysSE("sysse_cancel");

        // Fades out the same way before the object is destroyed.
        while (_canvasGroup.alpha > 0)
        {
            _canvasGroup.alpha -= 0.1f;
            yield return null;
        }

        Destroy(nObj);
        nObj = null;

        inputDisable = false;
    }

    //捕まり演出を入れるためにシーン変更直前にも関数分けて、Invobeするような形に変更
    IEnumerator AiCatch()
    {
        // Input stays disabled until the AiCatch object is gone; this coroutine never destroys it
        // and only checks for null each frame.
        inputDisable = true;

        // Waits for PlaySE to finish before the effect is created.
        yield return audiomanager.PlaySE("KBO_SE_No_74", 7);
        GameObject nObj = Instantiate(aiCatchObj, new Vector3(0, 0, 0), this.transform.rotation);
        nObj.name = "AiCatch";
        // Parented under UITransition/Effect so it shows in that layer.
        nObj.transform.SetParent(GameObject.Find("UITransition/Effect").transform, false);

        while (nObj != null)
        {
            yield return null;
        }

        inputDisable = false;
    }

    /// <summary>
    /// Clears all sixteen parallel backlog lists; any list added to the backlog must also be
    /// cleared here or indices across lists will drift apart.
    /// </summary>
    void InitBackLog()
    {
        backlogText.Clear();
        backlogName.Clear();
        backlogVoice.Clear();
        backlogLine.Clear();
        backlogBlock.Clear();
        backlogScenario.Clear();
        backlogSelectJumpScenario.Clear();
        backlogSelectJumpLabel.Clear();
        backLogSelectJumpFlag.Clear();
        backLogSelectJumpMonth.Clear();
        backLogSelectJumpDay.Clear();
        backLogSelectJumpTime.Clear();
        scenarioTitle_back.Clear();
        date_month_back.Clear();
        date_day_back.Clear();
        date_time_back.Clear();
    }



    /// <summary>
    /// Opens the scenario the same way as SelectJump, from the file path when it exists or else
    /// from Resources, and waits on LeaveTheCache; the using blocks keep the reader open until that
    /// finishes.
    /// </summary>
    IEnumerator LeaveTheCacheCheck(string filename)
    {
        //シナリオが読めるか先に検査する
        if (filemanager.FileExists(filename))
        {
            var fi = new FileInfo(filemanager.ScenarioFilePath(filename));
            using (var sr = new StreamReader(fi.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.UTF8))
            {
                TextReader tr = sr;
                yield return LeaveTheCache(tr, filename);
            }
        }
        else
        {
            TextAsset scenarioFile = Resources.Load("scenario/" + Path.GetFileNameWithoutExtension(filename)) as TextAsset;
            using (var sr = new StringReader(scenarioFile.text))
            {
                TextReader tr = sr;
                yield return LeaveTheCache(tr, filename);
            }
        }

        yield return null;
    }



    /// <summary>
    /// Reads the whole scenario, preloads its characters when it is not the current scenario, then
    /// follows the first [next ...] line naming a file or storage without eval= into that scenario,
    /// chaining until a scenario contains [終了処理] or has no such jump.
    /// </summary>
    IEnumerator LeaveTheCache(TextReader tr, string filename)
    {
        // The full text is read once so it can go both to CharaPreLoad and to a new line reader;
        // the reader passed in is used up after this.
        var sr = tr.ReadToEnd();
        tr = new StringReader(sr); //１行ずつ読み込みなおす

        // For the current scenario, characters are not preloaded and its [終了処理] marker does not
        // stop the scan.
        if (scenario != filename)
        {
            //あらかじめ次のシナリオ内の必要キャラクターをプリロード
            yield return CharaPreLoad(new StringReader(sr), sr, true);
        }

        while (true)
        {
            string tmp = tr.ReadLine();
            if (tmp == null) { break; }

            if (scenario != filename)
            {
                // In any other scenario, a line containing [終了処理] ends this level of the scan.
                if (tmp.IndexOf("[終了処理]") != -1)
                {
                    yield break; //終了
                }   
            }

            // Only [next lines containing " file" or " storage" are followed, with " file" tested
            // first. When eval= is present the parsed name goes into str but is not followed, and
            // scanning continues with the next line.
            if (tmp.IndexOf("[next ") != -1)
            {
                string str = string.Empty;

                if (tmp.IndexOf(" file") != -1)
                {
                    if (tmp.IndexOf("eval=") != -1)
                    {
                        int idx = tmp.IndexOf(" eval");
                        str = tmp.Substring(idx, tmp.Length - idx);
                        str = GetNameEqual(str, 0);
                    }
                    else
                    {
                        int idx = tmp.IndexOf(" file");
                        str = tmp.Substring(idx, tmp.Length - idx);
                        str = GetNameEqual(str, 0);

                        // A followed jump recurses into the named scenario and then ends this
                        // level, so each level follows at most one jump.
                        yield return LeaveTheCacheCheck(str); //次シナリオへ飛ばす
                        yield break; //外側のキャッシュ検査を終了する
                    }

                }
                else if (tmp.IndexOf(" storage") != -1)
                {
                    if (tmp.IndexOf("eval=") != -1)
                    {
                        int idx = tmp.IndexOf(" eval");
                        str = tmp.Substring(idx, tmp.Length - idx);
                        str = GetNameEqual(str, 0);
                    }
                    else
                    {
                        int idx = tmp.IndexOf(" storage");
                        str = tmp.Substring(idx, tmp.Length - idx);
                        str = GetNameEqual(str, 0);

                        yield return LeaveTheCacheCheck(str); //次シナリオへ飛ばす
                        yield break; //外側のキャッシュ検査を終了する
                    }
                }
            }
        }
        yield return null;
    }
    
    /// <summary>
    /// システムメニューをロードする
    /// </summary>
    void SystemMenuShow()
    {
        // Each call creates a new panel from systemmenuPrefab under the object named SystemMenu
        // and keeps it in systemmenuobj; the message window is hidden only when no choice list is
        // shown.
        audiomanager.PlaySysSEStart("sysse_ok");
        systemmenuobj = Instantiate(systemmenuPrefab);
        systemmenuobj.transform.SetParent(GameObject.Find("SystemMenu").transform, false);
        systemmenuobj.name = "SystemMenuPanel";
        systemmenuobj.GetComponent<SystemMenu>().SystemMenuShow();
        if (select == false) { messagescript.MessageHide(); }
    }

    /// <summary>
    /// メッセージウインドウ（選択肢表示中は選択肢）の表示・非表示を切り替える
    /// </summary>
    void MessageWindowShowHide()
    {
        // With a choice list present, toggles the choices and clears focus when they become
        // hidden; otherwise toggles the message window.
        if (select)
        {
            _selectobj.SetActive(!_selectobj.activeSelf);
            if (!_selectobj.activeSelf)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            }
        }
        else if (MessageWindow.show)
        {
            messagescript.MessageHide();
        }
        else
        {
            messagescript.MessageShow();
        }
    }

    #region Skip処理
    // オート&スキップのキャンセル後実行予定の処理
    void SkipEndAfterFunction()
    {
        // The flag is cleared first. The switch compares the exact strings written by the button
        // handlers, such as "SystemMenuShow()" from Button_SystemMenuShow; each case ends skip and
        // auto before running its call, an unmatched string runs nothing, and
        // skipend_afterfunction is emptied in every case.
        skipend_afterfuncFlag = false;
        switch (skipend_afterfunction)
        {
            case "StartCoroutine(QuickSave())":
                skip = false;
                skipend = true;
                auto = false;
                autoend = true;
                StartCoroutine(QuickSave());
                break;
            case "StartCoroutine(QuickLoad())":
                skip = false;
                skipend = true;
                auto = false;
                autoend = true;
                StartCoroutine(QuickLoad());
                break;
            case "BackLogChangeActive()":
                skip = false;
                skipend = true;
                auto = false;
                autoend = true;
                // talkobjname is emptied before the backlog opens, as in
                // Button_BackLogChangeActive.
                talkobjname = string.Empty;
                BackLogChangeActive();
                break;
            case "StartCoroutine(SelectJump())":
                // Only this case also resets axisX.
                axisX = false;
                skip = false;
                skipend = true;
                auto = false;
                autoend = true;
                StartCoroutine(SelectJump());
                break;
            case "StartCoroutine(KihonSousa())":
                skip = false;
                skipend = true;
                auto = false;
                autoend = true;
                StartCoroutine(KihonSousa());
                break;
            case "SystemMenuShow()":
                skip = false;
                skipend = true;
                auto = false;
                autoend = true;
                SystemMenuShow();
                break;
            case "MessageWindowShowHide()":
                skip = false;
                skipend = true;
                auto = false;
                autoend = true;
                MessageWindowShowHide();
                break;
        }
        skipend_afterfunction = string.Empty;
    }
    #endregion

    //メモリ上に読み込んだキャラ・背景等のメモリを可能な限り解放する
    IEnumerator CacheClear()
    {
        // cachewait is set here and not reset in this method.
        cachewait = true;
        // キャッシュクリア前に「スクリプト常駐リスト」を初期化（そうしないとスクリプト無効後に表示バグが起こる）
        FileManager.objlist.Clear();

        // Drops the dictionary entries for character body and face objects before those objects
        // are destroyed.
        FaceObjDic.Clear();
        BodyObjDic.Clear();

        //リソースのスプライト格納辞書のメモリを解放
        filemanager.InitSpriteDic();

        // Loops over CharaDic.Count, so CharaObjects and CharaFaceObjects must have at least that
        // many entries; each non-null entry is destroyed and set to null.
        for (int i = 0; i < CharaDic.Count; i++)
        {
            if (CharaObjects[i] != null)
            {
                Destroy(CharaObjects[i].gameObject);
                CharaObjects[i] = null;
            }
            if (CharaFaceObjects[i] != null)
            {
                Destroy(CharaFaceObjects[i].gameObject);
                CharaFaceObjects[i] = null;
            }
        }

        // The arrays are released so they hold no references while GC and UnloadUnusedAssets run.
        CharaObjects = null;
        CharaFaceObjects = null;

        //クラッシュ対策
        yield return null;

        //残ったオブジェクトやアセットを強制開放
        System.GC.Collect();
        // Waits for UnloadUnusedAssets to finish.
        yield return Resources.UnloadUnusedAssets();

        //クラッシュ対策
        yield return null;

        // New arrays are sized to the current CharaDic.Count with every slot null.
        CharaObjects = new GameObject[CharaDic.Count];
        CharaFaceObjects = new GameObject[CharaDic.Count];
    }

    #region ボタンの処理

    //バックログ表示ボタンの処理
    public void Button_BackLogChangeActive()
    {
        // While the choice list is visible the backlog button does nothing.
        if (select)
        {
            if (_selectobj.activeSelf) { return; } //選択肢が出ていたらスキップ
        }

        // inputed stops a second press from being handled; it is set here and not cleared in this
        // method.
        if (inputed == false)
        {
            inputed = true;
            // During skip the ok sound plays now and the backlog opens later through
            // SkipEndAfterFunction; otherwise skip and auto are ended at once and the backlog
            // opens immediately.
            if (skip)
            {
                skipend_afterfuncFlag = true;
                audiomanager.PlaySysSEStart("sysse_ok");
                skipend_afterfunction = "BackLogChangeActive()";
            }
            else
            {
                skip = false;
                skipend = true;
                auto = false;
                autoend = true;
                talkobjname = string.Empty;
                audiomanager.PlaySysSEStart("sysse_ok");
                BackLogChangeActive();
            }
        }
        else
        {
            return;
        }
    }

    public void Button_SystemMenuShow()
    {
        // Unlike the backlog button there is no inputed check and no sound here; SystemMenuShow
        // plays the ok sound itself when it runs.
        inputed = true;
        if (skip)
        {
            skipend_afterfuncFlag = true;
            skipend_afterfunction = "SystemMenuShow()";
        }
        else
        {
            skip = false;
            skipend = true;
            auto = false;
            autoend = true;
            SystemMenuShow();
        }
    }

    public void SkipAPP()
    {
        // While a choice is still present, only an OK dialog opens and nothing else changes.
        if (isSelectExist)
        {
            StartCoroutine(FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.skippingIsPossibleAfterTheNextTime)));
            return;
        }

        // The sprite cache, resident object list, backlog and audio are reset before any scene
        // change.
        filemanager.InitSpriteDic();
        FileManager.objlist.Clear();
        InitBackLog();

        audiomanager.StopAllAudio();

        //次のタッチ（再生位置）が[name_edit]があるかどうか判定
        TextReader tr = new StringReader(skipCheckStr); //保存していた次のシナリオを読み込み
        string tmp = string.Empty;
        int i = 0;
        // Unless isSkipNameEdit is set, the first line of skipCheckStr containing [name_edit]
        // sends play to ChangeName through Stopover, with advReturnLine set to the line after it:
        // a tag on the 5th line gives 6.
        while ((tmp = tr.ReadLine()) != null)
        {
            i++;
            if (tmp.TrimStart().Length == 0) { continue; }
            if (isSkipNameEdit == false)
            {
                if (tmp.IndexOf("[name_edit]") != -1)
                {
                    advReturn = true;
                    advReturnLine = i + 1;
                    Stopover.nextScene = "ChangeName";
                    Stopover.nowloading = true;
                    SceneManager.LoadScene("Stopover");
                    return;
                }
            }
        }

        // Otherwise the first of the BoolDic keys ScriptWork and StoryManager that is true picks
        // the destination scene directly; a missing key counts as false.
        bool scriptworkFlag = false;
        //全スキップ終了シーン
        if (BoolDic.TryGetValue("ScriptWork", out scriptworkFlag))
        {
            if (scriptworkFlag)
            {
                SceneManager.LoadScene("ScriptWorkTitle");
                return;
            }
        }
        bool storymanagerFlag = false;
        if (BoolDic.TryGetValue("StoryManager", out storymanagerFlag))
        {
            if (storymanagerFlag)
            {
                SceneManager.LoadScene("StoryManager");
                return;
            }
        }

        // Failing those, Stopover leads to returnScene, which is consumed once, or to Story when
        // it is empty, with Title1 set as the UI to return to.
        if (returnScene != string.Empty)
        {
            string scene = returnScene;
            returnScene = string.Empty;
            Stopover.nextScene = scene;
        }
        else
        {
            Stopover.nextScene = "Story";
        }

        Stopover.nowloading = true;
        ReturnSelectUI.returnUIName = "Title1";
        ReturnSelectUI.returnShowType = "Show";
        SceneManager.LoadScene("Stopover");
    }


    //ミュートボタン
    public void MutoOnOff()
    {
        // Reads MasterVolume from the mixer: exactly -80 dB switches to 0 dB, and any other value,
        // including a lowered but audible level, switches to -80 dB. Both Clamp calls return their
        // first argument because it already lies within -80 to 0.
        float muteF;
        AudioManager.Mixer.GetFloat("MasterVolume", out muteF);

        if (muteF == -80f)
        {
            AudioManager.Mixer.SetFloat("MasterVolume", Mathf.Clamp(0f, -80.0f, 0.0f));
        }
        else
        {
            AudioManager.Mixer.SetFloat("MasterVolume", Mathf.Clamp(-80f, -80.0f, 0.0f));
        }
    }

    //ボイス再生ボタン
    public void PlayVoice()
    {
        // The voice replays only when both voicedata and charanameStr are non-empty.
        if (voicedata != string.Empty && charanameStr != string.Empty)
        {
            StartCoroutine(audiomanager.PlayVoice(voicedata, charanameStr, 0));
        }
    }

    #endregion

    /// <summary>
    /// テキスト以外で[主人公]を発見しているかどうか
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    bool CheckTextInPlayerName(string text)
    {
        // Returns true when any of the three player-name tags appears anywhere in text; the tags
        // differ after 主人公, so "[主人公苗字]" is found only by the third check.
        if (text.IndexOf("[主人公]") != -1) { return true; }
        if (text.IndexOf("[主人公氏名]") != -1) { return true; }
        if (text.IndexOf("[主人公苗字]") != -1) { return true; }
        return false; //[主人公]コマンドをセリフ内で見つけていない
    }

    /// <summary>
    /// 自キャラと同じ立ち絵位置の他キャラを削除する
    /// </summary>
    /// <param name="charaNo"></param>
    /// <param name="checkPosX"></param>
    void DestroySamePositionChara(int charaNo, int checkPosX)
    {
        // Does nothing unless samePositionCharaDeleteMode is on. For every other index whose X
        // equals checkPosX and whose chara object exists, the body and face objects are destroyed
        // and its state becomes an empty array.
        if (!samePositionCharaDeleteMode) { return; }

        //他キャラの数だけループ
        for (int i = 0; i < CharaList.Count; i++)
        {
            //自分自身を削除することのないように
            if (i == charaNo)
            {
                continue;
            }

            //処理対象の立ち絵X
            if (CheckSamePositionChara(i, checkPosX))
            {
                GameObject obj;
                if ((obj = GameObject.Find("chara" + i)) != null)
                {
                    Destroy(obj); // 消去
                    Destroy(CharaFaceObjects[i]); // 消去
                    // Remove then Add replaces the state whether or not the key existed; Add alone
                    // would throw on an existing key.
                    CharaStateDic.Remove(CharaList[i]);
                    CharaStateDic.Add(CharaList[i], new string[] { });
                }
            }
        }
    }

    /// <summary>
    /// 他キャラと同じ立ち絵位置かどうか
    /// </summary>
    /// <param name="charaNo"></param>
    /// <returns></returns>
    bool CheckSamePositionChara(int charaNo, int checkPosX)
    {
        // False when the mode is off or the index is past the list; otherwise compares the stored
        // X, and the CharaPosXDic indexer throws KeyNotFoundException if that character has no
        // entry.
        if (!samePositionCharaDeleteMode) { return false; }

        //リストの範囲外判定
        if (charaNo >= CharaList.Count)
        {
            return false;
        }

        if (CharaPosXDic[CharaList[charaNo]] == checkPosX)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// キャラのResourcesプレハブを判別して、キャラプレハブの種類をわかりやすいように格納する
    /// </summary>
    /// <param name="index"></param>
    /// <param name="imagefile"></param>
    void CheckAndSetCharaPrefabTypeList(int index, string imagefile)
    {
        // Matches the file name without directory or extension, so "chara/common_typeB.prefab"
        // gives CommonTypeB; the match is case-sensitive and any other name gives Designated.
        // index must be valid for CharaPrefabTypeList.
        switch (Path.GetFileNameWithoutExtension(imagefile))
        {
            case "common_typeA":
                CharaPrefabTypeList[index] = CharaPrefabType.CommonTypeA;
                break;
            case "common_typeB":
                CharaPrefabTypeList[index] = CharaPrefabType.CommonTypeB;
                break;
            case "common_typeC":
                CharaPrefabTypeList[index] = CharaPrefabType.CommonTypeC;
                break;
            case "common_typeD":
                CharaPrefabTypeList[index] = CharaPrefabType.CommonTypeD;
                break;
            case "common_typeE":
                CharaPrefabTypeList[index] = CharaPrefabType.CommonTypeE;
                break;
            default:
                //個別指定
                CharaPrefabTypeList[index] = CharaPrefabType.Designated;
                break;
        }
    }
}
