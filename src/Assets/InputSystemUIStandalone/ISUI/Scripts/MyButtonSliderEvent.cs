/*
 * Stores the latest navigation direction while this control is selected so another component can
 * poll it through GetMove. OnMove fills the move field from the Input Manager axes and D-pad
 * buttons, OnDeselect clears it, and GetMove returns the stored value and resets it to zero, so
 * each move is consumed by one call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MyButtonSliderEvent : MonoBehaviour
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
	/// <summary>
	/// Pending direction, each component in [-1, 1]. Zero means no unread move.
	/// </summary>
	Vector2 move = new Vector2();

	// Input system.
	[Tooltip("Input manager horizontal axis to use for UI navigation.")]
	public string m_HorizontalAxis = "Horizontal";  // must be defined in the Input Manager
	[Tooltip("Input manager vertical axis to use for UI navigation.")]
	public string m_VerticalAxis = "Vertical";      // must be defined in the Input Manager

	public void OnPointerClick(PointerEventData eventData)
	{
	}

	/// <summary>
	/// SubMitした時
	/// </summary>
	/// <remarks>
	/// SubMitとはpublic boolean onSubmit()のことを指す。<br/>
	/// ボタンを押した時やチェックボタンやスライダーの値を決定した時に実行される。
	/// </remarks>
	public void OnSubmit(BaseEventData eventData)
	{
	}

	public void OnDeselect(BaseEventData eventData)
	{
		// Clearing on deselect stops a move made just before focus left from being returned by a
		// later GetMove.
		move.x = 0.0f;
		move.y = 0.0f;
	}

	public void OnMove(AxisEventData eventData)
	{
		//上下矢印キーでスクロールバー等
		move.x = Input.GetAxisRaw(m_HorizontalAxis);
		// D-pad buttons override the stick. If opposite buttons are both held, the later check
		// wins, e.g. Dright gives x = 1 over Dleft.
		move.y = Input.GetAxisRaw(m_VerticalAxis); ;
		//PS4
		if (Input.GetButton("Dleft"))
		{
			move.x = -1.0f;
		}
		if (Input.GetButton("Dup"))
		{
			move.y = 1.0f;
		}
		if (Input.GetButton("Dright"))
		{
			move.x = 1.0f;
		}
		if (Input.GetButton("Ddown"))
		{
			move.y = -1.0f;
		}
		//強制的に1.0fを入れているが、
		//例えば、コントローラー入力が0.7fとかならば0.7fで入れるべきなのだが大分複雑になると思う。

		if (Input.GetButtonDown(m_HorizontalAxis))
		{
			// On the press frame a fractional stick value such as -0.3 becomes -1.
			if (move.x < 0.0f)
			{
				move.x = -1.0f;
			}
			if (move.x > 0.0f)
			{
				move.x = 1.0f;
			}
		}
		if (Input.GetButtonDown(m_VerticalAxis))
		{
			if (move.y < 0.0f)
			{
				move.y = -1.0f;
			}
			if (move.y > 0.0f)
			{
				move.y = 1.0f;
			}
		}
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
	public Vector2 GetMove()
	{
		//返す値を保管
		Vector2 tmpMove = move;
		//初期化
		move.x = 0.0f;
		// Reset after copying, so a second GetMove in the same frame returns zero instead of
		// repeating the step.
		move.y = 0.0f;
		//保管してあった値を返す
		return tmpMove;
	}
}
