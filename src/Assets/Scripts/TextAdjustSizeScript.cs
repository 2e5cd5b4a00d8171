/*
 * Keeps the Text's RectTransform height equal to its preferred text height, in Awake and every
 * frame, while keeping its width.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextAdjustSizeScript : MonoBehaviour {

	Text text;

	void Awake()
	{
		text = GetComponent<Text> ();
		AdjustHeight ();
	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		AdjustHeight ();

	}

	void AdjustSize()
	{
		text.rectTransform.sizeDelta = new Vector2 (text.preferredWidth, text.preferredHeight);
	}

	void AdjustHeight()
	{
		text.rectTransform.sizeDelta = new Vector2 (text.rectTransform.sizeDelta.x, text.preferredHeight);
	}
}
