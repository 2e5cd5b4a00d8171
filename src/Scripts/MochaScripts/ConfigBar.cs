/*
 * Drives one horizontal settings bar whose width shows a value from 0 to max. A boolean flag
 * chooses the setting: voice, BGM or SE volume read from the mixer in decibels and converted to
 * linear, or one of four ADVManager message values. Active reads left/right steps from
 * MyButtonSliderEvent, moves the value by a fifth of max, and writes it straight back to the mixer
 * or ADVManager. Update redraws the bar while Config.upDateStop is clear.
 */
using UnityEngine;

using UnityEngine.UI ;
using UnityEngine.Audio ;

//各コンフィグ項目の値を現在地に反映するスクリプト
public class ConfigBar : MonoBehaviour {
	private AudioManager audiomanager;

	private int Width ;
	private RectTransform rt ;

	//値を変更するスクリプト
	public MyButtonSliderEvent mybutontslider ;

	//値(要素ランゲット使用
	//アクセサーって使っちゃってもいいのだろうか…インスペクタが使えないんだよなあ…
	[Range(0.0f, 1.0f)]
	public float value ;

	/// <summary>
	/// Awake, OnEnable and the write-back use only the first true flag in the order voice, bgm, se,
	/// messageSpeed, messageTransparent, autoSpeed, skipSpeed. With none set, max stays 1 and value
	/// keeps its inspector value.
	/// </summary>
	public bool voice ;
	public bool bgm ;
	public bool se ;
	public bool messageSpeed ;
	public bool messageTransparent ;
	public bool autoSpeed ;
	public bool skipSpeed ;

	private int time ;

	private int wait ;

    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";
    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

	private float max = 1.0f;

	private void Awake () {
		audiomanager = AudioManager.Instance;

		rt = GetComponent<RectTransform> () ;
		Width = ( int )rt.sizeDelta.x ;

		time = 0 ;
		wait = 5;

		if( voice ){
			max = 1f ;
			AudioManager.Mixer.GetFloat ("VOICEVolume", out value);
			// Mixer levels are in decibels, and 10^(dB/20) turns them back into linear gain, e.g.
			// -1.94 dB gives about 0.8 and -80 dB gives 0.0001.
			value = Mathf.Pow(10,value/20);
		}else if (bgm) {
			max = AudioManager.bgmMaxVol;
			AudioManager.Mixer.GetFloat ("BGMVolume", out value);
			value = Mathf.Pow(10,value/20);
		}else if (se) {
			max = AudioManager.seMaxVol;
			AudioManager.Mixer.GetFloat ("SEVolume", out value);
			value = Mathf.Pow(10,value/20);
		}else if ( messageSpeed ) {
			max = 1f;
			value = ADVManager.messageSpeed ;
		}else if ( messageTransparent ) {
			max = 1f;
			value = ADVManager.messageTransparent ;
		}else if ( autoSpeed ) {
			max = 1f;
			value = ADVManager.autoSpeed ;
		}else if ( skipSpeed ) {
			max = 1f;
			value = ADVManager.skipSpeed ;
		}

		// Width is the full-scale width read in Awake: value 0.8 of max 1 on a 300-wide bar gives
		// 241, and the +1 keeps an empty bar one unit wide.
		rt.sizeDelta = new Vector2 ((int)(Width * (value/max))+1 ,rt.sizeDelta.y ) ;
	}
	private void OnEnable(){
		time = 0 ;
		wait = 5;


		if( voice ){
			max = 1f ;
			AudioManager.Mixer.GetFloat ("VOICEVolume", out value);
			value = Mathf.Pow(10,value/20);
		}else if (bgm) {
			max = AudioManager.bgmMaxVol;
			AudioManager.Mixer.GetFloat ("BGMVolume", out value);
			value = Mathf.Pow(10,value/20);
		}else if (se) {
			max = AudioManager.seMaxVol;
			AudioManager.Mixer.GetFloat ("SEVolume", out value);
			value = Mathf.Pow(10,value/20);
		}else if ( messageSpeed ) {
			max = 1f;
			value = ADVManager.messageSpeed ;
		}else if ( messageTransparent ) {
			max = 1f;
			value = ADVManager.messageTransparent ;
		}else if ( autoSpeed ) {
			max = 1f;
			value = ADVManager.autoSpeed ;
		}else if ( skipSpeed ) {
			max = 1f;
			value = ADVManager.skipSpeed ;
		}

		rt.sizeDelta = new Vector2 ((int)(Width * (value/max))+1 ,rt.sizeDelta.y ) ;
	}

	private void Start () {
	}

	private void Update () {
		//設定初期値に戻す時音デバイスから読み込んだ実際の値を使用すると
		//MIN値が収音の対象になる(SEが再生できない等
		//そういう場合のためのイニシャライズ
		if ( Config.initConfig )Init () ;
		if (! Config.upDateStop) {
			Active ();
			rt.sizeDelta = new Vector2 ((int)(Width * (value/max))+1 ,rt.sizeDelta.y ) ;
		}
	}

	private void FixedUpdate () {
		// Also checked here, giving another chance to reload while the flag is set.
		if ( Config.initConfig )Init () ;
	}

	/// <summary>
	/// Reloads value without touching max, which was set in Awake.
	/// </summary>
	private void Init () {
		if( voice ){
			AudioManager.Mixer.GetFloat ("VOICEVolume", out value);
			value = Mathf.Pow(10,value/20);
		}else if (bgm) {
			AudioManager.Mixer.GetFloat ("BGMVolume", out value);
			value = Mathf.Pow(10,value/20);
		}else if (se) {
			AudioManager.Mixer.GetFloat ("SEVolume", out value);
			value = Mathf.Pow(10,value/20);
		}
		if ( messageSpeed ) {
			value = ADVManager.messageSpeed ;
		}else if ( messageTransparent ) {
			value = ADVManager.messageTransparent ;
		}else if ( autoSpeed ) {
			value = ADVManager.autoSpeed ;
		}else if ( skipSpeed ) {
			value = ADVManager.skipSpeed ;
		}
	}

	private void SoundConfigUpDate(){
		if( voice ){
			// Zero is floored at 0.0001 so Log10 stays finite, giving -80 dB.
			float volume = Mathf.Clamp (value, 0.0001f, 1f);
			float db = 20f * Mathf.Log10 (volume);
			AudioManager.Mixer.SetFloat ("VOICEVolume", Mathf.Clamp (db, -80f, 0f));
		}else if (bgm) {
			float volume = Mathf.Clamp (value, 0.0001f, AudioManager.bgmMaxVol);
			float db = 20f * Mathf.Log10 (volume);
			AudioManager.Mixer.SetFloat ("BGMVolume", Mathf.Clamp (db, -80f, 0f));
		}else if (se) {
			float volume = Mathf.Clamp (value, 0.0001f, AudioManager.seMaxVol);
			float db = 20f * Mathf.Log10 (volume);
			AudioManager.Mixer.SetFloat ("SEVolume", Mathf.Clamp (db, -80f, 0f));
		}
	}
	private void ADVConfigUpDate(){
		if ( messageSpeed ) {
			ADVManager.messageSpeed = value ;
		}else if ( messageTransparent ) {
			ADVManager.messageTransparent = value ;
		}else if ( autoSpeed ) {
			ADVManager.autoSpeed = value ;
		}else if ( skipSpeed ) {
			ADVManager.skipSpeed = value ;
		}
	}

	private void Active () {
		Vector2 v = mybutontslider.GetMove();

		if (v.x != 0.0f) {
			bool isSe = false;

			// The select sound plays only when the value can move: strictly inside the range, or
			// at an end and pushed inward.
			if(value>0 && value<max && value.ToString().IndexOf("E") == -1 ){
				isSe = true ;
			}else if( value <=0 && v.x > 0 && value.ToString().IndexOf("E") == -1 ){
				isSe = true ;
			}else if(value >=max && v.x < 0 && value.ToString().IndexOf("E") == -1 ){
				isSe = true ;
			}

			float beforevalue = value ;
			// Each step is a fifth of max, so five presses cross the range; e.g. 0.8 plus a right
			// step reaches 1.0 and clamps to max.
			value += v.x * 0.2f * max ;

			if(value>=max){
				value=max;
			}else if(value<=0 || value.ToString().IndexOf("E") != -1) {
				value = 0 ;
			}

			if( beforevalue != value ) {
				Config.changeParam = true ;
			}

			if ( isSe ) StartCoroutine (audiomanager.PlaySysSE ("sysse_select"));

			time = 0;

			if( bgm || voice || se ){
				SoundConfigUpDate () ;
			}else if(messageSpeed || messageTransparent || autoSpeed || skipSpeed){
				ADVConfigUpDate () ;
			}
		}
		time++ ;
	}
}
