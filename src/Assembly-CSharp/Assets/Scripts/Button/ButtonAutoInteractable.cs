/*
 * Locks the given button and unlocks every other listed button; passing a button that is not in
 * the list unlocks them all.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAutoInteractable : MonoBehaviour {
	[SerializeField] Button[] buttons;
	public void AutoInteractable (Button bt) {
		for(int i = 0;i < buttons.Length;i ++){
			if(buttons[i] != bt){
				buttons [i].interactable = true;
			}else{
				buttons [i].interactable = false;
			}
		}
	}

}
