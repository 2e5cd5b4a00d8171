using UnityEngine;

using UnityEngine.UI ;

/// <summary>
/// Holds references assigned in the inspector. It has no behaviour of its own.
/// </summary>
public class CommonReferenceScript : MonoBehaviour {
	//共有化された参照要素
	//inspectorで登録する
	public Text text;					//テキスト
	public Button		button;			//ボタン
	public Image		icon ;			//ボタンアイコン
	public Image		markIcon ;		//ボーダーなどマーク
}
