/*
 * Passes a pointer press on this backlog control to the ADVManager found by object name in Awake;
 * every other event handler here has an empty body.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackLogSlider : MonoBehaviour , IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler,IPointerUpHandler, IPointerEnterHandler,IPointerExitHandler, ISelectHandler,IDeselectHandler{
	public ADVManager advmanager = null;

	private void Awake() {
		// An active object named ADVManager that carries that component must exist when this
		// object awakens.
		advmanager = GameObject.Find ("ADVManager").GetComponent<ADVManager> ();
    }

	public void OnDrag(PointerEventData eventData)
	{
	}

	public void OnPointerClick(PointerEventData eventData)
	{
	}

	public void OnSubmit(BaseEventData eventData)
	{
	}
	public void OnDeselect(BaseEventData eventData)
	{
	}

	public void OnMove(AxisEventData eventData)
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Runs as soon as the pointer goes down, not on release or click.
		advmanager.BackLogSliderPushUpDate ();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
	}

	public void OnPointerExit(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
	}

	public void OnSelect(BaseEventData eventData)
	{
	}
}
