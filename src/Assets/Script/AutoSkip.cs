/*
 * Shows the auto/skip indicator with a 0.2-second fade-in and hides it with a fade-out. Each call
 * takes a new version number, so an older fade stops as soon as a newer Show or Hide begins.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// オート・スキップ中の表示: ADVManager.skip / auto を立ててから AutoSkipShow、終わると AutoSkipHide
public class AutoSkip : MonoBehaviour
{
	private int version;

	public IEnumerator AutoSkipShow()
	{
		int v = ++version;
		gameObject.SetActive(true);
		Text label = GetComponentInChildren<Text>(true);
		if (label != null)
			label.text = ADVManager.skip ? "SKIP" : "AUTO";
		yield return Fade(1f, v);
	}

	public IEnumerator AutoSkipHide()
	{
		int v = ++version;
		yield return Fade(0f, v);
		// The object is deactivated only if no Show started during the fade. Otherwise it would
		// hide the newer indicator.
		if (v == version)
			gameObject.SetActive(false);
	}

	// 0.2 秒かけて不透明度を to へ (後から呼ばれた Show/Hide が前のものを止める)
	IEnumerator Fade(float to, int v)
	{
		CanvasGroup cg = GetComponent<CanvasGroup>();
		if (cg == null)
			cg = gameObject.AddComponent<CanvasGroup>();
		float from = cg.alpha, start = Time.time;
		// t goes from 0 to 1 over 0.2 s. At 0.1 s, t is 0.5 and alpha sits halfway between from
		// and to.
		for (float t = 0f; t < 1f && v == version; t = (Time.time - start) / 0.2f)
		{
			cg.alpha = Mathf.Lerp(from, to, t);
			yield return null;
		}
		if (v == version)
			cg.alpha = to;
	}
}
