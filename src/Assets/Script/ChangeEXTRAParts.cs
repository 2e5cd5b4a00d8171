using UnityEngine;
using UnityEngine.UI;

// 立ち絵の顔のエフェクトレイヤー (base/face/layer/ 以下): parts2 に表情ごとの画像名を持ち、
// 顔 (base/face の ChangeFace) の表情に合わせて画像 (Resources charaimage/) を差し替える
public class ChangeEXTRAParts : MonoBehaviour
{
	public string[] parts2 = new string[0];
	private string shown;

	void LateUpdate()
	{
		ChangeFace face = transform.parent.parent.GetComponent<ChangeFace>();
		int no = face != null ? face.face_range : 0;
		if (no < 0 || no >= parts2.Length || parts2[no] == shown)
			return;
		shown = parts2[no];
		GetComponent<Image>().sprite = string.IsNullOrEmpty(shown) ? null : Resources.Load<Sprite>("charaimage/" + shown);
	}
}
