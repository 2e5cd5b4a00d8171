/*
 * Activates exactly one of three UI layouts in Awake, chosen by the screen's aspect ratio.
 */
using UnityEngine;

public class ChangeUICheckDisplay : MonoBehaviour {

	[SerializeField]
	private GameObject UI43;
	[SerializeField]
	private GameObject UI32;
	[SerializeField]
	private GameObject UI169;

	// Use this for initialization
	void Awake () {
		int width = Screen.width;
		int height = Screen.height;
		float w, h;
		// Putting the longer side over the shorter keeps the ratio at 1 or more in either
		// orientation.
		if (width > height) {
			w = width;
			h = height;
		} else {
			w = height;
			h = width;
		}
		float disp = w / h;
		// For example, 1920x1080 gives about 1.78, so UI169 is shown, while 1024x768 gives about
		// 1.33, so UI43 is shown.
		if (disp <= 1.4) {
			UI43.SetActive(true);
			UI32.SetActive(false);
			UI169.SetActive(false);
		} else if (disp <= 1.6) {
			UI43.SetActive(false);
			UI32.SetActive(true);
			UI169.SetActive(false);
		} else {
			UI43.SetActive(false);
			UI32.SetActive(false);
			UI169.SetActive(true);
		}
	}
	
	void Start () {
	}

	void Update () {

	}
}
