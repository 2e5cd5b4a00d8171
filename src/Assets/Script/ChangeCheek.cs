/*
 * Each LateUpdate puts the cheek sprite at index cheek_range on the Image. An out-of-range index
 * leaves the current sprite in place.
 */
using UnityEngine;
using UnityEngine.UI;

// 立ち絵の頬パーツ: cheek_range 番目の頬画像を表示する
public class ChangeCheek : MonoBehaviour
{
	public int cheek_range;
	public Sprite[] cheeks = new Sprite[0];

	void LateUpdate()
	{
		if (cheek_range >= 0 && cheek_range < cheeks.Length)
			GetComponent<Image>().sprite = cheeks[cheek_range];
	}
}
