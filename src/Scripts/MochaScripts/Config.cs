/*
 * Runs the settings screen: it snapshots audio mixer levels and message options on Awake, reads
 * pad and keyboard buttons each frame, and confirms reset, save and discard through yes/no dialog
 * coroutines. Static flags coordinate the other setting widgets: upDateStop pauses their input,
 * changeParam marks unsaved edits, and initConfig tells bars to reload after a reset. Saving
 * copies the live values into the snapshot fields, and discarding writes the snapshot back. It
 * also keeps the language index and its file-suffix lookup, stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic ;

using UnityEngine.UI ;
using UnityEngine.Audio ;


//設定画面のボイスボリュームの制御などを行うスクリプト
public class Config : MonoBehaviour {
	/// <summary>
	/// Starts at 2 until LoadConfig reads PlayerPrefs, whose fallback is 3.
	/// </summary>
	public static int	languageType = 2;
	public static string	returnScene ;
	private AudioManager audiomanager;

	public CommonUI	commonUI ;

	//設定の項目をスライドさせるときのUI
	public GameObject	ChangeUI_L ;
	public GameObject	ChangeUI_R ;

	//戻す際に保存しておく「戻す」用の前値
	private float BGMGROUP_VOLUME_BAK ;
	private float SEGROUP_VOLUME_BAK ;
	private float VOICEGROUP_VOLUME_BAK ;
	private float ETC_VOICE_VOLUME_BAK ;
	private int sysvoiceCharaNo_BAK ;
	private float messageSpeed_BAK;
	private float messageTransparent_BAK;
	private float autoSpeed_BAK;
	private float skipSpeed_BAK ;
	private bool forceskip_BAK;
	private bool faceON_BAK ;

	private int time ;

	/// <summary>
	/// Set by ConfigBar when a value actually moves and by a confirmed reset, and cleared by a
	/// confirmed save or discard.
	/// </summary>
	public static bool changeParam ;

	public static void SetLanguageType(int type){
		languageType = type ;
		PlayerPrefs.SetInt ("nbpt_language_type", type) ;
		PlayerPrefs.Save () ;
	}
	public static string GetLanguage(){
		string languageString = string.Empty ;
		switch (languageType) {
		case 0:		languageString = "_de" ;	break ;	//ドイツ語
		case 1:		languageString = "_fr" ;	break ;	//フランス語
		case 2: 	languageString = "_en"; 	break;	//英語
		case 3: 	languageString = "_ja"; 	break;	//日本語
		}
		// Unknown indices fall through and return an empty string.
		return languageString ;
	}
	public static void LoadConfig(){
		languageType = PlayerPrefs.GetInt ("nbpt_language_type", 3) ;
		PlayerPrefs.Save () ;
	}

	/// <summary>
	/// Raised by InitConfig so ConfigBar instances reload their values, and cleared by Update on
	/// the next unpaused frame.
	/// </summary>
	public static bool initConfig;

	private void Awake(){
		audiomanager = AudioManager.Instance;

		AudioManager.Mixer.GetFloat ("BGMVolume", out BGMGROUP_VOLUME_BAK);
		AudioManager.Mixer.GetFloat ("SEVolume", out SEGROUP_VOLUME_BAK);
		AudioManager.Mixer.GetFloat ("VOICEVolume", out VOICEGROUP_VOLUME_BAK);
		AudioManager.Mixer.GetFloat ("ETCVolume", out ETC_VOICE_VOLUME_BAK);
		sysvoiceCharaNo_BAK = AudioManager.sysvoiceCharaNo ;
		messageSpeed_BAK = ADVManager.messageSpeed ;
		messageTransparent_BAK = ADVManager.messageTransparent ;
		autoSpeed_BAK = ADVManager.autoSpeed ;
		skipSpeed_BAK = ADVManager.skipSpeed ;
		forceskip_BAK = ADVManager.forceskip ;
		faceON_BAK = PlayerFaceConfig.faceON ;
	}

	private void Start () {
	}

	private void OnEnable(){
		time=0;
	}

	private void OnDestroy(){
	}

	/// <summary>
	/// While true, this script and the ChangeCur, ChangeOnOffImage and ConfigBar scripts skip input
	/// handling.
	/// </summary>
	public static bool upDateStop ;
	private bool forceUpDateStop ;
	private void Update () {
		// Re-asserts the pause every frame while a dialog coroutine runs. Each coroutine clears
		// both flags when it finishes.
		if ( forceUpDateStop ) Config.upDateStop = true ;

		if (! Config.upDateStop) {
			if ( Config.initConfig )Config.initConfig = false ;

			if ( Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B)) {

				audiomanager.PlaySysSEStart ("sysse_cancel");

				// Cancelling with unsaved edits asks before discarding; with none, it only pauses
				// input.
				if (Config.changeParam) {
					//データに変更があったら保存しますか？ポップを出す
					StartCoroutine (NoSaveDialog ());
				} else {
					Config.upDateStop = true;
				}

			}else if ( Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown(KeyCode.R)) {
				audiomanager.PlaySysSEStart ("sysse_select");
				// Shoulder buttons activate the neighbouring panel and deactivate this one, which
				// also stops this Update.
				ChangeUI_L.SetActive (true);
				this.gameObject.SetActive (false);
			}else if ( Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown(KeyCode.T)) {
				audiomanager.PlaySysSEStart ("sysse_select");
				ChangeUI_R.SetActive (true);
				this.gameObject.SetActive (false);
			} else if ( Input.GetButtonDown("Triangle") || Input.GetKeyDown(KeyCode.I)) {

				Debug.Log("upDateStop = "+Config.upDateStop);

				//最初の状態に戻しますか？ポップを出す
				audiomanager.PlaySysSEStart ("sysse_ok");
				StartCoroutine (InitDialog ());
			}else if ( Input.GetButtonDown("Circle")|| Input.GetKeyDown(KeyCode.Return)) {
				//データに変更があったら保存しますか？ポップを出す
				if (Config.changeParam) {
					audiomanager.PlaySysSEStart ("sysse_ok");
					StartCoroutine (SaveDialog ());
				} else {
					// Confirming with nothing changed only plays the error sound.
					audiomanager.PlaySysSEStart ("sysse_error");
				}
			}
		}
		time++;
	}

	//配置される項目に合わせて初期値を設定する　（音声系）
	private void InitConfig(){
		Config.initConfig = true ;
		// Defaults are 80 percent of each maximum, converted to decibels: with bgmMaxVol at 1,
		// 20*log10(0.8) is about -1.94 dB. The 0.0001 floor maps silence to -80 dB instead of
		// taking the log of zero.
		float volume = Mathf.Clamp (0.8f * AudioManager.bgmMaxVol, 0.0001f, AudioManager.bgmMaxVol);
		float db = 20f * Mathf.Log10 (volume);
		AudioManager.Mixer.SetFloat ("BGMVolume", Mathf.Clamp (db, -80f, 0f));

		volume = Mathf.Clamp (0.8f * AudioManager.seMaxVol, 0.0001f, AudioManager.seMaxVol);
		db = 20f * Mathf.Log10 (volume);
		AudioManager.Mixer.SetFloat ("SEVolume", Mathf.Clamp (db, -80f, 0f));

		volume = Mathf.Clamp (0.8f, 0.0001f, 1f);
		db = 20f * Mathf.Log10 (volume);
		AudioManager.Mixer.SetFloat ("VOICEVolume", Mathf.Clamp (db, -80f, 0f));

		// ETC is set straight to 0 dB, its full level.
		AudioManager.Mixer.SetFloat ("ETCVolume", 0f);

		AudioManager.sysvoiceCharaNo = 0;						//システムボイスON
		ADVManager.messageSpeed = 0.8f;							//メッセージ再生速度
		ADVManager.messageTransparent = 0.8f;					//メッセージ透過率
		ADVManager.autoSpeed = 0.8f;							//オート送り速度
		ADVManager.skipSpeed = 0.8f;							//スキップ速度
		ADVManager.forceskip = false;							//未読スキップOFF
		PlayerFaceConfig.faceON = true ;						//プレイヤーの顔表示をON
	}
	/// <summary>
	/// Writes back the snapshot taken in Awake or at the last confirmed save.
	/// </summary>
	private void SetBackUpConfig(){
		AudioManager.Mixer.SetFloat ("BGMVolume",BGMGROUP_VOLUME_BAK);
		AudioManager.Mixer.SetFloat ("SEVolume",SEGROUP_VOLUME_BAK);
		AudioManager.Mixer.SetFloat ("VOICEVolume",VOICEGROUP_VOLUME_BAK);
		AudioManager.Mixer.SetFloat ("ETCVolume",ETC_VOICE_VOLUME_BAK);
		AudioManager.sysvoiceCharaNo = sysvoiceCharaNo_BAK ;
		ADVManager.messageSpeed = messageSpeed_BAK ;
		ADVManager.messageTransparent = messageTransparent_BAK ;
		ADVManager.autoSpeed = autoSpeed_BAK ;
		ADVManager.skipSpeed = skipSpeed_BAK ;
		ADVManager.forceskip = forceskip_BAK ;
		PlayerFaceConfig.faceON = faceON_BAK ;
	}

	private IEnumerator InitDialog(){
		forceUpDateStop = true ;
		// The selection is saved before the dialog and restored after it, so focus returns to the
		// item in use.
		GameObject obj=UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
		yield return FileManager.myDialog.ShowDialogYESNO ("設定を初期化しますか？", string.Empty,MyDialog.POPSIZE.M);
		if (FileManager.myDialog.GetReturnYESNO ()) {
			InitConfig ();
			// A reset counts as an unsaved edit, so leaving still prompts unless it is saved.
			Config.changeParam = true ;
		}
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(obj);
		upDateStop = false ;
		forceUpDateStop = false ;
	}
	private IEnumerator SaveDialog(){
		forceUpDateStop = true ;
		GameObject obj=UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
		yield return FileManager.myDialog.ShowDialogYESNO ("設定を変更します。\nよろしいですか？", string.Empty,MyDialog.POPSIZE.M);
		if (FileManager.myDialog.GetReturnYESNO ()) {
			// Accepting makes the current values the new snapshot that a later discard returns to.
			AudioManager.Mixer.GetFloat ("BGMVolume", out BGMGROUP_VOLUME_BAK);
			AudioManager.Mixer.GetFloat ("SEVolume", out SEGROUP_VOLUME_BAK);
			AudioManager.Mixer.GetFloat ("VOICEVolume", out VOICEGROUP_VOLUME_BAK);
			AudioManager.Mixer.GetFloat ("ETCVolume", out ETC_VOICE_VOLUME_BAK);
			sysvoiceCharaNo_BAK = AudioManager.sysvoiceCharaNo ;
			messageSpeed_BAK = ADVManager.messageSpeed ;
			messageTransparent_BAK = ADVManager.messageTransparent ;
			autoSpeed_BAK = ADVManager.autoSpeed ;
			skipSpeed_BAK = ADVManager.skipSpeed ;
			forceskip_BAK = ADVManager.forceskip ;
			faceON_BAK = PlayerFaceConfig.faceON ;
			Config.changeParam = false ;
		}
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(obj);
		upDateStop = false ;
		forceUpDateStop = false ;
	}
	private IEnumerator NoSaveDialog(){
		forceUpDateStop = true ;

		GameObject obj=UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
		yield return FileManager.myDialog.ShowDialogYESNO ("設定変更が保存されていません。\n変更内容を破棄しますが、よろしいですか？", string.Empty,MyDialog.POPSIZE.M);
		if (FileManager.myDialog.GetReturnYESNO ()) {
			SetBackUpConfig () ;
			// After discarding, this hands commonUI.cancelUI[0] to commonUI.ChangeUI.
			commonUI.ChangeUI (commonUI.cancelUI[0]);
			Config.changeParam = false;
		}
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(obj);
		upDateStop = false ;
		forceUpDateStop = false ;
	}
}
