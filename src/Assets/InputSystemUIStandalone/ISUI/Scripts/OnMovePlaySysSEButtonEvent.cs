/*
 * Plays sysse_select through the AudioManager singleton on each navigation move received while
 * this object is not the EventSystem's current selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OnMovePlaySysSEButtonEvent : MonoBehaviour
	, IMoveHandler

{
	AudioManager audiomanager;

	private void Awake()
	{
		audiomanager = AudioManager.Instance;
	}

	public void OnMove(AxisEventData eventData)
	{
		if (EventSystem.current.currentSelectedGameObject != gameObject)
		{
			audiomanager.PlaySysSEStart("sysse_select");
		}
	}
}
