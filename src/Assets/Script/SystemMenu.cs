using UnityEngine;

// ADV のシステムメニュー (Prefab/SystemMenuPanel): ADVManager が生成して SystemMenuShow で開く
// 閉じるとパネルを破棄し (ADVManager は破棄を見て入力を戻す)、メッセージウィンドウを戻す
public class SystemMenu : MonoBehaviour
{
	public void SystemMenuShow()
	{
		gameObject.SetActive(true);
	}

	public void SystemMenuHide()
	{
		MessageWindow window = FindObjectOfType<MessageWindow>();
		if (!ADVManager.select && window != null)
			window.MessageShow();
		Destroy(gameObject);
	}
}
