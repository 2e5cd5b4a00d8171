/*
 * Turns a navigation move on this selectable into a page step in a SceneReplayRoom: a control
 * flagged isLeft steps back one page on a leftward move, and one flagged isRight steps forward on
 * a rightward move. The direction is read from the Input Manager axes and D-pad buttons, not from
 * the AxisEventData. The page bounds are checked here through GetScenarioPage and
 * GetScenarioPageMax before AddScenarioPage is called. All other handlers are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// 類似しているブックマークのシナリオのページを操作する為のイベント
/// </summary>
public class ChangePageButtonEvent : MonoBehaviour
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

	//管理クラス
	[SerializeField]
	private SceneReplayRoom sceneReplayRoom = null;


	//左にボタンや右にボタンがあるかどうか
	public bool isLeft = false;
	public bool isRight = false;

	// Input system.
	[Tooltip("Input manager horizontal axis to use for UI navigation.")]
	public string m_HorizontalAxis = "Horizontal";  // must be defined in the Input Manager
	[Tooltip("Input manager vertical axis to use for UI navigation.")]
	public string m_VerticalAxis = "Vertical";      // must be defined in the Input Manager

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
		Vector2 move = new Vector2();
		move.x = Input.GetAxisRaw(m_HorizontalAxis);
		// D-pad buttons override the stick and are applied in order, so if Dleft and Dright are
		// both held, Dright runs last and x ends as 1.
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
		// On the frame the horizontal axis is first pressed, a fractional raw value is snapped to
		// its sign, e.g. -0.4 becomes -1.
		if (Input.GetButtonDown(m_HorizontalAxis))
		{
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
		// isLeft is tested first, so a control with both flags set only ever pages backwards.
		if (isLeft == true)
		{
			if (move.x < 0)
			{
				// Pages count from 0, so on page 0 a leftward move does nothing.
				if (sceneReplayRoom.GetScenarioPage() > 0) //現在値が1ページ以上なら
				{
					sceneReplayRoom.AddScenarioPage(-1);
				}
			}
		}
		else if (isRight == true)
		{
			if (move.x > 0)
			{
				// Forward paging stops once the page equals GetScenarioPageMax, so that max is
				// itself a reachable page index.
				if (sceneReplayRoom.GetScenarioPage() < sceneReplayRoom.GetScenarioPageMax())
				{
					sceneReplayRoom.AddScenarioPage(1);
				}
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

}
