/*
 * Builds, animates and removes the bust-up character objects of the novel view.
 * BustUpShowCreateObjectFunc gets a body object and, for Designated characters, a separate face
 * object through GetAndInstantiateBustUpObject and GetAndInstantiateFaceObject; each reuses the
 * head of a per-slot preload list or instantiates the prefab. It registers both objects in
 * BodyObjDic and FaceObjDic, then applies face and cheek indices and sibling order, hides the body
 * at alpha 0, and swaps sprites and effect parts. Those assets are loaded through a server, local
 * file and Resources fallback chosen by WebPreViewScript.preViewMode. BustUpMoveFunc fades and
 * slides the body in, and BustUpHide fades it out and destroys it with its "_face" partner.
 * InitFaceInfo fills faceInfoList from a resource, and CheckFace matches command text against that
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

#pragma warning disable CS0162

public partial class ADVManager : MonoBehaviour
{
	/// <summary>
	/// バストアップのオブジェクト生成
	/// </summary>
	private GameObject[] BustUpShowCreateObjectFunc(int no,
													int startposx,
													int startposy,
													int face,
													int cheek,
													bool islayer, int layer, bool frontlayer, bool backlayer,
													GameObject BodyObjPrefab, GameObject faceObjPrefab, bool ischangediff = false
													)
	{
		GameObject Obj = null;
		GameObject FaceObj = null;



		// キャラ毎にセットで変える方式なら「顔だけのPrefab」を準備 + 「キャラ毎に準備したPrefabから状態に応じたCSVなどを読み込む」
		switch (CharaPrefabTypeList[no])
		{
			// Only Designated characters get a separate face object, stored in FaceObjDic under
			// the character name; for the common types FaceObj stays null, so every later step
			// guarded by FaceObj != null is skipped.
			case CharaPrefabType.Designated:
				// 各キャラの顔Objの生成
				FaceObj = GetAndInstantiateFaceObject(no, faceObjPrefab, false, ischangediff);
				FaceObjDic[CharaList[no]] = FaceObj;

				break;
			case CharaPrefabType.CommonTypeA:
			case CharaPrefabType.CommonTypeB:
				break;
		}


		// 共通で「体Prefab」を生成
		Obj = GetAndInstantiateBustUpObject(no,
											startposx,
											startposy,
											BodyObjPrefab,
											false, ischangediff);
		// BodyObjDicに「今回生成した Obj」を保存
		BodyObjDic[CharaList[no]] = Obj;



		// 各Prefabにだけしか書けない表情のパターンをセットしている
		if (Obj != null)
		{
			//[f] 表情を固定している場合はここで表情変更
			if (face >= 0)
			{
				// A negative face keeps the prefab's index. Designated writes it to the face
				// object's "Canvas/chara/base/face", while the common types write it to the body's
				// own "base/face".
				switch (CharaPrefabTypeList[no])
				{
					case CharaPrefabType.Designated:
						// 顔だけのPrefabに「Spreadfile表情フラグ」を入れる（設計通り）
						if (FaceObj != null)
						{
							FaceObj.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range = face;
						}
						break;
					case CharaPrefabType.CommonTypeA:
					case CharaPrefabType.CommonTypeB:
						// クリック毎に呼ばれるときにすでに存在しているオブジェクトはフラグ変更が来なければ前の表情をだす
						// (BustUpShowCreateObjectFunc() が単独で動くと　SpreadSheet表情フラグ　指定できない)
						Obj.transform.Find("base/face").GetComponent<ChangeFace>().face_range = face;
						break;
				}

			}

			//[c] 頬を固定している場合はここで頬変更
			if (cheek >= 0)
			{
				// Only Designated applies a cheek index; the common types ignore the cheek
				// argument.
				switch (CharaPrefabTypeList[no])
				{
					case CharaPrefabType.Designated:
						// 顔だけのPrefabに「Spreadfile頬フラグ」を入れる（設計通り）
						if (FaceObj != null)
						{
							FaceObj.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range = cheek;
						}
						break;
				}
			}

			// （表情フラグ + 頬フラグ）の後にする：「顔だけのPrefab」が取得できている必要があるから
			if (FaceObj != null)
			{
				Obj.transform.Find("base/face").GetComponent<charatest>().SetRawImage(FaceObj);
			}
			// Sibling order is set here, before the fade starts; see SetBustUpLayer for which flag
			// wins when several are set.
			SetBustUpLayer(Obj, islayer, layer, frontlayer, backlayer);


			// ゲーム開始時即表示と、表示とWはフェード演出があるのでココで透明にしておく
			CanvasGroup Objcg = Obj.GetComponent<CanvasGroup>();
			// The body prefab must carry a CanvasGroup. The object stays invisible until a fade
			// coroutine such as BustUpMoveFunc raises the alpha.
			Objcg.alpha = 0.0f;


			// 「Particular」はこのまま利用可能だし。
			// 「共通体部分」に使える絵を決めつつ、「顔」に使える絵にインデックスで抽出条件を持たせていく
			//　キャラ毎に準備したPrefabから、状態に応じたCSVなどを読み込む
			string tmp;
			Sprite sprite = null;
			string texttmp = null;
			int _itr;
			switch (CharaPrefabTypeList[no])
			{
				// Designated re-fetches an image with the same name as the prefab's current base
				// sprite. In server-and-local mode the order is server, then local file, then
				// keeping the prefab sprite. WebPre uses the server result alone, and the
				// build-only branch leaves the prefab sprite untouched.
				case CharaPrefabType.Designated:
					if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.WebPre)
					{// サーバー通信
						string baseimgname = Obj.transform.Find("base").GetComponent<Image>().sprite.name;
						sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + baseimgname);
						Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
					}
					else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
					{// サーバー通信とローカルとローカル直下フォルダ
						string baseimgname = Obj.transform.Find("base").GetComponent<Image>().sprite.name;
						sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + baseimgname);
						if (sprite == null)
						{//ローカル
							sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(baseimgname));
						}
						if (sprite == null)
						{//ローカル直下
							sprite = Obj.transform.Find("base").GetComponent<Image>().sprite;
						}
						Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
					}
					else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
					{// ローカルとローカル直下フォルダ
						string baseimgname = Obj.transform.Find("base").GetComponent<Image>().sprite.name;
						//ローカル
						sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(baseimgname));
						if (sprite == null)
						{//ローカル直下
							sprite = Obj.transform.Find("base").GetComponent<Image>().sprite;
						}
						Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
					}
					else
					{//ビルド内のみは
					 //入ってきたときの初期画像からを考慮する
					}

					break;
				case CharaPrefabType.CommonTypeA:

					// CSVデータのパーツを抽出
					tmp = string.Empty;
					// Joins at most the first two states, each with a leading "_". For example,
					// states {"smile","uniform","x"} give "_smile_uniform" and the file
					// "common_typeA_<chara>_smile_uniform.csv". An empty state list gives
					// "common_typeA_<chara>.csv".
					_itr = 0;
					// スプレッドの「状態」名を連結
					foreach (string state in CharaStateDic[CharaList[no]])
					{
						if (_itr >= 2)
							break;
						tmp += "_" + state;
						_itr++;
					}


					// スプレッド「状態」名をファイル指定に考慮して書き換え
					if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.WebPre)
					{// サーバー通信
						texttmp = GetText.TextFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaCSV + "common_typeA_" + CharaList[no] + tmp + ".csv");
					}
					else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
					{// サーバー通信とローカルとローカル直下フォルダ
						// The server is tried first, then the local chara CSV path, then Resources
						// under "characsv/". The Resources path has no ".csv" because
						// Resources.Load takes paths without extensions.
						texttmp = GetText.TextFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaCSV + "common_typeA_" + CharaList[no] + tmp + ".csv");
						if (texttmp == null)
						{//ローカル
							texttmp = GetText.TextFromWebRequest(FileManager.URI + filemanager.CharaCSVFilePath("common_typeA_" + CharaList[no] + tmp + ".csv"));
						}
						if (texttmp == null)
						{//ローカル直下
							TextAsset txt = Resources.Load<TextAsset>("characsv/common_typeA_" + CharaList[no] + tmp);
							if (txt != null)
							{
								texttmp = txt.text;
							}
						}
					}
					else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
					{// ローカルとローカル直下フォルダ
						//ローカル
						texttmp = GetText.TextFromWebRequest(FileManager.URI + filemanager.CharaCSVFilePath("common_typeA_" + CharaList[no] + tmp + ".csv"));
						if (texttmp == null)
						{//ローカル直下
							TextAsset txt = Resources.Load<TextAsset>("characsv/common_typeA_" + CharaList[no] + tmp);
							if (txt != null)
							{
								texttmp = txt.text;
							}
						}
					}
					else
					{//ビルド内のみ
						TextAsset txt = Resources.Load<TextAsset>("characsv/common_typeA_" + CharaList[no] + tmp);
						if (txt != null)
						{
							texttmp = txt.text;
						}
					}


					// Null here means no source produced the CSV, so the body keeps its prefab
					// base sprite and effect parts.
					if (texttmp != null)
					{
						using (StringReader reader = new StringReader(texttmp))
						{
							// tmp is reused and now holds a CSV row. In row one, column 0 is the
							// base image name and column 1 the first effect part. An empty column
							// 0 skips both the sprite and effect rewrites.
							if ((tmp = reader.ReadLine()) != null && tmp.Split(',')[0] != string.Empty)
							{
								// ベース画像書き換え
								if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.WebPre)
								{// サーバー通信
									sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + tmp.Split(',')[0]);
									Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
								}
								else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
								{// サーバー通信とローカルとローカル直下フォルダ
									sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + tmp.Split(',')[0]);
									if (sprite == null)
									{//ローカル
										sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(tmp.Split(',')[0]));
									}
									if (sprite == null)
									{//ローカル直下
										// The built-in fallback for type A looks under "base/",
										// while type B looks under "charaimage/".
										sprite = Resources.Load<Sprite>("base/" + tmp.Split(',')[0]);
									}
									Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
								}
								else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
								{// ローカルとローカル直下フォルダ
									//ローカル
									sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(tmp.Split(',')[0]));
									if (sprite == null)
									{//ローカル直下
										sprite = Resources.Load<Sprite>("base/" + tmp.Split(',')[0]);
									}
									Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
								}
								else
								{//ビルド内のみ
									sprite = Resources.Load<Sprite>("base/" + tmp.Split(',')[0]);
									Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
								}

								// エフェクト部分書き換え
								ChangeEXTRAParts extrapartschange = Obj.transform.Find("base/face/layer/kao").GetComponent<ChangeEXTRAParts>();
								// Fills parts2 of the "kao" layer row by row: index 0 comes from
								// column 1 of row one, and index j from column 1 of row j+1. For
								// example, with four entries and a two-row CSV the result is
								// [row1, row2, p0, p0]. ReadLine keeps returning null once the
								// rows run out, so every remaining entry copies parts2[0].
								for (int j = 0; j < extrapartschange.parts2.Length; j++)
								{
									if (j == 0)
									{
										if (tmp.Split(',').Length > 1)
										{
											extrapartschange.parts2[j] = tmp.Split(',')[1];
										}
									}
									else
									{
										if ((tmp = reader.ReadLine()) != null)
										{
											// Each row after the first needs at least two columns,
											// because column 1 is read without a length check.
											extrapartschange.parts2[j] = tmp.Split(',')[1];
										}
										else
										{
											// エフェクトレイヤーが持つ全バリエーションを先頭画像で埋める指定
											extrapartschange.parts2[j] = extrapartschange.parts2[0];
										}
									}
								}
							}
						}
					}
					break;
				// Same lookup as type A with the "common_typeB_" prefix, but the rows drive five
				// effect layers instead of one.
				case CharaPrefabType.CommonTypeB:
					// CSVデータのパーツを抽出
					tmp = string.Empty;
					_itr = 0;
					// スプレッドの「状態」名を連結
					foreach (string state in CharaStateDic[CharaList[no]])
					{
						if (_itr >= 2)
							break;
						tmp += "_" + state;
						_itr++;
					}


					// スプレッド「状態」名をファイル指定に考慮して書き換え
					if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.WebPre)
					{// サーバー通信
						texttmp = GetText.TextFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaCSV + "common_typeB_" + CharaList[no] + tmp + ".csv");
					}
					else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
					{// サーバー通信とローカルとローカル直下フォルダ
						texttmp = GetText.TextFromWebRequest(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaCSV + "common_typeB_" + CharaList[no] + tmp + ".csv");
						if (texttmp == null)
						{//ローカル
							texttmp = GetText.TextFromWebRequest(FileManager.URI + filemanager.CharaCSVFilePath("common_typeB_" + CharaList[no] + tmp + ".csv"));
						}
						if (texttmp == null)
						{//ローカル直下
							TextAsset txt = Resources.Load<TextAsset>("characsv/common_typeB_" + CharaList[no] + tmp);
							if (txt != null)
							{
								texttmp = txt.text;
							}
						}
					}
					else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
					{// ローカルとローカル直下フォルダ
						//ローカル
						texttmp = GetText.TextFromWebRequest(FileManager.URI + filemanager.CharaCSVFilePath("common_typeB_" + CharaList[no] + tmp + ".csv"));
						if (texttmp == null)
						{//ローカル直下
							TextAsset txt = Resources.Load<TextAsset>("characsv/common_typeB_" + CharaList[no] + tmp);
							if (txt != null)
							{
								texttmp = txt.text;
							}
						}
					}
					else
					{//ビルド内のみ
						TextAsset txt = Resources.Load<TextAsset>("characsv/common_typeB_" + CharaList[no] + tmp);
						if (txt != null)
						{
							texttmp = txt.text;
						}
					}


					if (texttmp != null)
					{
						using (StringReader reader = new StringReader(texttmp))
						{
							if ((tmp = reader.ReadLine()) != null && tmp.Split(',')[0] != string.Empty)
							{
								// ベース画像書き換え
								if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.WebPre)
								{// サーバー通信
									sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + tmp.Split(',')[0]);
									Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
								}
								else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
								{// サーバー通信とローカルとローカル直下フォルダ
									sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + tmp.Split(',')[0]);
									if (sprite == null)
									{//ローカル
										sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(tmp.Split(',')[0]));
									}
									if (sprite == null)
									{//ローカル直下
										sprite = Resources.Load<Sprite>("charaimage/" + tmp.Split(',')[0]);
									}
									Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
								}
								else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
								{// ローカルとローカル直下フォルダ
									//ローカル
									sprite = GetTexture2DorSprite.SpriteFromWebRequestAutoExtention(FileManager.URI + filemanager.CharaFilePath(tmp.Split(',')[0]));
									if (sprite == null)
									{//ローカル直下
										sprite = Resources.Load<Sprite>("charaimage/" + tmp.Split(',')[0]);
									}
									Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
								}
								else
								{//ビルド内のみ
									sprite = Resources.Load<Sprite>("charaimage/" + tmp.Split(',')[0]);
									Obj.transform.Find("base").GetComponent<Image>().sprite = sprite;
								}


								// エフェクトレイヤー
								ChangeEXTRAParts[] partslayer = new ChangeEXTRAParts[5];
								// Layer k takes CSV column 1+k, so column 1 feeds layer01 and
								// column 5 feeds layer05.
								partslayer[0] = Obj.transform.Find("base/face/layer/layer01").GetComponent<ChangeEXTRAParts>();
								partslayer[1] = Obj.transform.Find("base/face/layer/layer02").GetComponent<ChangeEXTRAParts>();
								partslayer[2] = Obj.transform.Find("base/face/layer/layer03").GetComponent<ChangeEXTRAParts>();
								partslayer[3] = Obj.transform.Find("base/face/layer/layer04").GetComponent<ChangeEXTRAParts>();
								partslayer[4] = Obj.transform.Find("base/face/layer/layer05").GetComponent<ChangeEXTRAParts>();

								// エフェクトレイヤーのステートの書き換え
								bool[] activelayer = new bool[5];
								// The row count comes from layer01's parts2, so the other four
								// layers need at least as many entries. For example, row one
								// "body,a,b" sets layer01.parts2[0]="a" and layer02.parts2[0]="b",
								// and leaves layers 03 to 05 unchanged for that row.
								for (int j = 0; j < partslayer[0].parts2.Length; j++)
								{
									if (j == 0)
									{
										for (int k = 0; k < partslayer.Length; k++)
										{
											// 今のレイヤーのCSVの配列が足りていない
											if (1 + k >= tmp.Split(',').Length)
											{// 残っている配列の全てを戻り値にいれない
												// Columns are positional, so a short row stops at
												// the first missing column and leaves the higher
												// layers unchanged for that row.
												break;
											}
											// A layer becomes active as soon as any row supplies
											// its column.
											activelayer[k] = true;
											partslayer[k].parts2[j] = tmp.Split(',')[1 + k];
										}
									}
									else
									{
										if ((tmp = reader.ReadLine()) != null)
										{
											for (int k = 0; k < partslayer.Length; k++)
											{
												// 今のレイヤーのCSVの配列が足りていない
												if (1 + k >= tmp.Split(',').Length)
												{// 残っている配列の全てを戻り値にいれない
													break;
												}
												activelayer[k] = true;
												partslayer[k].parts2[j] = tmp.Split(',')[1 + k];
											}
										}
										else
										{
											// エフェクトレイヤーが持つ全バリエーションを先頭画像で埋める指定
											for (int k = 0; k < partslayer.Length; k++)
											{
												// Once rows run out, each layer copies its own
												// parts2[0] into the remaining entries.
												partslayer[k].parts2[j] = partslayer[k].parts2[0];
											}
										}
									}
								}
								// 今のレイヤーのCSVの配列が足りていないのはアクティブフラグを falseにする
								for (int k = 0; k < partslayer.Length; k++)
								{
									// A layer that no row reached is hidden. For example, if the
									// widest row has three columns, only layer01 and layer02 stay
									// active.
									partslayer[k].gameObject.SetActive(activelayer[k]);
								}
							}
						}
					}
					break;
			}
		}

		// Index 0 is the body and index 1 the face object, which is null for the common types.
		GameObject[] test = new GameObject[] { Obj, FaceObj };

		// 体と顔のオブジェクトを戻り値で返す
		return (test);
	}

	/// <summary>
	/// バストアップのオブジェクト消去
	/// </summary>
	private IEnumerator BustUpHide(GameObject obj,
									float posx,
									float addposx,
									float posy,
									float addposy,
									float addalpha,
									bool islayer, int layer, bool frontlayer, bool backlayer,
									int face = -1, int cheek = -1)
	{
		// Relies on the names given in GetAndInstantiateBustUpObject ("chara"+i) and
		// GetAndInstantiateFaceObject ("chara"+i+"_face"). GameObject.Find only returns active
		// objects.
		GameObject faceobj = GameObject.Find(obj.name + "_face");

		// Face and cheek are changed before the fade so the outgoing image shows them; negative
		// values keep the current ones.
		if (face >= 0 && faceobj != null)
		{
			faceobj.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range = face;

		}
		if (cheek >= 0 && faceobj != null)
		{
			faceobj.transform.Find("Canvas/chara/base/cheek").GetComponent<ChangeCheek>().cheek_range = cheek;
		}



		SetBustUpLayer(obj, islayer, layer, frontlayer, backlayer);

		CanvasGroup cg = obj.GetComponent<CanvasGroup>();
		Vector3 vec3 = obj.transform.localPosition;
		// Each frame the object moves by minus addposx and addposy and the alpha drops by
		// addalpha; for example, addalpha 0.1 takes about ten frames. vec3 keeps the float sum, so
		// fractional steps still add up even though the written position is cast to int.
		while (cg != null && cg.alpha > 0)
		{
			// 自身のオブジェクトがなにかしら理由で消えてしまった(非アクティブ含む)
			// クリック早押しで早めにここへ来てしまっているかもしれない。
			if (obj == null)
			{
				// Unity objects compare equal to null once destroyed, so this catches removal
				// during the fade.
				yield break;
			}


			// 左クリックで瞬間フェード中断も可
			if (enterkey || skip || _config)
			{
				// Enter, skip or config ends the fade at once and snaps to the resting position
				// (posx, posy).
				obj.transform.localPosition = new Vector3((int)posx, (int)posy, 0);
				cg.alpha = 0;
				break;
			}

			vec3 = new Vector3(vec3.x - addposx, vec3.y - addposy, 0);
			obj.transform.localPosition = new Vector3((int)vec3.x, (int)vec3.y, (int)vec3.z);
			cg.alpha -= addalpha;

			if (cg.alpha <= 0)
			{
				obj.transform.localPosition = new Vector3((int)posx, (int)posy, 0);
				break;
			}
			yield return null;
		}

		// One more frame passes before the position is reset and both the body and face objects
		// are destroyed.
		yield return null;
		if (obj != null)
		{
			obj.transform.localPosition = new Vector3((int)posx, (int)posy, 0);
		}
		Destroy(obj);
		Destroy(faceobj);
	}
	/// <summary>
	/// バストアップのオブジェクト移動
	/// <para>現在はSHOWで使用</para>
	/// </summary>
	private IEnumerator BustUpMoveFunc(GameObject obj,
										float addposx,
										float endposx,
										float addposy,
										float endposy,
										float addalpha,
										BustUpShowHideMoveType type = BustUpShowHideMoveType.Normal, float[] value = null, float[] time = null)
	{
		// Always starts from fully transparent, whatever alpha the caller left.
		CanvasGroup cg = obj.GetComponent<CanvasGroup>();
		cg.alpha = 0;
		Vector3 vec3 = obj.transform.localPosition;
		switch (type)
		{
			case BustUpShowHideMoveType.Normal:
				// addalpha must be positive or this loop never ends. For example, 0.25 reaches
				// alpha 1 on the fourth frame, and the body then snaps to (endposx, endposy).
				while (cg.alpha < 1)
				{
					//表示中にエンターキー押したか
					if (enterkey || skip || _config)
					{
						obj.transform.localPosition = new Vector3((int)endposx, (int)endposy, 0);
						cg.alpha = 1;
						// On an interrupt, one frame is yielded with the final state before the
						// coroutine ends.
						yield return null;
						break;
					}
					vec3 = new Vector3(vec3.x + addposx, vec3.y + addposy, 0);
					obj.transform.localPosition = new Vector3((int)vec3.x, (int)vec3.y, (int)vec3.z);
					cg.alpha += addalpha;

					if (cg.alpha >= 1)
					{
						obj.transform.localPosition = new Vector3((int)endposx, (int)endposy, 0);
						break;
					}
					yield return null;
				}

				yield break;
			case BustUpShowHideMoveType.Rising:
			case BustUpShowHideMoveType.SquatDown:
				// Runs three phases, each easing y from the current position to value[count2] over
				// time[count2] frames while x is kept; value and time need at least three entries.
				for (int count2 = 0; count2 < 3; count2++)
				{
					float objposy = obj.transform.localPosition.y;
					float elapsedTime = 0.0f;
					int count = 0;
					Vector3 before = obj.transform.localPosition;
					Vector3 after = new Vector3(obj.transform.localPosition.x, value[count2], obj.transform.localPosition.z);

					// count runs from 0 to time inclusive, so time 4 gives five steps with t =
					// 0.25, 0.5, 0.75, 1 and then 1.25 clamped to 1.
					while (count <= time[count2])
					{
						// easing関数
						float t = 0f;
						if (time[count2] != 0.0f)
						{
							elapsedTime += 1.0f / time[count2];
							t = elapsedTime;
						}
						else
						{
							elapsedTime = 1.0f;
							t = elapsedTime;
						}

						if (t > 1f)
							t = 1f;


						// Smoothstep easing: at t=0.5 the rate is 0.25*(3-1)=0.5, and at t=1 it is
						// 1.
						float rate = t * t * (3f - 2f * t);




						//表示中にエンターキー押したか
						if (enterkey || skip || _config)
						{
							obj.transform.localPosition = new Vector3((int)endposx, (int)endposy, 0);
							cg.alpha = 1;
							// Setting count2 to 3 also ends the outer for loop after the break.
							count2 = 3;
							break;
						}

						// A zero duration jumps straight to value[count2] on y, with x at endposx.
						if (time[count2] == 0)
						{
							obj.transform.localPosition = new Vector3((int)endposx, (int)value[count2], 0);
						}
						else
						{
							Vector3 bottom = before * (1.0f - rate) + after * rate;
							obj.transform.localPosition = new Vector3((int)bottom.x, (int)bottom.y, (int)bottom.z);
						}


						// The alpha rises during the phases and is capped at 1.
						if (cg.alpha < 1)
						{
							cg.alpha += addalpha;
						}
						if (cg.alpha > 1)
						{
							cg.alpha = 1;
						}


						count++;
						// Phase 0 applies only its first eased step and does not yield, so phase 1
						// starts from that point in the same frame.
						if (count2 == 0)
						{
							break;
						}
						yield return null;
					}
				}
				// Every phase ends with the body snapped to (endposx, endposy).
				obj.transform.localPosition = new Vector3((int)endposx, (int)endposy, 0);
				break;
			default:
				yield break;
		}
	}

	/// <summary>
	/// Writes the body's "base/face", the same path the common types use for their face index.
	/// </summary>
	private void SetFaceType(GameObject obj, int face)
	{
		obj.transform.Find("base/face").GetComponent<ChangeFace>().face_range = face;
	}

	/// <summary>
	/// 決められた順番で連結した後SpreadCharaの Dictionary から綺麗な（条件付きでフィットする）
	/// 画像ファイルを返す。 if を追加するだけで条件を増やせる。
	/// </summary>
	private string GetBustUpFileName(int i)
	{
		string tmp = string.Empty;
		string image = string.Empty;

		int itr = 0;
		// Joins the first two states with no separator, for example "A" + "smile" + "uniform"
		// gives "Asmileuniform". This differs from the "_"-joined form used for CSV names. The
		// indexer throws KeyNotFoundException for a character missing from CharaStateDic.
		foreach (string state in CharaStateDic[CharaList[i]])
		{
			if (itr >= 2)
				break;
			tmp += state;
			itr++;
		}

		// TryGetValue sets image to null when the key is absent, so the result is null rather than
		// empty.
		CharaImageDic.TryGetValue(CharaList[i] + tmp, out image);

		return image;
	}
	/// <summary>
	/// Same key building as the overload above, but it reads the states from the given dictionary
	/// instead of CharaStateDic.
	/// </summary>
	private string GetBustUpFileName(int i, Dictionary<string, string[]> _CharaStateDic)
	{
		string tmp = string.Empty;
		string image = string.Empty;

		int itr = 0;
		foreach (string state in _CharaStateDic[CharaList[i]])
		{
			if (itr >= 2)
				break;
			tmp += state;
			itr++;
		}

		CharaImageDic.TryGetValue(CharaList[i] + tmp, out image);

		return image;
	}

	/// <summary>
	/// SpreadFileをもとに 決められた順番で連結した後 での 表情CSVを返す
	/// </summary>
	private string GetBustUpFaceFileName(int i)
	{
		string tmp = string.Empty;
		string face = string.Empty;


		int itr = 0;
		foreach (string state in CharaStateDic[CharaList[i]])
		{
			if (itr >= 2)
				break;
			tmp += state;
			itr++;
		}

		// Same key as GetBustUpFileName, looked up in CharaFaceImageDic; an absent key returns
		// null.
		CharaFaceImageDic.TryGetValue(CharaList[i] + tmp, out face);

		return face;
	}
	private string GetBustUpFaceFileName(int i, Dictionary<string, string[]> _CharaStateDic)
	{
		string tmp = string.Empty;
		string face = string.Empty;


		int itr = 0;
		foreach (string state in _CharaStateDic[CharaList[i]])
		{
			if (itr >= 2)
				break;
			tmp += state;
			itr++;
		}

		CharaFaceImageDic.TryGetValue(CharaList[i] + tmp, out face);

		return face;
	}

	/// <summary>
	/// バストアップキャラオブジェクトを作成、もしくは前にいたオブジェクトを取得。
	/// </summary>
	private GameObject GetAndInstantiateBustUpObject(int i, float startposx, float startposy, GameObject prefab, bool preload = false, bool ischangediff = false)
	{
		GameObject ChaRa = null;
		// For an empty slot, the head of the preload list is taken unless preload is true, in
		// which case the prefab is instantiated at the origin with this manager's rotation.
		if (CharaObjects[i] == null)
		{
			//事前作りがない普通の作成
			if (preload == false && PreLoadCharaObjectList[i].Count > 0 && PreLoadCharaObjectList[i][0] != null)
			{
				ChaRa = PreLoadCharaObjectList[i][0];
				PreLoadCharaObjectList[i].RemoveAt(0);
			}
			else
			{
				ChaRa = Instantiate(prefab, new Vector3(0f, 0f, 0f), transform.rotation);
			}

			//MessageWindowの上にくる場所に作成
			if ("chara" + i == windowface)
			{
				ChaRa.transform.SetParent(_windowCharaLayer.transform, false);
			}
			else
			{
				ChaRa.transform.SetParent(_CharaLayer.transform, false);
			}
		}
		else
		{
			ChaRa = CharaObjects[i];
			// The old object's sibling index is saved so the replacement can take its place in the
			// draw order.
			int number = ChaRa.transform.GetSiblingIndex();

			//全体的に変わる[DF][RC]のロード時は消さない
			if (ischangediff == false)
			{
				// Destroy is deferred until the end of the frame, so the old object still holds
				// its index while the new one is inserted there.
				Destroy(ChaRa);
			}

			//すでに黒表示が終わった下のオブジェクトを呼び出す
			if (preload == false && PreLoadCharaObjectList[i].Count > 0 && PreLoadCharaObjectList[i][0] != null)
			{
				ChaRa = PreLoadCharaObjectList[i][0];
				PreLoadCharaObjectList[i].RemoveAt(0);
			}
			else
			{
				ChaRa = Instantiate(prefab, new Vector3(0f, 0f, 0f), transform.rotation);
			}


			//MessageWindowの上にくる場所に作成
			if ("chara" + i == windowface)
			{
				ChaRa.transform.SetParent(_windowCharaLayer.transform, false);
			}
			else
			{
				ChaRa.transform.SetParent(_CharaLayer.transform, false);
			}

			//フェードで下がるときのために 作成前のLayerを与える
			SetBustUpLayer(ChaRa, true, number, false, false);
		}

		// Position is cast to int. The name "chara"+i is what BustUpHide uses to find the "_face"
		// partner.
		ChaRa.transform.localPosition = new Vector3((int)startposx, (int)startposy, 0);
		ChaRa.name = "chara" + i;
		ChaRa.AddComponent<TalkCharaColorChange>();
		ChaRa.SetActive(true);

		return ChaRa;
	}

	/// <summary>
	/// 顔だけのオブジェクトを作成、もしくは前にいたオブジェクトを取得。
	/// </summary>
	private GameObject GetAndInstantiateFaceObject(int i, GameObject prefab, bool preload = false, bool ischangediff = false)
	{
		GameObject CharaFace = null;

		//顔だけでできているキャラは一人ずついるのでとりあえず初期化をここに入れておく
		if (CharaFaceObjects[i] == null)
		{
			//事前作りがない普通の作成
			if (preload == false && PreLoadCharaFaceObjectList[i].Count > 0 && PreLoadCharaFaceObjectList[i][0] != null)
			{
				CharaFace = PreLoadCharaFaceObjectList[i][0];
				PreLoadCharaFaceObjectList[i].RemoveAt(0);
			}
			else
			{
				CharaFace = Instantiate(prefab, new Vector3(0f, 0f, 0f), transform.rotation);
				CharaFace.transform.SetParent(_CharaRenderer.transform, false);
			}
		}
		else
		{
			CharaFace = CharaFaceObjects[i];


			//全体的に変わる[DF][RC]のロード時は消さない
			if (ischangediff == false)
			{
				Destroy(CharaFace);
			}

			//すでに黒表示が終わった下のオブジェクトを呼び出す
			if (preload == false && PreLoadCharaFaceObjectList[i].Count > 0 && PreLoadCharaFaceObjectList[i][0] != null)
			{
				CharaFace = PreLoadCharaFaceObjectList[i][0];
				PreLoadCharaFaceObjectList[i].RemoveAt(0);
			}
			else
			{
				CharaFace = Instantiate(prefab, new Vector3(0f, 0f, 0f), transform.rotation);
				CharaFace.transform.SetParent(_CharaRenderer.transform, false);
			}
		}


		// This name links the face to its body ("chara"+i) for GameObject.Find in BustUpHide.
		CharaFace.name = "chara" + i + "_face";
		CharaFace.SetActive(true);

		return CharaFace;
	}


	/// <summary>
	/// 指定したバストアップキャラのレイヤーを調整します。
	/// </summary>
	private void SetBustUpLayer(GameObject obj, bool islayer, int layer, bool frontlayer, bool backlayer)
	{
		// The steps run in order and later ones win: islayer overrides both flags, and if front
		// and back are both set, back wins.
		if (frontlayer)
		{
			obj.transform.SetAsLastSibling();
		}
		if (backlayer)
		{
			obj.transform.SetAsFirstSibling();
		}
		if (islayer)
		{
			obj.transform.SetSiblingIndex(layer);
		}
	}

	/// <summary>
	/// 顔情報ファイルを呼んでリスト化。
	/// </summary>
	private void InitFaceInfo()
	{
		faceInfoList.Clear();
		TextAsset txt = null;
		string tmp = null;
		// The "config/face_info" text resource must exist, since txt.text is read without a null
		// check.
		txt = Resources.Load<TextAsset>("config/face_info");
		tmp = txt.text;    // リソースファイルのデータを文字列に入れる
		using (StringReader reader = new StringReader(tmp))
		{
			while ((tmp = reader.ReadLine()) != null)
			{
				// Blank lines and lines whose first character is ';' are skipped. A ';' after
				// leading spaces does not count as a comment.
				if (tmp.TrimStart().Length != 0)
				{
					if (tmp.Substring(0, 1) == ";")
					{
						continue;
					}
				}
				else
				{
					continue;
				}

				FaceInfo fi = new FaceInfo();
				fi.name = string.Empty;
				// -1 marks "not given". BustUpShowCreateObjectFunc and BustUpHide only apply face
				// or cheek values of 0 or more.
				fi.cheek = -1;
				fi.face = -1;
				fi.facestr = string.Empty;

				if (tmp.IndexOf("\tcheek") != -1)
				{
					string str;
					int index = tmp.IndexOf("\tcheek");
					str = tmp.Substring(index, tmp.Length - index);
					str = GetNameEqual(str, 0);
					int number = 0;
					// TryParse leaves number at 0 when the text is not an integer, so a malformed
					// value becomes 0 rather than -1.
					int.TryParse(str, out number);
					fi.cheek = number;
				}

				if (tmp.IndexOf("\tface") != -1)
				{
					string str;
					int index = tmp.IndexOf("\tface");
					str = tmp.Substring(index, tmp.Length - index);
					str = GetNameEqual(str, 0);
					int number = 0;
					int.TryParse(str, out number);
					fi.face = number;
				}

				if (tmp.IndexOf("\tfacestr") != -1)
				{
					string str;
					int index = tmp.IndexOf("\tfacestr");
					str = tmp.Substring(index, tmp.Length - index);
					str = GetNameEqual(str, 0);
					fi.facestr = str;
				}
				// The entry name is the text before the first tab, which CheckFace searches for.
				fi.name = tmp.Split('\t')[0];
				faceInfoList.Add(fi);

			}
		}
	}



	/// <summary>
	/// 表情をチェック
	/// </summary>
	private Face CheckFace(string tmp)
	{
		int _face = -1;
		string _facename = string.Empty;
		int _cheek = -1;
		for (int i = 0; i < faceInfoList.Count; i++)
		{
			// The first entry whose name appears between a space and a space or between a space
			// and ']' wins; for example, "[chara smile]" matches "smile". Earlier entries take
			// priority when names overlap.
			if (tmp.IndexOf(" " + faceInfoList[i].name + " ") != -1 || tmp.IndexOf(" " + faceInfoList[i].name + "]") != -1)
			{
				_face = faceInfoList[i].face;
				_facename = faceInfoList[i].facestr;
				_cheek = faceInfoList[i].cheek;
				break;
			}
		}
		// With no match the result has face -1, cheek -1 and an empty facename, so callers that
		// check for 0 or more keep the current expression.
		Face _Face = new Face();
		_Face.face = _face;
		_Face.facename = _facename;
		_Face.cheek = _cheek;
		return _Face;
	}
}
