/*
 * Interprets one bracketed character command and drives that character's bust-up portrait as a
 * coroutine. It picks the first character whose name follows a '[' in the command. It resolves
 * dress, direction, face and cheek from the command, falling back to CharaStateDic, and
 * cross-fades to rebuilt objects when dress or direction changes on a portrait already shown. It
 * then applies expression indices, stores and animates positions, and shows a missing portrait
 * through BustUpShow with the chosen fade, slide or keyframed rise. It hides through BustUpHide or
 * an in-place keyframed loop, and every per-character collection is indexed by the character's
 * position in CharaList.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public partial class ADVManager : MonoBehaviour
{
    /// <summary>
    /// Several branches yield on nested show, hide or cross-fade routines, so the effects requested
    /// by one command run one after another inside this coroutine rather than all at once. Shake
    /// and move effects are the exception: they are started with StartCoroutine and left running
    /// while this routine continues.
    /// </summary>
    private IEnumerator CharaFunc(string tmp)
    {
        // Scratch values for the token parsing below; _strarray only receives the CharaStateDic
        // lookups and is otherwise not read.
        string str = string.Empty;
        string[] strarray = null;
        string[] _strarray = null;

        // A negative face or cheek means the command did not set one, and every consumer below
        // checks for >= 0. layer is only meaningful once islayer is true, which happens either
        // through absolute= or through the old body's sibling index during a rebuild.
        int face = -1;
        int layer = 0;

        // back and front are passed unchanged to SetBustUpLayer, BustUpShow and BustUpHide, and
        // both can be true at once. moveposflag records that a position change must be animated on
        // a portrait that already exists.
        bool backlayer = false;
        bool frontlayer = false;
        bool moveposflag = false;
        bool islayer = false;

        for (int i = 0; i < CharaDic.Count; i++)
        {
            // A plain substring test: '[' followed by the name anywhere in tmp, with nothing
            // required after the name. The first index in CharaList that matches is handled and
            // the loop then breaks, so a command affects at most one character.
            if (tmp.IndexOf("[" + CharaList[i]) != -1)
            {
                str = string.Empty;
                strarray = null;

                Texture2D texture = null;
                Sprite sprite = null;

                // The show position starts as the last stored position for this character; xpos,
                // ypos and CheckAndGetBustPosition below may replace it.
                int posx = CharaPosXDic[CharaList[i]];
                int posy = CharaPosYDic[CharaList[i]];

                // In default-position mode only the local show position is zeroed; CharaPosXDic
                // and CharaPosYDic keep their values and are still what BustUpMove receives.
                if (initDefaultPositionMode)
                {
                    posx = 0;
                    posy = 0;
                }

                // _list holds this character's allowed values per CharaArray slot; only the dress
                // and direction lists are read here, while the face comes from CheckFace.
                List<List<string>> _list = CharaDic[CharaList[i]];
                List<string> dresslist = _list[(int)CharaArray.DRESS];
                List<string> dirlist = _list[(int)CharaArray.DIRECTION];

                string dress = string.Empty;
                string dir = string.Empty;
                string facestr = string.Empty;

                // CheckFace scans the whole command; facename stays empty when no face is named,
                // which lets the stored face name be used further down.
                Face facetmp = CheckFace(tmp);
                face = facetmp.face;
                facestr = facetmp.facename;
                int cheek = facetmp.cheek;

                // Example: for "[A absolute=3 front]" the substring starts at " absolute", the
                // text after the first '=' is "3 front]", cutting at the space leaves "3", cutting
                // at ']' still leaves "3", so layer is 3. The ']' cut matters for "[A
                // absolute=2]", where no space follows the number. int.Parse throws on anything
                // that is not an integer.
                if (tmp.IndexOf(" absolute") != -1)
                {
                    int intz = tmp.IndexOf(" absolute");
                    str = tmp.Substring(intz, tmp.Length - intz);
                    strarray = str.Split('=');
                    str = strarray[1].TrimStart();
                    strarray = str.Split(' ');
                    str = strarray[0];
                    strarray = str.Split(']');
                    str = strarray[0];
                    layer = int.Parse(str);

                    islayer = true;
                }

                // Requiring a following space or ']' keeps the token from matching as the start of
                // a longer word.
                if (tmp.IndexOf(" back ") != -1 || tmp.IndexOf(" back]") != -1)
                {
                    backlayer = true;
                }

                if (tmp.IndexOf(" front ") != -1 || tmp.IndexOf(" front]") != -1)
                {
                    frontlayer = true;
                }


                // An empty state array marks a character hidden by an earlier hide. It is replaced
                // by a three-slot entry holding empty dress and direction plus the parsed face
                // name, so the [0], [1] and [2] reads below stay in range and any dress or
                // direction named in this command counts as a change.
                if (CharaStateDic.TryGetValue(CharaList[i], out _strarray))
                {
                    if (_strarray.Length == 0)
                    {
                        CharaStateDic.Remove(CharaList[i]);
                        CharaStateDic.Add(CharaList[i], new string[]{ dress, dir, facestr });
                    }
                }


                // The last entry of dresslist whose text appears after a space in tmp wins,
                // because later matches overwrite earlier ones. No delimiter is required after the
                // name, so a dress name that is the start of another token also matches.
                foreach (string _d in dresslist)
                {
                    if (tmp.IndexOf(" " + _d) != -1)
                    {
                        dress = _d;
                    }
                }

                // With no dress token the stored dress is kept. This indexer throws if the
                // character has no CharaStateDic entry at all, so an entry must exist before any
                // command for the character runs.
                if (dress == string.Empty)
                {
                    dress = CharaStateDic[CharaList[i]][0];
                }

                // Same last-match-wins rule as the dress search, applied to the direction list.
                foreach (string _dir in dirlist)
                {
                    if (tmp.IndexOf(" " + _dir) != -1)
                    {
                        dir = _dir;
                    }
                }

                if (dir == string.Empty)
                {
                    dir = CharaStateDic[CharaList[i]][1];
                }

                // An empty face name falls back to the stored one, so a command with no face keeps
                // the current expression name.
                if (facestr == string.Empty)
                {
                    facestr = CharaStateDic[CharaList[i]][2];
                }

                // The face name is written into the existing array in place, so it is recorded
                // even when dress and direction are unchanged and no new entry is created.
                if (facestr != CharaStateDic[CharaList[i]][2])
                {
                    CharaStateDic[CharaList[i]][2] = facestr;
                }

                // A dress or direction change replaces the state entry; the portrait is rebuilt
                // only if a body is on screen, otherwise the new values are only recorded and take
                // effect at the next show.
                if (CharaStateDic.TryGetValue(CharaList[i], out _strarray))
                {
                    if (dress != CharaStateDic[CharaList[i]][(int)CharaArray.DRESS]
                    || dir != CharaStateDic[CharaList[i]][(int)CharaArray.DIRECTION])
                    {
                        CharaStateDic.Remove(CharaList[i]);
                        CharaStateDic.Add(CharaList[i], new string[]
                        { dress, dir, facestr });

                        if (CharaObjects[i] != null)
                        {
                            GameObject obj_new = null;
                            GameObject faceobj_new = null;
                            // The old body and face are kept until the cross-fade ends, then
                            // destroyed and replaced in the arrays.
                            GameObject obj_old = CharaObjects[i];
                            GameObject faceobj_old = CharaFaceObjects[i];

                            // While skipping, body and face prefabs are loaded from Resources by
                            // file name; otherwise the objects cached in BodyObjDic and FaceObjDic
                            // are used for the new instance.
                            if (skip)
                            {
                                string imagefile = GetBustUpFileName(i);
                                string faceimagefile = GetBustUpFaceFileName(i);

                                if (imagefile != null)
                                {
                                    // When no face file is named, one is derived from the body
                                    // file; for example "body.prefab" gives "body_face.prefab".
                                    if (faceimagefile == null || faceimagefile == string.Empty)
                                    {
                                        faceimagefile = Path.GetFileNameWithoutExtension(imagefile) + "_face" + Path.GetExtension(imagefile);
                                    }

                                    // The extension test is case-insensitive through ToUpper.
                                    // Resources.Load takes a path below a Resources folder without
                                    // extension, so "body.prefab" loads as "chara/body"; a missing
                                    // asset loads as null.
                                    if (Path.GetExtension(imagefile).ToUpper() == ".PREFAB")
                                    {
                                        GameObject image = null;
                                        GameObject faceimage = null;
                                        // Designated characters have separate body and face
                                        // prefabs; CommonTypeA and CommonTypeB load a body only
                                        // and leave faceimage null.
                                        switch (CharaPrefabTypeList[i])
                                        {
                                            case CharaPrefabType.Designated:
                                                image = (GameObject)Resources.Load("chara/" + Path.GetFileNameWithoutExtension(imagefile));
                                                faceimage = (GameObject)Resources.Load("chara/" + Path.GetFileNameWithoutExtension(faceimagefile));
                                                break;
                                            case CharaPrefabType.CommonTypeA:
                                            case CharaPrefabType.CommonTypeB:
                                                image = (GameObject)Resources.Load("chara/" + Path.GetFileNameWithoutExtension(imagefile));
                                                break;
                                        }

                                        // Position 0,0 is passed because the real position is
                                        // copied from the old body right after creation. The
                                        // returned array holds the body at index 0 and, for
                                        // Designated, the face object at index 1.
                                        switch (CharaPrefabTypeList[i])
                                        {
                                            case CharaPrefabType.Designated:
                                                GameObject[] getobj = BustUpShowCreateObjectFunc(i,
                                                0, 0, face, cheek,
                                                islayer, layer, frontlayer, backlayer,
                                                image, faceimage,
                                                true);
                                                obj_new = getobj[0];
                                                faceobj_new = getobj[1];
                                                break;
                                            case CharaPrefabType.CommonTypeA:
                                            case CharaPrefabType.CommonTypeB:
                                                getobj = BustUpShowCreateObjectFunc(i,
                                                0, 0, face, cheek,
                                                islayer, layer, frontlayer, backlayer,
                                                image, null,
                                                true);
                                                obj_new = getobj[0];
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no file name from GetBustUpFileName, the skip path
                                    // falls back to the cached objects, the same as the non-skip
                                    // path.
                                    switch (CharaPrefabTypeList[i])
                                    {
                                        case CharaPrefabType.Designated:
                                            GameObject[] getobj = BustUpShowCreateObjectFunc(i,
                                            0, 0, face, cheek,
                                            islayer, layer, frontlayer, backlayer,
                                            BodyObjDic[CharaList[i]], FaceObjDic[CharaList[i]],
                                            true);
                                            obj_new = getobj[0];
                                            faceobj_new = getobj[1];
                                            break;
                                        case CharaPrefabType.CommonTypeA:
                                        case CharaPrefabType.CommonTypeB:
                                            getobj = BustUpShowCreateObjectFunc(i,
                                            0, 0, face, cheek,
                                            islayer, layer, frontlayer, backlayer,
                                            BodyObjDic[CharaList[i]], null,
                                            true);
                                            obj_new = getobj[0];
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                GameObject[] getobj;

                                // Same body/face split as above: only Designated reads index 1 of
                                // the returned array.
                                switch (CharaPrefabTypeList[i])
                                {
                                    case CharaPrefabType.Designated:
                                        getobj = BustUpShowCreateObjectFunc(i,
                                        0, 0, face, cheek,
                                        islayer, layer, frontlayer, backlayer,
                                        BodyObjDic[CharaList[i]], FaceObjDic[CharaList[i]],
                                        true);
                                        obj_new = getobj[0];
                                        faceobj_new = getobj[1];
                                        break;
                                    case CharaPrefabType.CommonTypeA:
                                    case CharaPrefabType.CommonTypeB:
                                        getobj = BustUpShowCreateObjectFunc(i,
                                        0, 0, face, cheek,
                                        islayer, layer, frontlayer, backlayer,
                                        BodyObjDic[CharaList[i]], null,
                                        true);
                                        obj_new = getobj[0];
                                        break;
                                }
                            }

                            // windowface holds the "chara" + i name of the portrait shown with the
                            // window token, so a rebuilt window portrait stays under the window
                            // layer instead of the normal character layer.
                            if ("chara" + i == windowface)
                            {
                                obj_new.transform.SetParent(_windowCharaLayer.transform, false);
                            }
                            else
                            {
                                obj_new.transform.SetParent(_CharaLayer.transform, false);
                            }
                            // The name follows the same "chara" + i pattern compared with
                            // windowface, so the replacement is found and compared exactly as the
                            // old body was.
                            obj_new.name = "chara" + i;

                            // Only Designated characters get a face object. It is parented under
                            // _CharaRenderer rather than under the body, and the body's base/face
                            // child is linked to it through SetRawImage.
                            if (faceobj_new != null)
                            {
                                faceobj_new.transform.SetParent(_CharaRenderer.transform, false);
                                faceobj_new.name = "chara" + i + "_face";

                                // Copying face_range and cheek_range from the old face carries the
                                // current expression across the outfit change; a face or cheek
                                // given in this command then overrides the copied value.
                                if (faceobj_old != null)
                                {
                                    faceobj_new.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range
                                    = faceobj_old.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range;

                                    faceobj_new.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range
                                    = faceobj_old.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range;
                                    
                                    if (face >= 0)
                                    {
                                        faceobj_new.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range
                                        = face;
                                    }
                                    if (cheek >= 0)
                                    {
                                        faceobj_new.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range
                                        = cheek;
                                    }
                                }

                                obj_new.transform.Find("base/face").GetComponent<charatest>().SetRawImage(faceobj_new);
                            }

                            // Copied once here so the new body starts where the old one stands,
                            // and again each frame of the fade.
                            obj_new.transform.localPosition = obj_old.transform.localPosition;
                            obj_new.transform.localRotation = obj_old.transform.localRotation;

                            // Without an absolute layer, the new body takes the old body's sibling
                            // index so it sits at the same depth among the other portraits;
                            // islayer is forced on so SetBustUpLayer actually applies that index.
                            if (islayer == false)
                            {
                                islayer = true;
                                layer = obj_old.transform.GetSiblingIndex();
                            }

                            SetBustUpLayer(obj_new,
                            islayer, layer,
                            frontlayer, backlayer);

                            // If the old body has no CanvasGroup the fade loop is skipped entirely
                            // and the swap happens after the frame waits.
                            CanvasGroup cg_old = obj_old.GetComponent<CanvasGroup>();
                            CanvasGroup cg_new = obj_new.GetComponent<CanvasGroup>();

                            // The new body starts fully transparent and one frame passes before
                            // the fade begins.
                            cg_new.alpha = 0;

                            yield return null;

                            // framenum is how many 60 fps frames one real frame spans: 1 at a
                            // target of 60, 2 at a target of 30. A zero or negative target makes
                            // endframe zero or negative, so the swap happens on the first pass of
                            // the loop.
                            float framenum = (60.0f / UnityEngine.Application.targetFrameRate);

                            // Default fade length is 166 ms. GetNameEqual receives the text from "
                            // time=" onward; a value int.TryParse rejects leaves time at 0, which
                            // gives an instant swap.
                            int time = 166;
                            if (tmp.IndexOf(" time=") != -1)
                            {
                                var timecheck = tmp.IndexOf(" time=");
                                str = tmp.Substring(timecheck, tmp.Length - timecheck);
                                str = GetNameEqual(str);

                                int ret = 0;
                                int.TryParse(str, out ret);
                                time = ret;
                            }

                            if (cg_old != null)
                            {
                                int frame = 0;
                                frame = 0;
                                float endframe = 0;
                                // endframe converts milliseconds to frames: at a target of 60 fps,
                                // 166 / 16.7 is about 9.94 frames; at 30 fps, 166 / 33.4 is about
                                // 4.97 frames, so the fade lasts about the same real time.
                                if (time == 0)
                                {
                                    endframe = 0;
                                }
                                else
                                {
                                    endframe = time / (16.7f * framenum);
                                }

                                // Each pass sets the new alpha to frame / endframe and the old
                                // alpha to its complement; at 60 fps, frame 5 gives 0.503 and
                                // 0.497. The loop snaps to a full swap when frame reaches endframe
                                // or when enterkey, skip or _config is set.
                                while (cg_old.alpha > 0)
                                {
                                    if (frame >= endframe)
                                    {
                                        cg_new.alpha = 1;
                                        cg_old.alpha = 0;
                                        obj_new.transform.localPosition = obj_old.transform.localPosition;
                                        obj_new.transform.localRotation = obj_old.transform.localRotation;
                                        break;
                                    }
                                    // Input, skip or the config screen end the fade at once with
                                    // the new body fully visible and the old one fully
                                    // transparent.
                                    if (enterkey || skip || _config)
                                    {
                                        cg_new.alpha = 1;
                                        cg_old.alpha = 0;
                                        obj_new.transform.localPosition = obj_old.transform.localPosition;
                                        obj_new.transform.localRotation = obj_old.transform.localRotation;

                                        break;
                                    }

                                    cg_new.alpha = 1.0f * (frame / endframe);
                                    cg_old.alpha = 1 - 1.0f * (frame / endframe);
                                    // Position and rotation are recopied every frame so any
                                    // movement applied to the old body during the fade carries
                                    // over to the new one.
                                    obj_new.transform.localPosition = obj_old.transform.localPosition;
                                    obj_new.transform.localRotation = obj_old.transform.localRotation;
                                    frame++;
                                    yield return null;
                                }
                            }
                            // One more frame passes before the old objects are destroyed.
                            // faceobj_new is null for the common types, so CharaFaceObjects[i]
                            // becomes null for them.
                            yield return null;

                            Destroy(obj_old);
                            Destroy(faceobj_old);

                            CharaObjects[i] = obj_new;
                            CharaFaceObjects[i] = faceobj_new;
                        }
                    }
                }

                // Applies the parsed expression on every matching command, which is how a
                // face-only or cheek-only change takes effect without a rebuild.
                if (CharaFaceObjects[i] != null)
                {
                    if (face >= 0)
                    {
                        CharaFaceObjects[i].transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range
                        = face;
                    }
                    if (cheek >= 0)
                    {
                        CharaFaceObjects[i].transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range
                        = cheek;
                    }
                }

                // Parsed like absolute=: "[A xpos=-120]" gives -120. The value is stored for later
                // shows; on a shown portrait it triggers BustUpMove, otherwise it becomes the
                // position for a show in this same command.
                if (tmp.IndexOf(" xpos") != -1)
                {
                    int intz = tmp.IndexOf(" xpos");
                    str = tmp.Substring(intz, tmp.Length - intz);
                    strarray = str.Split('=');
                    str = strarray[1].TrimStart();
                    strarray = str.Split(' ');
                    str = strarray[0];
                    strarray = str.Split(']');
                    str = strarray[0];
                    float z = int.Parse(str);

                    CharaPosXDic[CharaList[i]] = (int)z;
                    if (CharaObjects[i] != null)
                    {
                        moveposflag = true;
                    }
                    else
                    {
                        posx = (int)z;
                    }
                }

                // Same parsing and storage rule as xpos, applied to the vertical position.
                if (tmp.IndexOf(" ypos") != -1)
                {
                    int intz = tmp.IndexOf(" ypos");
                    str = tmp.Substring(intz, tmp.Length - intz);
                    strarray = str.Split('=');
                    str = strarray[1].TrimStart();
                    strarray = str.Split(' ');
                    str = strarray[0];
                    strarray = str.Split(']');
                    str = strarray[0];

                    float z = int.Parse(str);
                    CharaPosYDic[CharaList[i]] = (int)z;

                    if (CharaObjects[i] != null)
                    {
                        moveposflag = true;
                    }
                    else
                    {
                        posy = (int)z;
                    }
                }

                // The shake effects start as separate coroutines without waiting. The space or ']'
                // after each token keeps the two apart, since " ガクガク " never matches inside "
                // ガクガク大 ".
                if (tmp.IndexOf(" ガクガク ") != -1 || tmp.IndexOf(" ガクガク]") != -1)
                {
                    if (CharaObjects[i] != null)
                    {
                        StartCoroutine(BustUpAction(tmp, CharaObjects[i], "ガクガク"));
                    }
                }

                if (tmp.IndexOf(" ガクガク大 ") != -1 || tmp.IndexOf(" ガクガク大]") != -1)
                {
                    if (CharaObjects[i] != null)
                    {
                        StartCoroutine(BustUpAction(tmp, CharaObjects[i], "ガクガク大"));
                    }
                }

                // A component equal to 9999 means CheckAndGetBustPosition found no value for that
                // axis. Because this runs after xpos and ypos, a position found here overrides
                // them.
                Vector2 vec2 = CheckAndGetBustPosition(tmp);

                if ((int)vec2.x != 9999)
                {
                    posx = (int)vec2.x;
                    CharaPosXDic[CharaList[i]] = (int)posx;
                    if (CharaObjects[i] != null)
                    {
                        moveposflag = true;
                    }
                }

                if ((int)vec2.y != 9999)
                {
                    posy = (int)vec2.y;
                    CharaPosYDic[CharaList[i]] = (int)posy;
                    if (CharaObjects[i] != null)
                    {
                        moveposflag = true;
                    }
                }

                // Started without waiting, using the stored positions rather than posx and posy,
                // so default-position mode does not affect the target of the move.
                if (moveposflag)
                {
                    StartCoroutine(BustUpMove(tmp, CharaObjects[i],
                    CharaPosXDic[CharaList[i]],
                    CharaPosYDic[CharaList[i]]));
                }

                // Show branches only run when no body exists yet. Each group below is tested
                // independently, so a command containing tokens from several groups calls
                // BustUpShow once per matching group.
                if (CharaObjects[i] == null)
                {
                    // Besides showing the portrait, this marks it as the window portrait through
                    // windowface. addalpha spreads the fade over half a second: at a target of 60
                    // fps it is 1/30 per frame.
                    if (tmp.IndexOf(" 顔 ") != -1 || tmp.IndexOf(" 顔]") != -1)
                    {
                        windowface = "chara" + i;
                        float addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.5f);

                        // The four nested branches pass face and cheek unchanged when non-negative
                        // and -1 otherwise, so any negative value reaches BustUpShow as -1; the
                        // same pattern repeats for every show and hide below.
                        if (face >= 0)
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, cheek,
                                BustUpShowHideMoveType.Normal);
                            }
                            else
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, -1,
                                BustUpShowHideMoveType.Normal);
                            }
                        }
                        else
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, cheek,
                                BustUpShowHideMoveType.Normal);
                            }
                            else
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, -1,
                                BustUpShowHideMoveType.Normal);
                            }
                        }
                    }

                    // Default 500 ms, overridable with time=, read as a float. frame =
                    // targetFrameRate × time / 1000, so at 60 fps 500 ms gives 30 frames and
                    // addalpha 1/30. A time of 0 or an unparsable value becomes a single frame,
                    // reaching full alpha in one step.
                    if (tmp.IndexOf(" 出 ") != -1 || tmp.IndexOf(" 出]") != -1)
                    {
                        float time = 500;
                        if (tmp.IndexOf(" time=") != -1)
                        {
                            var timecheck = tmp.IndexOf(" time=");
                            str = tmp.Substring(timecheck, tmp.Length - timecheck);
                            str = GetNameEqual(str);

                            float num = 0;
                            float.TryParse(str, out num);

                            time = num;
                        }

                        float frame;
                        if (time == 0)
                        {
                            frame = 1;
                        }
                        else
                        {
                            frame = UnityEngine.Application.targetFrameRate * (time / 1000);
                        }

                        float addalpha = 1.0f / frame;

                        if (face >= 0)
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, cheek,
                                BustUpShowHideMoveType.Normal);
                            }
                            else
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, -1,
                                BustUpShowHideMoveType.Normal);
                            }
                        }
                        else
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, cheek,
                                BustUpShowHideMoveType.Normal);
                            }
                            else
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, -1,
                                BustUpShowHideMoveType.Normal);
                            }
                        }
                    }

                    // The portrait starts 15 units left of posx and moves by addpos per frame
                    // until it reaches posx, while fading in. With the default 500 ms at 60 fps,
                    // addpos is 0.5.
                    if (tmp.IndexOf(" 出右 ") != -1 || tmp.IndexOf(" 出右]") != -1
                    || tmp.IndexOf(" 出右速 ") != -1 || tmp.IndexOf(" 出右速]") != -1
                    || tmp.IndexOf(" 出右遅 ") != -1 || tmp.IndexOf(" 出右遅]") != -1)
                    {
                        float time = 500;
                        if (tmp.IndexOf(" time=") != -1)
                        {
                            var timecheck = tmp.IndexOf(" time=");
                            str = tmp.Substring(timecheck, tmp.Length - timecheck);
                            str = GetNameEqual(str);

                            float num = 0;
                            float.TryParse(str, out num);

                            time = num;
                        }

                        float frame;
                        if (time == 0)
                        {
                            frame = 1;
                        }
                        else
                        {
                            frame = UnityEngine.Application.targetFrameRate * (time / 1000);
                        }

                        // Logs the computed frame count for this slide.
                        Debug.Log(frame);

                        float addalpha = 1.0f / frame;
                        float addpos = 15.0f / frame;

                        // The 速 and 遅 variants replace both steps with fixed 0.2 s and 0.8 s spans
                        // and ignore time=; at 60 fps 速 gives 12 frames, addalpha 1/12 and addpos
                        // 1.25.
                        if (tmp.IndexOf(" 出右速 ") != -1 || tmp.IndexOf(" 出右速]") != -1)
                        {
                            addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.2f);
                            addpos = 15.0f / (UnityEngine.Application.targetFrameRate * 0.2f);
                        }
                        if (tmp.IndexOf(" 出右遅 ") != -1 || tmp.IndexOf(" 出右遅]") != -1)
                        {
                            addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.8f);
                            addpos = 15.0f / (UnityEngine.Application.targetFrameRate * 0.8f);
                        }

                        if (face >= 0)
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpShow(i,
                                posx - 15, posx, addpos,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, cheek,
                                BustUpShowHideMoveType.Normal);
                            }
                            else
                            {
                                yield return BustUpShow(i,
                                posx - 15, posx, addpos,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, -1,
                                BustUpShowHideMoveType.Normal);
                            }
                        }
                        else
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpShow(i,
                                posx - 15, posx, addpos,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, cheek,
                                BustUpShowHideMoveType.Normal);
                            }
                            else
                            {
                                yield return BustUpShow(i,
                                posx - 15, posx, addpos,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, -1,
                                BustUpShowHideMoveType.Normal);
                            }
                        }

                        // One extra frame passes after the show completes.
                        yield return null;
                    }

                    // Mirror of the right-hand slide: the portrait starts at posx + 15 and the
                    // step is negated, so it moves toward smaller x until it reaches posx.
                    if (tmp.IndexOf(" 出左 ") != -1 || tmp.IndexOf(" 出左]") != -1
                    || tmp.IndexOf(" 出左速 ") != -1 || tmp.IndexOf(" 出左速]") != -1
                    || tmp.IndexOf(" 出左遅 ") != -1 || tmp.IndexOf(" 出左遅]") != -1)
                    {
                        float time = 500;
                        if (tmp.IndexOf(" time=") != -1)
                        {
                            var timecheck = tmp.IndexOf(" time=");
                            str = tmp.Substring(timecheck, tmp.Length - timecheck);
                            str = GetNameEqual(str);

                            float num = 0;
                            float.TryParse(str, out num);

                            time = num;
                        }

                        float frame;
                        if (time == 0)
                        {
                            frame = 1;
                        }
                        else
                        {
                            frame = UnityEngine.Application.targetFrameRate * (time / 1000);
                        }

                        float addalpha = 1.0f / frame;
                        float addpos = 15.0f / frame;

                        if (tmp.IndexOf(" 出左速 ") != -1 || tmp.IndexOf(" 出左速]") != -1)
                        {
                            addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.2f);
                            addpos = 15.0f / (UnityEngine.Application.targetFrameRate * 0.2f);
                        }
                        if (tmp.IndexOf(" 出左遅 ") != -1 || tmp.IndexOf(" 出左遅]") != -1)
                        {
                            addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.8f);
                            addpos = 15.0f / (UnityEngine.Application.targetFrameRate * 0.8f);
                        }

                        if (face >= 0)
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpShow(i,
                                posx + 15, posx, -addpos,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, cheek,
                                BustUpShowHideMoveType.Normal);
                            }
                            else
                            {
                                yield return BustUpShow(i,
                                posx + 15, posx, -addpos,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, -1,
                                BustUpShowHideMoveType.Normal);
                            }
                        }
                        else
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpShow(i,
                                posx + 15, posx, -addpos,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, cheek,
                                BustUpShowHideMoveType.Normal);
                            }
                            else
                            {
                                yield return BustUpShow(i,
                                posx + 15, posx, -addpos,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, -1,
                                BustUpShowHideMoveType.Normal);
                            }
                        }

                        yield return null;
                    }


                    // Keyframed show: the vertical motion comes from the value and time arrays
                    // handed to BustUpShow, while the fade runs over 0.3 s.
                    if (tmp.IndexOf(" 立ち上がり ") != -1 || tmp.IndexOf(" 立ち上がり]") != -1
                    || tmp.IndexOf(" 立ち上がり速 ") != -1 || tmp.IndexOf(" 立ち上がり速]") != -1
                    || tmp.IndexOf(" 立ち上がり遅 ") != -1 || tmp.IndexOf(" 立ち上がり遅]") != -1
                    || tmp.IndexOf(" しゃがみ ") != -1 || tmp.IndexOf(" しゃがみ]") != -1
                    || tmp.IndexOf(" しゃがみ速 ") != -1 || tmp.IndexOf(" しゃがみ速]") != -1
                    || tmp.IndexOf(" しゃがみ遅 ") != -1 || tmp.IndexOf(" しゃがみ遅]") != -1)
                    {
                        float[] addpos = new float[3];
                        float[] time = new float[3];

                        BustUpShowHideMoveType type = BustUpShowHideMoveType.Rising;

                        // Keyframes here are offsets from the current show position posy.
                        float nowposy = posy;
                        float[] value = new float[3];

                        float addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.3f);

                        // Matches every 立ち上がり variant because no delimiter follows. Keyframes
                        // start 100 below posy, overshoot 5 above it, then settle on it; with posy
                        // 0 they are -100, 5 and 0. time[0] is 0, so the first keyframe is a jump.
                        if (tmp.IndexOf(" 立ち上がり") != -1)
                        {
                            type = BustUpShowHideMoveType.Rising;

                            value[0] = nowposy - 100;
                            value[1] = nowposy + 5;
                            value[2] = nowposy;
                            time[0] = UnityEngine.Application.targetFrameRate * 0;

                            // With time[0] zero, addpos[0] takes value[0] itself.
                            if (time[0] > 0)
                            {
                                addpos[0] = value[0] / time[0];
                            }
                            else
                            {
                                addpos[0] = value[0];
                            }

                            // Durations of the overshoot and settle phases: normal 0.5 s and 0.2 s
                            // (30 and 12 frames at 60 fps), 速 0.3 s and 0.1 s, 遅 1 s and 0.3 s.
                            if (tmp.IndexOf(" 立ち上がり ") != -1 || tmp.IndexOf(" 立ち上がり]") != -1)
                            {
                                time[1] = UnityEngine.Application.targetFrameRate * 0.5f;
                                time[2] = UnityEngine.Application.targetFrameRate * 0.2f;
                            }
                            if (tmp.IndexOf(" 立ち上がり速 ") != -1 || tmp.IndexOf(" 立ち上がり速]") != -1)
                            {
                                time[1] = UnityEngine.Application.targetFrameRate * 0.3f;
                                time[2] = UnityEngine.Application.targetFrameRate * 0.1f;
                            }
                            if (tmp.IndexOf(" 立ち上がり遅 ") != -1 || tmp.IndexOf(" 立ち上がり遅]") != -1)
                            {
                                time[1] = UnityEngine.Application.targetFrameRate * 1;
                                time[2] = UnityEngine.Application.targetFrameRate * 0.3f;
                            }

                            // Both branches reduce to (value[1] - value[0]) / time[1]. Rising from
                            // posy 0 at 60 fps gives 105 / 30 = 3.5 per frame, and the settle
                            // phase gives -5 / 12, about -0.42.
                            if (value[0] > value[1])
                            {
                                float _value = -(value[0] - value[1]);
                                addpos[1] = _value / time[1];
                            }
                            else
                            {
                                float _value = value[1] - value[0];
                                addpos[1] = _value / time[1];
                            }

                            if (value[1] > value[2])
                            {
                                float _value = -(value[1] - value[2]);
                                addpos[2] = _value / time[2];
                            }
                            else
                            {
                                float _value = value[2] - value[1];
                                addpos[2] = _value / time[2];
                            }
                        }

                        // Runs after the rising block, so if both tokens are present the squat
                        // type and keyframes win. Keyframes start 100 above posy, dip 5 below it
                        // and settle on it.
                        if (tmp.IndexOf(" しゃがみ") != -1)
                        {
                            type = BustUpShowHideMoveType.SquatDown;

                            value[0] = nowposy + 100;
                            value[1] = nowposy - 5;
                            value[2] = nowposy;
                            time[0] = UnityEngine.Application.targetFrameRate * 0;

                            if (time[0] > 0)
                            {
                                addpos[0] = value[0] / time[0];
                            }
                            else
                            {
                                addpos[0] = value[0];
                            }

                            // Squat durations: normal 1 s and 0.5 s, 速 0.5 s and 0.5 s, 遅 1.5 s
                            // and 0.5 s, each multiplied by the target frame rate.
                            if (tmp.IndexOf(" しゃがみ ") != -1 || tmp.IndexOf(" しゃがみ]") != -1)
                            {
                                time[1] = UnityEngine.Application.targetFrameRate * 1f;
                                time[2] = UnityEngine.Application.targetFrameRate * 0.5f;
                            }
                            if (tmp.IndexOf(" しゃがみ速 ") != -1 || tmp.IndexOf(" しゃがみ速]") != -1)
                            {
                                time[1] = UnityEngine.Application.targetFrameRate * 0.5f;
                                time[2] = UnityEngine.Application.targetFrameRate * 0.5f;
                            }
                            if (tmp.IndexOf(" しゃがみ遅 ") != -1 || tmp.IndexOf(" しゃがみ遅]") != -1)
                            {
                                time[1] = UnityEngine.Application.targetFrameRate * 1.5f;
                                time[2] = UnityEngine.Application.targetFrameRate * 0.5f;
                            }

                            // Same reduction as the rising case: for posy 0 at 60 fps, (-5 - 100)
                            // / 60 = -1.75 per frame, then 5 / 30 for the settle phase.
                            if (value[0] > value[1])
                            {
                                float _value = -(value[0] - value[1]);
                                addpos[1] = _value / time[1];
                            }
                            else
                            {
                                float _value = value[1] - value[0];
                                addpos[1] = _value / time[1];
                            }

                            if (value[1] > value[2])
                            {
                                float _value = -(value[1] - value[2]);
                                addpos[2] = _value / time[2];
                            }
                            else
                            {
                                float _value = value[2] - value[1];
                                addpos[2] = _value / time[2];
                            }
                        }

                        // Start and end x and y are equal and the steps are 0, because the
                        // vertical movement for these types is carried by the value and time
                        // arrays.
                        if (face >= 0)
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, cheek,
                                type,
                                value, time);
                            }
                            else
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, -1,
                                type,
                                value, time);
                            }
                        }
                        else
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, cheek,
                                type,
                                value, time);
                            }
                            else
                            {
                                yield return BustUpShow(i,
                                posx, posx, 0,
                                posy, posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, -1,
                                type,
                                value, time);
                            }
                        }

                        yield return null;
                    }
                }

                // Hide tokens only act when a body exists. The delimiters keep " 消 " from matching
                // the directional variants.
                if (tmp.IndexOf(" 消 ") != -1 || tmp.IndexOf(" 消]") != -1
                || tmp.IndexOf(" 消右 ") != -1 || tmp.IndexOf(" 消右]") != -1
                || tmp.IndexOf(" 消右速 ") != -1 || tmp.IndexOf(" 消右速]") != -1
                || tmp.IndexOf(" 消右遅 ") != -1 || tmp.IndexOf(" 消右遅]") != -1
                || tmp.IndexOf(" 消左 ") != -1 || tmp.IndexOf(" 消左]") != -1
                || tmp.IndexOf(" 消左速 ") != -1 || tmp.IndexOf(" 消左速]") != -1
                || tmp.IndexOf(" 消左遅 ") != -1 || tmp.IndexOf(" 消左遅]") != -1)
                {
                    // The default hide fades over 0.5 s with no slide. Later checks overwrite
                    // earlier ones: 消右 variants use a negative step and 消左 variants a positive
                    // one; at 60 fps 消右 gives -15 / 30 = -0.5 per frame.
                    float addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.5f);
                    float addpos = 0.0f / (UnityEngine.Application.targetFrameRate * 0.5f);

                    if (tmp.IndexOf(" 消右 ") != -1 || tmp.IndexOf(" 消右]") != -1)
                    {
                        addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.5f);
                        addpos = -15.0f / (UnityEngine.Application.targetFrameRate * 0.5f);
                    }
                    if (tmp.IndexOf(" 消右速 ") != -1 || tmp.IndexOf(" 消右速]") != -1)
                    {
                        addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.2f);
                        addpos = -15.0f / (UnityEngine.Application.targetFrameRate * 0.2f);
                    }
                    if (tmp.IndexOf(" 消右遅 ") != -1 || tmp.IndexOf(" 消右遅]") != -1)
                    {
                        addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.8f);
                        addpos = -15.0f / (UnityEngine.Application.targetFrameRate * 0.8f);
                    }

                    if (tmp.IndexOf(" 消左 ") != -1 || tmp.IndexOf(" 消左]") != -1)
                    {
                        addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.5f);
                        addpos = 15.0f / (UnityEngine.Application.targetFrameRate * 0.5f);
                    }
                    if (tmp.IndexOf(" 消左速 ") != -1 || tmp.IndexOf(" 消左速]") != -1)
                    {
                        addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.2f);
                        addpos = 15.0f / (UnityEngine.Application.targetFrameRate * 0.2f);
                    }
                    if (tmp.IndexOf(" 消左遅 ") != -1 || tmp.IndexOf(" 消左遅]") != -1)
                    {
                        addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.8f);
                        addpos = 15.0f / (UnityEngine.Application.targetFrameRate * 0.8f);
                    }

                    GameObject obj = CharaObjects[i];

                    if (obj != null)
                    {
                        if (face >= 0)
                        {
                            if (cheek >= 0)
                            {
                                // BustUpHide is awaited, so nothing after it runs until the hide
                                // finishes.
                                yield return BustUpHide(obj,
                                posx, addpos,
                                posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, cheek);
                            }
                            else
                            {
                                yield return BustUpHide(obj,
                                posx, addpos,
                                posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                face, -1);
                            }
                        }
                        else
                        {
                            if (cheek >= 0)
                            {
                                yield return BustUpHide(obj,
                                posx, addpos,
                                posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, cheek);
                            }
                            else
                            {
                                yield return BustUpHide(obj,
                                posx, addpos,
                                posy, 0,
                                addalpha,
                                islayer, layer,
                                frontlayer, backlayer,
                                -1, -1);
                            }
                        }

                        // Both branches write an empty state array. That marks the character
                        // hidden, so the next command for it resets its entry at the top of this
                        // method.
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

                        yield return null;
                    }
                }

                // Keyframed hide carried out by the loop below rather than by BustUpHide; it
                // finishes by destroying the body and face objects.
                if (tmp.IndexOf(" 立ち上がり消 ") != -1 || tmp.IndexOf(" 立ち上がり消]") != -1
                || tmp.IndexOf(" 立ち上がり消速 ") != -1 || tmp.IndexOf(" 立ち上がり消速]") != -1
                || tmp.IndexOf(" 立ち上がり消遅 ") != -1 || tmp.IndexOf(" 立ち上がり消遅]") != -1
                || tmp.IndexOf(" しゃがみ消 ") != -1 || tmp.IndexOf(" しゃがみ消]") != -1
                || tmp.IndexOf(" しゃがみ消速 ") != -1 || tmp.IndexOf(" しゃがみ消速]") != -1
                || tmp.IndexOf(" しゃがみ消遅 ") != -1 || tmp.IndexOf(" しゃがみ消遅]") != -1)
                {
                    float[] addpos = new float[3];
                    float[] time = new float[3];

                    // Keyframes here are absolute y values around 0, not offsets from posy, and
                    // the interrupt path also places the body at y 0.
                    float nowposy = 0;
                    float[] value = new float[3];

                    // wait[j] is the number of frames to hold after phase j while the fade
                    // continues; only wait[0] is given a value, in the rising variants.
                    float[] wait = new float[3];

                    // An alpha step of 1 would clear the portrait in one step; each variant below
                    // replaces it with a step matched to its duration.
                    float addalpha = 1;

                    if (tmp.IndexOf(" 立ち上がり消") != -1)
                    {
                        // The body dips to y -5, rises to 50, then snaps to 0. At 60 fps the
                        // normal variant takes 18 frames for the dip, holds 18, then rises over 60
                        // frames while alpha drops 1/96 per step.
                        value[0] = nowposy - 5;
                        value[1] = nowposy + 50;
                        value[2] = nowposy;

                        if (tmp.IndexOf(" 立ち上がり消 ") != -1 || tmp.IndexOf(" 立ち上がり消]") != -1)
                        {
                            addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 1.6f);
                            wait[0] = UnityEngine.Application.targetFrameRate * 0.3f;
                            time[0] = UnityEngine.Application.targetFrameRate * 0.3f;
                            time[1] = UnityEngine.Application.targetFrameRate * 1f;
                        }
                        if (tmp.IndexOf(" 立ち上がり消速 ") != -1 || tmp.IndexOf(" 立ち上がり消速]") != -1)
                        {
                            addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.6f);
                            wait[0] = UnityEngine.Application.targetFrameRate * 0.15f;
                            time[0] = UnityEngine.Application.targetFrameRate * 0.1f;
                            time[1] = UnityEngine.Application.targetFrameRate * 0.35f;
                        }
                        if (tmp.IndexOf(" 立ち上がり消遅 ") != -1 || tmp.IndexOf(" 立ち上がり消遅]") != -1)
                        {
                            addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 2.1f);
                            wait[0] = UnityEngine.Application.targetFrameRate * 0.3f;
                            time[0] = UnityEngine.Application.targetFrameRate * 0.3f;
                            time[1] = UnityEngine.Application.targetFrameRate * 1.5f;
                        }

                        // time[2] is 0, so the last keyframe is a direct jump to value[2].
                        time[2] = UnityEngine.Application.targetFrameRate * 0f;
                        if (time[2] > 0)
                        {
                            addpos[2] = value[2] / time[2];
                        }
                        else
                        {
                            addpos[2] = value[2];
                        }

                        // Same reduction as in the show branch: (value[1] - value[0]) / time[1],
                        // which for the normal variant at 60 fps is 55 / 60.
                        if (value[0] > value[1])
                        {
                            float _value = -(value[0] - value[1]);
                            addpos[1] = _value / time[1];
                        }
                        else
                        {
                            float _value = value[1] - value[0];
                            addpos[1] = _value / time[1];
                        }

                        if (value[1] > value[2])
                        {
                            float _value = -(value[1] - value[2]);
                            addpos[2] = _value / time[2];
                        }
                        else
                        {
                            float _value = value[2] - value[1];
                            addpos[2] = _value / time[2];
                        }
                    }

                    if (tmp.IndexOf(" しゃがみ消") != -1)
                    {
                        // The body sinks to y -100 over the whole fade, then phases 1 and 2 are
                        // zero-length jumps to y 0.
                        value[0] = nowposy - 100;
                        value[1] = nowposy;
                        value[2] = nowposy;
                        time[0] = UnityEngine.Application.targetFrameRate * 0;

                        if (time[0] > 0)
                        {
                            addpos[0] = value[0] / time[0];
                        }
                        else
                        {
                            addpos[0] = value[0];
                        }

                        // Movement time equals fade time for each variant (1 s, 0.3 s, 1.5 s), so
                        // the body is fully transparent when it reaches the bottom.
                        if (tmp.IndexOf(" しゃがみ消 ") != -1 || tmp.IndexOf(" しゃがみ消]") != -1)
                        {
                            addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 1f);
                            time[0] = UnityEngine.Application.targetFrameRate * 1f;
                            time[1] = UnityEngine.Application.targetFrameRate * 0f;
                        }
                        if (tmp.IndexOf(" しゃがみ消速 ") != -1 || tmp.IndexOf(" しゃがみ消速]") != -1)
                        {
                            addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 0.3f);
                            time[0] = UnityEngine.Application.targetFrameRate * 0.3f;
                            time[1] = UnityEngine.Application.targetFrameRate * 0f;
                        }
                        if (tmp.IndexOf(" しゃがみ消遅 ") != -1 || tmp.IndexOf(" しゃがみ消遅]") != -1)
                        {
                            addalpha = 1.0f / (UnityEngine.Application.targetFrameRate * 1.5f);
                            time[0] = UnityEngine.Application.targetFrameRate * 1.5f;
                            time[1] = UnityEngine.Application.targetFrameRate * 0f;
                        }

                        time[2] = UnityEngine.Application.targetFrameRate * 0f;
                        if (time[2] > 0)
                        {
                            addpos[2] = value[2] / time[2];
                        }
                        else
                        {
                            addpos[2] = value[2];
                        }

                        if (value[0] > value[1])
                        {
                            float _value = -(value[0] - value[1]);
                            addpos[1] = _value / time[1];
                        }
                        else
                        {
                            float _value = value[1] - value[0];
                            addpos[1] = _value / time[1];
                        }

                        if (value[1] > value[2])
                        {
                            float _value = -(value[1] - value[2]);
                            addpos[2] = _value / time[2];
                        }
                        else
                        {
                            float _value = value[2] - value[1];
                            addpos[2] = _value / time[2];
                        }
                    }

                    // faceobj is null for the common prefab types; the face and cheek writes below
                    // check for that.
                    GameObject obj = CharaObjects[i];
                    GameObject faceobj = CharaFaceObjects[i];

                    if (obj != null)
                    {
                        // The expression is applied before the motion starts so it is visible
                        // while the body fades.
                        if (face >= 0 && faceobj != null)
                        {
                            faceobj.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range
                            = face;
                        }
                        if (cheek >= 0 && faceobj != null)
                        {
                            faceobj.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range
                            = cheek;
                        }

                        SetBustUpLayer(obj,
                        islayer, layer,
                        frontlayer, backlayer);

                        CanvasGroup cg = obj.GetComponent<CanvasGroup>();

                        // Up to three phases run. Each moves the body from where it stands to y =
                        // value[j] with smoothstep easing over time[j] + 1 steps, while alpha
                        // drops by addalpha per step.
                        for (int j = 0; j < 3; j++)
                        {
                            float objposy = obj.transform.localPosition.y;

                            float elapsedTime = 0;
                            int count = 0;
                            Vector3 before = obj.transform.localPosition;
                            Vector3 after = new Vector3(obj.transform.localPosition.x, value[j], obj.transform.localPosition.z);

                            // count runs from 0 to time[j] inclusive, so a phase with time 18
                            // takes 19 steps; elapsedTime rises by 1/time[j] per step and is
                            // clamped to 1 below.
                            while (count <= time[j])
                            {
                                // Unity's destroyed-object comparison makes this true once the
                                // body is destroyed elsewhere; the coroutine then ends without
                                // touching the state entry or destroying the face object.
                                if (obj == null)
                                {
                                    yield break;
                                }

                                float t = 0;

                                if (time[j] != 0)
                                {
                                    elapsedTime += 1.0f / time[j];
                                    t = elapsedTime;
                                }
                                else
                                {
                                    elapsedTime = 1f;
                                    t = elapsedTime;
                                }

                                if (t > 1f)
                                {
                                    t = 1f;
                                }

                                // Smoothstep easing: t 0.25 gives 0.15625, t 0.5 gives 0.5, t 1
                                // gives 1, so motion starts and ends slowly.
                                float rate = t * t * (3 - 2 * t);
                                // Setting j to 3 makes the outer for loop end after this break.
                                // The body is placed at x posx and y 0, fully transparent.
                                if (enterkey || skip || _config)
                                {
                                    obj.transform.localPosition = new Vector3(posx, (int)nowposy, 0);
                                    cg.alpha = 0;
                                    j = 3;
                                    break;
                                }

                                // A zero-length phase jumps straight to (posx, value[j], 0). The
                                // eased branch keeps the x and z from before and after and
                                // truncates every axis to whole units.
                                if (time[j] == 0)
                                {
                                    obj.transform.localPosition = new Vector3(posx, (int)value[j], 0);
                                }
                                else
                                {
                                    Vector3 _value = before * (1f - rate) + after * rate;
                                    obj.transform.localPosition = new Vector3((int)_value.x, (int)_value.y, (int)_value.z);
                                }
                                // Alpha is decreased and then clamped so it never goes below 0.
                                if (cg.alpha > 0)
                                {
                                    cg.alpha -= addalpha;
                                }
                                if (cg.alpha < 0)
                                {
                                    cg.alpha = 0;
                                }

                                count++;

                                // After the last step of a phase that has a wait, the body holds
                                // for wait[j] + 1 frames while the fade continues. At 60 fps, the
                                // normal rising hide takes 19 dip steps, 19 held frames, 61 rise
                                // steps and one final step; at 1/96 per step, alpha reaches 0
                                // before the end.
                                if (wait[j] != 0)
                                {
                                    if (count > time[j])
                                    {
                                        int _count = 0;
                                        while (_count <= wait[j])
                                        {
                                            // Sets j to 3 and leaves only the hold loop; the j >=
                                            // 2 check below then leaves the phase loop, and the
                                            // for loop ends.
                                            if (enterkey || skip || _config)
                                            {
                                                obj.transform.localPosition = new Vector3(posx, (int)nowposy, 0);
                                                cg.alpha = 0;
                                                j = 3;
                                                break;
                                            }

                                            if (cg.alpha > 0)
                                            {
                                                cg.alpha -= addalpha;
                                            }
                                            if (cg.alpha < 0)
                                            {
                                                cg.alpha = 0;
                                            }

                                            _count++;
                                            yield return null;
                                        }
                                    }
                                }

                                // Phase 2 runs a single step with no frame yield. This check also
                                // ends the phase after an interrupt inside the hold.
                                if (j >= 2)
                                {
                                    break;
                                }
                                yield return null;
                            }
                        }

                        // Both branches write an empty state entry, the same hidden marker used by
                        // the plain hide.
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

                        // Both objects are destroyed once the phases finish or are cut short.
                        Destroy(obj);
                        Destroy(faceobj);

                        yield return null;
                    }

                    // Runs whether or not a body existed, after the empty entry written above, so
                    // the entry ends as the resolved dress, direction and face name.
                    CharaStateDic.Remove(CharaList[i]);
                    CharaStateDic.Add(CharaList[i], new string[]{
                    dress, dir, facestr});
                }

                // Stops after the first matching character, so names later in CharaList are not
                // tested against this command.
                break;
            }
        }

        // One frame always passes at the end, even when no character name matched the command.
        yield return null;
    }
}
