using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.InteropServices;
using System.Linq;
using HashTable = System.Collections.Hashtable;
using UnityEngine.UI;
using Amazon.SimpleNotificationService.Model;
using Amazon.S3.Model;
using System.Text;
using UWP = UnityEngine.WSA;
using DATE = System.DateTime;
using SystemInfo = UnityEngine.SystemInfo;
using Debug = UnityEngine.Debug;
using LitJson;

#if UNITY_WEBGL
using AOT;
#endif

#if UNITY_ANDROID
using Tapjoy;
#endif

public partial class ADVManager : MonoBehaviour
{
    private IEnumerator MultiReadScript(ReadScriptMode readScriptMode, TextReader sr, bool main = true, string scenariofilename = null)
    {
        string _sr = sr.ReadToEnd();
        if (readScriptMode == ReadScriptMode.Normal)
        {
            skipCheckStr = _sr;
        }
        sr = new StringReader(_sr);

        bool canAddBlock = true;

        bool toTitle = false;
        bool preload = false;
        bool canAddLoadBlock = false;

        //メインループ（タイトルに戻る）
        if (main)
            toTitle = true;

        GameObject emptyobj = null;
        if (readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.Convert)
        {
            emptyobj = new GameObject();
        }

        List<string> layerlist = new List<string>();
        Dictionary<string, bool> layerCharaDic = new Dictionary<string, bool>();
        string[] loadlsearray = new string[8];

        int _skipToPointLine = 0;
        int _skipToPointBlock = 0;

        List<string> strlist = new List<string>();
        List<List<string>> strlistList = new List<List<string>>();
        string bgm_name = string.Empty;

        if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 9999;
        }

        if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock)
        {
            _UITransition.transform.SetLocalPosition(0f, 0f, 0f);
            skipToPointBlock = _loadblock;
        }

        if (readScriptMode == ReadScriptMode.Normal)
        {
            //リプレイの時の処理
            if (!isNormalPlay && replayLabel != null && replayLabel != string.Empty)
            {
                loadblock = 0;
                loadline = 0;

                string strbak = sr.ReadToEnd();
                sr = new StringReader(strbak);

                _loadline = 0;

                canAddBlock = true;
                bool endflag = false;

                for (string tmp; (tmp = sr.ReadLine()) != null;)
                {
                    if (tmp.TrimStart().Length == 0)
                    {
                        //空白処理
                        loadline++;
                        canAddBlock = true;
                        continue;
                    }
                    else
                    {
                        loadline++;

                        if (tmp.IndexOf(replayLabel) != -1 && tmp.Trim().Length == replayLabel.Length)
                        {
                            loadline++;
                            endflag = true;
                        }
                    }

                    if (tmp.Substring(0, 1) == ";")
                    {
                        //コメントスルーチェック
                        continue;
                    }
                    else if (tmp.Substring(0, 1) == "*")
                    {
                        //ラベルスルーチェック
                        continue;
                    }
                    else if (tmp.Substring(0, 1) == "#")
                    {
                        //＃スルーチェック
                        continue;
                    }
                    else if (tmp.Substring(0, 1) == "@")
                    {
                        continue;
                    }
                    else if (tmp.Substring(0, 1) == "[" && (!CheckTextInPlayerName(tmp)))
                    {
                        continue;
                    }

                    if (canAddBlock)
                    {
                        if (endflag)
                        {
                            string str = tmp + "\n" + sr.ReadToEnd();
                            sr = new StringReader(str);

                            _loadblock = loadblock;

                            loadline--;
                            break;
                        }
                        else
                        {
                            loadblock++;
                            canAddBlock = false;
                        }
                    }

                    sr = new StringReader(strbak);
                    for (int i = 0; i < loadline - 1; i++)
                    {
                        sr.ReadLine();
                    }
                }
                quickloadflag = true;
                replayLabel = string.Empty;
                //セーブ位置までスキップ
                yield return MultiReadScript(ReadScriptMode.SkipBlock, new StringReader(_sr));
                skipToPoint = false;

                string checkstr = sr.ReadToEnd();
                sr = new StringReader(checkstr);

                //次の処理に画像があったら先読みを行う
                StartCoroutine(CharaPreLoad(new StringReader(_sr), _sr));
                yield return CharaPreLoad(new StringReader(checkstr), _sr, false);
                _loadline = 0;
                _loadblock = 0;
            }
            //次の処理に画像があったら先読みを行う
            if (main && _loadline == 0 && !skipToPoint && !advReturn)
            {
                inputDisable = true;
                StartCoroutine(CharaPreLoad(new StringReader(_sr), _sr));
                if (cachewait) {
                    filemanager.preload = true;
                    cachewait = false;
                    QualitySettings.asyncUploadTimeSlice = 1;
                    QualitySettings.asyncUploadTimeSlice = 12;
                }
                yield return CharaPreLoad(new StringReader(_sr), _sr, false);
                inputDisable = false;
            }
        }

        if (main)
        {
            loadblock = 0;
            loadline = 0;
        }

        if (readScriptMode == ReadScriptMode.Normal)
        {
            if (main && convert)
            {
                Application.targetFrameRate = 9999;
            }
        }
        //高速読み込み用
        else if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 9999;
            skipToPoint = true;
        }

        //セーブファイルを読み込んだ時の処理
        if (readScriptMode == ReadScriptMode.Normal && main)
        {
            if (_loadline != 0 || _loadblock != 0)
            {
                if (_loadblock != 0)
                {
                    quickloadflag = true;
                }

                skipToPoint = true;
                skipToPointLine = _loadline;

                //セーブ位置までスキップ
                yield return MultiReadScript(ReadScriptMode.SkipBlock, new StringReader(_sr));
                loadblock = 0;
                skipToPointBlock = _loadblock;

                if (_loadblock != 0)
                {
                    string tmp = string.Empty;
                    canAddBlock = true;
                    skipToPointLine = 0;

                    string str = sr.ReadToEnd();
                    sr = new StringReader(str);

                    while ((tmp = sr.ReadLine()) != null)
                    {
                        if (tmp.TrimStart().Length == 0)
                        {
                            //空白処理
                            loadline++;
                            canAddBlock = true;
                            continue;
                        }
                        else
                        {
                            loadline++;
                        }

                        if (tmp.Substring(0, 1) == ";")
                        {
                            //コメントスルーチェック
                            continue;
                        }
                        else if (tmp.Substring(0, 1) == "*")
                        {
                            //ラベルスルーチェック
                            continue;
                        }
                        else if (tmp.Substring(0, 1) == "#")
                        {
                            //＃スルーチェック
                            continue;
                        }
                        else if (tmp.Substring(0, 1) == "@")
                        {
                            continue;
                        }
                        else if (tmp.Substring(0, 1) == "[" && (!CheckTextInPlayerName(tmp)))
                        {
                            continue;
                        }

                        if (canAddBlock)
                        {
                            if (loadblock >= skipToPointBlock)
                            {
                                string _str = tmp + "\n" + sr.ReadToEnd();
                                sr = new StringReader(_str);

                                loadline--;
                                break;
                            }
                            else
                            {
                                //再生ブロックに追加
                                loadblock++;
                                canAddBlock = false;
                            }
                        }
                    }

                    sr = new StringReader(str);
                    for (int i = 0; i < loadline - 1; i++)
                    {
                        sr.ReadLine();
                    }
                }
                else
                {
                    for (int i = 0; i < skipToPointLine; i++)
                    {
                        sr.ReadLine();
                        loadline++;
                    }
                }

                skipToPoint = false;

                string checkstr = sr.ReadToEnd();
                sr = new StringReader(checkstr);

                //次の処理に画像があったら先読みを行う
                StartCoroutine(CharaPreLoad(new StringReader(_sr), _sr));
                yield return CharaPreLoad(new StringReader(checkstr), _sr, false);
                _loadline = 0;
                _loadblock = 0;
            }
        }

        if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock)
        {
            TextAsset textasset = Resources.Load("scenarioconvert/" + Path.GetFileNameWithoutExtension(scenario) + "_conv") as TextAsset;
            if (textasset == null)
            {
                quickloadflag = false;
            }

            if (quickloadflag)
            {
                List<GameObject> objlist = new List<GameObject>();
                quickloadflag = false;

                List<List<string>> _strlistList = JsonMapper.ToObject<List<List<string>>>(textasset.text);
                List<string> _strlist = _strlistList[_loadblock];
                skipToPointBlock = _loadblock;

                List<string[]> strarraylist = JsonMapper.ToObject<List<string[]>>(_strlist[0]);
                for (int i = 0; i < CharaList.Count; i++)
                {
                    CharaStateDic[CharaList[i]] = strarraylist[i];
                }

                List<int> intlist = JsonMapper.ToObject<List<int>>(_strlist[1]);
                for (int i = 0; i < CharaList.Count; i++)
                {
                    CharaPosXDic[CharaList[i]] = intlist[i];
                }

                intlist = JsonMapper.ToObject<List<int>>(_strlist[2]);
                for (int i = 0; i < CharaList.Count; i++)
                {
                    CharaPosYDic[CharaList[i]] = intlist[i];
                }

                intlist = JsonMapper.ToObject<List<int>>(_strlist[3]);
                for (int i = 0; i < CharaList.Count; i++)
                {
                    CharaFaceDic[CharaList[i]] = intlist[i];
                }

                intlist = JsonMapper.ToObject<List<int>>(_strlist[4]);
                for (int i = 0; i < CharaList.Count; i++)
                {
                    CharaCheekDic[CharaList[i]] = intlist[i];
                }

                layerlist = JsonMapper.ToObject<List<string>>(_strlist[5]);
                stagetime = _strlist[6];
                loadbg = _strlist[7];
                loadcg = _strlist[8];
                quick_bgm_name = _strlist[9];
                loadlsearray = JsonMapper.ToObject<string[]>(_strlist[10]);

                windowface = _strlist[11];

                Texture2D _texture = null;
                Sprite _sprite = null;

                for (int i = 0; i < layerlist.Count; i++)
                {
                    GameObject obj = Instantiate(emptyobj, new Vector3(0, 0, 0), transform.rotation);

                    for (int j = 0; j < CharaList.Count; j++)
                    {
                        if (CharaList[j] == layerlist[i])
                        {
                            obj.name = "chara" + j;
                            break;
                        }
                    }

                    if (layerlist[i] == windowface)
                    {
                        obj.transform.SetParent(_windowCharaLayer.transform, false);
                    }
                    else
                    {
                        obj.transform.SetParent(_CharaLayer.transform, false);
                    }

                    obj.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                for (int i = 0; i < CharaList.Count; i++)
                {
                    if (GameObject.Find("chara" + i))
                        CharaObjects[i] = GameObject.Find("chara" + i);
                }

                for (int i = 0; i < CharaList.Count; i++)
                {
                    string imagefile = string.Empty;
                    string faceimagefile = string.Empty;
                    GameObject obj = null;
                    GameObject faceobj = null;

                    imagefile = GetBustUpFileName(i);
                    faceimagefile = GetBustUpFaceFileName(i);

                    if (imagefile != null)
                    {
                        if (faceimagefile == null || faceimagefile == string.Empty)
                        {
                            faceimagefile = Path.GetFileNameWithoutExtension(imagefile) + "_face" + Path.GetExtension(imagefile);
                        }

                        if (Path.GetExtension(imagefile).ToUpper() == ".PREFAB")
                        {
                            GameObject prefab = (GameObject)Resources.Load("chara/" + Path.GetFileNameWithoutExtension(imagefile)) as GameObject;
                            GameObject _prefab = (GameObject)Resources.Load("chara/" + Path.GetFileNameWithoutExtension(faceimagefile)) as GameObject;

                            //prefabが存在探索
                            if (prefab != null)
                            {
                                faceobj = GetAndInstantiateFaceObject(i, _prefab);
                                FaceObjDic[CharaList[i]] = _prefab;

                                obj = GetAndInstantiateBustUpObject(i, 0, 0, prefab);
                                BodyObjDic[CharaList[i]] = prefab;
                                objlist.Add(obj);
                                obj.SetActive(false);

                                if (faceobj != null)
                                {
                                    obj.transform.Find("base/face").GetComponent<charatest>().SetRawImage(faceobj);
                                    faceobj.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range = CharaFaceDic[CharaList[i]];
                                    faceobj.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range = CharaCheekDic[CharaList[i]];
                                }
                            }
                        }
                        else
                        {
                            Texture2D texture = null;
                            Sprite sprite = null;

                            if (imagefile != null)
                            {
                                if (filemanager.FileExists(imagefile))
                                {
                                    using (WWW www = new WWW(FileManager.URI + filemanager.CharaFilePath(imagefile)))
                                    {
                                        do { } while (!www.isDone);

                                        texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                                        texture.LoadImage(www.bytes);
                                    }
                                }
                                else
                                {
                                    texture = null;
                                    sprite = Resources.Load<Sprite>("chara/" + Path.GetFileNameWithoutExtension(imagefile));
                                }
                            }
                            else
                            {
                                texture = null;
                            }
                            obj = GetAndInstantiateBustUpObject(i, 0, 0, charaprefab);

                            UnityEngine.UI.Image objImage = obj.GetComponent<UnityEngine.UI.Image>();

                            if (imagefile != null)
                            {
                                if (texture != null)
                                {
                                    objImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                                }
                                else
                                {
                                    objImage.sprite = sprite;
                                }
                            }
                            objImage.SetNativeSize();
                        }

                        if (obj != null)
                        {
                            obj.transform.SetLocalPositionX(CharaPosXDic[CharaList[i]]);
                            CanvasGroup canvasGroup = obj.GetComponent<CanvasGroup>();
                        }
                    }

                    CharaObjects[i] = obj;
                    CharaFaceObjects[i] = faceobj;
                }

                yield return null;

                string _filename = Path.GetFileNameWithoutExtension(loadbg) + stagetime + Path.GetExtension(loadbg);
                string filename_whithout_stagetime = Path.GetFileNameWithoutExtension(loadbg) + Path.GetExtension(loadbg);

                Texture2D_Sprite texture_sprite = GetTexture2D_Sprite_BG(_filename, filename_whithout_stagetime);
                _texture = texture_sprite.texture;
                _sprite = texture_sprite.sprite;

                bgimage.color = new Color(1f, 1f, 1f, 1f);
                bgimage_prev.sprite = null;
                bgimage_prev.enabled = false;

                if (_texture != null)
                {
                    bgimage.sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), Vector2.zero);
                }
                else if (_sprite != null)
                {
                    bgimage.sprite = _sprite;
                }
                bgimage.SetNativeSize();

                if (_texture == null && _sprite == null)
                {
                    bgimage.color = new Color(1f, 1f, 1f, 0f);
                }

                if (loadcg != null && loadcg != string.Empty)
                {
                    Texture2D _texturecg = null;
                    Sprite _spritecg = null;

                    Texture2D_Sprite texture_sprite_cg = GetTexture2D_Sprite_CG(loadcg);
                    _texturecg = texture_sprite_cg.texture;
                    _spritecg = texture_sprite_cg.sprite;

                    if (_texturecg != null)
                    {
                        cgimage_prev.sprite = null;
                        cgimage_prev.enabled = false;

                        cgimage.color = new Color(1f, 1f, 1f, 1f);
                        cgimage.sprite = Sprite.Create(_texturecg, new Rect(0, 0, _texturecg.width, _texturecg.height), Vector2.zero);
                        cgimage.SetNativeSize();
                    }
                    else if (_spritecg != null)
                    {
                        cgimage_prev.sprite = null;
                        cgimage_prev.enabled = false;

                        cgimage.color = new Color(1f, 1f, 1f, 1f);
                        cgimage.sprite = _spritecg;
                        cgimage.SetNativeSize();
                    }
                }

                if (quick_bgm_name != string.Empty)
                {
                    StartCoroutine(audiomanager.PlayBGM(quick_bgm_name));
                }

                for (int i = 0; i < loadlsearray.Length; i++)
                {
                    if (loadlsearray[i] != null && loadlsearray[i] != string.Empty)
                    {
                        StartCoroutine(audiomanager.PlayLSE(loadlsearray[i], i));
                    }
                }

                for (int i = 0; i < objlist.Count; i++)
                {
                    objlist[i].SetActive(true);
                }

                yield return null;

                objlist.Clear();

                QualitySettings.vSyncCount = 1;
                Application.targetFrameRate = 60;

                skipToPointLineFlag = false;

                Destroy(emptyobj);

                yield break;
            }
        }

        for (string tmp; (tmp = sr.ReadLine()) != null;)
        {
            wait = 0;

            if (main)
            {
                //スキップ終了判定
                if (readScriptMode == ReadScriptMode.Normal)
                {
                    loadline++;

                    if (advReturn)
                    {
                        if (loadline < advReturnLine)
                            continue;

                        skipCheckStr = sr.ReadToEnd();
                        sr = new StringReader(skipCheckStr);
                        advReturn = false;
                    }

                    if (!fpschanged && skip)
                    {
                        QualitySettings.vSyncCount = 1;
                        Application.targetFrameRate = 30;
                        fpschanged = true;
                    }
                    else if (fpschanged && !skip)
                    {
                        QualitySettings.vSyncCount = 1;
                        Application.targetFrameRate = 30;
                        fpschanged = false;
                    }
                }

                if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                {
                    QualitySettings.vSyncCount = 0;
                    Application.targetFrameRate = 9999;
                    _skipToPointLine++;
                }
            }

            if (tmp.TrimStart().Length == 0)
            {
                //空白処理
                if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock)
                {
                    canAddBlock = true;
                }
            }
            else
            {
                //空白じゃない
                if (target != null)
                {
                    //ターゲットが見つからない時は最初から探索する
                    if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                    {
                        if (!targetcheck)
                        {
                            targetcheck = true;
                            sr = new StringReader(_sr);
                            continue;
                        }
                    }

                    if (target.Substring(0, 1) != "*")
                    {
                        target = null;
                    }
                    else if (target == tmp.Split(new char[] { '|' })[0])
                    {
                        //見つかった

                        target = null;

                        if (readScriptMode == ReadScriptMode.Normal)
                        {
                            string str = sr.ReadToEnd();
                            sr = new StringReader(str);
                        }
                    }
                    else
                    {
                        if (readScriptMode == ReadScriptMode.Normal && !targetcheck)
                        {
                            loadline = 0;

                            targetcheck = true;

                            //最初から最後まで探索
                            sr = new StringReader(_sr);
                        }
                        continue;
                    }
                    targetcheck = false;

                }

                if (tmp.Substring(0, 1) == ";")
                {
                    //コメントスルーチェック
                    continue;
                }
                else if (tmp.Substring(0, 1) == "*")
                {
                    //ラベルスルーチェック
                    continue;
                }
                else if (tmp.Substring(0, 1) == "#")
                {
                    //＃スルーチェック
                    continue;
                }
                else if (tmp.Substring(0, 1) == "@")
                {
                    charaname.text = string.Empty;
                    maintext.gameObject.SetActive(false);
                    maintext.text = string.Empty;
                    maintext.gameObject.SetActive(true);

                    if (tmp.IndexOf("@varadd ") != -1)
                    {
                        string str;
                        int _vindex = tmp.IndexOf(" value");
                        str = tmp.Substring(_vindex, tmp.Length - _vindex);
                        str = GetNameEqual(str);

                        int value = 0;
                        int.TryParse(str, out value);
                    }
                    if (tmp.IndexOf("@scenariotitle ") != -1)
                    {
                        string str;
                        int _vindex = tmp.IndexOf(" label");
                        str = tmp.Substring(_vindex, tmp.Length - _vindex);
                        str = GetNameEqual(str);

                        scenarioTitle = str;
                    }
                    if (tmp.IndexOf("@replayflag ") != -1)
                    {
                        string _label;
                        int _vindex = tmp.IndexOf(" label");
                        _label = tmp.Substring(_vindex, tmp.Length - _vindex);
                        _label = GetNameEqual(_label);
                        AlreadyRead_Scenario[_label] = 1;
                    }
                    if (tmp.IndexOf("@battleflag ") != -1)
                    {
                        string _label;
                        int _vindex = tmp.IndexOf(" label");
                        _label = tmp.Substring(_vindex, tmp.Length - _vindex);
                        _label = GetNameEqual(_label);
                        AlreadyRead_Battle[_label] = 1;
                    }
                    if (tmp.IndexOf("@seljumpregister ") != -1)
                    {
                        string str;
                        int _vindex = 0;
                        if (tmp.IndexOf(" flag") != -1)
                        {
                            _vindex = tmp.IndexOf(" flag");
                            str = tmp.Substring(_vindex, tmp.Length - _vindex);
                            str = GetNameEqual(str);
                            selJumpFlag = str;
                        }
                        _vindex = tmp.IndexOf(" scenario");
                        str = tmp.Substring(_vindex, tmp.Length - _vindex);
                        str = GetNameEqual(str);
                        selJumpScenario = str;

                        _vindex = tmp.IndexOf(" label");
                        str = tmp.Substring(_vindex, tmp.Length - _vindex);
                        str = GetNameEqual(str);
                        selJumpLabel = str;

                        _vindex = tmp.IndexOf(" month");
                        str = tmp.Substring(_vindex, tmp.Length - _vindex);
                        str = GetNameEqual(str);

                        int _jumpvalue = -1;
                        int.TryParse(str, out _jumpvalue);

                        selJump_date_month = _jumpvalue;

                        _vindex = tmp.IndexOf(" day");
                        str = tmp.Substring(_vindex, tmp.Length - _vindex);
                        str = GetNameEqual(str);

                        _jumpvalue = -1;
                        int.TryParse(str, out _jumpvalue);

                        selJump_date_day = _jumpvalue;

                        _vindex = tmp.IndexOf(" times");
                        str = tmp.Substring(_vindex, tmp.Length - _vindex);
                        str = GetNameEqual(str);

                        _jumpvalue = -1;
                        int.TryParse(str, out _jumpvalue);

                        selJump_date_time = _jumpvalue;
                    }
                    if (tmp.IndexOf("@seljumpflag ") != -1)
                    {
                        string _label;
                        int _vindex = tmp.IndexOf(" var");
                        _label = tmp.Substring(_vindex, tmp.Length - _vindex);
                        _label = GetNameEqual(_label);
                        AlreadyRead_SelectJump[_label] = 1;
                    }
                    if (tmp.IndexOf("@awordtrophy ") != -1)
                    {
                        string str;
                        int _vindex = tmp.IndexOf(" value");
                        str = tmp.Substring(_vindex, tmp.Length - _vindex);
                        str = GetNameEqual(str);

                        int value = -1;
                        int.TryParse(str, out value);
                    }
                    continue;
                }
                else if (tmp.Substring(0, 1) == "[" && (!CheckTextInPlayerName(tmp)))
                {
                    charaname.text = string.Empty;
                    maintext.gameObject.SetActive(false);
                    maintext.text = string.Empty;
                    maintext.gameObject.SetActive(true);

                    string str = string.Empty;

                    if (readScriptMode == ReadScriptMode.Normal)
                    {
                        if (!isNormalPlay)
                        {
                            if (isStillRePlay)
                            {
                                //回想モードのシナリオシーン連続再生
                                if (tmp.IndexOf("[stillreplayend]") != -1)
                                {
                                    audiomanager.StopAllAudio();
                                    yield return AllImageDelete("[allimage delete]");

                                    isStillRePlay = false;
                                    Stopover.nextScene = "CGmode";
                                    Stopover.nowloading = true;
                                    UnityEngine.SceneManagement.SceneManager.LoadScene("Stopover");
                                }
                            }
                            else
                            {
                                //リプレイルームのシナリオシーン連続再生
                                if (tmp.IndexOf("[replayend]") != -1)
                                {
                                    audiomanager.StopAllAudio();
                                    yield return AllImageDelete("[allimage delete]");

                                    Stopover.nextScene = "SceneReplayRoom";
                                    Stopover.nowloading = true;
                                    UnityEngine.SceneManagement.SceneManager.LoadScene("Stopover");
                                }
                            }
                        }

                        if (tmp.IndexOf("[movie ") != -1)
                        {
                            if (tmp.IndexOf(" file") != -1)
                            {
                                int index = tmp.IndexOf(" file");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);

                                advReturn = true;
                                advReturnLine = loadline + 1;

                                Movie.nextscene = "Main";
                                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Movie");
                                yield break;
                            }
                            else if (tmp.IndexOf(" storage") != -1)
                            {
                                int index = tmp.IndexOf(" storage");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);

                                advReturn = true;
                                advReturnLine = loadline + 1;

                                Movie.nextscene = "Main";
                                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Movie");
                                yield break;
                            }
                        }
                        //主人公の名前編集
                        if (!isSkipNameEdit && tmp.IndexOf("[name_edit]") != -1)
                        {
                            audiomanager.StopAllAudio();

                            advReturn = true;
                            advReturnLine = loadline + 1;
                            Stopover.nextScene = "ChangeName";
                            Stopover.nowloading = true;
                            UnityEngine.SceneManagement.SceneManager.LoadScene("Stopover");

                            yield break;
                        }
                        //用意されたレイヤタグ
                        if (tmp.IndexOf("[aicatch]") != -1)
                        {
                            yield return AiCatch();
                        }
                        if (tmp.IndexOf("[messageoff]") != -1)
                        {
                            messagescript.MessageHide();
                        }
                        if (tmp.IndexOf("[messageon]") != -1)
                        {
                            messagescript.MessageShow();
                        }
                        if (tmp.IndexOf("[clearvoice ") != -1)
                        {
                            skip = false;
                            skipend = true;
                            auto = false;
                            autoend = true;

                            if (tmp.IndexOf(" evfile=") != -1)
                            {
                                int index = tmp.IndexOf(" evfile");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);
                                yield return EVFunc("[" + str + "]");
                            }
                            if (tmp.IndexOf(" voice=") != -1)
                            {
                                int index = tmp.IndexOf(" voice");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);

                                string voicestr = string.Empty;

                                if (Path.GetExtension(str) == string.Empty)
                                {
                                    voicestr = str + ".wav";
                                }
                                else
                                {
                                    voicestr = str;
                                }

                                string charastr = string.Empty;

                                if (tmp.IndexOf(" chara=") != -1)
                                {
                                    index = tmp.IndexOf(" chara");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = GetNameEqual(str);

                                    charastr = str;
                                }

                                if (charastr != string.Empty)
                                    yield return audiomanager.PlayVoice(voicestr, charastr);
                                else
                                    yield return audiomanager.PlayVoice(voicestr);

                                while (audiomanager.GetVoiceisPlay(0) || audiomanager.GetVoiceTime(0) != 0f)
                                    yield return null;

                                yield return AllImageDelete("[allimage delete]");
                            }
                        }
                        if (tmp.IndexOf("[datecutin ") != -1)
                        {
                            int index = tmp.IndexOf(" month");
                            str = tmp.Substring(index, tmp.Length - index);
                            str = GetNameEqual(str);

                            int.TryParse(str, out date_month);

                            index = tmp.IndexOf(" day");
                            str = tmp.Substring(index, tmp.Length - index);
                            str = GetNameEqual(str);

                            int.TryParse(str, out date_day);

                            index = tmp.IndexOf(" times");
                            str = tmp.Substring(index, tmp.Length - index);
                            str = GetNameEqual(str);

                            int.TryParse(str, out date_time);

                            DateCutIn.SetActive(true);
                            int dateframe = 0;
                            while (dateframe < 60 * 5 + 5)
                            {
                                if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began
                                    || Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Circle") || Input.GetMouseButtonDown(0))
                                    break;
                                dateframe++;
                                yield return null;
                            }
                            DateCutIn.SetActive(false);
                        }
                    }

                    if (tmp.IndexOf("[cacheclear]") != -1)
                    {
                        if (readScriptMode == ReadScriptMode.Normal)
                        {
                            yield return CacheClear();
                        }
                        if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                        {
                            System.GC.Collect();
                            Resources.UnloadUnusedAssets();
                        }
                    }

                    if (tmp.IndexOf("[begintrans") != -1)
                    {
                        if (readScriptMode == ReadScriptMode.Normal)
                        {
                            transition.gameObject.SetActive(true);
                            yield return transition.SetPrevRenderTexture();
                            transition.gameObject.SetActive(false);
                        }

                        begintrans = true;
                    }
                    if (tmp.IndexOf("[endtrans") != -1)
                    {
                        begintrans = false;

                        //targetフレームでゴールに到達させる必要がある
                        int time = 0;

                        if (readScriptMode == ReadScriptMode.Normal)
                        {
                            for (int i = 0; i < coroutineList.Count; i++)
                            {
                                StartCoroutine(coroutineList[i]);
                            }
                            coroutineList.Clear();

                            if (tmp.IndexOf(" universal") != -1)
                            {
                                universal = true;

                                int index = tmp.IndexOf(" rule");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);

                                string rule = str;

                                if (tmp.IndexOf(" time") != -1)
                                {
                                    index = tmp.IndexOf(" time");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = GetNameEqual(str);

                                    int output;
                                    bool checkwait = int.TryParse(str, out output);
                                    if (checkwait)
                                    {
                                        transition.gameObject.SetActive(true);
                                        alphaTransition.SetActive(true);
                                        yield return transition.StartTransition(rule, new Color(0f, 0f, 0f, 0f), output);
                                        transition.gameObject.SetActive(false);
                                        alphaTransition.SetActive(false);
                                    }
                                }

                                universal = false;
                            }
                        }
                        if (tmp.IndexOf(" time") != -1)
                        {
                            int _tindex = tmp.IndexOf(" time");
                            str = tmp.Substring(_tindex, tmp.Length - _tindex);
                            str = GetNameEqual(str);

                            int output;
                            bool checkwait = int.TryParse(str, out output);
                            if (checkwait)
                            {
                                time = output;
                            }
                        }
                        if (tmp.IndexOf(" wait") != -1)
                        {
                            int _windex = tmp.IndexOf(" wait");
                            str = tmp.Substring(_windex, tmp.Length - _windex);
                            str = GetNameEqual(str);

                            int output;
                            bool checkwait = int.TryParse(str, out output);
                            if (checkwait)
                            {
                                wait = output;
                            }

                            wait = time + wait;
                        }
                    }
                    //束縛処理開始

                    str = tmp.TrimStart();
                    str = str.Split(new char[] { '[' })[1];
                    str = str.Split(new char[] { ' ' })[0];
                    str = str.Split(new char[] { ']' })[0];

                    str = ParseMacro(str);

                    if (str != string.Empty)
                    {
                        // シナリオファイル
                        // TextReader を ReadScript に渡す
                        TextReader _tr = new StringReader(str);
                        if (readScriptMode == ReadScriptMode.Normal)
                        {
                            yield return MultiReadScript(ReadScriptMode.Normal, _tr, false);
                        }
                        if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock)
                        {
                            yield return MultiReadScript(ReadScriptMode.SkipBlock, _tr, false);
                        }
                        if (readScriptMode == ReadScriptMode.Convert)
                        {
                            yield return MultiReadScript(ReadScriptMode.Convert, _tr, false, scenariofilename);
                        }
                    }
                    //束縛処理終了

                    if (readScriptMode == ReadScriptMode.Normal)
                    {
                        if (!convert)
                        {
                            //select
                            if (tmp.IndexOf("[seladd") != -1)
                            {
                                if (selline == 0)
                                {
                                    //select文開始行
                                    selline = loadline;
                                }

                                str = string.Empty;


                                if (tmp.IndexOf(" text=") != -1)
                                {
                                    int _sindex = tmp.IndexOf(" text=");
                                    str = tmp.Substring(_sindex, tmp.Length - _sindex);
                                    str = GetNameEqual(str, 1);

                                    seltextList.Add(str);
                                }
                                else
                                {
                                    seltextList.Add(string.Empty);
                                }
                                if (tmp.IndexOf(" target=") != -1)
                                {
                                    int _sindex = tmp.IndexOf(" target=");
                                    str = tmp.Substring(_sindex, tmp.Length - _sindex);
                                    str = GetNameEqual(str);

                                    seltargetList.Add(str);
                                }
                                else
                                {
                                    seltargetList.Add(null);
                                }
                                if (tmp.IndexOf(" trustadd=") != -1)
                                {
                                    int _sindex = tmp.IndexOf(" trustadd=");
                                    str = tmp.Substring(_sindex, tmp.Length - _sindex);
                                    str = GetNameEqual(str);

                                    int _value = 0;
                                    int.TryParse(str, out _value);

                                    seltrustList.Add(_value);
                                }
                                else
                                {
                                    seltrustList.Add(0);
                                }

                                if (tmp.IndexOf(" trustno=") != -1)
                                {
                                    int _sindex = tmp.IndexOf(" trustno=");
                                    str = tmp.Substring(_sindex, tmp.Length - _sindex);
                                    str = GetNameEqual(str);

                                    int _value = 0;
                                    int.TryParse(str, out _value);

                                    seltrustTargetList.Add(_value);
                                }
                                else
                                {
                                    seltrustTargetList.Add(trustTarget);
                                }
                                continue;
                            }
                            else if (tmp.IndexOf("[select") != -1)
                            {
                                select = true;
                                SetSelectButton();

                                saveloadline = selline - 1;

                                while (select)
                                {
                                    if (sceneback)
                                    {
                                        sceneback = false;
                                        inputDisable = false;
                                    }

                                    if (skipend_afterfuncFlag)
                                    {
                                        SkipEndAfterFunction();
                                    }

                                    yield return null;
                                }

                                selline = 0;

                                seltextList.Clear();
                                seltargetList.Clear();
                                seltrustList.Clear();
                                seltrustTargetList.Clear();
                                continue;
                            }

                            //スクリプトファイル遷移
                            //evalしか機能させない
                            if (!convert && tmp.IndexOf("[next") != -1)
                            {
                                str = string.Empty;

                                if (tmp.IndexOf(" file") != -1)
                                {

                                    if (tmp.IndexOf("eval=") != -1)
                                    {
                                        int index = tmp.IndexOf(" eval");
                                        str = tmp.Substring(index, tmp.Length - index);
                                        str = GetNameEqual(str);
                                    }
                                    else
                                    {
                                        int index = tmp.IndexOf(" file");
                                        str = tmp.Substring(index, tmp.Length - index);
                                        str = GetNameEqual(str);

                                        if (!Reminiscence)
                                        {
                                            StartCoroutine(ReadScript(str));
                                        }
                                        yield break;
                                    }

                                }
                                else if (tmp.IndexOf(" storage") != -1)
                                {
                                    if (tmp.IndexOf("eval=") != -1)
                                    {
                                        int index = tmp.IndexOf(" eval");
                                        str = tmp.Substring(index, tmp.Length - index);
                                        str = GetNameEqual(str);
                                    }
                                    else
                                    {
                                        int index = tmp.IndexOf(" storage");
                                        str = tmp.Substring(index, tmp.Length - index);
                                        str = GetNameEqual(str);

                                        if (!Reminiscence)
                                        {
                                            StartCoroutine(ReadScript(str));
                                        }
                                        yield break;
                                    }
                                }
                                else if (tmp.IndexOf(" target") != -1)
                                {
                                    if (tmp.IndexOf("!(f.isDefaultName)") != -1)
                                    {
                                        if (playername != playerdefaultname)
                                        {
                                            int index = tmp.IndexOf(" target");
                                            str = tmp.Substring(index, tmp.Length - index);
                                            str = GetNameEqual(str);

                                            target = str;

                                            continue;
                                        }
                                    }
                                    else if (tmp.IndexOf("eval=") != -1)
                                    {
                                        int index = tmp.IndexOf(" eval");
                                        str = tmp.Substring(index, tmp.Length - index);
                                        str = GetNameEqual(str);

                                        bool tmpvalue = false;
                                        BoolDic.TryGetValue(str, out tmpvalue);

                                        if (tmpvalue)
                                        {
                                            index = tmp.IndexOf(" target");
                                            str = tmp.Substring(index, tmp.Length - index);
                                            str = GetNameEqual(str);

                                            target = str;


                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        int index = tmp.IndexOf(" target");
                                        str = tmp.Substring(index, tmp.Length - index);
                                        str = GetNameEqual(str);

                                        target = str;

                                        continue;
                                    }
                                }

                            }

                        }
                    }
                    if (readScriptMode == ReadScriptMode.Convert && tmp.IndexOf("[select") != -1 && main)
                    {
                        List<string[]> strarraylist = new List<string[]>();
                        for (int i = 0; i < CharaList.Count; i++)
                        {
                            strarraylist.Add(CharaStateDic[CharaList[i]]);
                        }
                        strlist.Add(JsonMapper.ToJson(strarraylist));

                        List<int> intlist = new List<int>();

                        for (int i = 0; i < CharaList.Count; i++)
                        {
                            intlist.Add(CharaPosXDic[CharaList[i]]);
                        }
                        strlist.Add(JsonMapper.ToJson(intlist));

                        intlist = new List<int>();
                        for (int i = 0; i < CharaList.Count; i++)
                        {
                            intlist.Add(CharaPosYDic[CharaList[i]]);
                        }
                        strlist.Add(JsonMapper.ToJson(intlist));

                        intlist = new List<int>();
                        for (int i = 0; i < CharaList.Count; i++)
                        {
                            intlist.Add(CharaFaceDic[CharaList[i]]);
                        }
                        strlist.Add(JsonMapper.ToJson(intlist));

                        intlist = new List<int>();
                        for (int i = 0; i < CharaList.Count; i++)
                        {
                            intlist.Add(CharaCheekDic[CharaList[i]]);
                        }
                        strlist.Add(JsonMapper.ToJson(intlist));

                        List<string> layerlistsave = new List<string>(layerlist);
                        for (int i = 0; i < layerlistsave.Count; i++)
                        {
                            for (int j = 0; j < CharaList.Count; j++)
                            {
                                if (layerlistsave[i] == CharaList[j])
                                {
                                    layerlistsave[i] = "chara" + j;
                                }
                            }
                        }
                        strlist.Add(JsonMapper.ToJson(layerlistsave));

                        strlist.Add(stagetime);

                        strlist.Add(loadbg);
                        strlist.Add(loadcg);
                        strlist.Add(bgm_name);
                        strlist.Add(JsonMapper.ToJson(loadlsearray));

                        strlist.Add(windowface);

                        strlistList.Add(new List<string>(strlist));
                        strlist.Clear();

                        loadblock++;
                    }

                    if (tmp.IndexOf("[env ") != -1)
                    {
                        //環境演出のパラメータに入っているキーワードだけでは機能させない
                        //環境演出はパラが先頭に必ず付いている
                        if (readScriptMode == ReadScriptMode.Normal)
                        {
                            if (tmp.IndexOf(" ガクガク ") != -1 || tmp.IndexOf(" ガクガク]") != -1)
                            {
                                StartCoroutine(EnvAction(tmp, "ガクガク"));
                            }
                            if (tmp.IndexOf(" ガクガク大 ") != -1 || tmp.IndexOf(" ガクガク大]") != -1)
                            {
                                StartCoroutine(EnvAction(tmp, "ガクガク大"));
                            }
                            if (tmp.IndexOf(" カメラガクガク ") != -1 || tmp.IndexOf(" カメラガクガク]") != -1)
                            {
                                StartCoroutine(EnvAction(tmp, "カメラガクガク"));
                            }
                            if (tmp.IndexOf(" カメラ移動") != -1 || tmp.IndexOf(" カメラ移動]") != -1)
                            {
                                StartCoroutine(EnvAction(tmp, "カメラ移動"));
                            }
                        }
                        if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                        {
                            int index = 0;
                            if (tmp.IndexOf(" カメラ移動") != -1)
                            {
                                if (tmp.IndexOf(" xpos") != -1)
                                {
                                    index = tmp.IndexOf(" xpos");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = str.Split(new char[] { '=' })[1];
                                    str = str.TrimStart();
                                    str = str.Split(new char[] { ' ' })[0];
                                    str = str.Split(new char[] { ']' })[0];

                                    float value = int.Parse(str);
                                    _UITransition.transform.SetLocalPositionX(-(int)value);
                                }
                                if (tmp.IndexOf(" ypos") != -1)
                                {
                                    index = tmp.IndexOf(" ypos");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = str.Split(new char[] { '=' })[1];
                                    str = str.TrimStart();
                                    str = str.Split(new char[] { ' ' })[0];
                                    str = str.Split(new char[] { ']' })[0];

                                    float value = int.Parse(str);
                                    _UITransition.transform.SetLocalPositionY(-(int)value);
                                }
                                if (tmp.IndexOf(" zpos") != -1)
                                {
                                    index = tmp.IndexOf(" zpos");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = str.Split(new char[] { '=' })[1];
                                    str = str.TrimStart();
                                    str = str.Split(new char[] { ' ' })[0];
                                    str = str.Split(new char[] { ']' })[0];

                                    float value = int.Parse(str);
                                    _UITransition.transform.SetLocalPositionZ(-(int)value);
                                }
                            }
                        }
                        continue;
                    }

                    if (tmp.IndexOf("[allimage") != -1)
                    {
                        if (readScriptMode == ReadScriptMode.Normal)
                        {
                            if (!begintrans)
                            {
                                yield return AllImageDelete(tmp);
                            }
                            else
                            {
                                coroutineList.Add(AllImageDelete(tmp));
                            }
                        }
                        if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                        {
                            if (tmp.IndexOf("[allimage") != -1)
                            {
                                if (tmp.IndexOf(" hide") != -1 || tmp.IndexOf(" delete") != -1)
                                {
                                    List<GameObject> charaDeleteObjList = new List<GameObject>();

                                    for (int i = 0; i < CharaDic.Count; i++)
                                    {

                                        GameObject _obj = CharaObjects[i];
                                        if (_obj != null)
                                        {
                                            charaDeleteObjList.Add(_obj);
                                        }

                                        _obj = CharaFaceObjects[i];
                                        if (_obj != null)
                                        {
                                            charaDeleteObjList.Add(_obj);
                                        }

                                        if ("chara" + i == windowface)
                                        {
                                            CharaStateDic.Remove(CharaList[i]);
                                            CharaStateDic.Add(CharaList[i], new string[0]);
                                        }
                                        else
                                        {
                                            CharaStateDic.Remove(CharaList[i]);
                                            CharaStateDic.Add(CharaList[i], new string[0]);
                                        }
                                    }

                                    for (int i = charaDeleteObjList.Count - 1; i >= 0; i--)
                                    {
                                        Destroy(charaDeleteObjList[i]);
                                    }
                                    loadbg = string.Empty;
                                    loadcg = string.Empty;
                                    layerlist.Clear();
                                    layerCharaDic.Clear();
                                }
                            }
                        }
                    }

                    if (tmp.IndexOf("[charaimage") != -1)
                    {
                        if (readScriptMode == ReadScriptMode.Normal)
                        {
                            if (!begintrans)
                            {
                                yield return CharaImageDelete(tmp);
                            }
                            else
                            {
                                coroutineList.Add(CharaImageDelete(tmp));
                            }
                        }
                        if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                        {
                            List<GameObject> charaDeleteObjList = new List<GameObject>();
                            if (tmp.IndexOf(" hide") != -1 || tmp.IndexOf(" delete") != -1)
                            {
                                for (int i = 0; i < CharaDic.Count; i++)
                                {

                                    GameObject _obj = CharaObjects[i];
                                    if (_obj != null)
                                    {
                                        charaDeleteObjList.Add(_obj);
                                    }

                                    _obj = CharaFaceObjects[i];
                                    if (_obj != null)
                                    {
                                        charaDeleteObjList.Add(_obj);
                                    }

                                    if ("chara" + i == windowface)
                                    {
                                        CharaStateDic.Remove(CharaList[i]);
                                        CharaStateDic.Add(CharaList[i], new string[0]);
                                    }
                                    else
                                    {
                                        CharaStateDic.Remove(CharaList[i]);
                                        CharaStateDic.Add(CharaList[i], new string[0]);
                                    }
                                }

                                for (int i = charaDeleteObjList.Count - 1; i >= 0; i--)
                                {
                                    Destroy(charaDeleteObjList[i]);
                                }

                                layerlist.Clear();
                                layerCharaDic.Clear();
                            }
                        }
                    }

                    if (tmp.IndexOf("[se") != -1)
                    {
                        if (skip && tmp.IndexOf("stop") == -1)
                        {
                            continue;
                        }

                        str = string.Empty;

                        int index = 0;
                        int _channel = 0;
                        if (tmp.IndexOf(" channel") != -1)
                        {
                            index = tmp.IndexOf(" channel");
                            str = tmp.Substring(index, tmp.Length - index);
                            str = GetNameEqual(str);


                            int value;
                            bool checkwait = int.TryParse(str, out value);
                            if (checkwait)
                            {
                                _channel = value;
                            }
                        }

                        if (tmp.IndexOf(" file") != -1)
                        {
                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                index = tmp.IndexOf(" file");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);

                                if (Path.GetExtension(str).ToUpper() != ".WAV")
                                {
                                    str = str + ".wav";
                                }

                                StartCoroutine(audiomanager.PlaySE(str, _channel));
                            }
                            continue;
                        }
                        else if (tmp.IndexOf(" storage") != -1)
                        {
                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                index = tmp.IndexOf(" storage");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);

                                if (Path.GetExtension(str).ToUpper() != ".WAV")
                                {
                                    str = str + ".wav";
                                }

                                StartCoroutine(audiomanager.PlaySE(str, _channel));
                            }
                            continue;
                        }
                        else if (tmp.IndexOf(" stop ") != -1 || tmp.IndexOf(" stop]") != -1)
                        {
                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                int _waitfadetime = 0;

                                if (tmp.IndexOf(" time") != -1)
                                {
                                    index = tmp.IndexOf(" time");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = GetNameEqual(str);

                                    int value;
                                    bool checkwait = int.TryParse(str, out value);
                                    if (checkwait)
                                    {
                                        _waitfadetime = value;
                                    }
                                }

                                if (tmp.IndexOf(" channel") != -1)
                                {
                                    StartCoroutine(audiomanager.StopSE(_channel, _waitfadetime));
                                }
                                else
                                {
                                    StartCoroutine(audiomanager.StopSEAll(_waitfadetime));
                                }
                            }
                            if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                            {
                                if (tmp.IndexOf(" channel") == -1)
                                {
                                    loadlsearray = new string[8];
                                }
                            }
                            continue;
                        }
                    }

                    if (tmp.IndexOf("[lse") != -1)
                    {
                        if (skip && tmp.IndexOf("stop") == -1)
                        {
                            continue;
                        }

                        str = string.Empty;

                        int index = 0;
                        int _channel = 0;
                        if (tmp.IndexOf(" channel") != -1)
                        {
                            index = tmp.IndexOf(" channel");
                            str = tmp.Substring(index, tmp.Length - index);
                            str = GetNameEqual(str);


                            int value;
                            bool checkwait = int.TryParse(str, out value);
                            if (checkwait)
                            {
                                _channel = value;
                            }
                        }

                        if (tmp.IndexOf(" file") != -1)
                        {
                            index = tmp.IndexOf(" file");
                            str = tmp.Substring(index, tmp.Length - index);
                            str = GetNameEqual(str);

                            if (Path.GetExtension(str).ToUpper() != ".WAV")
                            {
                                str = str + ".wav";
                            }

                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                StartCoroutine(audiomanager.PlayLSE(str, _channel));
                            }
                            if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                            {
                                loadlsearray[_channel] = str;
                            }
                            continue;
                        }
                        else if (tmp.IndexOf(" storage") != -1)
                        {
                            index = tmp.IndexOf(" storage");
                            str = tmp.Substring(index, tmp.Length - index);
                            str = GetNameEqual(str);

                            if (Path.GetExtension(str).ToUpper() != ".WAV")
                            {
                                str = str + ".wav";
                            }

                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                StartCoroutine(audiomanager.PlayLSE(str, _channel));
                            }
                            if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                            {
                                loadlsearray[_channel] = str;
                            }
                            continue;
                        }
                        else if (tmp.IndexOf(" stop ") != -1 || tmp.IndexOf(" stop]") != -1)
                        {
                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                int _waitfadetime = 0;

                                if (tmp.IndexOf(" time") != -1)
                                {
                                    index = tmp.IndexOf(" time");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = GetNameEqual(str);


                                    int value;
                                    bool checkwait = int.TryParse(str, out value);
                                    if (checkwait)
                                    {
                                        _waitfadetime = value;
                                    }
                                }

                                if (tmp.IndexOf(" channel") != -1)
                                {
                                    StartCoroutine(audiomanager.StopLSE(_channel, _waitfadetime));
                                }
                                else
                                {
                                    StartCoroutine(audiomanager.StopLSE(0, _waitfadetime));
                                }
                            }
                            if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                            {
                                if (tmp.IndexOf(" channel") != -1)
                                {
                                    loadlsearray[_channel] = string.Empty;
                                }
                                else
                                {
                                    loadlsearray[0] = string.Empty;
                                }
                            }
                            continue;
                        }
                    }

                    if (tmp.IndexOf("[bgm") != -1)
                    {
                        str = string.Empty;

                        if (tmp.IndexOf(" file") != -1)
                        {
                            int index = tmp.IndexOf(" file");
                            str = tmp.Substring(index, tmp.Length - index);
                            str = GetNameEqual(str);

                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                if (tmp.IndexOf(" waitloading ") != -1 || tmp.IndexOf(" waitloading]") != -1)
                                    yield return audiomanager.PlayBGM(str, false, true, true);
                                else
                                    StartCoroutine(audiomanager.PlayBGM(str));
                            }
                            if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                            {
                                loadbgm = audiomanager.PlayBGM(str, false, true, true);

                                if (readScriptMode == ReadScriptMode.Convert)
                                {
                                    bgm_name = str;
                                }
                            }
                        }
                        else if (tmp.IndexOf(" storage") != -1)
                        {
                            int index = tmp.IndexOf(" storage");
                            str = tmp.Substring(index, tmp.Length - index);
                            str = GetNameEqual(str);

                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                if (tmp.IndexOf(" waitloading ") != -1 || tmp.IndexOf(" waitloading]") != -1)
                                    yield return audiomanager.PlayBGM(str, false, true, true);
                                else
                                    StartCoroutine(audiomanager.PlayBGM(str));
                            }
                            if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                            {
                                loadbgm = audiomanager.PlayBGM(str, false, true, true);

                                if (readScriptMode == ReadScriptMode.Convert)
                                {
                                    bgm_name = str;
                                }
                            }
                        }
                        else if (tmp.IndexOf(" stop ") != -1 || tmp.IndexOf(" stop]") != -1)
                        {
                            int _waitfadetime = 1000;
                            if (tmp.IndexOf(" time") != -1)
                            {
                                int index = tmp.IndexOf(" time");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);

                                int value;
                                bool checkwait = int.TryParse(str, out value);
                                if (checkwait)
                                {
                                    _waitfadetime = value;
                                }
                            }

                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                StartCoroutine(audiomanager.StopBGM(_waitfadetime));
                            }
                            if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                            {
                                loadbgm = audiomanager.StopBGM(_waitfadetime);
                                if (readScriptMode == ReadScriptMode.Convert)
                                {
                                    bgm_name = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            str = tmp;
                            str = str.Split(new char[] { '[' })[1];
                            str = str.Split(new char[] { ']' })[0];
                            str = str.Split(new char[] { ' ' })[0];

                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                if (tmp.IndexOf(" waitloading ") != -1 || tmp.IndexOf(" waitloading]") != -1)
                                    yield return audiomanager.PlayBGM(str, false, true, true);
                                else
                                    StartCoroutine(audiomanager.PlayBGM(str));
                            }
                            if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                            {
                                loadbgm = audiomanager.PlayBGM(str, false, true, true);

                                if (readScriptMode == ReadScriptMode.Convert)
                                {
                                    bgm_name = str;
                                }
                            }
                        }
                        continue;
                    }

                    if (readScriptMode == ReadScriptMode.Normal && tmp.IndexOf(" voice") != -1)
                    {
                        str = string.Empty;

                        int index = tmp.IndexOf(" voice");
                        str = tmp.Substring(index, tmp.Length - index);
                        str = GetNameEqual(str);

                        if (Path.GetExtension(str).ToUpper() != ".WAV")
                        {
                            str = str + ".wav";
                        }

                        voicedata = str;
                        continue;
                    }
                    if (readScriptMode == ReadScriptMode.Normal && tmp.IndexOf(" nextvoice") != -1)
                    {
                        str = string.Empty;

                        int index = tmp.IndexOf(" nextvoice");
                        str = tmp.Substring(index, tmp.Length - index);
                        str = GetNameEqual(str);

                        if (Path.GetExtension(str).ToUpper() != ".WAV")
                        {
                            str = str + ".wav";
                        }

                        voicedata = str;
                        continue;
                    }
                    if (readScriptMode == ReadScriptMode.Normal)
                    {
                        if (!begintrans)
                        {
                            yield return EVFunc(tmp);
                        }
                        else
                        {
                            coroutineList.Add(EVFunc(tmp));
                        }
                    }

                    if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                    {
                        if (tmp.IndexOf("[ev") != -1 && tmp.IndexOf("[evf") == -1 && tmp.IndexOf("[eval") == -1)
                        {
                            str = string.Empty;
                            if (tmp.IndexOf(" file") != -1)
                            {
                                int index = tmp.IndexOf(" file");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);
                            }
                            else if (tmp.IndexOf(" storage") != -1)
                            {
                                int index = tmp.IndexOf(" storage");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);

                            }
                            else
                            {
                                str = tmp;
                                str = str.Split(new char[] { '[' })[1];
                                str = str.Split(new char[] { ']' })[0];
                                str = str.Split(new char[] { ' ' })[0];

                            }

                            string __file = str;
                            if (__file != "ev") { loadcg = __file; }
                            else loadcg = string.Empty;
                            AlreadyRead_CG[Path.GetFileNameWithoutExtension(__file)] = 1;
                            continue;
                        }
                    }

                    if (readScriptMode == ReadScriptMode.Normal)
                    {
                        if (!begintrans)
                        {
                            StartCoroutine(EFFunc(tmp));
                        }
                        else
                        {
                            coroutineList.Add(EFFunc(tmp));
                        }
                    }

                    if (readScriptMode == ReadScriptMode.Normal)
                    {
                        if (!begintrans)
                        {
                            yield return BGFunc(tmp);
                        }
                        else
                        {
                            coroutineList.Add(BGFunc(tmp));
                        }
                    }

                    if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                    {
                        for (int i = 0; i < stage.Count; i++)
                        {
                            if (tmp.IndexOf("[" + stageList[i] + " ") != -1 || tmp.IndexOf("[" + stageList[i] + "]") != -1)
                            {
                                str = string.Empty;

                                //タイムチェック

                                for (int j = 0; j < stagetimeDic.Count; j++)
                                {
                                    if (tmp.IndexOf(" " + stagetimeList[j]) != -1)
                                    {
                                        stagetime = stagetimeDic[stagetimeList[j]];
                                        break;
                                    }
                                }

                                loadbg = stage[stageList[i]];
                            }
                        }
                        if (tmp.IndexOf("[bg ") != -1)
                        {
                            str = string.Empty;

                            if (tmp.IndexOf(" file") != -1)
                            {
                                int index = tmp.IndexOf(" file");
                                str = tmp.Substring(index, tmp.Length - index);
                                str = GetNameEqual(str);

                                loadbg = str;
                            }
                        }
                    }


                    for (int i = 0; i < CharaDic.Count; i++)
                    {
                        if (tmp.IndexOf("[" + CharaList[i]) != -1)
                        {
                            //WebGLの読み込みリミットのため画像が真っ黒になってしまうことを防ぐのと、一枚消す処理を挟まないと大量にアセットメモリが残ってしまうため
                            if (CheckBustUpShowAndHide(tmp) == false)
                            {
                                tmp = tmp.Replace(CharaList[i], CharaList[i] + " 出 ");
                            }

                            if (readScriptMode == ReadScriptMode.Normal)
                            {
                                if (!begintrans)
                                {
                                    StartCoroutine(CharaFunc(tmp));
                                }
                                else
                                {
                                    coroutineList.Add(CharaFunc(tmp));
                                }

                                if (tmp.IndexOf(" 出右 ") != -1 || tmp.IndexOf(" 出右]") != -1 ||
                                    tmp.IndexOf(" 出右速 ") != -1 || tmp.IndexOf(" 出右速]") != -1 ||
                                    tmp.IndexOf(" 出右遅 ") != -1 || tmp.IndexOf(" 出右遅]") != -1 ||
                                    tmp.IndexOf(" 出左 ") != -1 || tmp.IndexOf(" 出左]") != -1 ||
                                    tmp.IndexOf(" 出左速 ") != -1 || tmp.IndexOf(" 出左速]") != -1 ||
                                    tmp.IndexOf(" 出左遅 ") != -1 || tmp.IndexOf(" 出左遅]") != -1 ||

                                    tmp.IndexOf(" 消右 ") != -1 || tmp.IndexOf(" 消右]") != -1 ||
                                    tmp.IndexOf(" 消右速 ") != -1 || tmp.IndexOf(" 消右速]") != -1 ||
                                    tmp.IndexOf(" 消右遅 ") != -1 || tmp.IndexOf(" 消右遅]") != -1 ||
                                    tmp.IndexOf(" 消左 ") != -1 || tmp.IndexOf(" 消左]") != -1 ||
                                    tmp.IndexOf(" 消左速 ") != -1 || tmp.IndexOf(" 消左速]") != -1 ||
                                    tmp.IndexOf(" 消左遅 ") != -1 || tmp.IndexOf(" 消左遅]") != -1)
                                {
                                    if (tmp.IndexOf("遅") != -1)
                                    {
                                        wait = 800;
                                    }
                                    else if (tmp.IndexOf("速") != -1)
                                    {
                                        wait = 200;
                                    }
                                    else
                                    {
                                        wait = 500;
                                    }
                                }

                                if (!begintrans)
                                {
                                    if (wait > 0)
                                    {
                                        yield return Wait(wait);
                                    }
                                    wait = 0;
                                    yield return null;
                                }

                                if (tmp.IndexOf(" wait") != -1)
                                {
                                    int index = tmp.IndexOf(" wait");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = GetNameEqual(str);

                                    int value;
                                    bool checkwait = int.TryParse(str, out value);
                                    if (checkwait)
                                    {
                                        wait = value;
                                    }
                                }

                                if (tmp.IndexOf("[wait ") != -1)
                                {
                                    int index = tmp.IndexOf(" time");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = GetNameEqual(str);

                                    int value;
                                    bool checkwait = int.TryParse(str, out value);
                                    if (checkwait)
                                    {
                                        wait = value;
                                    }
                                }
                                if (!begintrans)
                                {
                                    if (wait > 0)
                                    {
                                        yield return Wait(wait);
                                    }
                                    wait = 0;
                                    yield return null;
                                }
                            }
                            if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock || readScriptMode == ReadScriptMode.Convert)
                            {
                                int _layermode = -1;

                                bool back = false;
                                bool front = false;
                                bool looflagabsolute = false;

                                str = string.Empty;
                                Texture2D texture = null;

                                int index;
                                int absolute = 0;

                                int _posx = 0;
                                int _posy = 0;

                                List<List<string>> strlistlist = CharaDic[CharaList[i]];
                                List<string> stateslist = strlistlist[0];
                                List<string> stateslist_left = strlistlist[1];
                                string state = string.Empty;
                                string state_left = string.Empty;
                                string _facename = string.Empty;

                                string[] strarray;

                                Face face = CheckFace(tmp);

                                _layermode = face.face;
                                _facename = face.facename;

                                int cheek = face.cheek;

                                if (_layermode >= 0)
                                {
                                    CharaFaceDic[CharaList[i]] = _layermode;
                                }

                                if (cheek >= 0)
                                {
                                    CharaCheekDic[CharaList[i]] = cheek;
                                }

                                if (tmp.IndexOf(" absolute") != -1)
                                {
                                    index = tmp.IndexOf(" absolute");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = str.Split(new char[] { '=' })[1];
                                    str = str.TrimStart();
                                    str = str.Split(new char[] { ' ' })[0];
                                    str = str.Split(new char[] { ']' })[0];
                                    absolute = int.Parse(str);
                                    looflagabsolute = true;
                                }

                                if (tmp.IndexOf(" back ") != -1 || tmp.IndexOf(" back]") != -1)
                                {
                                    back = true;
                                }
                                if (tmp.IndexOf(" front ") != -1 || tmp.IndexOf(" front]") != -1)
                                {
                                    front = true;
                                }

                                CharaStateDic.TryGetValue(CharaList[i], out strarray);
                                if (strarray.Length == 0)
                                {
                                    CharaStateDic.Remove(CharaList[i]);
                                    CharaStateDic.Add(CharaList[i], new string[] { state, state_left, _facename });
                                }
                                for (int j = 0; j < stateslist.Count; j++)
                                {
                                    if (tmp.IndexOf(" " + stateslist[j]) != -1)
                                    {
                                        state = stateslist[j];
                                    }
                                }
                                if (state == string.Empty)
                                {
                                    state = CharaStateDic[CharaList[i]][0];
                                }
                                for (int j = 0; j < stateslist_left.Count; j++)
                                {
                                    if (tmp.IndexOf(" " + stateslist_left[j]) != -1)
                                    {
                                        state_left = stateslist_left[j];
                                    }
                                }
                                if (state_left == string.Empty)
                                {
                                    state_left = CharaStateDic[CharaList[i]][1];
                                }

                                if (_facename == string.Empty)
                                {
                                    _facename = CharaStateDic[CharaList[i]][2];
                                }

                                if (_facename != CharaStateDic[CharaList[i]][2])
                                {
                                    CharaStateDic[CharaList[i]][2] = _facename;
                                }

                                CharaStateDic.TryGetValue(CharaList[i], out strarray);

                                if (state != CharaStateDic[CharaList[i]][0] || state_left != CharaStateDic[CharaList[i]][1])
                                {
                                    CharaStateDic.Remove(CharaList[i]);
                                    CharaStateDic.Add(CharaList[i], new string[] { state, state_left, _facename });

                                    bool checklayer = false;
                                    layerCharaDic.TryGetValue(CharaList[i], out checklayer);

                                    //移動処理の時は重ねない
                                    if (checklayer)
                                    {
                                        //立ち絵移動処理で最前面に出す
                                        if (tmp.IndexOf(" 出 ") != -1 || tmp.IndexOf(" 出]") != -1 ||
                                            tmp.IndexOf(" 出右 ") != -1 || tmp.IndexOf(" 出右]") != -1 ||
                                            tmp.IndexOf(" 出右速 ") != -1 || tmp.IndexOf(" 出右速]") != -1 ||
                                            tmp.IndexOf(" 出右遅 ") != -1 || tmp.IndexOf(" 出右遅]") != -1 ||
                                            tmp.IndexOf(" 出左 ") != -1 || tmp.IndexOf(" 出左]") != -1 ||
                                            tmp.IndexOf(" 出左速 ") != -1 || tmp.IndexOf(" 出左速]") != -1 ||
                                            tmp.IndexOf(" 出左遅 ") != -1 || tmp.IndexOf(" 出左遅]") != -1 ||
                                            tmp.IndexOf(" 立ち上がり ") != -1 || tmp.IndexOf(" 立ち上がり]") != -1 ||
                                            tmp.IndexOf(" 立ち上がり速 ") != -1 || tmp.IndexOf(" 立ち上がり速]") != -1 ||
                                            tmp.IndexOf(" 立ち上がり遅 ") != -1 || tmp.IndexOf(" 立ち上がり遅]") != -1 ||
                                            tmp.IndexOf(" しゃがみ ") != -1 || tmp.IndexOf(" しゃがみ]") != -1 ||
                                            tmp.IndexOf(" しゃがみ速 ") != -1 || tmp.IndexOf(" しゃがみ速]") != -1 ||
                                            tmp.IndexOf(" しゃがみ遅 ") != -1 || tmp.IndexOf(" しゃがみ遅]") != -1 ||
                                            tmp.IndexOf(" 顔 ") != -1 || tmp.IndexOf(" 顔]") != -1)
                                        {
                                        }
                                        else
                                        {
                                            //キャラの重なり順

                                            if (looflagabsolute == false)
                                            {
                                                looflagabsolute = true;

                                                for (int j = 0; j < layerlist.Count; j++)
                                                {
                                                    if (layerlist[j] == CharaList[i])
                                                    {
                                                        absolute = j;
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                if (layerlist.Count <= absolute)
                                                {
                                                    absolute = layerlist.Count;
                                                }
                                                layerlist.Insert(absolute, CharaList[i]);

                                                for (int j = 0; j < layerlist.Count; j++)
                                                {
                                                    if (j == absolute)
                                                    {
                                                        continue;
                                                    }
                                                    if (layerlist[j] == CharaList[i])
                                                    {
                                                        layerlist.RemoveAt(j);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (tmp.IndexOf(" xpos") != -1)
                                {
                                    index = tmp.IndexOf(" xpos");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = str.Split(new char[] { '=' })[1];
                                    str = str.TrimStart();
                                    str = str.Split(new char[] { ' ' })[0];
                                    str = str.Split(new char[] { ']' })[0];

                                    float value = int.Parse(str);
                                    if (CharaObjects[i] != null)
                                    {
                                        CharaPosXDic[CharaList[i]] = (int)value;
                                    }
                                    else
                                    {
                                        _posx = (int)value;
                                        CharaPosXDic[CharaList[i]] = (int)value;
                                    }
                                }
                                if (tmp.IndexOf(" ypos") != -1)
                                {
                                    index = tmp.IndexOf(" ypos");
                                    str = tmp.Substring(index, tmp.Length - index);
                                    str = str.Split(new char[] { '=' })[1];
                                    str = str.TrimStart();
                                    str = str.Split(new char[] { ' ' })[0];
                                    str = str.Split(new char[] { ']' })[0];

                                    float value = int.Parse(str);
                                    if (CharaObjects[i] != null)
                                    {
                                        CharaPosYDic[CharaList[i]] = (int)value;
                                    }
                                    else
                                    {
                                        _posy = (int)value;
                                        CharaPosYDic[CharaList[i]] = (int)value;
                                    }
                                }

                                //新立ち絵
                                //キャラ立ち絵の座標変更
                                Vector2 bustPos = CheckAndGetBustPosition(tmp);
                                if ((int)bustPos.x != 9999)
                                {
                                    _posx = (int)bustPos.x;
                                    CharaPosXDic[CharaList[i]] = _posx;
                                }
                                if ((int)bustPos.y != 9999)
                                {
                                    _posy = (int)bustPos.y;
                                    CharaPosYDic[CharaList[i]] = _posy;
                                }

                                if (tmp.IndexOf(" 出 ") != -1 || tmp.IndexOf(" 出]") != -1 ||
                                    tmp.IndexOf(" 出右 ") != -1 || tmp.IndexOf(" 出右]") != -1 ||
                                    tmp.IndexOf(" 出右速 ") != -1 || tmp.IndexOf(" 出右速]") != -1 ||
                                    tmp.IndexOf(" 出右遅 ") != -1 || tmp.IndexOf(" 出右遅]") != -1 ||
                                    tmp.IndexOf(" 出左 ") != -1 || tmp.IndexOf(" 出左]") != -1 ||
                                    tmp.IndexOf(" 出左速 ") != -1 || tmp.IndexOf(" 出左速]") != -1 ||
                                    tmp.IndexOf(" 出左遅 ") != -1 || tmp.IndexOf(" 出左遅]") != -1 ||
                                    tmp.IndexOf(" 立ち上がり ") != -1 || tmp.IndexOf(" 立ち上がり]") != -1 ||
                                    tmp.IndexOf(" 立ち上がり速 ") != -1 || tmp.IndexOf(" 立ち上がり速]") != -1 ||
                                    tmp.IndexOf(" 立ち上がり遅 ") != -1 || tmp.IndexOf(" 立ち上がり遅]") != -1 ||
                                    tmp.IndexOf(" しゃがみ ") != -1 || tmp.IndexOf(" しゃがみ]") != -1 ||
                                    tmp.IndexOf(" しゃがみ速 ") != -1 || tmp.IndexOf(" しゃがみ速]") != -1 ||
                                    tmp.IndexOf(" しゃがみ遅 ") != -1 || tmp.IndexOf(" しゃがみ遅]") != -1 ||
                                    tmp.IndexOf(" 顔 ") != -1 || tmp.IndexOf(" 顔]") != -1)
                                {
                                    if (tmp.IndexOf(" 顔 ") != -1 || tmp.IndexOf(" 顔]") != -1)
                                    {
                                        windowface = "chara" + i;
                                    }

                                    bool checklayer = false;

                                    layerCharaDic.TryGetValue(CharaList[i], out checklayer);

                                    if (!checklayer)
                                    {
                                        layerCharaDic[CharaList[i]] = true;
                                    }

                                    //初期登場した立ち絵は1番上の階層に
                                    layerlist.Add(CharaList[i]);
                                    for (int j = 0; j < layerlist.Count; j++)
                                    {
                                        if (j == layerlist.Count - 1)
                                        {
                                            continue;
                                        }
                                        if (layerlist[j] == CharaList[i])
                                        {
                                            layerlist.RemoveAt(j);
                                            break;
                                        }
                                    }

                                    if (front)
                                    {
                                        layerlist.Add(CharaList[i]);
                                        for (int j = 0; j < layerlist.Count; j++)
                                        {
                                            if (j == layerlist.Count - 1)
                                            {
                                                continue;
                                            }
                                            if (layerlist[j] == CharaList[i])
                                            {
                                                layerlist.RemoveAt(j);
                                                break;
                                            }
                                        }
                                    }
                                    if (back)
                                    {
                                        layerlist.Insert(0, CharaList[i]);
                                        for (int j = 0; j < layerlist.Count; j++)
                                        {
                                            if (j == 0)
                                            {
                                                continue;
                                            }
                                            if (layerlist[j] == CharaList[i])
                                            {
                                                layerlist.RemoveAt(j);
                                                break;
                                            }
                                        }
                                    }

                                    if (looflagabsolute)
                                    {
                                        if (layerlist.Count <= absolute)
                                        {
                                            absolute = layerlist.Count;
                                        }
                                        layerlist.Insert(absolute, CharaList[i]);

                                        for (int j = 0; j < layerlist.Count; j++)
                                        {
                                            if (j == absolute)
                                            {
                                                continue;
                                            }
                                            if (layerlist[j] == CharaList[i])
                                            {
                                                layerlist.RemoveAt(j);
                                                break;
                                            }
                                        }
                                    }

                                    //立ち位置が同じだったらそこに出てるキャラを消す機能

                                    CharaPosXDic[CharaList[i]] = _posx;
                                    CharaPosYDic[CharaList[i]] = _posy;
                                    for (int j = 0; j < CharaList.Count; j++)
                                    {
                                        if (j == i)
                                        {
                                            continue;
                                        }

                                        if (CheckSamePositionChara(j, _posx))
                                        {
                                            for (int k = 0; k < layerlist.Count; k++)
                                            {
                                                if (layerlist[k] == CharaList[j])
                                                {
                                                    layerlist.RemoveAt(k);

                                                    if ("chara" + j == windowface)
                                                    {
                                                        CharaStateDic.Remove(CharaList[j]);
                                                        CharaStateDic.Add(CharaList[j], new string[] { });
                                                    }
                                                    else
                                                    {
                                                        CharaStateDic.Remove(CharaList[j]);
                                                        CharaStateDic.Add(CharaList[j], new string[] { });
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (tmp.IndexOf(" 消 ") != -1 || tmp.IndexOf(" 消]") != -1 ||
                                    tmp.IndexOf(" 消右 ") != -1 || tmp.IndexOf(" 消右]") != -1 ||
                                    tmp.IndexOf(" 消右速 ") != -1 || tmp.IndexOf(" 消右速]") != -1 ||
                                    tmp.IndexOf(" 消右遅 ") != -1 || tmp.IndexOf(" 消右遅]") != -1 ||
                                    tmp.IndexOf(" 消左 ") != -1 || tmp.IndexOf(" 消左]") != -1 ||
                                    tmp.IndexOf(" 消左速 ") != -1 || tmp.IndexOf(" 消左速]") != -1 ||
                                    tmp.IndexOf(" 消左遅 ") != -1 || tmp.IndexOf(" 消左遅]") != -1 ||
                                    tmp.IndexOf(" 立ち上がり消 ") != -1 || tmp.IndexOf(" 立ち上がり消]") != -1 ||
                                    tmp.IndexOf(" 立ち上がり消速 ") != -1 || tmp.IndexOf(" 立ち上がり消速]") != -1 ||
                                    tmp.IndexOf(" 立ち上がり消遅 ") != -1 || tmp.IndexOf(" 立ち上がり消遅]") != -1 ||
                                    tmp.IndexOf(" しゃがみ消 ") != -1 || tmp.IndexOf(" しゃがみ消]") != -1 ||
                                    tmp.IndexOf(" しゃがみ消速 ") != -1 || tmp.IndexOf(" しゃがみ消速]") != -1 ||
                                    tmp.IndexOf(" しゃがみ消遅 ") != -1 || tmp.IndexOf(" しゃがみ消遅]") != -1)
                                {
                                    if ("chara" + i == windowface)
                                    {
                                        CharaStateDic.Remove(CharaList[i]);
                                        CharaStateDic.Add(CharaList[i], new string[] { });
                                    }
                                    else
                                    {
                                        CharaStateDic.Remove(CharaList[i]);
                                        CharaStateDic.Add(CharaList[i], new string[] { });
                                    }

                                    layerCharaDic[CharaList[i]] = false;
                                    for (int j = 0; j < layerlist.Count; j++)
                                    {
                                        if (layerlist[j] == CharaList[i])
                                        {
                                            layerlist.RemoveAt(j);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    continue;
                }
                else
                {
                    //空白じゃない上

                    if (readScriptMode == ReadScriptMode.Normal && main)
                    {
                        if (canAddLoadBlock)
                        {
                            canAddLoadBlock = false;
                            loadblock++;
                        }
                    }

                    if (readScriptMode == ReadScriptMode.Normal)
                    {
                        if (!showname)
                        {
                            saveloadline = loadline - 1;
                        }

                        if (tmp.Substring(0, 1) == "【")
                        {
                            if (voicedata != string.Empty)
                            {
                                saveloadline = loadline - 2;
                            }
                            else
                            {
                                saveloadline = loadline - 1;
                            }

                            backlogLine.Add(saveloadline);

                            charanameStr = string.Empty;
                            showcharaname = string.Empty;
                            showname = true;

                            string[] name = tmp.Split(new char[] { '【' });
                            name = name[1].Split(new char[] { '】' });

                            if (name[0].IndexOf("player_firstname") != -1)
                            {
                                name[0] = name[0].Replace("player_firstname", playername);
                            }
                            else if (name[0].IndexOf("player_lastname") != -1)
                            {
                                name[0] = name[0].Replace("player_lastname", playerlastnames);
                            }
                            else
                            {
                                name[0] = name[0].Replace("player", playerlastnames + playername);
                            }


                            if (tmp.IndexOf("/") != -1)
                            {
                                name = name[0].Split(new char[] { '/' });
                                charanameStr = name[0];
                                showcharaname = name[1];
                            }
                            else
                            {
                                charanameStr = name[0];
                                showcharaname = name[0];
                            }

                            //ボイスを止める機能
                            if (skip)
                            {
                                audiomanager.StopVoice();
                            }
                            else
                            {
                                bool checktalk = false;
                                for (int i = 0; i < CharaDic.Count; i++)
                                {
                                    if (tmp.IndexOf("【" + CharaList[i]) != -1)
                                    {
                                        checktalk = true;
                                        talkobjname = "chara" + i;
                                    }
                                }

                                if (!checktalk)
                                {
                                    talkobjname = string.Empty;
                                }
                            }

                        }
                        else
                        {
                            caninput = true;
                            if (tmp[0].ToString() == "（")
                            {
                                lipSync = false;
                            }
                            else
                            {
                                lipSync = true;
                            }

                            if (skip)
                            {
                                audiomanager.StopVoice();
                            }
                            else if (voicedata != string.Empty && charanameStr != string.Empty)
                            {
                                if (auto)
                                {
                                    yield return audiomanager.PlayVoice(voicedata, charanameStr);
                                }
                                else
                                {
                                    StartCoroutine(audiomanager.PlayVoice(voicedata, charanameStr));
                                }
                            }

                            if (!showname)
                            {
                                charaname.text = string.Empty;
                            }
                            else
                            {
                                charaname.text = showcharaname;
                            }

                            maintext.gameObject.SetActive(false);
                            maintext.text = string.Empty;
                            maintext.gameObject.SetActive(true);

                            string _maintext = tmp;

                            if (!showname)
                            {
                                backlogLine.Add(loadline - 1);
                            }
                            backlogBlock.Add(loadblock);

                            while ((tmp = sr.ReadLine()) != null)
                            {
                                if (main)
                                    loadline++;

                                if (tmp.Length == 0)
                                    break;
                                else
                                    _maintext = _maintext + "\n" + tmp;
                            }

                            string stradd = ScenarioID[Path.GetFileNameWithoutExtension(scenario)] + "_" + loadline;
                            int _AlreadyRead;
                            AlreadyRead.TryGetValue(stradd, out _AlreadyRead);
                            if (_AlreadyRead != 1)
                            {
                                if (!forceskip)
                                {
                                    skipend = true;
                                }
                                AlreadyRead.Add(stradd, 1);
                            }

                            if (_maintext.IndexOf("[主人公]") != -1)
                            {
                                _maintext = _maintext.Replace("[主人公]", playername);
                            }
                            if (_maintext.IndexOf("[主人公苗字]") != -1)
                            {
                                _maintext = _maintext.Replace("[主人公苗字]", playerlastnames);
                            }
                            if (_maintext.IndexOf("[主人公氏名]") != -1)
                            {
                                _maintext = _maintext.Replace("[主人公氏名]", playerlastnames + " " + playername);
                            }


                            preload = false;
                            checkenterbreak = false;

                            backlogName.Add(charaname.text);
                            backlogText.Add(_maintext);
                            backlogVoice.Add(new string[] { voicedata });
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

                            messagescript.MessageShow();
                            if (showname)
                            {
                                nameplate.SetActive(true);
                            }
                            else
                            {
                                nameplate.SetActive(false);
                            }

                            string tmptext = string.Empty;

                            if (skipend_afterfuncFlag)
                            {
                                SkipEndAfterFunction();
                            }

                            if (sceneback)
                            {
                                sceneback = false;
                                inputDisable = false;
                            }

                            for (int i = 0; i < _maintext.Length; i++)
                            {
                                if (skipend)
                                {
                                    skip = false;
                                    skipend = false;

                                    StartCoroutine(autoskipscript.AutoSkipHide());
                                }

                                if (autoend)
                                {
                                    auto = false;
                                    autoend = false;
                                    //自動送りターン終了

                                    StartCoroutine(autoskipscript.AutoSkipHide());
                                }

                                if (enterkey || skip || _config || messageSpeed >= 1f)
                                {
                                    maintext.gameObject.SetActive(false);
                                    maintext.text = _maintext;
                                    maintext.gameObject.SetActive(true);

                                    checkenterbreak = true;

                                    enterkey = false;
                                    break;
                                }

                                if (_maintext.Substring(i, 1) == "[")
                                {
                                    for (int j = i; j < _maintext.Length; j++)
                                    {
                                        tmptext = tmptext + _maintext.Substring(j, 1);
                                        if (_maintext.Substring(j, 1) == "]")
                                        {
                                            i = j;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    tmptext = tmptext + _maintext.Substring(i, 1);
                                }

                                maintext.gameObject.SetActive(false);
                                maintext.text = tmptext;
                                maintext.gameObject.SetActive(true);

                                yield return new WaitForSeconds(0.2f - 0.2f * messageSpeed);
                            }

                            if (!skip)
                            {
                                yield return null;
                            }

                            filemanager.preload = true;

                            messagewait.SetActive(true);
                            while (!enterkey && !skip)
                            {
                                if (auto)
                                {
                                    if (autowait >= (600f - 600f * autoSpeed) && !audiomanager.GetVoiceisPlay(0) && audiomanager.GetVoiceTime(0) == 0f)
                                    {
                                        enterkey = true;
                                        break;
                                    }
                                    autowait++;
                                }

                                if (autoend)
                                {
                                    autoend = false;
                                    auto = false;
                                    StartCoroutine(autoskipscript.AutoSkipHide());
                                }
                                yield return null;
                            }

                            if (skip)
                            {
                                yield return new WaitForSeconds(1f - skipSpeed);
                            }

                            if (!skip)
                            {
                                caninput = false;
                            }

                            if (backlogText.Count >= 1000)
                            {
                                backlogText.RemoveAt(0);
                                backlogName.RemoveAt(0);
                                backlogVoice.RemoveAt(0);
                                backlogLine.RemoveAt(0);
                                backlogBlock.RemoveAt(0);
                                backlogScenario.RemoveAt(0);
                                backlogSelectJumpScenario.RemoveAt(0);
                                backlogSelectJumpLabel.RemoveAt(0);
                                backLogSelectJumpFlag.RemoveAt(0);
                                backLogSelectJumpMonth.RemoveAt(0);
                                backLogSelectJumpDay.RemoveAt(0);
                                backLogSelectJumpTime.RemoveAt(0);
                                scenarioTitle_back.RemoveAt(0);
                                date_month_back.RemoveAt(0);
                                date_day_back.RemoveAt(0);
                                date_time_back.RemoveAt(0);
                            }

                            autowait = 0;

                            messagewait.SetActive(false);

                            filemanager.preload = false;

                            audiomanager.StopVoice();
                            voicedata = string.Empty;
                            showname = false;
                            canAddLoadBlock = true;

                            yield return null;
                        }


                        enterkey = false;

                        //次の処理に画像があったら先読みを行う
                        if (!skip && !preload)
                        {
                            string checkstr = sr.ReadToEnd();
                            sr = new StringReader(checkstr);
                            yield return CharaPreLoad(new StringReader(checkstr), _sr, false);
                            preload = true;
                        }

                        yield return null;
                    }

                    if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock)
                    {
                        if (main && canAddBlock && !skipToPointLineFlag)
                        {
                            if (_skipToPointBlock < skipToPointBlock)
                            {
                                _skipToPointBlock++;
                                canAddBlock = false;
                            }
                            else
                            {
                                //目的のブロックに到達
                                break;
                            }
                        }
                    }

                    //全ブロックの配列を作る
                    if (readScriptMode == ReadScriptMode.Convert && main)
                    {
                        List<string[]> strarraylist = new List<string[]>();
                        for (int i = 0; i < CharaList.Count; i++)
                        {
                            strarraylist.Add(CharaStateDic[CharaList[i]]);
                        }
                        strlist.Add(JsonMapper.ToJson(strarraylist));


                        List<int> intlist = new List<int>();

                        for (int i = 0; i < CharaList.Count; i++)
                        {
                            intlist.Add(CharaPosXDic[CharaList[i]]);
                        }
                        strlist.Add(JsonMapper.ToJson(intlist));

                        intlist = new List<int>();
                        for (int i = 0; i < CharaList.Count; i++)
                        {
                            intlist.Add(CharaPosYDic[CharaList[i]]);
                        }
                        strlist.Add(JsonMapper.ToJson(intlist));

                        intlist = new List<int>();
                        for (int i = 0; i < CharaList.Count; i++)
                        {
                            intlist.Add(CharaFaceDic[CharaList[i]]);
                        }
                        strlist.Add(JsonMapper.ToJson(intlist));

                        intlist = new List<int>();
                        for (int i = 0; i < CharaList.Count; i++)
                        {
                            intlist.Add(CharaCheekDic[CharaList[i]]);
                        }
                        strlist.Add(JsonMapper.ToJson(intlist));

                        List<string> layerlistsave = new List<string>(layerlist);
                        for (int i = 0; i < layerlistsave.Count; i++)
                        {
                            for (int j = 0; j < CharaList.Count; j++)
                            {
                                if (layerlistsave[i] == CharaList[j])
                                {
                                    layerlistsave[i] = "chara" + j;
                                }
                            }
                        }

                        strlist.Add(JsonMapper.ToJson(layerlistsave));

                        strlist.Add(stagetime);
                        strlist.Add(loadbg);
                        strlist.Add(loadcg);
                        strlist.Add(bgm_name);
                        strlist.Add(JsonMapper.ToJson(loadlsearray));

                        strlist.Add(windowface);

                        //ブロックリストに追加
                        strlistList.Add(new List<string>(strlist));

                        strlist.Clear();

                        loadblock++;

                        //テキストブロックの残りの行を読み飛ばす
                        while ((tmp = sr.ReadLine()) != null)
                        {
                            wait = 0;
                            if (main)
                            {
                                QualitySettings.vSyncCount = 0;
                                Application.targetFrameRate = 9999;
                                _skipToPointLine++;
                            }
                            if (tmp.TrimStart().Length == 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            if ((readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock) && (skipToPointLineFlag && skipToPointLine - 1 < _skipToPointLine))
            {
                break;
            }
        }

        if (readScriptMode == ReadScriptMode.Normal && toTitle)
        {
            if (isNormalPlay)
            {
                bool boolvalue = false;

                if (BoolDic.TryGetValue("ScriptWork", out boolvalue) && boolvalue)
                {
                    audiomanager.StopAllAudio();

                    UnityEngine.SceneManagement.SceneManager.LoadScene("ScriptWorkTitle");
                }
                else if (BoolDic.TryGetValue("StoryManager", out boolvalue) && boolvalue)
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("StoryManager");
                }
                else if (BoolDic.TryGetValue("EventRoot_Scenario_Manager", out boolvalue) && boolvalue)
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("EventRoute_Scenario_Manager");
                }
                else
                {
                    filemanager.InitSpriteDic();
                    FileManager.objlist.Clear();
                    InitBackLog();
                    audiomanager.StopAllAudio();

                    if (returnScene != string.Empty) {
                        string scene = returnScene;
                        returnScene = string.Empty;
                        Stopover.nextScene = scene;
                    } else {
                        Stopover.nextScene = "Story";
                    }
                    Stopover.nowloading = true;
                    ReturnSelectUI.returnUIName = "Title1";
                    ReturnSelectUI.returnShowType = "Show";
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Stopover");
                }
            }
            else
            {
                if (isStillRePlay)
                {
                    isStillRePlay = false;
                    filemanager.InitSpriteDic();
                    FileManager.objlist.Clear();
                    InitBackLog();

                    Stopover.nextScene = "CGmode";
                    Stopover.nowloading = true;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Stopover");
                }
                else
                {
                    filemanager.InitSpriteDic();
                    FileManager.objlist.Clear();
                    InitBackLog();

                    Stopover.nextScene = "SceneReplayRoom";
                    Stopover.nowloading = true;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Stopover");
                    UnityEngine.SceneManagement.SceneManager.LoadScene("SceneReplayRoom");
                }
            }

        }

        if (readScriptMode == ReadScriptMode.SkipLine || readScriptMode == ReadScriptMode.SkipBlock)
        {
            if (main)
            {
                List<GameObject> objlist = new List<GameObject>();
                List<GameObject> faceobjlist = new List<GameObject>();

                //立ち絵の位置を再構築
                List<GameObject> layerobjlist = new List<GameObject>();
                for (int i = 0; i < layerlist.Count; i++)
                {
                    GameObject obj = Instantiate(emptyobj, new Vector3(0, 0, 0), transform.rotation);

                    for (int j = 0; j < CharaList.Count; j++)
                    {
                        if (CharaList[j] == layerlist[i])
                        {
                            obj.name = "chara" + j;
                            break;
                        }
                    }

                    if (layerlist[i] == windowface)
                    {
                        obj.transform.SetParent(_windowCharaLayer.transform, false);
                    }
                    else
                    {
                        obj.transform.SetParent(_CharaLayer.transform, false);
                    }

                    obj.transform.localScale = new Vector3(1f, 1f, 1f);

                    layerobjlist.Add(obj);
                }

                for (int i = 0; i < CharaList.Count; i++)
                {
                    string imagefile = string.Empty;
                    string faceimagefile = string.Empty;
                    GameObject obj = null;
                    GameObject faceobj = null;

                    imagefile = GetBustUpFileName(i);
                    faceimagefile = GetBustUpFaceFileName(i);

                    if (imagefile != null)
                    {
                        if (faceimagefile == null || faceimagefile == string.Empty)
                        {
                            faceimagefile = Path.GetFileNameWithoutExtension(imagefile) + "_face" + Path.GetExtension(imagefile);
                        }

                        if (Path.GetExtension(imagefile).ToUpper() == ".PREFAB")
                        {
                            GameObject prefab = null;
                            GameObject _prefab = null;
                            switch (CharaPrefabTypeList[i])
                            {
                                case CharaPrefabType.Designated:
                                    prefab = (GameObject)Resources.Load("chara/" + Path.GetFileNameWithoutExtension(imagefile)) as GameObject;
                                    _prefab = (GameObject)Resources.Load("chara/" + Path.GetFileNameWithoutExtension(faceimagefile)) as GameObject;
                                    break;
                                case CharaPrefabType.CommonTypeA:
                                case CharaPrefabType.CommonTypeB:
                                    prefab = (GameObject)Resources.Load("chara/" + Path.GetFileNameWithoutExtension(imagefile)) as GameObject;
                                    break;
                            }

                            GameObject[] objArray;
                            switch (CharaPrefabTypeList[i])
                            {
                                case CharaPrefabType.Designated:
                                    objArray = BustUpShowCreateObjectFunc(i, 0, 0, CharaFaceDic[CharaList[i]], CharaCheekDic[CharaList[i]], false, 0, false, false, prefab, _prefab);
                                    obj = objArray[0];
                                    faceobj = objArray[1];
                                    break;
                                case CharaPrefabType.CommonTypeA:
                                case CharaPrefabType.CommonTypeB:
                                    objArray = BustUpShowCreateObjectFunc(i, 0, 0, CharaFaceDic[CharaList[i]], CharaCheekDic[CharaList[i]], false, 0, false, false, prefab, null);
                                    obj = objArray[0];
                                    break;
                            }

                            objlist.Add(obj);
                            faceobjlist.Add(faceobj);

                            yield return null;
                        }

                        if (obj != null)
                        {
                            obj.transform.SetLocalPositionX(CharaPosXDic[CharaList[i]]);
                            obj.transform.SetLocalPositionY(CharaPosYDic[CharaList[i]]);
                        }
                    }

                    //階層順位を再現
                    if (obj != null)
                    {
                        for (int j = 0; j < layerobjlist.Count; j++)
                        {
                            if (obj.name == layerobjlist[j].name)
                            {
                                int sibling = layerobjlist[j].transform.GetSiblingIndex();

                                Destroy(layerobjlist[j]);

                                layerobjlist.RemoveAt(j);

                                obj.transform.SetSiblingIndex(sibling);

                                break;
                            }
                        }
                    }

                    CharaObjects[i] = obj;
                    CharaFaceObjects[i] = faceobj;
                }

                Texture2D _texture = null;
                Sprite _sprite = null;

                string _filename = Path.GetFileNameWithoutExtension(loadbg) + stagetime + Path.GetExtension(loadbg);
                string filename_whithout_stagetime = Path.GetFileNameWithoutExtension(loadbg) + Path.GetExtension(loadbg);

                Texture2D_Sprite texture_sprite = GetTexture2D_Sprite_BG(_filename, filename_whithout_stagetime);
                _texture = texture_sprite.texture;
                _sprite = texture_sprite.sprite;

                bgimage.color = new Color(1f, 1f, 1f, 1f);
                bgimage_prev.sprite = null;
                bgimage_prev.enabled = false;

                if (_texture != null)
                {
                    bgimage.sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), Vector2.zero);
                }
                else if (_sprite != null)
                {
                    bgimage.sprite = _sprite;
                }
                bgimage.SetNativeSize();

                if (_texture == null && _sprite == null)
                {
                    bgimage.color = new Color(1f, 1f, 1f, 0f);
                }

                if (loadbgm != null)
                {
                    StartCoroutine(loadbgm);
                }

                if (loadcg != null && loadcg != string.Empty)
                {
                    Texture2D _texturecg = null;
                    Sprite _spritecg = null;

                    Texture2D_Sprite texture_sprite_cg = GetTexture2D_Sprite_CG(loadcg);
                    _texturecg = texture_sprite_cg.texture;
                    _spritecg = texture_sprite_cg.sprite;

                    if (_texturecg != null)
                    {
                        cgimage_prev.sprite = null;
                        cgimage_prev.enabled = false;

                        cgimage.color = new Color(1f, 1f, 1f, 1f);
                        cgimage.sprite = Sprite.Create(_texturecg, new Rect(0, 0, _texturecg.width, _texturecg.height), Vector2.zero);
                        cgimage.SetNativeSize();
                    }
                    else if (_spritecg != null)
                    {
                        cgimage_prev.sprite = null;
                        cgimage_prev.enabled = false;

                        cgimage.color = new Color(1f, 1f, 1f, 1f);
                        cgimage.sprite = _spritecg;
                        cgimage.SetNativeSize();
                    }
                }

                for (int i = 0; i < loadlsearray.Length; i++)
                {
                    if (loadlsearray[i] != null && loadlsearray[i] != string.Empty)
                    {
                        StartCoroutine(audiomanager.PlayLSE(loadlsearray[i], i));
                    }
                }

                QualitySettings.vSyncCount = 1;
                Application.targetFrameRate = 60;

                for (int i = 0; i < objlist.Count; i++)
                {
                    objlist[i].GetComponent<CanvasGroup>().alpha = 1f;
                }

                yield return null;

                //作成したオブジェクトをリセット
                objlist.Clear();
                faceobjlist.Clear();
            }

            if (main)
            {
                skipToPointLineFlag = false;
            }

            Destroy(emptyobj);
        }

        if (readScriptMode == ReadScriptMode.Convert)
        {
            string bakstr = JsonMapper.ToJson(strlistList);

            StreamWriter sr2 = new StreamWriter(filemanager.ScenarioConvertFilePath(scenariofilename + "_conv.txt"), false, System.Text.Encoding.Default);

            sr2.Write(bakstr);

            sr2.Flush();
            sr2.Close();

            Destroy(emptyobj);
        }
    }
}
