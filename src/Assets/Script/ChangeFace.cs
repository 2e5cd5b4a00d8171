/*
 * Each LateUpdate sets the Image to faces[face_range]. An index outside the array keeps the
 * previous sprite.
 */
using UnityEngine;
using UnityEngine.UI;

// 立ち絵の顔パーツ: face_range 番目の表情画像を表示する
public class ChangeFace : MonoBehaviour
{
	public int face_range;
	public Sprite[] faces = new Sprite[0];

	void LateUpdate()
	{
		if (face_range >= 0 && face_range < faces.Length)
			GetComponent<Image>().sprite = faces[face_range];
	}
}
