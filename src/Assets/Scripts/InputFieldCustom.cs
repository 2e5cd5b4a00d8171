/*
 * Adds line-by-line scrolling to a multi-line InputField through a child Scrollbar.
 * ScrollListUpdate rewrites the text with one newline per line and stores each line's starting
 * character offset in scrollList. The mouse wheel in LateUpdate and the scrollbar through
 * ScrollUpdate both move the caret between those offsets, and LateUpdate keeps the scrollbar in
 * step with the caret. Flags carried across frames stop a scrollbar change made from code from
 * being handled again as a scroll. ScrollListPreUpdate delays the rebuild until calls stop
 * arriving and queues it while the object is inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class InputFieldCustom : InputField {
	private Scrollbar scrollbar;
	private int scrollIndex = 0;

	private int index = 0;
	private int scrolldiff = 0;
	private bool Scrolled = false, PointerClicked = false, Scrolled_Deselect = false, stopScrollUpdate = false, Deactivated = true;
	/// <summary>
	/// Ascending line-start offsets followed by the total length: lines ab and cde give 0, 3, 7.
	/// </summary>
	private List<int> scrollList = new List<int>();
	private string bakText = string.Empty;
	private int nowIndex;
	private int time = 0;
	private int ScrollListUpdateWaiting = 0;
	/// <summary>
	/// Coroutines can't start on an inactive object, so they wait here until Start or OnEnable.
	/// </summary>
	private List<IEnumerator> coroutineList = new List<IEnumerator>();
	protected override void Start()
	{
		base.Start();
		scrollbar = gameObject.transform.Find("Scrollbar").GetComponent<Scrollbar>();
		if(coroutineList.Count != 0)
		{
			for(int i = 0; i < coroutineList.Count; i++)
			{
				StartCoroutine(coroutineList[i]);
			}
			coroutineList.Clear();
		}
	}
	protected override void OnEnable()
	{
		base.OnEnable();
		for(int i = 0; i < coroutineList.Count; i++)
		{
			StartCoroutine(coroutineList[i]);
		}
		coroutineList.Clear();
	}
	protected override void LateUpdate()
	{
		base.LateUpdate();

		float scroll = Input.GetAxis("Mouse ScrollWheel");

		if(PointerClicked)
		{
			time++;
			// time reaches 1 on the first LateUpdate after the click, so the caret saved at
			// deselect is restored one frame later.
			if(time >= 1)
			{
				PointerClicked = false;
				caretPosition = index;
				UpdateLabel();
				time = 0;
			}
		}

		if(!Deactivated || Scrolled)
		{
			// Wheel up moves to the nearest line start before the caret and wheel down to the next
			// one after it: with 0, 3, 7 and caret 5, up gives 3 and down gives 7.
			if(scroll > 0)
			{
				for(int i = scrollList.Count - 1; i >= 0; i--)
				{
					if(scrollList[i] < caretPosition)
					{
						caretPosition = scrollList[i];
						break;
					}
				}
			}

			if(scroll < 0)
			{
				for(int i = 0; i < scrollList.Count; i++)
				{
					if(scrollList[i] > caretPosition)
					{
						caretPosition = scrollList[i];
						break;
					}

				}
			}

			if(scrollIndex != 0)
			{
				caretPosition = scrollIndex;
				scrollIndex = 0;
			}
			else if(stopScrollUpdate)
			{
				stopScrollUpdate = false;
			}
			else
			{
				for(int i = scrollList.Count - 1; i >= 0; i--)
				{
					if(scrollList[i] < caretPosition)
					{
						if(nowIndex != i)
						{
							nowIndex = i;
							// Makes the next ScrollUpdate call return early, so the scrollbar
							// value set here is not turned back into a caret move.
							stopScrollUpdate = true;
							scrollbar.value = 1 - ((float)i / (float)(scrollList.Count - scrolldiff));
						}

						break;
					}
				}
			}

			UpdateLabel();

			if(Scrolled)
			{
				DeactivateInputField();
				Scrolled = false;
			}
		}
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		// After a scrollbar move, the index set by ScrollUpdate is kept instead of the current
		// caret position.
		if(!Scrolled_Deselect)
		{
			index = caretPosition;
		}
		else
		{
			Scrolled_Deselect = false;
		}

		Deactivated = true;

		DeactivateInputField();
		base.OnDeselect(eventData);
	}

	public override void OnPointerDown (PointerEventData eventData)
	{
		if (Deactivated)
		{
			ActivateInputField();
			Deactivated = false;

			PointerClicked = true;
		}
		base.OnPointerDown(eventData);
	}

	public void ScrollUpdate()
	{
		if(stopScrollUpdate)
		{
			stopScrollUpdate = false;
			return;
		}

		// A value of 1 maps to the first line and 0 to the last: 11 entries and value 0.5 give
		// index 5.
		int scrollbarIndex = (int)((scrollList.Count - 1) * (1d - scrollbar.value));
			
		caretPosition = scrollList[scrollbarIndex];

		scrollIndex = caretPosition;
		UpdateLabel();
		index = caretPosition;

		ActivateInputField();

		Scrolled = true;
		Scrolled_Deselect = true;
	}

	public void ScrollListPreUpdate()
	{
		if(ScrollListUpdateWaiting == 0)
		{
			if(!gameObject.activeInHierarchy)
			{
				coroutineList.Add(ScrollListPreUpdateCoroutine());
			}
			else
			{
				StartCoroutine(ScrollListPreUpdateCoroutine());
			}
				
			// Later calls only bump the counter, and the running coroutine waits until it stops
			// changing.
			ScrollListUpdateWaiting = 1;
		}
		else
		{
			ScrollListUpdateWaiting++;
		}
	}

	public IEnumerator ScrollListPreUpdateCoroutine()
	{
		Debug.Log(this.gameObject.name);
		int tmp = ScrollListUpdateWaiting;
		yield return null;

		while(tmp != ScrollListUpdateWaiting)
		{
			tmp = ScrollListUpdateWaiting;
			yield return null;
		}

		yield return null;
		yield return null;

		ScrollListUpdate();
		yield return null;
		ScrollListUpdateWaiting = 0;
	}

	public void ScrollListUpdate()
	{
		scrollList.Clear();

		TextReader reader = new StringReader(text);
		string readString;
		int count = 0;
		string tmpTextOnly = string.Empty;
		int line = 0;
		while((readString = reader.ReadLine()) != null)
		{
			Debug.Log(readString);
			// ReadLine has already dropped the line ending, so the text is rebuilt with a single
			// \n per line and the offsets stay exact.
			readString = readString.Replace("\n", string.Empty);
			tmpTextOnly += readString + "\n";
			line++;

			scrollList.Add(count);

			count += (readString.Length + 1);
		}

		scrollList.Add(count);

		text = tmpTextOnly;

		scrolldiff = 0;
		reader = new StringReader(gameObject.transform.Find("Text").GetComponent<Text>().text);
		while((readString = reader.ReadLine()) != null)
		{
			scrolldiff++;
		}
			
		// Resizes the handle only when the child Text shows more than 22 lines, e.g. 50 entries
		// and 30 lines give 1/20.
		if(scrolldiff > 22)
		{
			scrollbar.size = 1.0f / (scrollList.Count - scrolldiff);
		}
	}

	public void SetScrollBarValue(float value)
	{
		scrollbar.value = value;
	}
}
