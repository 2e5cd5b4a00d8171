/*
 * Two coroutines act on tag strings from a script. CharaImageDelete resets every character's state
 * entry and, for a hide or delete tag, fades the character CanvasGroups over a time read from the
 * tag and then destroys the character and face objects. EnvAction reads time, xpos, ypos, zpos and
 * accel from the tag, then each frame shakes or moves the local position of _UITransition. The
 * shared static flags enterkey, skip and _config end any animation early and jump to its final
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

using Stopwatch = System.Diagnostics.Stopwatch;

public partial class ADVManager : MonoBehaviour
{
  #region フィールド
  public static bool enterkey = false;
  public static bool skip = false;
  public static List<string> CharaList = new List<string>();
  public static bool universal = false;
  public static bool isAllImageDelete = false;
  public static bool _config = false;

  #endregion

  #region OtherMethod


  /// <summary>
  /// Indexes CharaObjects, CharaFaceObjects and CharaList by positions up to CharaDic.Count, so
  /// each of them must hold at least that many entries.
  /// </summary>
  IEnumerator CharaImageDelete(string tmp)
  {
    var objlist = new List<GameObject>
    {
    };
    var canvasGroupList = new List<CanvasGroup>{
    };
    for (int i = 0; i < CharaDic.Count; i++)
    {
      var obj = CharaObjects[i];
      if (obj != null)
      {
        canvasGroupList.Add(obj.GetComponent<CanvasGroup>());

        objlist.Add(obj);
      }
      obj = CharaFaceObjects[i];
      if (obj != null)
      {
        objlist.Add(obj);
      }
      // Every character's state is reset to an empty array even when the tag is neither hide nor
      // delete; Remove comes first so Add does not meet an existing key.
      CharaStateDic.Remove(CharaList[i]);
      CharaStateDic.Add(CharaList[i], new string[] { });
    }
    // Without " hide" or " delete" nothing is faded or destroyed, and the coroutine ends after the
    // state reset.
    if (tmp.IndexOf(" hide") != -1 || tmp.IndexOf(" delete") != -1)
    {
      isAllImageDelete = true;
      yield return null;

      // Fade length in milliseconds; if the time value does not parse, TryParse leaves 0, and the
      // fade is skipped so the objects vanish at once.
      int time = 500;
      if (tmp.IndexOf(" time=") != -1)
      {
        int tmpindex = tmp.IndexOf(" time=");
        string tmptime = tmp.Substring(tmpindex, tmp.Length - tmpindex);
        tmptime = GetNameEqual(tmptime, 0);
        int val = 0;
        int.TryParse(tmptime, out val);
        time = val;
      }

      if (!universal)
      {
        int frame = 0;
        // Turns milliseconds into frames: 500 ms at 60 fps gives 500 / 16.7 ≈ 29.9 frames, and at
        // 30 fps 500 / 33.4 ≈ 15.
        var endframe = time == 0 ? 0 : (time / (16.7f * (60f / Application.targetFrameRate)));
        // The loop condition reads the alpha of imageMaterial, not of the groups being faded.
        while (imageMaterial.color.a > 0)
        {
          if (frame >= endframe || (enterkey || skip || _config))
          {
            break;
          }

          for (int i = 0; i < canvasGroupList.Count; i++)
          {
            // frame is divided by a float, so alpha falls linearly, for example frame 15 of 30
            // gives 0.5.
            canvasGroupList[i].alpha = 1 - (1 * (frame / endframe));
          }
          frame++;
          yield return null;
        }
      }

      // Forces alpha to 0 however the loop ended, and also when universal skipped the fade.
      for (int i = 0; i < canvasGroupList.Count; i++)
      {
        canvasGroupList[i].alpha = 0;
      }

      foreach (var obj in objlist)
      {
        Destroy(obj);
      }
      // Destroy takes effect at the end of the frame, so isAllImageDelete is cleared one frame
      // later, once the objects are gone.
      yield return null;
      isAllImageDelete = false;
      yield return null;
      yield break;
    }
  }

  IEnumerator EnvAction(string tmp, string action)
  {
    // With no time attribute this is used directly as a frame count; with one, milliseconds become
    // frames, for example 500 at 60 fps gives 30.
    int _time = 1000;
    int count = 0;
    int index = 0;
    int accel = 0;
    float elapsedTime = 0;
    GameObject obj = _UITransition;
    Vector3 startVec3 = obj.transform.localPosition;
    // The destination is -endVec3, so by default it equals the current position and an axis not
    // given in the tag does not move.
    Vector3 endVec3 = -obj.transform.localPosition;
    string[] _str;

    if (tmp.IndexOf(" time") != -1)
    {
      index = tmp.IndexOf(" time");
      string s_time = tmp.Substring(index, tmp.Length - index);
      _str = s_time.Split('=');
      // The substring begins with the keyword's leading space, so this branch runs: it takes the
      // text after '=' up to the next space.
      if (s_time.IndexOf(" ") != -1)
      {
        s_time = _str[1].TrimStart();
        _str = s_time.Split(' ');
        s_time = _str[0];
      }
      s_time = s_time.Replace("]", string.Empty).Replace("\"", string.Empty);

      _time = (int)(Application.targetFrameRate * (float.Parse(s_time) / 1000));
    }

    if (tmp.IndexOf(" xpos") != -1)
    {
      index = tmp.IndexOf(" xpos");
      string s_xpos = tmp.Substring(index, tmp.Length - index);
      _str = s_xpos.Split('=');
      if (s_xpos.IndexOf(" ") != -1)
      {
        s_xpos = _str[1].TrimStart();
        _str = s_xpos.Split(' ');
        s_xpos = _str[0];
      }
      s_xpos = s_xpos.Replace("]", string.Empty);

      // The stored value is negated when used, so xpos=100 moves the object to x = -100.
      endVec3.x = int.Parse(s_xpos);
    }

    if (tmp.IndexOf(" ypos") != -1)
    {
      index = tmp.IndexOf(" ypos");
      string s_ypos = tmp.Substring(index, tmp.Length - index);
      _str = s_ypos.Split('=');
      if (s_ypos.IndexOf(" ") != -1)
      {
        s_ypos = _str[1].TrimStart();
        _str = s_ypos.Split(' ');
        s_ypos = _str[0];
      }
      s_ypos = s_ypos.Replace("]", string.Empty);
      endVec3.y = int.Parse(s_ypos);
    }

    if (tmp.IndexOf(" zpos") != -1)
    {
      index = tmp.IndexOf(" zpos");
      string s_zpos = tmp.Substring(index, tmp.Length - index);
      _str = s_zpos.Split('=');
      if (s_zpos.IndexOf(" ") != -1)
      {
        s_zpos = _str[1].TrimStart();
        _str = s_zpos.Split(' ');
        s_zpos = _str[0];
      }
      s_zpos = s_zpos.Replace("]", string.Empty);

      endVec3.z = int.Parse(s_zpos);
    }

    if (tmp.IndexOf(" accel") != -1)
    {
      index = tmp.IndexOf(" accel");
      string s_accel = tmp.Substring(index, tmp.Length - index);
      _str = s_accel.Split('=');
      if (s_accel.IndexOf(" ") != -1)
      {
        s_accel = _str[1].TrimStart();
        _str = s_accel.Split(' ');
        s_accel = _str[0];
      }
      s_accel = s_accel.Replace("]", string.Empty);

      // Only accel = -1 changes the movement, to an eased curve; other values give linear motion.
      accel = (int)float.Parse(s_accel);
    }

    switch (action)
    {
      case "ガクガク":
        // Shakes are centred on the origin, not on the starting position, and end there.
        startVec3 = new Vector3(0f, 0f, 0f);
        while (count < _time)
        {
          if (enterkey || skip || _config)
          {
            obj.transform.localPosition = startVec3;
            break;
          }
          // The int overload of Random.Range excludes its maximum, so each offset lies from -3 to
          // 2.
          obj.transform.localPosition = new Vector3(startVec3.x + UnityEngine.Random.Range(-3, 3), startVec3.y + UnityEngine.Random.Range(-3, 3), startVec3.z);
          count++;
          yield return null;
        }
        obj.transform.localPosition = startVec3;
        break;
      case "ガクガク大":
        startVec3 = new Vector3(0f, 0f, 0f);
        while (count < _time)
        {
          if (enterkey || skip || _config)
          {
            obj.transform.localPosition = startVec3;
            break;
          }
          obj.transform.localPosition = new Vector3(startVec3.x + UnityEngine.Random.Range(-5, 5), startVec3.y + UnityEngine.Random.Range(-5, 5), startVec3.z);
          count++;
          yield return null;
        }
        obj.transform.localPosition = startVec3;
        break;
      case "カメラガクガク":
        startVec3 = new Vector3(0f, 0f, 0f);
        while (count < _time)
        {
          if (enterkey || skip || _config)
          {
            obj.transform.localPosition = startVec3;
            break;
          }
          obj.transform.localPosition = new Vector3(startVec3.x + UnityEngine.Random.Range(-10, 10), startVec3.y + UnityEngine.Random.Range(-10, 10), startVec3.z);
          count++;
          yield return null;
        }
        obj.transform.localPosition = startVec3;
        break;
      case "カメラ移動":
        while (count < _time)
        {
          if (enterkey || skip || _config)
          {
            obj.transform.localPosition = -endVec3;
            break;
          }
          if (accel == -1)
          {
            float val = 0;
            if (_time != 0)
            {
              // elapsedTime grows by 1/_time per frame; smoothstep 3v² − 2v³ maps v = 0.5 to 0.5
              // and eases in and out near 0 and 1.
              elapsedTime += 1.0f / _time;
              val = elapsedTime;
            }
            else
            {
              elapsedTime = 1.0f;
              val = elapsedTime;
            }
            if (val > 1.0f) val = 1.0f;
            float smooth = val * val * (3.0f - 2.0f * val);
            Vector3 pos = (startVec3 * (1.0f - smooth)) + ((-endVec3) * (smooth));
            obj.transform.localPosition = new Vector3((int)pos.x, (int)pos.y, (int)pos.z);
          }
          else
          {
            // Linear step truncated to whole units: from 0 toward -100 with _time 30, count 15
            // gives -50.
            obj.transform.localPosition = new Vector3(startVec3.x + (int)((-endVec3.x - startVec3.x) / _time * count), startVec3.y + (int)((-endVec3.y - startVec3.y) / _time * count), startVec3.z + (int)((-endVec3.z - startVec3.z) / _time * count));
          }
          count++;
          yield return null;
        }
        // Snaps to the exact destination, since the truncated steps stop short of it.
        obj.transform.localPosition = -endVec3;
        break;
    }
    yield return null;
  }
  #endregion
}
