using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 他のボタンにイベントを通す
/// </summary>
public class BypassButtonEvent : MonoBehaviour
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
	/// <summary> 自分がクリックされたら、この配列のボタンもクリックする場合はセットする</summary>
	public Button target;
	/// <summary> 自分がクリックされたら、この配列のボタンもクリックする場合はセットする</summary>
	public Button[] targetArray;
	//< inspector

	private void OnDrag(PointerEventData eventData)
	{
	}
		

	/// <summary>
	/// 他のボタンにイベントを通す
	/// </summary>
	/// <remarks>
	/// 
	/// 例
	/// 1つ目のボタンのUnityEventに自身を登録
	/// 2つ目のボタンにEventTriggerを加えた上で、postionで1つ目のボタンの上にくるようにくるよう重ねた上で、
	/// Inspectorのtargetに最背面ボタンのButtonを渡す
	/// これで1つ目のボタンはInvisibleで動作
	/// 2つ目のボタンはこのスクリプトがついているので、targetに指定したボタンを動かす事が可能
	/// </remarks>
	public void OnPointerClick(PointerEventData eventData)
	{
		// The same eventData instance goes to target first and then to each array entry, so any
		// change one receiver makes to it is seen by the receivers after it.
		if (target != null)
		{
			target.OnPointerClick(eventData);
		}
		if (targetArray != null)
		{
			// Entries are not null-checked, so every slot in targetArray must hold a Button. An
			// empty array forwards nothing.
			foreach (Button tmp in targetArray)
			{
				tmp.OnPointerClick(eventData);
			}
		}
	}
	/// <summary>
	/// 他のボタンにイベントを通す
	/// </summary>
	/// <see cref="OnPointerClick"/>
	public void OnSubmit(BaseEventData eventData)
	{
		if (target != null)
		{
			target.OnSubmit(eventData);
		}
		if (targetArray != null)
		{
			foreach (Button tmp in targetArray)
			{
				tmp.OnSubmit(eventData);
			}
		}
	}
	/// <summary>
	/// 他のボタンにイベントを通す
	/// </summary>
	/// <see cref="OnPointerClick"/>
	public void OnDeselect(BaseEventData eventData)
	{
		if (target != null)
		{
			target.OnDeselect(eventData);
		}
		if (targetArray != null)
		{
			foreach (Button tmp in targetArray)
			{
				tmp.OnDeselect(eventData);
			}
		}
	}
	/// <summary>
	/// 他のボタンにイベントを通す
	/// </summary>
	/// <see cref="OnPointerClick"/>
	public void OnMove(AxisEventData eventData)
	{
		if (target != null)
		{
			target.OnMove(eventData);
		}
		if (targetArray != null)
		{
			foreach (Button tmp in targetArray)
			{
				tmp.OnMove(eventData);
			}
		}
	}
	/// <summary>
	/// 他のボタンにイベントを通す
	/// </summary>
	/// <see cref="OnPointerClick"/>
	public void OnPointerDown(PointerEventData eventData)
	{
		if (target != null)
		{
			target.OnPointerDown(eventData);
		}
		if (targetArray != null)
		{
			foreach (Button tmp in targetArray)
			{
				tmp.OnPointerDown(eventData);
			}
		}
	}
	/// <summary>
	/// Only pointer-enter forwarding is gated by this flag, and it defaults to false.
	/// ChildrenAddBypassButtonEvent turns it on for the components it adds.
	/// </summary>
	public bool onPointerEnter = false;
	/// <summary>
	/// 他のボタンにイベントを通す
	/// </summary>
	/// <see cref="OnPointerClick"/>
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (onPointerEnter == true)
		{
			if (target != null)
			{
				target.OnPointerEnter(eventData);
			}
			if (targetArray != null)
			{
				foreach (Button tmp in targetArray)
				{
					tmp.OnPointerEnter(eventData);
				}
			}
		}
	}
	/// <summary>
	/// 他のボタンにイベントを通す
	/// </summary>
	/// <see cref="OnPointerClick"/>
	public void OnPointerExit(PointerEventData eventData)
	{
		// Exit is forwarded whatever onPointerEnter is set to, so targets can receive exit without
		// a matching enter.
		if (target != null)
		{
			target.OnPointerExit(eventData);
		}
		if (targetArray != null)
		{
			foreach (Button tmp in targetArray)
			{
				tmp.OnPointerExit(eventData);
			}
		}
	}
	/// <summary>
	/// 他のボタンにイベントを通す
	/// </summary>
	/// <see cref="OnPointerClick"/>
	public void OnPointerUp(PointerEventData eventData)
	{
		if (target != null)
		{
			target.OnPointerUp(eventData);
		}
		if (targetArray != null)
		{
			foreach (Button tmp in targetArray)
			{
				tmp.OnPointerUp(eventData);
			}
		}
	}
	/// <summary>
	/// 他のボタンにイベントを通す
	/// </summary>
	/// <see cref="OnPointerClick"/>
	public void OnSelect(BaseEventData eventData)
	{
		if (target != null)
		{
			target.OnSelect(eventData);
		}
		if (targetArray != null)
		{
			foreach (Button tmp in targetArray)
			{
				tmp.OnSelect(eventData);
			}
		}
	}
}
