/*
 * Captures the old screen into a RawImage, then reveals the new one by raising the shader's
 * _AlphaRange from 0 to 1 along a rule image.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// ルール画像トランジション (ADV の [begintrans] 〜 [endtrans universal rule=... time=...])
// 切り替え前の画面を RawImage に保持し、ルール画像に沿って time ミリ秒かけて新しい画面へ切り替える
public class Transition : MonoBehaviour
{
	[SerializeField]
	private RawImage prevImage;
	[SerializeField]
	private Material _material;

	// 切り替え前の画面をフレームの終わりに取り込む
	public IEnumerator SetPrevRenderTexture()
	{
		yield return new WaitForEndOfFrame();
		prevImage.texture = UnityEngine.ScreenCapture.CaptureScreenshotAsTexture();
		prevImage.color = Color.white;
	}

	// rule: ルール画像 (Resources rule/), color: 切り替え中に重ねる色, ms: 切り替えにかける時間
	public IEnumerator StartTransition(string rule, Color color, int ms)
	{
		_material.SetTexture("_MaskTex", Resources.Load<Texture>("rule/" + rule));
		_material.color = color;
		float start = Time.time;
		// range is elapsed milliseconds over ms: with ms 500, 250 ms in gives 0.5, and ms of 0 or
		// less ends the loop at once.
		for (float range = 0f; range < 1f; range = ms <= 0 ? 1f : (Time.time - start) * 1000f / ms)
		{
			if (ADVManager.enterkey || ADVManager.skip || ADVManager._config)
				break;
			_material.SetFloat("_AlphaRange", range);
			yield return null;
		}
		// Runs even after an input break, so the new screen ends fully shown.
		_material.SetFloat("_AlphaRange", 1f);
		if (prevImage.texture != null)
			Destroy(prevImage.texture);
		prevImage.texture = null;
	}
}
