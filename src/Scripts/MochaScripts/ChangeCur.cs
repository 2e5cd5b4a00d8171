/*
 * Moves a single highlighted cursor through a list of menu items using axis or D-pad input. Awake
 * and OnEnable pick the starting index, optionally copied from another ChangeCur, and show only
 * that item's cursor. Update polls input, steps the index with wraparound, and swaps the cursor,
 * the on/off visuals and the description sprite from the old index to the new one. Other scripts
 * read the index through GetFocus.
 */
using UnityEngine;

using UnityEngine.UI ;
using UnityEngine.EventSystems ;

//カーソルを移動するスクリプト
public class ChangeCur : MonoBehaviour {
	//カーソルオブジェクト
	public GameObject[]		_curobject ;
	//on状態になっているビジュアル
	public GameObject[]		_onText ;
	//通常ビジュアル
	public GameObject[]		_offText ;

	public Image setumei_mage ;
	public Sprite[]	setumei_image_sprites ;

	public int	firstfocus ;

	/// <summary>
	/// -1 means unset, so firstfocus is used unless an inherited index is non-negative.
	/// </summary>
	private int	focus = -1 ;
	private int prev_focus;

	private int time;
	private int wait;

    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";
    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

	private AudioManager audiomanager;

	//継承がオンの場合 前のchangecurから値を継承する
	public bool inheritance ;
	public ChangeCur inheritanceChangeCur ;

	private void Awake(){
		audiomanager = AudioManager.Instance;

		if (inheritance){
			focus = inheritanceChangeCur.focus;
		}

		if (focus < 0) focus = firstfocus;

		prev_focus = focus;

		foreach (GameObject obj in this._curobject) {
			obj.SetActive (false);
		}

		this._curobject [focus].SetActive (true);
	}
	private void OnEnable(){
		if (inheritance){
			focus = inheritanceChangeCur.focus;
		}
		if (focus < 0) focus = firstfocus;
		prev_focus = focus;

		foreach (GameObject obj in this._curobject) {
			obj.SetActive (false);
		}

		this._curobject [focus].SetActive (true);

		time = 0;
		// Input is ignored until time reaches wait. After enabling and after each move the cursor
		// therefore waits about 10 frames, which also sets the repeat rate while a direction is
		// held.
		wait = 10;
	}
	private void Update () {
		if (!Config.upDateStop && time >= wait) {
			Vector2 move = Vector2.zero;

			move.x = Input.GetAxisRaw(m_HorizontalAxis);
			move.y = Input.GetAxisRaw(m_VerticalAxis);

			if ( Input.GetButton("Dleft") )move.x = -1 ;
			if ( Input.GetButton("Dup") )move.y =  1 ;
			if ( Input.GetButton("Dright") )move.x = 1 ;
			if ( Input.GetButton("Ddown") )move.y = -1 ;

			if (Input.GetButtonDown(m_HorizontalAxis)) {
				if(move.x < 0 )move.x = -1 ;
				if(move.x > 0 )move.x =  1 ;
			}
			if (Input.GetButtonDown(m_VerticalAxis)) {
				if(move.y < 0 )move.y = -1 ;
				if(move.y > 0 )move.y =  1 ;
			}

			// Up gives y=1 and lowers the index. The cast truncates, so an analog value between -1
			// and 1 moves nothing, and only the vertical direction changes focus.
			focus-=(int)move.y;

			if (focus >=_curobject.Length) focus = 0 ;
			if (focus <0) focus = _curobject.Length-1 ;

			if (focus != prev_focus) {
				StartCoroutine (audiomanager.PlaySysSE ("sysse_select"));
				_curobject [prev_focus].SetActive (false);
				// When filled, _onText and _offText must line up with _curobject index for index.
				if ( _onText.Length != 0 ){
					_onText [prev_focus].SetActive (false);
					_offText [prev_focus].SetActive (true);
				}

				prev_focus = focus;
				_curobject [focus].SetActive (true);
				if ( _onText.Length != 0 ){
					_onText [focus].SetActive (true);
					_offText [focus].SetActive (false);
				}

				if (setumei_mage != null) {
					setumei_mage.sprite = setumei_image_sprites [focus];
					setumei_mage.SetNativeSize ();
				}
			}

			if (move.x != 0 || move.y != 0)time=0;
		}
		time++;
	}

	public int GetFocus(){
		return focus ;
	}
}
