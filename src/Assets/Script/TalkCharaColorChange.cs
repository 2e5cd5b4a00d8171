/*
 * Each frame, every child Image is tinted grey by darkness unless nobody is talking or this
 * object's name equals talkobjname. Each image keeps its alpha.
 */
using UnityEngine;
using UnityEngine.UI;

// 話しているキャラの強調 (立ち絵 chara<i> に付く): 他のキャラが話している間 (ADVManager.talkobjname) は暗くする
public class TalkCharaColorChange : MonoBehaviour
{
	public static float darkness = 0.6f;

	void LateUpdate()
	{
		float v = string.IsNullOrEmpty(ADVManager.talkobjname) || ADVManager.talkobjname == name ? 1f : darkness;
		foreach (Image image in GetComponentsInChildren<Image>(true))
			image.color = new Color(v, v, v, image.color.a);
	}
}
