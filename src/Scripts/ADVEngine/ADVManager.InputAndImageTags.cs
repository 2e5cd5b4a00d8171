/*
 * Part of the scenario player. The input checks turn the confirm, skip and auto keys or buttons,
 * or UI taps passed as parameters, into the shared flags enterkey, skip, skipend, auto, autoend
 * and longpress. Helper parsers pull attribute values out of bracketed tags and macro bodies out
 * of macro.txt, and InitCharaInfo fills the character dictionaries from a tab-separated resource.
 * EVFunc, EFFunc and BGFunc swap the CG, effect and background images and fade them in unless
 * universal is set; enterkey, skip or _config cuts a fade short. AllImageDelete resets character
 * state and can clear every image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Text;
public partial class ADVManager : MonoBehaviour {

	/////////////////////////////////////////
	///メッセージ送りの入力チェック
	/////////////////////////////////////////
	public void CheckEnter(bool tapflag=false)  {
		//エンターキーが押された
		if (tapflag||Input.GetKeyDown (KeyCode.Return)||Input.GetButtonDown("Circle")){
			//スキップフラグが立っていた場合
			if (skip==true) {
				// While skipping, a confirm press only asks for skip to end; it does not also
				// advance the message.
				skipend=true;
			}
			//スキップフラグがたっていない場合
			else {
				//メッセージ送りのフラグを立てる
				enterkey=true;
			}
		}
		else {

		}
	}

	/////////////////////////////////////////
	///ロングプレスチェック関数
	/////////////////////////////////////////
	public void CheckLongPress(){

		//エンターキーが長押しされているかどうかをチェックしている。
		if (longtapflag||Input.GetKey (KeyCode.Return)||Input.GetButton("Circle")) {
			// presstime counts consecutive calls made while the key is held. longpress turns on at
			// the 21st such call, and both reset on the first call without the key.
			presstime++;
			//長押しと判定
			if (presstime > 20) {				
				//ロングプレスのフラグを立てる
				longpress = true;
			}
		}
		//キーが離されたので、フラグを解除する
		else {
			//カウントをリセットする
			presstime = 0;
			//ロングプレスのフラグを折る
			longpress = false;
		}
	}
	/// <summary>
	/// Lets a UI press-and-hold count as holding the key in CheckLongPress.
	/// </summary>
	public void SetLongTapFlag(bool flag){
		longtapflag=flag;
	}

	/////////////////////////////////////////
	///スキップ終了チェック
	/////////////////////////////////////////
	public void CheckSkip(bool flag=false){
		//スキップフラグを解除する
		if (enterkey==true) {
			// A pending message advance asks skip to end, even without the skip key. Below, Space
			// or Select toggles skip: starting clears skipend and shows the skip indicator, and
			// pressing again sets skipend. A long press turns skip on at every call while it
			// lasts.
			skipend=true;
		}

		//スペースキーが押された
		if (flag||Input.GetKeyDown (KeyCode.Space)||Input.GetButtonDown("Select")) {
			//スキップフラグが立っていない場合
			if (skip==false) {
				//スキップの終了フラグを折る
				skipend = false;

				//スキップフラグを立てる
				skip = true;

				//スキップ中のテキストを表示
				StartCoroutine (autoskipscript.AutoSkipShow());
			}
			//スキップフラグがたっていた場合
			else {
				//スキップの終了フラグを立てる
				skipend = true;
			}
		}

		//ロングプレスしたので、倍速スキップする
		if (longpress==true) {
			//スキップフラグを立てる
			skip = true;
		}
	}

	/////////////////////////////////////////
	///オート終了チェック
	/////////////////////////////////////////
	public void CheckAuto(bool flag=false){
		//5キーが押された
		if (flag||Input.GetKeyDown (KeyCode.Alpha5)||Input.GetButtonDown("Start")) {
			//オートフラグが立っていない場合
			if (auto==false) {
				//オートの終了フラグを折る
				autoend=false;
				//オートフラグを立てる
				auto=true;
				//オート中のテキストを表示
				StartCoroutine (autoskipscript.AutoSkipShow());
			}
			//オートフラグがたっていた場合
			else {
				//オートの終了フラグを立てる
				autoend = true;
			}
		}

		//ロングプレスした場合
		if (longpress==true) {
		}


		//エンターキーが押された
		if (enterkey==true) {
		}
	}

	/////////////////////////////////////////
	///オートをOFFにする
	/////////////////////////////////////////
	public void StopAuto(){
		// The key toggle in CheckAuto only sets autoend; this also turns auto off at once.
		auto=false;
		autoend = true;
	}

	/////////////////////////////////////////
	///スキップをOFFにする
	/////////////////////////////////////////
	public void StopSkip(){
		// Turns skip off directly as well as setting skipend, which the key toggle alone does not
		// do.
		skip=false;
		skipend=true;
	}		

	/////////////////////////////////////////
	///イコールで繋がれた文字列から文章部分を切り出す(Typeが0の場合、名称を利用する場合に空白で分割しない。)
	///　　　
	///ましろ "[ev file=chapter1_004"
	///ましろ file=chapter1_004 time=5000]
	///ましろ [ev file=chapter1_004"
	///ましろ [ef file="fg" time="5613" wait="false"]
	///
	/////////////////////////////////////////
	private string GetNameEqual(string str,int type=0){
		// Returns the value of the first attribute in a tag fragment. Trace with type 0: "
		// file=chapter1_004 time=5000]" gives chapter1_004, and " file="fg" time="5613"" gives fg.
		char[] delimiterChars = { '"' };
		char[] delimiterChars2 = { ' ' };
		char[] delimiterChars3 = { ']' };
		char[] delimiterChars4 = { '=' };

		string[] words;
		// With type 0 and a space present, the second space-separated word is taken, so the input
		// is expected to begin with a space before the attribute.
		if (type == 0 && str.IndexOf (char.ConvertFromUtf32 (32)) != -1) {
			words = str.Split (delimiterChars2);
			str = words [1];
		}
		// A quoted value is the text between the first pair of double quotes.
		if (str.IndexOf ("\"") != -1) {
			words = str.Split (delimiterChars);
			str = words [1];
		} 
		else {
			// An unquoted value is what follows the first '=', cut at a space for type 0 or at ']'
			// otherwise, so other types keep inner spaces: "file=a b]" gives "a b". The input
			// needs an '=' or a quote; otherwise words[1] is out of range.
			words = str.Split (delimiterChars4);
			str = words [1];
			if (str.IndexOf (char.ConvertFromUtf32 (32)) != -1) {
				if (type == 0) {
					words = str.Split (delimiterChars2);
					str = words[0];
				} else {
					words = str.Split (delimiterChars3);
					str = words[0];
				}
			} 
			else {
				words = str.Split (delimiterChars3);
				str = words[0];
			}
		}
		return str;
	}

	/////////////////////////////////////////
	///キャラの情報を初期化する処理
	/////////////////////////////////////////
	private void InitCharaInfo(){

		TextAsset ScenarioFile = null;
		string tmp = null;

		// Lines starting with ';' are skipped, and other lines are split on tabs. A charaname row
		// starts a character. Each dress row after it adds a dress, a state and a quoted image
		// name, with an optional fifth quoted column for a face image.
		ScenarioFile = Resources.Load<TextAsset>("chara/chara_info");
		tmp=ScenarioFile.text;
		using (StringReader sr = new StringReader(tmp)){
			string line;
			string currentchara = string.Empty;
			string[] dressInfo = new string[0];
			List<string[]> tmpDressInfo = new List<string[]> ();
			List<string> tmpCharaDressInfo = new List<string> ();
			List<string> tmpCharaStateInfo = new List<string> ();
			while ((line = sr.ReadLine()) != null){
				if (line.Length > 0) {
					//コメント文なら、何もしない
					if (line.Substring(0,1) == ";") {
						continue;
					}
					dressInfo=line.Split ('\t');

					//キャラ名
					if (dressInfo [0] == "charaname") {
						Debug.Log (dressInfo [0]);
						// A new charaname row flushes the previous character's rows. CharaDic gets
						// [distinct dresses, distinct states], the state, face, cheek and position
						// dictionaries get defaults, and each row maps name+dress+state to its
						// image. Dictionary.Add throws on a repeated key, so a character or a
						// dress/state pair defined twice fails here. A charaname with no dress
						// rows joins CharaList but gets no dictionary entries.
						if (tmpDressInfo.Count != 0) {
							List<List<string>> tmpList = new List<List<string>> ();
							List<string[]> tmpArray = new List<string[]>();
							List<string> CharaDressInfo = new List<string> ();
							List<string> CharaStateInfo = new List<string> ();
							foreach (string tmp2 in tmpCharaDressInfo) {
								CharaDressInfo.Add (tmp2);
							}
							foreach (string tmp2 in tmpCharaStateInfo) {
								CharaStateInfo.Add (tmp2);
							}
							tmpList.Add(CharaDressInfo);
							tmpList.Add(CharaStateInfo);
							CharaDic.Add (currentchara, tmpList);
							CharaStateDic.Add (currentchara, new string[0]);
							CharaFaceDic.Add (currentchara, 0);
							CharaCheekDic.Add (currentchara, 0);
							CharaPosXDic.Add (currentchara, 0);
							CharaPosYDic.Add (currentchara, 0);
							foreach (string[] tmp2 in tmpDressInfo) {
								// Keys are plain concatenation: for example, character A with
								// dress d1 and state s1 gives the key Ad1s1.
								CharaImageDic.Add (currentchara+tmp2 [0]+tmp2 [1],tmp2[2]);
								if (tmp2.Length > 3) {
									CharaFaceImageDic.Add (currentchara+tmp2 [0]+tmp2 [1],tmp2[3]);
								}
							}
							tmpDressInfo.Clear ();
							tmpCharaDressInfo.Clear();
							tmpCharaStateInfo.Clear();
						}
						currentchara = dressInfo[1];//キャラの名前を取得
						if (CharaList.Count == 0) {
							CharaList.Add (currentchara);
						} else {
							// The name is added only when the scan reaches the last element
							// without a match. The loop then sees the new element, matches it and
							// stops.
							for (int tmpi = 0; tmpi < CharaList.Count; tmpi++) {
								if (CharaList [tmpi] == currentchara) {
									break;
								}
								if (tmpi == (CharaList.Count - 1)) {
									CharaList.Add (currentchara);
								}
							}
						}
					}
					if (dressInfo [0] == "dress") {
						if (dressInfo.Length <= 4) {
							// The image column must look like key="value": for file="a_01",
							// splitting on '=' gives "a_01" and splitting on the quotes gives
							// a_01. Rows need at least four columns.
							tmpDressInfo.Add(new string [3]{dressInfo[1],dressInfo[2],dressInfo[3].Split(new char[]{'='})[1].Split(new char[]{'"'})[1]});
						} else {
							tmpDressInfo.Add(new string [4]{dressInfo[1],dressInfo[2],dressInfo[3].Split(new char[]{'='})[1].Split(new char[]{'"'})[1],
								dressInfo[4].Split(new char[]{'='})[1].Split(new char[]{'"'})[1]});
						}

						// The same append-if-absent scan as for CharaList, keeping each distinct
						// dress and state of this character in first-seen order.
						if (tmpCharaDressInfo.Count == 0) {
							tmpCharaDressInfo.Add (dressInfo [1]);
						} else {
							for (int tmpi = 0; tmpi < tmpCharaDressInfo.Count; tmpi++) {
								if (tmpCharaDressInfo [tmpi] == dressInfo [1]) {
									break;
								}
								if (tmpi == (tmpCharaDressInfo.Count - 1)) {

									tmpCharaDressInfo.Add (dressInfo [1]);
								}
							}
						}

						if (tmpCharaStateInfo.Count == 0) {
							tmpCharaStateInfo.Add (dressInfo [2]);
						} else {
							for (int tmpi = 0; tmpi < tmpCharaStateInfo.Count; tmpi++) {
								if (tmpCharaStateInfo [tmpi] == dressInfo [2]) {
									break;
								}
								if (tmpi == (tmpCharaStateInfo.Count - 1)) {

									tmpCharaStateInfo.Add (dressInfo [2]);
								}
							}
						}
					}						

				}
			}
			// Flushes the last character, since no later charaname row triggers it.
			if (tmpDressInfo.Count != 0) {
				List<List<string>> tmpList = new List<List<string>> ();
				List<string[]> tmpArray = new List<string[]>();
				List<string> CharaDressInfo = new List<string> ();
				List<string> CharaStateInfo = new List<string> ();
				foreach (string tmp2 in tmpCharaDressInfo) {
					CharaDressInfo.Add (tmp2);
				}
				foreach (string tmp2 in tmpCharaStateInfo) {
					CharaStateInfo.Add (tmp2);
				}
				tmpList.Add(CharaDressInfo);
				tmpList.Add(CharaStateInfo);
				CharaDic.Add (currentchara, tmpList);
				CharaStateDic.Add (currentchara, new string[0]);
				CharaFaceDic.Add (currentchara, 0);
				CharaCheekDic.Add (currentchara, 0);
				CharaPosXDic.Add (currentchara, 0);
				CharaPosYDic.Add (currentchara, 0);
				foreach (string[] tmp2 in tmpDressInfo) {
					CharaImageDic.Add (currentchara+tmp2 [0]+tmp2 [1],tmp2[2]);
					if (tmp2.Length > 3) {
						CharaFaceImageDic.Add (currentchara+tmp2 [0]+tmp2 [1],tmp2[3]);
					}
				}
				tmpDressInfo.Clear ();
				tmpCharaDressInfo.Clear();
				tmpCharaStateInfo.Clear();
			}

			//キャラの表示オブジェクト配列を必要な数分確保
			CharaObjects = new GameObject[CharaDic.Count];
			// All per-character arrays take CharaDic.Count as their length. Each slot gets an
			// empty preload list and the Designated prefab type.
			CharaFaceObjects = new GameObject[CharaObjects.Length];
			PreLoadCharaObjectList=new List<GameObject>[CharaObjects.Length];
			PreLoadCharaFaceObjectList=new List<GameObject>[CharaObjects.Length];
			CharaPrefabTypeList.Clear();//立ち絵
			for (int i = 0; i < CharaObjects.Length; i++) {
				CharaPrefabTypeList.Add (CharaPrefabType.Designated);//キャラプレハブのタイプを初期化
				PreLoadCharaObjectList [i] = new List<GameObject> ();
				PreLoadCharaFaceObjectList[i] = new List<GameObject>();
			}
		}
	}

	/////////////////////////////////////////
	///指定されたマクロを実行するための関数
	/////////////////////////////////////////
	private string ParseMacro(string macro){
		// Uses macro.txt from the scenario files when it exists. Otherwise it falls back to the
		// built-in resource named macro, since Resources.Load takes names without extensions.
		string filestr = string.Empty;
		string filename="macro.txt";
		TextReader tr;
		if (filemanager.FileExists (filename)) {
			FileInfo fi2 = new FileInfo(filemanager.ScenarioFilePath (filename));
			using (StreamReader sr2 = new StreamReader(fi2.OpenRead (), System.Text.Encoding.UTF8)) {
				tr = sr2;

				filestr = ParseMacro (macro, tr);
			}
		}else{
			TextAsset macrofile = Resources.Load(Path.GetFileNameWithoutExtension(filename)) as TextAsset;
			using (StringReader sr2 = new StringReader(macrofile.text)){
				tr = sr2;

				filestr = ParseMacro (macro, tr);
			}
		}
		return filestr;
	}
	/// <summary>
	/// Returns the body of the first macro whose name matches, or an empty string when none does.
	/// </summary>
	private string ParseMacro(string macro,TextReader tr){
		string filestr = string.Empty;
		string line;
		string[] words;
		char[] delimiterChars2 = { '"' };
		char[] delimiterChars3 = { '=' };
		char[] delimiterChars4 = { ']' };
		while ((line = tr.ReadLine()) != null){
			if (line.TrimStart (null).Length > 0) {
				line = line.TrimStart (null);
				//コメント文なら、何もしない
				if (line.Substring (0, 1) == ";") {
					continue;
				}
				//特殊文字（リンク）なら、何もしない
				if (line.Substring (0, 1) == "*") {
					continue;
				}
				//特殊文字（ラベル）なら、何もしない
				if (line.Substring (0, 1) == "#") {
					continue;
				}

				//タグの場合
				if (line.Substring (0, 1) == "[") {
					// Only the first word after '[' is checked. Lines inside non-matching macros
					// are scanned as well, but they are skipped unless they open a macro
					// themselves.
					words = line.Split ('[');
					string tmpstr = words [1];
					tmpstr = tmpstr.TrimStart (null);
					words = tmpstr.Split (' ');
					tmpstr = words [0];
					if (tmpstr == "macro") {
						// The line must contain name=. Trace: [macro name="fadeout"] gives
						// name="fadeout"], then "fadeout"], then "fadeout", then fadeout once the
						// quotes are trimmed.
						int index = line.IndexOf ("name=");
						tmpstr = line.Substring (index, line.Length - index);
						words = tmpstr.Split (delimiterChars3);
						tmpstr = words [1].TrimStart (null);
						words = tmpstr.Split (' ');
						tmpstr = words [0];
						words = tmpstr.Split (delimiterChars4);
						tmpstr = words [0];
						tmpstr = tmpstr.Trim (delimiterChars2);
						if (tmpstr != macro) {
							continue;
						}
						// Copies the following lines until one contains endmacro anywhere.
						// Non-blank lines lose their leading whitespace, each line gets a newline,
						// and a missing endmacro returns everything to the end of the file.
						while  ((line = tr.ReadLine()) != null){
							if (line.TrimStart (null).Length > 0) {
								line = line.TrimStart (null);
								if (line.IndexOf ("endmacro") != -1) {
									return filestr;
								}
							}
							filestr+=line+"\n";
						}
					}
				}
			}
		}
		return filestr;
	}

	/////////////////////////////////////////
	///CG表示時の処理
	/////////////////////////////////////////
	IEnumerator EVFunc(string tmp){
		string str = string.Empty;
		string[] words;
		// Matches [ev tags but excludes [evf and [eval, which share the prefix. The name comes
		// from file= or storage=, or else from the first word inside the brackets.
		if (tmp.IndexOf ("[ev") != -1 && tmp.IndexOf ("[evf") == -1 && tmp.IndexOf ("[eval") == -1) {
			str = string.Empty;
			words = null;
			if (tmp.IndexOf (" file") != -1) {
				int index = tmp.IndexOf (" file");
				str = tmp.Substring (index, tmp.Length - index);
				str = GetNameEqual (str, 0);
			} else if (tmp.IndexOf (" storage") != -1) {
				int index = tmp.IndexOf (" storage");
				str = tmp.Substring (index, tmp.Length - index);
				str = GetNameEqual (str, 0);
			}else {
				str = tmp;
				words = str.Split ('[');
				words = words [1].Split (']');
				words = words [0].Split (' ');
				str = words [0];
			}
			// The CG is recorded as seen, by file name without extension, before loading, so it
			// counts even when no texture or sprite is found.
			string _filename=str;

			//既読CGとして記録する
			AlreadyRead_CG[Path.GetFileNameWithoutExtension(_filename)]=1;

			Texture2D 
			texture = null;
			Sprite sprite = null;
			Texture2D_Sprite texture_sprite_cg=GetTexture2D_Sprite_CG (_filename);
			texture=texture_sprite_cg.texture;
			sprite=texture_sprite_cg.sprite;
			// Cross-fade: the previous image keeps the old sprite while the new one starts
			// transparent. After one frame, the new image gains 0.03 alpha per frame, about 34
			// frames in all. enterkey, skip or _config ends the fade early, and with universal set
			// the image appears at once.
			if (texture!=null||sprite!=null) {
				cgimage_prev.enabled = true;
				cgimage_prev.sprite = cgimage.sprite;
				cgimage_prev.color = cgimage.color;
				cgimage_prev.SetNativeSize ();
				cgimage.color= new Color (1, 1, 1, 0);

				if (texture != null) {
					cgimage.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
				}
				else if (sprite != null) {
					cgimage.sprite = sprite;
				}
				cgimage.SetNativeSize ();
				yield return null;
				if(!universal){
					while (cgimage.color.a < 1.0f) {
						if (enterkey||skip||_config) {
							cgimage.color = new Color (1, 1, 1, 1);
							break;
						} 
						else {
							cgimage.color = new Color (1, 1, 1, cgimage.color.a+0.03f);
						}
						yield return null;
					}
				}
				cgimage.color = new Color (1, 1, 1, 1);
				cgimage_prev.sprite = null;
				cgimage_prev.enabled = false;
			}
		}
	}

	/////////////////////////////////////////
	///エフェクト表示時の処理
	/////////////////////////////////////////
	IEnumerator EFFunc(string tmp){ 
		string str = string.Empty;
		string[] words;
		// Default fade length, in frames, when the tag has no time attribute.
		int time=30;
		int count=0;
		if (tmp.IndexOf ("[ef ") != -1) {
			str = string.Empty;
			words = null;
			if (tmp.IndexOf (" file") != -1) {
				int index = tmp.IndexOf (" file");
				str = tmp.Substring (index, tmp.Length - index);	
				str = GetNameEqual (str, 0);
			}
			else if (tmp.IndexOf (" storage") != -1) {
				int index = tmp.IndexOf (" storage");
				str = tmp.Substring (index, tmp.Length - index);	
				str = GetNameEqual (str, 0);
			}

			// time is given in milliseconds. Trace: " time="5613" wait="false"]" gives "5613" wait
			// after the '=' split, then "5613", then 5613; at a target frame rate of 60 this is
			// (int)(60 × 5.613) = 336 frames. A target frame rate of zero or below gives time ≤ 0,
			// so the fade loops below do not run.
			if (tmp.IndexOf (" time") != -1) {
				int index = tmp.IndexOf (" time");
				string tmpstr = tmp.Substring (index, tmp.Length - index);
				words = tmpstr.Split ('=');
				if (tmpstr.IndexOf (" ") != -1) {
					tmpstr = words [1].TrimStart (null);
					words = tmpstr.Split (' ');
					tmpstr = words [0];
				}
				tmpstr = tmpstr.Replace ("]", string.Empty).Replace ("\"", string.Empty);
				time = (int)(Application.targetFrameRate * (float.Parse (tmpstr) / 1000));
			}

			//カラーの場合
			if (str.IndexOf ("color") != -1 && str.IndexOf ("width") != -1 && str.IndexOf ("height") != -1) {
				string color = str.Split(',')[1];
				color=color.Replace("0x","#");
				Color col=new Color();
				if (ColorUtility.TryParseHtmlString(color,out col)) {
					//カラーをセットする
					efimage.color = col;
					efimage.color = new Color (efimage.color.r, efimage.color.g, efimage.color.b, 0);
				} else {
					efimage.color = Color.black;
					efimage.color = new Color (efimage.color.r, efimage.color.g, efimage.color.b, 0);
				}
				efimage.sprite = null;
				int sizex = int.Parse (str.Split(',')[3]);
				int sizey = int.Parse (str.Split(',')[5]);
				efimage.rectTransform.sizeDelta = new Vector2 (sizex, sizey);
			}

			Texture2D 
			texture = null;
			Sprite sprite = null;

			//エフェクトを消去する
			if (tmp.IndexOf (" hide") != -1 || tmp.IndexOf (" delete") != -1) {
				if(!universal){
					while(count<time){
						if(enterkey||skip||_config){
							efimage.color = new Color(1,1,1,0);
							break;
						}
						efimage.color = new Color(efimage.color.r,efimage.color.g,efimage.color.b,efimage.color.a-(1f/time));
						count++;
						yield return null;
					}
				}
				efimage.color = new Color(1,1,1,0);
				efimage.sprite=null;
				efimage_prev.enabled = false;
				imageMaterial.color = new Color (1, 1, 1, 1);
			}
			//エフェクトを表示
			else {
				efimage_prev.enabled = true;
				efimage_prev.sprite = efimage.sprite;
				efimage_prev.color = efimage.color;
				efimage_prev.SetNativeSize ();
				//画像の場合(カラーの場合はセットしたカラーのまま表示する)
				if (str.IndexOf ("color") == -1 || str.IndexOf ("width") == -1 || str.IndexOf ("height") == -1) {
					Texture2D_Sprite texture_sprite_ef=GetTexture2D_Sprite_CG (str);
					texture=texture_sprite_ef.texture;
					sprite=texture_sprite_ef.sprite;
					efimage.color = new Color (1, 1, 1, 0);
				}
				if (texture != null) {
					efimage.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
				} else if (sprite != null) {
					efimage.sprite = sprite;
				}
				efimage.SetNativeSize ();
				// The fade-in mirrors the hide, adding 1/time alpha per frame: by default 1/30
				// over 30 frames.
				if(!universal){
					while(count<time){
						if(enterkey||skip||_config){
							efimage.color = new Color(efimage.color.r,efimage.color.g,efimage.color.b,1);
							break;
						}
						efimage.color = new Color(efimage.color.r,efimage.color.g,efimage.color.b,efimage.color.a+(1f/time));
						count++;
						yield return null;
					}
				}
				efimage.color = new Color(efimage.color.r,efimage.color.g,efimage.color.b,1);
				efimage_prev.sprite=null;
				efimage_prev.enabled = false;
			}
		}
	}

	/////////////////////////////////////////
	///背景表示時の処理
	/////////////////////////////////////////
	IEnumerator BGFunc(string tmp){
		string str = string.Empty;
		string[] words;
		// First handles stage tags, written [name] or [name ...], for each stageList entry.
		// stageList and stagetimeList need at least as many entries as stage and stagetimeDic.
		for (int i = 0; i < stage.Count; i++) {
			if (tmp.IndexOf ("[" + stageList [i] + " ")!=-1||tmp.IndexOf ("[" + stageList [i] + "]")!=-1) {
				str = string.Empty;
				words = null;
				for (int j = 0; j < stagetimeDic.Count; j++) {						
					// A stagetime keyword in the tag sets stagetime, which stays set for later
					// backgrounds until another keyword changes it.
					if (tmp.IndexOf (" " + stagetimeList [j]) != -1) {
						stagetime = stagetimeDic [stagetimeList [j]];
						break;
					}
				}
				//背景画像プレハブ名生成する
				string _filename = Path.GetFileNameWithoutExtension(stage [stageList[i]]) + stagetime + Path.GetExtension(stage [stageList[i]]);
				// The stagetime value goes between the base name and the extension: a stage file
				// a.png with stagetime t gives at.png. The plain name a.png is passed along with
				// it.
				string filename_whithout_stagetime = Path.GetFileNameWithoutExtension(stage [stageList[i]]) + Path.GetExtension(stage [stageList[i]]);
				// Showing the same background again ends the whole coroutine, so a [bg tag in the
				// same text is not processed either.
				if(prevBGFileName == _filename && prevBGFileNameWithOutStageTime == filename_whithout_stagetime) {
					yield break;
				}
				prevBGFileName = _filename;
				prevBGFileNameWithOutStageTime = filename_whithout_stagetime;

				Texture2D 
				texture = null;
				Sprite sprite = null;
				Debug.Log(_filename);
				Debug.Log(filename_whithout_stagetime);
				Texture2D_Sprite texture_sprite = GetTexture2D_Sprite_BG(_filename, filename_whithout_stagetime);
				texture=texture_sprite.texture;
				sprite=texture_sprite.sprite;

				bgimage_prev.enabled = true;
				bgimage_prev.sprite = bgimage.sprite;
				bgimage_prev.color = bgimage.color;
				// With no previous sprite, such as after a color background, the previous image
				// copies the current size instead of taking a native size.
				if (bgimage_prev.sprite == null) {
					bgimage_prev.rectTransform.sizeDelta = new Vector2 (bgimage.rectTransform.sizeDelta.x, bgimage.rectTransform.sizeDelta.y);
				} else {
					bgimage_prev.SetNativeSize ();
				}
				bgimage.color = new Color (1, 1, 1, 0);
				if (texture != null) {
					bgimage.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
				} else if (sprite != null) {
					bgimage.sprite = sprite;
				}
				bgimage.SetNativeSize ();

				yield return null;
				if (!universal) {
					// Same fade as the CG: 0.03 alpha per frame after one frame's wait, ended
					// early by enterkey, skip or _config.
					while (bgimage.color.a < 1f) {
						if (enterkey || skip || _config) {
							bgimage.color = new Color (1, 1, 1, 1);
							break;
						}
						//背景の画像が読み込めた場合、徐々に表示する
						bgimage.color = new Color (1, 1, 1, bgimage.color.a + 0.03f);
						yield return null;
					}
				}
				bgimage.color = new Color (1, 1, 1, 1);
				//前回の背景イメージを消去する。
				bgimage_prev.sprite = null;
				//前回の背景イメージを見えなくする。
				bgimage_prev.enabled = false;
			}
		}
		// A [bg tag acts only when it has a file attribute. A color value fills the background
		// with a sized tint instead of an image.
		if (tmp.IndexOf ("[bg") != -1) {
			str = string.Empty;
			words = null;
			if (tmp.IndexOf (" file") != -1) {
				int index = tmp.IndexOf (" file");
				str = tmp.Substring (index, tmp.Length - index);
				str = GetNameEqual (str, 0);

				bgimage_prev.enabled = true;
				bgimage_prev.sprite = bgimage.sprite;
				bgimage_prev.color = bgimage.color;
				if (bgimage_prev.sprite == null) {
					bgimage_prev.rectTransform.sizeDelta = new Vector2 (bgimage.rectTransform.sizeDelta.x, bgimage.rectTransform.sizeDelta.y);
				} else {
					bgimage_prev.SetNativeSize ();
				}

				//カラーの場合
				if (str.IndexOf ("color") != -1 && str.IndexOf ("width") != -1 && str.IndexOf ("height") != -1) {
					string color = str.Split(',')[1];
					color=color.Replace("0x","#");
					Color col=new Color();
					if (ColorUtility.TryParseHtmlString(color,out col)) {
						//カラーをセットする
						bgimage.color = col;
						bgimage.color = new Color (bgimage.color.r, bgimage.color.g, bgimage.color.b, 0);
					} else {
						bgimage.color = Color.black;
						bgimage.color = new Color (bgimage.color.r, bgimage.color.g, bgimage.color.b, 0);
					}
					bgimage.sprite = null;
					int sizex = int.Parse (str.Split(',')[3]);
					int sizey = int.Parse (str.Split(',')[5]);
					bgimage.rectTransform.sizeDelta = new Vector2 (sizex, sizey);
					// A color background stores its color and size as the name: #000000 at
					// 1280×720 gives #0000001280720, so a following image name does not match it.
					// prevBGFileNameWithOutStageTime keeps its old value.
					prevBGFileName = color + sizex + sizey;
				} else {
					Texture2D 
					texture = null;
					Sprite sprite = null;

					//背景画像プレハブ名生成する
					string _filename = Path.GetFileNameWithoutExtension(str) + stagetime + Path.GetExtension(str);
					string filename_whithout_stagetime = Path.GetFileNameWithoutExtension(str) + Path.GetExtension(str);
					if(prevBGFileName == _filename && prevBGFileNameWithOutStageTime == filename_whithout_stagetime) {
						yield break;
					}
					prevBGFileName = _filename;
					prevBGFileNameWithOutStageTime = filename_whithout_stagetime;

					Texture2D_Sprite texture_sprite = GetTexture2D_Sprite_BG(_filename, filename_whithout_stagetime);
					texture=texture_sprite.texture;
					sprite=texture_sprite.sprite;

					bgimage.color = new Color (1, 1, 1, 0);
					if (texture != null) {
						bgimage.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
					} else if (sprite != null) {
						bgimage.sprite = sprite;
					}
					bgimage.SetNativeSize ();
				}

				yield return null;
				if (!universal) {
					// This fade keeps the RGB values, so a color background fades in with its own
					// tint.
					while (bgimage.color.a < 1f) {
						if (enterkey || skip || _config) {
							bgimage.color = new Color (bgimage.color.r, bgimage.color.g, bgimage.color.b, 1);
							break;
						}
						//背景を徐々に表示する
						bgimage.color = new Color (bgimage.color.r, bgimage.color.g, bgimage.color.b, bgimage.color.a + 0.03f);
						yield return null;
					}
				}
				bgimage.color = new Color (bgimage.color.r, bgimage.color.g, bgimage.color.b, 1);
				//前回の背景イメージを消去する。
				bgimage_prev.sprite = null;
				//前回の背景イメージを見えなくする。
				bgimage_prev.enabled = false;
			}
		}
	}

	/////////////////////////////////////////
	///すべてのキャラ画像を削除する処理
	/////////////////////////////////////////
	IEnumerator AllImageDelete(string tmp){
		// Collects the existing character and face objects, and resets every character's state to
		// an empty array whether or not the tag hides. j runs up to CharaDic.Count and indexes
		// CharaList, CharaObjects and CharaFaceObjects in parallel.
		List<GameObject> objlist=new List<GameObject> ();
		for (int j = 0; j < CharaDic.Count; j++) {
			GameObject g=CharaObjects[j];
			if (g != null) {
				objlist.Add (g);
			}
			g=CharaFaceObjects[j]; 
			if (g != null) {
				objlist.Add (g);
			}
			CharaStateDic.Remove (CharaList[j]);
			CharaStateDic.Add (CharaList[j], new string[0]);
		}

		//すべてのキャラ画像を消去する
		if (tmp.IndexOf (" hide") != -1 || tmp.IndexOf (" delete") != -1) {
			// isAllImageDelete stays set through the fade and for one frame after it. After a
			// frame the message window hides, then imageMaterial loses 0.03 alpha per frame before
			// the objects are destroyed.
			isAllImageDelete=true;
			yield return null;
			messagescript.MessageHide ();

			if(!universal){
				while(imageMaterial.color.a>0){
					if (enterkey||skip||_config) {
						imageMaterial.color = new Color (1, 1, 1, 0);
						break;
					}
					imageMaterial.color = new Color (1, 1, 1, imageMaterial.color.a-0.03f);
					yield return null;
				}
			}
			imageMaterial.color = new Color (1, 1, 1, 0);
			foreach(GameObject g3 in objlist){
				Destroy (g3);
			}
			// Copying the now-transparent material color leaves the background and CG transparent.
			// Emptying the previous names makes the next background load rather than match a stale
			// name.
			bgimage.color = imageMaterial.color;
			//現在の背景イメージを消去する。
			bgimage.sprite=null;
			//前回の背景イメージを消去する。
			bgimage_prev.enabled = false;
			prevBGFileName=string.Empty;
			prevBGFileNameWithOutStageTime=string.Empty;
			cgimage.color = imageMaterial.color;
			//現在のCGイメージを消去する。
			cgimage.sprite=null;
			//前回のCGイメージを消去する。
			cgimage_prev.enabled = false;
			yield return null;
			// The material returns to opaque one frame after the images are cleared.
			imageMaterial.color = new Color (1, 1, 1, 1);
			isAllImageDelete=false;
			yield return null;
		}
	}
}
