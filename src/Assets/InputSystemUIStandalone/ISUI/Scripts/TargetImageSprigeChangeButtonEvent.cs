/*
 * Switches one target Image between an on and an off sprite. Click, submit, pointer down and
 * select set sprite_ON, and only deselect sets sprite_OFF. Each change calls SetNativeSize so the
 * Image takes the new sprite's pixel size. Pointer enter, exit, up and move are empty, so hovering
 * alone changes nothing and releasing the pointer keeps the on sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Tレバーのボタンなど
/// </summary>
public class TargetImageSprigeChangeButtonEvent : MonoBehaviour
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

	[SerializeField]
	private Image targetImage;
	[SerializeField]
	private Sprite sprite_ON;
	[SerializeField]
	private Sprite sprite_OFF;

	public void OnPointerClick(PointerEventData eventData)
	{
		targetImage.sprite = sprite_ON;
		targetImage.SetNativeSize();
	}

	public void OnSubmit(BaseEventData eventData)
	{
		targetImage.sprite = sprite_ON;
		targetImage.SetNativeSize();
	}

	public void OnDeselect(BaseEventData eventData)
	{
		// Deselect is the only path back to sprite_OFF, so the on sprite stays while focus remains
		// on this control.
		targetImage.sprite = sprite_OFF;
		targetImage.SetNativeSize();
	}

	public void OnMove(AxisEventData eventData)
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		targetImage.sprite = sprite_ON;
		targetImage.SetNativeSize();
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
		targetImage.sprite = sprite_ON;
		targetImage.SetNativeSize();
	}
}
