using UnityEngine;

// ADV のメッセージウィンドウ: 子 (名前・本文・送り待ち) を出し入れする
// show: 出ている, active: 出てから 1 フレーム経ち入力 (送り・スキップ・オート) を受け付ける
public class MessageWindow : MonoBehaviour
{
	public static bool show;
	public static bool active;

	void Awake()
	{
		show = active = false;
	}

	void Update()
	{
		active = show;
	}

	public void MessageShow()
	{
		SetChildren(show = true);
	}

	public void MessageHide()
	{
		SetChildren(show = active = false);
	}

	void SetChildren(bool value)
	{
		foreach (Transform child in transform)
			child.gameObject.SetActive(value);
	}
}
