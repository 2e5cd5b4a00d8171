/*
 * Shows an on set of GameObjects and hides an off set when a control gains focus, is submitted,
 * pressed, clicked or hovered. It reverses that on deselect, pointer up, disable, or when the
 * pointer leaves while the control is not the selected object. ON and OFF are single optional
 * objects, and ONs and OFFs are arrays that each handler walks. Each event has its own bool so it
 * can be turned off in the Inspector. Handlers overwrite one another, so the visible state is
 * whatever the last enabled handler set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Tレバーのボタンなど
/// </summary>
public class MyImageSpriteChangeButtonEvent : MonoBehaviour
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

	/// <summary> ONの画像オブジェクト</summary>
	public GameObject ON = null;

	/// <summary> OFFの画像オブジェクト</summary>
	public GameObject OFF = null;

	/// <summary> ONの画像オブジェクト</summary>
	public GameObject[] ONs = null;

	/// <summary> OFFの画像オブジェクト</summary>
	public GameObject[] OFFs = null;

	/// <summary>
	/// When true, OnDisable leaves the objects in whatever state the last event set.
	/// </summary>
	public bool noOnDisable = false;

	/// <summary>
	/// Each flag gates one handler, and a false flag makes that handler return without touching any
	/// object.
	/// </summary>
	public bool onPointerClick = true;
	public bool onSubmit = true;
	public bool onDeselect = true;
	public bool onPointerDown = true;
	public bool onPointerEnter = true;
	public bool onPointerExit = true;
	public bool onPointerUp = true;
	public bool onSelect = true;


	public void OnPointerClick(PointerEventData eventData)
	{
		if (!onPointerClick)
		{
			return;
		}

		// ON and OFF are null-checked and may be left empty, but ONs and OFFs are read without a
		// null check, so they must be assigned arrays (empty is fine).
		if (ON != null)
		{
			ON.SetActive(true);
		}
		if (OFF != null)
		{
			OFF.SetActive(false);
		}
		// The Length guard only skips an empty array, and each element is used without a null
		// check, so every slot must hold an object.
		if (ONs.Length > 0)
		{
			for (int i = 0; i < ONs.Length; i++)
			{
				ONs[i].SetActive(true);
			}
		}
		if (OFFs.Length > 0)
		{
			for (int i = 0; i < OFFs.Length; i++)
			{
				OFFs[i].SetActive(false);
			}
		}

	}


	/// <summary>
	/// Submit shows the on set, and it stays until a deselect, pointer up, qualifying pointer exit
	/// or disable.
	/// </summary>
	public void OnSubmit(BaseEventData eventData)
	{
		if (!onSubmit)
		{
			return;
		}

		if (ON != null)
		{
			ON.SetActive(true);
		}
		if (OFF != null)
		{
			OFF.SetActive(false);
		}
		if (ONs.Length > 0)
		{
			for (int i = 0; i < ONs.Length; i++)
			{
				ONs[i].SetActive(true);
			}
		}
		if (OFFs.Length > 0)
		{
			for (int i = 0; i < OFFs.Length; i++)
			{
				OFFs[i].SetActive(false);
			}
		}
	}

	public void OnDeselect(BaseEventData eventData)
	{
		if (!onDeselect)
		{
			return;
		}

		if (ON != null)
		{
			ON.SetActive(false);
		}
		if (OFF != null)
		{
			OFF.SetActive(true);
		}
		if (ONs.Length > 0)
		{
			for (int i = 0; i < ONs.Length; i++)
			{
				ONs[i].SetActive(false);
			}
		}
		if (OFFs.Length > 0)
		{
			for (int i = 0; i < OFFs.Length; i++)
			{
				OFFs[i].SetActive(true);
			}
		}

	}

	public void OnMove(AxisEventData eventData)
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!onPointerDown)
		{
			return;
		}

		if (ON != null)
		{
			ON.SetActive(true);
		}
		if (OFF != null)
		{
			OFF.SetActive(false);
		}
		if (ONs.Length > 0)
		{
			for (int i = 0; i < ONs.Length; i++)
			{
				ONs[i].SetActive(true);
			}
		}
		if (OFFs.Length > 0)
		{
			for (int i = 0; i < OFFs.Length; i++)
			{
				OFFs[i].SetActive(false);
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!onPointerEnter)
		{
			return;
		}

		if (ON != null)
		{
			ON.SetActive(true);
		}
		if (OFF != null)
		{
			OFF.SetActive(false);
		}
		if (ONs.Length > 0)
		{
			for (int i = 0; i < ONs.Length; i++)
			{
				ONs[i].SetActive(true);
			}
		}
		if (OFFs.Length > 0)
		{
			for (int i = 0; i < OFFs.Length; i++)
			{
				OFFs[i].SetActive(false);
			}
		}
	}


	public void OnPointerExit(PointerEventData eventData)
	{
		if (!onPointerExit)
		{
			return;
		}

		// A control that still holds keyboard or controller selection stays lit after the pointer
		// leaves it.
		if (EventSystem.current.currentSelectedGameObject != gameObject)
		{
			if (ON != null)
			{
				ON.SetActive(false);
			}
			if (OFF != null)
			{
				OFF.SetActive(true);
			}
			if (ONs.Length > 0)
			{
				for (int i = 0; i < ONs.Length; i++)
				{
					ONs[i].SetActive(false);
				}
			}
			if (OFFs.Length > 0)
			{
				for (int i = 0; i < OFFs.Length; i++)
				{
					OFFs[i].SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// With all flags on, a click runs OnPointerDown (on), then OnPointerUp (off), then
	/// OnPointerClick (on), so the control ends lit. Clearing onPointerClick leaves it showing off
	/// after release.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
		if (!onPointerUp)
		{
			return;
		}

		if (ON != null)
		{
			ON.SetActive(false);
		}
		if (OFF != null)
		{
			OFF.SetActive(true);
		}
		if (ONs.Length > 0)
		{
			for (int i = 0; i < ONs.Length; i++)
			{
				ONs[i].SetActive(false);
			}
		}
		if (OFFs.Length > 0)
		{
			for (int i = 0; i < OFFs.Length; i++)
			{
				OFFs[i].SetActive(true);
			}
		}
	}

	public void OnSelect(BaseEventData eventData)
	{
		if (!onSelect)
		{
			return;
		}

		if (ON != null)
		{
			ON.SetActive(true);
		}
		if (OFF != null)
		{
			OFF.SetActive(false);
		}
		if (ONs.Length > 0)
		{
			for (int i = 0; i < ONs.Length; i++)
			{
				ONs[i].SetActive(true);
			}
		}
		if (OFFs.Length > 0)
		{
			for (int i = 0; i < OFFs.Length; i++)
			{
				OFFs[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Runs when this component or its object is disabled. Resetting here makes the control show
	/// off when it is enabled again.
	/// </summary>
	private void OnDisable()
	{
		if (noOnDisable == false)
		{
			if (ON != null)
			{
				ON.SetActive(false);
			}
			if (OFF != null)
			{
				OFF.SetActive(true);
			}
			if (ONs.Length > 0)
			{
				for (int i = 0; i < ONs.Length; i++)
				{
					ONs[i].SetActive(false);
				}
			}
			if (OFFs.Length > 0)
			{
				for (int i = 0; i < OFFs.Length; i++)
				{
					OFFs[i].SetActive(true);
				}
			}
		}
	}
}
