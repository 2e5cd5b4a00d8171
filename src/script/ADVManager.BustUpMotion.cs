/*
 * Looks ahead through scenario text to prepare character bust-up images, then animates those
 * characters on screen. CharaPreLoad reads lines, follows macros and jump targets, and tracks each
 * character's dress, direction and face in PreLoadCharaStateDic. Depending on `cache`, it either
 * caches files through filemanager or loads prefabs into BodyObjDic and FaceObjDic and parks
 * hidden instances in the preload lists. BustUpShow later builds visible objects from those
 * dictionaries (or loads them directly while skipping) and hands them to BustUpMoveFunc.
 * BustUpAction and BustUpMove animate per frame, and they stop early when enterkey, skip or
 * _config is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Events;

public partial class ADVManager : MonoBehaviour
{

	/// <summary>
	/// `sr` supplies the lines to scan, and `_sr` is the whole text, used to restart from the top
	/// when a jump target is set. With `cache` true the files are only cached; otherwise prefabs
	/// are loaded and hidden objects are created.
	/// </summary>
	IEnumerator CharaPreLoad(TextReader sr, string _sr, bool cache = false)
	{
		// Working on a copy lets the look-ahead track state without touching CharaStateDic;
		// entries below are replaced with new arrays rather than edited in place.
		PreLoadCharaStateDic = new Dictionary<string, string[]>(CharaStateDic);
		// Records image files already passed to filemanager in this call, so each is cached once.
		Dictionary<string, bool> CacheDic = new Dictionary<string, bool>();

		// Set when only the face changed: the body load is skipped, and the face object made for
		// it is destroyed after one frame.
		bool facePreloadOnly = false;

		for (string tmp = sr.ReadLine(); tmp != null; tmp = sr.ReadLine())
		{
			string str = string.Empty;
			string[] strArray = null;
			string face = string.Empty;

			// When `cache` is true, or the line is blank, tag parsing is skipped and the line goes
			// straight to the character scan below.
			if(cache == false && tmp.TrimStart(new char[0]).Length != 0)
			{
				Debug.Log(tmp);

				// A pending jump first restarts reading from the top of `_sr`. Lines are then
				// skipped until one whose text before '|' equals the "*" label. A target without
				// "*" is simply dropped.
				if(target != null)
				{
					if(targetcheck == false)
					{
						targetcheck = true;
						// The loop's increment reads the first line of this new reader, so the
						// scan starts over from the top.
						sr = new StringReader(_sr);
						continue;
					}
					else
					{
						if(target.Substring(0,1) == "*")
						{
							if(target == tmp.Split('|')[0])
							{
								target = null;
							}
							else
							{
								continue;
							}
						}
						else
						{
							target = null;
						}
						targetcheck = false;
					}

				}

				// Comment, label, "#" and "@" lines take no part in preloading and also skip the
				// character scan.
				if(tmp.Substring(0,1) == ";")
				{
					continue;
				}
				else if(tmp.Substring(0,1) == "*")
				{
					continue;
				}
				else if(tmp.Substring(0,1) == "#")
				{
					continue;
				}
				else if(tmp.Substring(0,1) == "@")
				{
					continue;
				}
				else if(tmp.Substring(0,1) == "[")
				{
					//マクロの取得
					str = tmp.TrimStart(new char[0]);
					// Extracts the macro name. For example, "[foo a=1]" becomes "foo a=1]" after
					// the split on '[', then "foo" after the split on ' ', and the split on ']'
					// leaves "foo" unchanged.
					strArray = str.Split('[');
					str = strArray[1];
					strArray = str.Split(' ');
					str = strArray[0];
					strArray = str.Split(']');
					str = strArray[0];

					//マクロの中を読む
					str = ParseMacro(str);
					// A non-empty macro body is scanned recursively, with the body serving as both
					// reader and restart text.
					if(str != string.Empty)
					{
						TextReader _tr = new StringReader(str);
						yield return CharaPreLoad(_tr, str);
					}

					//ジャンプ先指定
					if(tmp.IndexOf("[next") != -1)
					{
						str = string.Empty;
						strArray = null;
						if(tmp.IndexOf(" target") != -1)
						{
							// A jump is taken only if the player's name differs from the default,
							// or if the "eval" flag is true in BoolDic, or else unconditionally.
							// Setting `target` makes the next pass restart the read. When the
							// condition fails, the line falls through to the checks below.
							if(tmp.IndexOf("!(f.isDefaultName)") != -1)
							{
								if(playername != playerdefaultname)
								{
									int index = tmp.IndexOf(" target");
									str = tmp.Substring(index, tmp.Length - index);

									// The text from " target" to the end of the line goes to
									// GetNameEqual, whose result becomes the label to search for.
									str = GetNameEqual(str);

									target = str;
									continue;
								}
							}
							else if(tmp.IndexOf("eval=") != -1)
							{
								int index = tmp.IndexOf(" eval");
								str = tmp.Substring(index, tmp.Length - index);

								str = GetNameEqual(str);

								var b = false;
								// A flag missing from BoolDic leaves `b` false, so no jump is
								// taken.
								BoolDic.TryGetValue(str, out b);
								if(b)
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

					// Both tags reset every character's tracked state to an empty array, so the
					// character's next mention is treated as a fresh appearance. CharaList must
					// hold at least CharaDic.Count names.
					if (tmp.IndexOf("[allimage") != -1) //全員表示
					{
						for (int i = 0; i < CharaDic.Count; i++)
						{
							PreLoadCharaStateDic.Remove (CharaList [i]);
							PreLoadCharaStateDic.Add (CharaList [i], new string[0]);
						}
					}
					if (tmp.IndexOf ("[charaimage") != -1) //キャラ表示
					{
						for (int i = 0; i < CharaDic.Count; i++)
						{
							PreLoadCharaStateDic.Remove (CharaList [i]);
							PreLoadCharaStateDic.Add (CharaList [i], new string[0]);
						}
					}
					// A choice ends the look-ahead.
					if (tmp.IndexOf ("[select]") != -1) //選択肢
					{
						break;
					}
				}
				else
				{
					// Any other first character, such as plain text, ends the scan.
					break;
				}
			}


				// Every character whose "[name" appears in the line is updated. This runs for all
				// lines, including every line when caching.
				for (int i = 0; i < CharaDic.Count; i++)
				{
					if (tmp.IndexOf ("[" + CharaList [i]) != -1) //キャラ
					{
						str = string.Empty;
						strArray = null;
						// Any hide keyword resets the character to empty state first, so the rest
						// of the line rebuilds the state from scratch.
						if(tmp.IndexOf(" 消 ") != -1 || tmp.IndexOf(" 消]") != -1 || tmp.IndexOf(" 消右 ") != -1 || tmp.IndexOf(" 消右]") != -1 || tmp.IndexOf(" 消右速 ") != -1 || tmp.IndexOf(" 消右速]") != -1 || tmp.IndexOf(" 消右遅 ") != -1 || tmp.IndexOf(" 消右遅]") != -1 || tmp.IndexOf(" 消左 ") != -1 || tmp.IndexOf(" 消左]") != -1 || tmp.IndexOf(" 消左速 ") != -1 || tmp.IndexOf(" 消左速]") != -1 || tmp.IndexOf(" 消左遅 ") != -1 || tmp.IndexOf(" 消左遅]") != -1 || tmp.IndexOf(" 立ち上がり消 ") != -1 || tmp.IndexOf(" 立ち上がり消]") != -1 || tmp.IndexOf(" 立ち上がり消速 ") != -1 || tmp.IndexOf(" 立ち上がり消速]") != -1 || tmp.IndexOf(" 立ち上がり消遅 ") != -1 || tmp.IndexOf(" 立ち上がり消遅]") != -1 || tmp.IndexOf(" しゃがみ消 ") != -1 || tmp.IndexOf(" しゃがみ消]") != -1 || tmp.IndexOf(" しゃがみ消速 ") != -1 || tmp.IndexOf(" しゃがみ消速]") != -1 || tmp.IndexOf(" しゃがみ消遅 ") != -1 || tmp.IndexOf(" しゃがみ消遅]") != -1)
						{
							PreLoadCharaStateDic.Remove(CharaList[i]);
							PreLoadCharaStateDic.Add(CharaList[i], new string[0]);
						}

						facePreloadOnly = false;
						List<List<string>> _list = CharaDic [CharaList [i]];
						List<string> dresslist = _list [0];
						List<string> dirlist = _list [1];

						string dress = string.Empty;
						string dir = string.Empty;
						// CheckFace supplies the face name used for state tracking, plus the face
						// and cheek ranges applied to preloaded face objects.
						Face facetmp = CheckFace(tmp);
						face = facetmp.facename;

						string[] _strarray;
						PreLoadCharaStateDic.TryGetValue(CharaList[i], out _strarray);
						// Expects an entry for every character. An empty array is seeded with
						// empty dress and direction plus the line's face, so the [0]..[2] reads
						// below stay in range.
						if (_strarray.Length == 0)
						{
							PreLoadCharaStateDic.Remove (CharaList [i]);
							PreLoadCharaStateDic.Add (CharaList [i], new string[3]{ dress, dir, face });
						}

						// The match is " key" anywhere in the line; when several keys match, the
						// last one in list order wins.
						foreach (string key in dresslist)
						{
							if (tmp.IndexOf (" " + key) != -1)
							{
								dress = key;
							}
						}
						// A dress, direction or face not named in the line is inherited from the
						// tracked state.
						if (dress == string.Empty)
						{
							dress = PreLoadCharaStateDic [CharaList [i]] [0];
						}

						foreach (string key in dirlist)
						{
							if (tmp.IndexOf (" " + key) != -1)
							{
								dir = key;
							}
						}
						if (dir == string.Empty)
						{
							dir = PreLoadCharaStateDic [CharaList [i]] [1];
						}


						if (face == string.Empty)
						{
							face = PreLoadCharaStateDic [CharaList [i]] [2];
						}


						PreLoadCharaStateDic.TryGetValue(CharaList[i], out _strarray);
						// Suppose the state is {d1, r1, f1}. A line naming only face f2 keeps d1
						// and r1 and lands in the face-only branch. A new dress or direction
						// replaces the state and loads everything. No change loads only when not
						// caching and the body (or, for Designated, body and face) isn't loaded
						// yet. Otherwise the loop moves to the next character.
						if(dress != PreLoadCharaStateDic[CharaList[i]][0] || dir != PreLoadCharaStateDic[CharaList[i]][1])
						{
							PreLoadCharaStateDic.Remove (CharaList [i]);
							PreLoadCharaStateDic.Add (CharaList [i], new string[3]{dress, dir, face});
						}
						else if(face != PreLoadCharaStateDic[CharaList[i]][2])
						{
							PreLoadCharaStateDic[CharaList[i]] = new string[3]{dress, dir, face};
							facePreloadOnly = true;
						}
						else if(cache == false)
						{
							GameObject __obj;
							BodyObjDic.TryGetValue(CharaList[i], out __obj);
							if(__obj != null)
							{
								// `continue` inside this switch goes on to the next character, so
								// assets already loaded aren't requested again.
								switch(CharaPrefabTypeList[i])
								{
								case CharaPrefabType.Designated:
									FaceObjDic.TryGetValue(CharaList[i], out __obj);
									if(__obj != null)
									{
										continue;
									}
									break;
								case CharaPrefabType.CommonTypeA:
								case CharaPrefabType.CommonTypeB:
									continue;
								}
							}

							//方向を明示的に指定していない場合は、リストの最初にあった方向で設定する
							if (dir == string.Empty)
							{
								dir = dirlist [0];
							}
							PreLoadCharaStateDic.Remove (CharaList [i]);
							PreLoadCharaStateDic.Add (CharaList [i], new string[3]{ dress, dir, face });
						}
						else
						{
							continue;
						}

						// File names come from the updated preload state, not from the live state.
						string imagefile = GetBustUpFileName(i, PreLoadCharaStateDic);
						string faceimagefile = GetBustUpFaceFileName(i, PreLoadCharaStateDic);
						if (imagefile != null)
						{
							//faceファイルを明示的に指定していない場合はファイル名+"_face"+拡張子とする
							if (faceimagefile == null || faceimagefile == string.Empty)
							{
								// For example, "chara01.prefab" gives "chara01_face.prefab".
								faceimagefile = Path.GetFileNameWithoutExtension (imagefile) + "_face" + Path.GetExtension (imagefile);
							}

							//立ち絵の拡張子が.prefabだったら
							if (Path.GetExtension (imagefile).ToUpper () == ".PREFAB")
							{
								//必要ならキャッシュしておく
								if (cache)
								{
									bool flag = false;
									CacheDic.TryGetValue (imagefile, out flag);
									//配列にはまだ保存されていないとき
									if (flag == false)
									{
										//保存する
										CacheDic [imagefile] = true;

										//キャッシュする
										yield return filemanager.PreLoadData ("chara/" + Path.GetFileNameWithoutExtension (imagefile), null, null);
										// Both calls pass the "chara/" resource path without an
										// extension, and the face is cached alongside the body.
										yield return filemanager.PreLoadData ("chara/" + Path.GetFileNameWithoutExtension (faceimagefile), null, null);
									}
								}
								else
								{
									//キャラタイプを設定する
									CheckAndSetCharaPrefabTypeList (i, imagefile);

									//体のプレハブを登録する
									ResourceRequest _resReq;
									if(facePreloadOnly == false)
									{
										// The request is polled once per frame until done. The
										// asset goes into BodyObjDic, where BustUpShow's non-skip
										// path reads it.
										_resReq = Resources.LoadAsync<GameObject> ("chara/" + Path.GetFileNameWithoutExtension (imagefile));
										while (!_resReq.isDone)
										{
											yield return 0;
										}
										BodyObjDic [CharaList [i]] = _resReq.asset as GameObject;

										yield return null;

										// The preload instance sits under _CharaLayer_PreLoad,
										// fully transparent and inactive, and is kept in
										// PreLoadCharaObjectList[i].
										GameObject bodyobj = GetAndInstantiateBustUpObject (i, 0, 0, BodyObjDic [CharaList [i]], true, true);
										bodyobj.name = "chara" + i + "_preload";
										bodyobj.transform.SetParent (_CharaLayer_PreLoad.transform, false);
										bodyobj.GetComponent<CanvasGroup> ().alpha = 0f;
										bodyobj.SetActive (false);
										PreLoadCharaObjectList [i].Add (bodyobj);
									}

									//個別指定の場合は顔のプレハブも登録する
									if (CharaPrefabTypeList [i] == CharaPrefabType.Designated)
									{
										// Only Designated characters have a separate face prefab;
										// common types use the body alone.
										_resReq = Resources.LoadAsync<GameObject> ("chara/" + Path.GetFileNameWithoutExtension (faceimagefile));
										while (!_resReq.isDone)
										{
											yield return 0;
										}
										FaceObjDic [CharaList [i]] = _resReq.asset as GameObject;

										GameObject faceobj = GetAndInstantiateFaceObject (i, FaceObjDic [CharaList [i]], true, true);
										faceobj.name = "chara" + i + "_face_preload";
										// Applies the face and cheek ranges parsed from this line
										// to the preloaded face.
										faceobj.transform.Find ("Canvas/chara/base/face").GetComponent<ChangeFace> ().face_range = facetmp.face;
										faceobj.transform.Find ("Canvas/chara/base/cheek").GetComponent<ChangeCheek> ().cheek_range = facetmp.cheek;
										faceobj.SetActive (false);
										PreLoadCharaFaceObjectList [i].Add (faceobj);

										if (facePreloadOnly)
										{
											// The face instance lives for one frame and is then
											// destroyed, and the flag is cleared for the next
											// character.
											yield return null;

											Destroy (faceobj);

											facePreloadOnly = false;
										}
									}
								}
							}
							else //立ち絵の拡張子が.prefabじゃないならば
							{
								//必要ならキャッシュしておく
								if (cache)
								{
									//スタックにまだ積まれていないとき
									bool flag = false;
									CacheDic.TryGetValue (imagefile, out flag);
									if (flag == false)
									{
										//スタックする
										CacheDic [imagefile] = true;
										//キャッシュする
										yield return filemanager.PreLoadData ("chara/" + Path.GetFileNameWithoutExtension (imagefile), null, null);
										yield return filemanager.PreLoadData ("chara/" + Path.GetFileNameWithoutExtension (faceimagefile), null, null);
									}
								}
								else
								{
									//体のプレハブを用意する
									ResourceRequest _resReq;
									if (facePreloadOnly == false)
									{
										// A non-prefab image uses the shared "chara/common" body,
										// with the "base/" sprite set on it.
										_resReq = Resources.LoadAsync<GameObject> ("chara/common");
										while (!_resReq.isDone)
										{
											yield return 0;
										}
										BodyObjDic [CharaList [i]] = _resReq.asset as GameObject;

										//画像を読み込んである体プレハブにセットする
										_resReq = Resources.LoadAsync<Sprite> ("base/" + Path.GetFileNameWithoutExtension (imagefile));
										while (!_resReq.isDone)
										{
											yield return 0;
										}
										// The sprite is set on the loaded asset itself before
										// instantiating, so the instance made next carries that
										// sprite at its native size.
										Image image = BodyObjDic [CharaList [i]].transform.Find ("base").GetComponent<Image> ();
										image.sprite = _resReq.asset as Sprite;
										image.SetNativeSize ();

										//オブジェクトを生成しておく
										GameObject bodyobj = GetAndInstantiateBustUpObject (i, 0, 0, BodyObjDic [CharaList [i]], true, true);
										bodyobj.name = "chara" + i + "_preload";
										bodyobj.transform.SetParent (_CharaLayer_PreLoad.transform, false);
										bodyobj.GetComponent<CanvasGroup> ().alpha = 0f;
										bodyobj.SetActive (false);
										PreLoadCharaObjectList [i].Add (bodyobj);
									}

									//顔のプレハブを用意する
									ResourceRequest _resReq2 = Resources.LoadAsync<GameObject> ("chara/common_face");
									while (!_resReq2.isDone)
									{
										yield return 0;
									}
									FaceObjDic [CharaList [i]] = _resReq2.asset as GameObject;
									// This alpha is set on the loaded asset, so instances made
									// from it start transparent.
									FaceObjDic [CharaList [i]].GetComponent<CanvasGroup> ().alpha = 0f;
									{
										GameObject faceobj = GetAndInstantiateFaceObject (i, FaceObjDic [CharaList [i]], true, true);
										faceobj.name = "chara" + i + "_face_preload";
										faceobj.transform.Find ("Canvas/chara/base/face").GetComponent<ChangeFace> ().face_range = facetmp.face;
										faceobj.transform.Find ("Canvas/chara/base/cheek").GetComponent<ChangeCheek> ().cheek_range = facetmp.cheek;
										faceobj.SetActive (false);
										PreLoadCharaFaceObjectList [i].Add (faceobj);

										if (facePreloadOnly)
										{
											yield return null;

											Destroy (faceobj);

											facePreloadOnly = false;
										}
									}
								}
							}
						}
					}
				}
		}

		// enterkey is cleared when the scan ends; the animations below read it to stop early.
		enterkey = false;
	}

	/// <summary>
	/// Shakes the "base" child of `obj` for `_time` frames, then restores its position. Without a "
	/// time" attribute, the shake runs for 1000 frames.
	/// </summary>
	IEnumerator BustUpAction(string tmp, GameObject obj, string action)
	{
		int _time = 1000;
		int count = 0;
		int index = 0; //指定された文字が何文字目にあるか
		string name = obj.name;

		//対象のタグ上にtimeがあるならばそれを取る
		if (tmp.IndexOf (" time") != -1)
		{
			index = tmp.IndexOf (" time");
			string str = tmp.Substring (index, tmp.Length - index);

			string[] strArray = str.Split ('=');
			if (str.IndexOf (" ") != -1)
			{
				str = strArray [1].TrimStart (new char[0]);
				strArray = str.Split (' ');
				str = strArray [0];
			}
			str = str.Replace ("]", string.Empty).Replace ("\"", string.Empty);
			_time = (int)((float)(Application.targetFrameRate) * (float.Parse (str) / 1000f));
		}

		switch (action)
		{
			// Integer Random.Range excludes the maximum, so offsets run from -3 to 2 here and from
			// -5 to 4 in the large variant.
			case "ガクガク":
				{
					GameObject _obj = obj.transform.Find ("base").gameObject;
					Vector3 vec3 = _obj.transform.localPosition;
					while(count < _time)
					{
						if (_obj == null)
						{
							// If "base" was destroyed, the object is found again by name, and its
							// current position becomes the rest point.
							_obj = GameObject.Find (name).transform.Find ("base").gameObject;
							vec3 = _obj.transform.localPosition;
						}
						// Any of these flags ends the shake at once and puts the child back where
						// it started.
						if (enterkey || skip || _config)
						{
							_obj.transform.localPosition = vec3;
							break;
						}
						_obj.transform.localPosition = new Vector3 (vec3.x + UnityEngine.Random.Range (-3, 3), vec3.y + UnityEngine.Random.Range (-3, 3), vec3.z);
						count++;
						yield return null;
					}
					_obj.transform.localPosition = vec3;
				}
				break;
			case "ガクガク大":
				{
					GameObject _obj = obj.transform.Find ("base").gameObject;
					Vector3 vec3 = _obj.transform.localPosition;
					while(count < _time)
					{
						if (enterkey || skip || _config)
						{
							_obj.transform.localPosition = vec3;
							break;
						}
						_obj.transform.localPosition = new Vector3 (vec3.x + UnityEngine.Random.Range (-5, 5), vec3.y + UnityEngine.Random.Range (-5, 5), vec3.z);
						count++;
						yield return null;
					}
					_obj.transform.localPosition = vec3;
				}
				break;
		}
		yield return null;
	}

	/// <summary>
	/// Moves `obj` to (_posx, _posy) over the number of frames given by " time". With no time,
	/// `_time` stays 0, the loop never runs, and the object snaps to the end point.
	/// </summary>
	IEnumerator BustUpMove(string tmp, GameObject obj, float _posx, float _posy)
	{
		int _time = 0;
		int count = 0;
		int index = 0; //指定された文字が何文字目にあるか
		int accel = 0;

		Vector3 vec3 = obj.transform.localPosition;
		string name = obj.name;

		float elapsedTime = 0f;
		Vector3 before = obj.transform.localPosition;
		Vector3 after = new Vector3(_posx, _posy, obj.transform.localPosition.z);

		//対象のタグ上にtimeがあるならばそれを取る
		if (tmp.IndexOf (" time") != -1)
		{
			index = tmp.IndexOf (" time");
			string str = tmp.Substring (index, tmp.Length - index);

			string[] strArray = str.Split ('=');
			if (str.IndexOf (" ") != -1)
			{
				str = strArray [1].TrimStart (new char[0]);
				strArray = str.Split (' ');
				str = strArray [0];
			}
			str = str.Replace ("]", string.Empty).Replace ("\"", string.Empty);
			_time = (int)((float)(Application.targetFrameRate) * (float.Parse (str) / 1000f));
		}

		//対象のタグ上にaccelがあるならばtweenのタイプをそれにする
		if (tmp.IndexOf (" accel") != -1)
		{
			index = tmp.IndexOf (" accel");
			string str = tmp.Substring (index, tmp.Length - index);

			string[] strArray = str.Split ('=');
			if (str.IndexOf (" ") != -1)
			{
				str = strArray [1].TrimStart (new char[0]);
				strArray = str.Split (' ');
				str = strArray [0];
			}
			str = str.Replace ("]", string.Empty).Replace ("\"", string.Empty);
			// An accel value of -1 selects the eased curve; any other value moves at a constant
			// speed.
			accel = (int)float.Parse (str);
		}

		float addposx = 0f;
		float addposy = 0f;
		// Both branches compute target minus current. For example, x = 100 and _posx = 40 give
		// -60, which is -2 per frame over 30 frames.
		if (obj.transform.localPosition.x > _posx)
		{
			addposx = -(obj.transform.localPosition.x - _posx);
		}
		else
		{
			addposx = _posx - obj.transform.localPosition.x;
		}
		if (obj.transform.localPosition.y > _posy)
		{
			addposy = -(obj.transform.localPosition.y - _posy);
		}
		else
		{
			addposy = _posy - obj.transform.localPosition.y;
		}

		while (count < _time)
		{
			// A destroyed object is looked up again by its saved name.
			if (obj == null)
			{
				obj = GameObject.Find (name);
			}

			// Skipping snaps to the target with z set to 0 and ends the move.
			if (enterkey || skip || _config)
			{
				obj.transform.localPosition = new Vector3((int)_posx, (int)_posy, 0);
				break;
			}
			else
			{
				if (accel == -1)
				{
					//tween補間
					float _e;
					if (_time != 0)
					{
						elapsedTime += (1f / (float)_time);
						_e = elapsedTime;
					}
					else
					{
						elapsedTime = 1;
						_e = elapsedTime;
					}
					if (_e > 1)
					{
						_e = 1;
					}
					// Smoothstep: 3e² − 2e³. For example, e = 0.25 gives 0.15625 and e = 0.5 gives
					// 0.5, so the motion starts and ends slowly.
					float f = _e * _e * (3f - 2f * _e);
					Vector3 _posvalue = before * (1 - f) + after * f;
					obj.transform.localPosition = new Vector3 ((int)_posvalue.x, (int)_posvalue.y, (int)_posvalue.z);
				}
				else
				{
					if (obj != null)
					{
						// The float position accumulates in `vec3`, so truncation to whole pixels
						// doesn't build up error over the move.
						vec3 = new Vector3 (vec3.x + addposx / (float)_time, vec3.y + addposy / (float)_time, 0f);
						obj.transform.localPosition = new Vector3 ((int)vec3.x, (int)vec3.y, (int)vec3.z);
					}
				}
				count++;
				yield return null;
			}
		}

		if (obj == null)
		{
			obj = GameObject.Find (name);
		}
		// Final snap to the whole-pixel target, which absorbs the rounding from the loop.
		obj.transform.localPosition = new Vector3((int)_posx, (int)_posy, 0); //補正
	}

	/// <summary>
	/// Creates character `i` at the start position. After one frame, it removes any character at
	/// the end x, runs BustUpMoveFunc, and stores the body and face objects. Outside skip, it needs
	/// BodyObjDic (and FaceObjDic for Designated) filled by CharaPreLoad.
	/// </summary>
	IEnumerator BustUpShow(int i, float startposx, float endposx, float addposx, float startposy, float endposy, float addposy, float addalpha, bool islayer, int layer, bool frontlayer, bool backlayer, int face = -1, int cheek = -1, BustUpShowHideMoveType type = BustUpShowHideMoveType.Normal, float[] value = null, float[] time = null)
	{
		string imagefile = string.Empty;
		string faceimagefile = string.Empty;
		Texture2D texture = null;
		Sprite sprite = null;
		GameObject obj = null;
		GameObject faceobj = null;

		if (skip)
		{
			imagefile = GetBustUpFileName (i);
			faceimagefile = GetBustUpFaceFileName (i);

			// While skipping, prefabs are loaded synchronously with Resources.Load. If there is no
			// image file name, the preloaded dictionaries are used instead.
			if (imagefile != null)
			{
				//キャラタイプを設定する
				CheckAndSetCharaPrefabTypeList (i, imagefile);

				//faceファイルを明示的に指定していない場合はファイル名+"_face"+拡張子とする
				if (faceimagefile == null || faceimagefile == string.Empty)
				{
					faceimagefile = Path.GetFileNameWithoutExtension (imagefile) + "_face" + Path.GetExtension (imagefile);
				}

				//立ち絵の拡張子が.prefabだったら
				if (Path.GetExtension (imagefile).ToUpper () == ".PREFAB")
				{
					GameObject _baseobj = null;
					GameObject _faceobj = null;
					// The type set just above decides the loading: Designated loads both a body
					// and a face, and the common types load only a body and pass a null face.
					switch(CharaPrefabTypeList[i])
					{
						case CharaPrefabType.Designated:
							_baseobj = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (imagefile));
							_faceobj = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (faceimagefile));
						break;
						case CharaPrefabType.CommonTypeA:
						case CharaPrefabType.CommonTypeB:
							_baseobj = (GameObject)Resources.Load ("chara/" + Path.GetFileNameWithoutExtension (imagefile));
						break;
					}

					//オブジェクト生成
					switch(CharaPrefabTypeList[i])
					{
						case CharaPrefabType.Designated:
							GameObject[] objarr = BustUpShowCreateObjectFunc (i, (int)startposx, (int)startposy, face, cheek, islayer, layer, frontlayer, backlayer, _baseobj, _faceobj, false);
							obj = objarr [0];
							faceobj = objarr [1];
						break;
						case CharaPrefabType.CommonTypeA:
						case CharaPrefabType.CommonTypeB:
							GameObject[] objarrBody = BustUpShowCreateObjectFunc (i, (int)startposx, (int)startposy, face, cheek, islayer, layer, frontlayer, backlayer, _baseobj, null, false);
							obj = objarrBody [0];
						break;
					}
				}
				else //立ち絵の拡張子が.prefabじゃないならば、先読みと同じく共通の体と顔のプレハブに画像をセットして生成
				{
					// Same as the preload's non-prefab branch, but synchronous: the sprite is set
					// on the shared common body, which is paired with the common face.
					GameObject _baseobj = (GameObject)Resources.Load ("chara/common");
					Image image = _baseobj.transform.Find ("base").GetComponent<Image> ();
					image.sprite = Resources.Load<Sprite> ("base/" + Path.GetFileNameWithoutExtension (imagefile));
					image.SetNativeSize ();
					GameObject[] objarr = BustUpShowCreateObjectFunc (i, (int)startposx, (int)startposy, face, cheek, islayer, layer, frontlayer, backlayer, _baseobj, (GameObject)Resources.Load ("chara/common_face"), false);
					obj = objarr [0];
					faceobj = objarr [1];
				}

				//キャラを動かしていく
				if (obj != null)
				{
					// The order is create, wait one frame, remove the character at the same end x,
					// then move.
					yield return null;
					DestroySamePositionChara (i, (int)endposx);
					yield return BustUpMoveFunc (obj, addposx, endposx, addposy, endposy, addalpha, type, value, time);
				}
			}
			else
			{
				GameObject[] objarr;
				switch(CharaPrefabTypeList[i])
				{
					case CharaPrefabType.Designated:
						objarr = BustUpShowCreateObjectFunc (i, (int)startposx, (int)startposy, face, cheek, islayer, layer, frontlayer, backlayer, BodyObjDic [CharaList [i]], FaceObjDic [CharaList [i]], false);
						obj = objarr [0];
						faceobj = objarr [1];
					break;
					case CharaPrefabType.CommonTypeA:
					case CharaPrefabType.CommonTypeB:
						objarr = BustUpShowCreateObjectFunc (i, (int)startposx, (int)startposy, face, cheek, islayer, layer, frontlayer, backlayer, BodyObjDic [CharaList [i]], null, false);
						obj = objarr [0];
					break;
				}

				//キャラを動かしていく
				if (obj != null)
				{
					yield return null;
					DestroySamePositionChara (i, (int)endposx);
					yield return BustUpMoveFunc (obj, addposx, endposx, addposy, endposy, addalpha, type, value, time);
				}
			}
		}
		else
		{
			GameObject[] objarr;
			switch(CharaPrefabTypeList[i])
			{
				case CharaPrefabType.Designated:
					objarr = BustUpShowCreateObjectFunc (i, (int)startposx, (int)startposy, face, cheek, islayer, layer, frontlayer, backlayer, BodyObjDic [CharaList [i]], FaceObjDic [CharaList [i]], false);
					obj = objarr [0];
					faceobj = objarr [1];
				break;
				case CharaPrefabType.CommonTypeA:
				case CharaPrefabType.CommonTypeB:
					objarr = BustUpShowCreateObjectFunc (i, (int)startposx, (int)startposy, face, cheek, islayer, layer, frontlayer, backlayer, BodyObjDic [CharaList [i]], null, false);
					obj = objarr [0];
				break;
			}

			//キャラを動かしていく
			if (obj != null)
			{
				yield return null;
				DestroySamePositionChara (i, (int)endposx);
				yield return BustUpMoveFunc (obj, addposx, endposx, addposy, endposy, addalpha, type, value, time);
			}
		}

		// If no case matched, `obj` stays null, no move runs, and null is stored here.
		CharaObjects [i] = obj;
		CharaFaceObjects [i] = faceobj;
	}
}
