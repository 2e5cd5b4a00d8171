/*
 * Shows the on or off sprite for a ConfigOnOff value. The sprite is set in Awake and Start, and
 * Update refreshes it only when the value changes and Config.upDateStop is clear.
 */
using UnityEngine;
using UnityEngine.UI ;

public class ChangeOnOffImage : MonoBehaviour {
	public ConfigOnOff configonoff ;	//参照するon offスクリプト

	public Sprite	on ;				//on
	public Sprite	off ;				//off
	/// <summary>
	/// Flips the mapping: with isOn set, value 1 shows on and 0 shows off; with it cleared, value 1
	/// shows off. Any other value leaves the sprite unchanged.
	/// </summary>
	public bool		isOn ;				//ON

	private int		value ;
	private Image	image ;				//対象となるイメージオブジェクト

	private void Awake () {
		image = GetComponent<Image> () ;

		value = configonoff.GetValue () ;
		switch (value) {
		case 0:
			if ( isOn ){
				image.sprite = off ;
			}else{
				image.sprite = on ;
			}
			break ;
		case 1:
			if ( isOn ){
				image.sprite = on ;
			}else{
				image.sprite = off ;
			}
			break ;
		}
	}
	private void Start () {
		value = configonoff.GetValue () ;
		switch (value) {
		case 0:
			if ( isOn ){
				image.sprite = off ;
			}else{
				image.sprite = on ;
			}
			break ;
		case 1:
			if ( isOn ){
				image.sprite = on ;
			}else{
				image.sprite = off ;
			}
			break ;
		}
	}

	private void Update () {
		if (!Config.upDateStop) {
			if(value != configonoff.GetValue () ){
				value = configonoff.GetValue () ;
				switch (value) {
				case 0:
					if ( isOn ){
						image.sprite = off ;
					}else{
						image.sprite = on ;
					}
					break ;
				case 1:
					if ( isOn ){
						image.sprite = on ;
					}else{
						image.sprite = off ;
					}
					break ;
				}
			}
		}
	}
}
