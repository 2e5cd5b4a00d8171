/*
 * Implements every pointer, submit, move and selection handler with an empty body. Because a
 * handler exists on this object, those events raised here or on its children stop here instead of
 * reaching a parent's handler. The Inspector-assigned target Button is stored but nothing in this
 * class reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PushActionByPassButtonEvent : MonoBehaviour
	, IPointerClickHandler
	, ISubmitHandler

	, IMoveHandler
	, IPointerDownHandler
	, IPointerUpHandler
	, IPointerEnterHandler
	, IPointerExitHandler

	, ISelectHandler
	, IDeselectHandler
{
	//inspector >
	public Button target;
	//< inspector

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
