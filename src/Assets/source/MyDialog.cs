/*
 * Runs one shared modal panel. Each Show coroutine waits while another button dialog is open,
 * fills in the title, text and size, shows only the buttons passed to it, and then waits until
 * pushCount changes. Every button calls Push, which records yes or no, closes the panel and bumps
 * pushCount, releasing the waiting coroutine, so GetReturnYESNO is meaningful only after that. A
 * notify dialog has no buttons and does not block the others, which replace it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// 共通ダイアログ（Resources「Prefab/Dialog」をFileManagerが生成、FileManager.myDialogから使う）
/// yield return ShowDialogXXX(...) でボタンが押されるまで待ち、YESNOの結果はGetReturnYESNO()で取る
/// 構成 : Panel/Title, Panel/Text, Panel/YesButton, Panel/NoButton, Panel/OkButton, Panel/CloseButton
/// </summary>
public class MyDialog : MonoBehaviour
{
	public enum POPSIZE
	{
		SS,
		M,
		LL,
	}

	private GameObject panel;
	private Text titleText;
	private Text mainText;
	private Button yesButton;
	private Button noButton;
	private Button okButton;
	private Button closeButton;

	private bool isShow;		//表示中
	private bool isNotify;		//ボタン無しの通知を表示中
	private bool returnYESNO;
	private int pushCount;		//ボタンが押された回数（待っているダイアログの終了判定）

	void Awake()
	{
		panel = transform.Find ("Panel").gameObject;
		titleText = panel.transform.Find ("Title").GetComponent<Text> ();
		mainText = panel.transform.Find ("Text").GetComponent<Text> ();
		yesButton = SetButton ("YesButton", true);
		// Only NoButton reports false; OK and Close both count as yes.
		noButton = SetButton ("NoButton", false);
		okButton = SetButton ("OkButton", true);
		closeButton = SetButton ("CloseButton", true);
		panel.SetActive (false);
	}

	private Button SetButton(string name, bool yes)
	{
		Button button = panel.transform.Find (name).GetComponent<Button> ();
		button.onClick.AddListener (() => Push (yes));
		return button;
	}

	public IEnumerator ShowDialogYESNO(string text, string title, POPSIZE size)
	{
		yield return ShowDialog (text, title, size, yesButton, noButton);
	}

	public IEnumerator ShowDialogCLOSE(string text, string title = "", POPSIZE size = POPSIZE.M)
	{
		yield return ShowDialog (text, title, size, closeButton);
	}

	public IEnumerator ShowDialogOK(string text)
	{
		yield return ShowDialog (text, string.Empty, POPSIZE.M, okButton);
	}

	/// <summary>
	/// ボタン無しで表示したまま戻る。HideDialogNOTIFY()で消す（他のダイアログが来たらそちらに替わる）
	/// </summary>
	public IEnumerator ShowDialogNOTIFY(string text)
	{
		// A notify dialog already on screen does not block here, so the new notification simply
		// replaces its text.
		while (isShow && !isNotify) {
			yield return null;
		}
		Open (text, string.Empty, POPSIZE.M);
		isNotify = true;
	}

	public IEnumerator HideDialogNOTIFY()
	{
		if (isNotify) {
			// Clears only a notify panel; a button dialog that has replaced it stays open.
			Close ();
		}
		yield break;
	}

	public bool GetReturnYESNO()
	{
		return returnYESNO;
	}

	public bool GetShowDialog()
	{
		return isShow;
	}

	private IEnumerator ShowDialog(string text, string title, POPSIZE size, params Button[] buttons)
	{
		// 表示中のダイアログが閉じるまで待つ
		while (isShow && !isNotify) {
			yield return null;
		}
		Open (text, title, size, buttons);
		// Waiting for any change from the count taken here means this dialog ends only on a press
		// made after it opened.
		int count = pushCount;
		while (pushCount == count) {
			yield return null;
		}
	}

	private void Open(string text, string title, POPSIZE size, params Button[] buttons)
	{
		isShow = true;
		isNotify = false;
		mainText.text = text;
		titleText.text = title;
		titleText.gameObject.SetActive (!string.IsNullOrEmpty (title));
		foreach (Button b in new Button[] { yesButton, noButton, okButton, closeButton }) {
			// Buttons that were not passed are hidden, so a YES/NO dialog hides OK and Close.
			b.gameObject.SetActive (System.Array.IndexOf (buttons, b) >= 0);
		}
		RectTransform rt = panel.GetComponent<RectTransform> ();
		switch (size) {
		case POPSIZE.SS:
			rt.sizeDelta = new Vector2 (600f, 400f);
			break;
		case POPSIZE.M:
			rt.sizeDelta = new Vector2 (800f, 600f);
			break;
		case POPSIZE.LL:
			rt.sizeDelta = new Vector2 (900f, 1400f);
			break;
		}
		panel.SetActive (true);
		// Selecting the first passed button lets keyboard or pad input start on Yes, OK or Close.
		if (buttons.Length > 0 && EventSystem.current != null) {
			EventSystem.current.SetSelectedGameObject (buttons [0].gameObject);
		}
	}

	private void Push(bool yes)
	{
		// Presses are ignored while nothing is shown or a notify dialog is up, so pushCount
		// changes only for a button dialog.
		if (!isShow || isNotify) {
			return;
		}
		returnYESNO = yes;
		Close ();
		pushCount++;
	}

	private void Close()
	{
		isShow = false;
		isNotify = false;
		panel.SetActive (false);
	}
}
