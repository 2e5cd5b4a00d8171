/*
 * Takes one screenshot shortly after the component starts. Awake stores the start time, and Update
 * calls OnPostRender each frame. Once more than wakeUpTime (0.2 s) has passed, OnPostRender starts
 * Take. Take waits for the frame to end, reads the whole screen into an ARGB32 texture, writes it
 * as PNG to Filename, calls ResultHandler if it is set, and then destroys this component.
 */
using System.Collections;
using System.IO;
using UnityEngine;
 
/// <summary>
/// Pクラス：ScreenCapture
/// v「スクリーンショットを撮りたいシーンにアタッチしてください」
/// ゲーム内スクリーンショット
/// </summary>
public class ScreenCapture : MonoBehaviour
{
	private float awake_time;
	private bool saved_screen_capture;
	private const float wakeUpTime = 0.2f;											//<	起動後の待機時間

	public System.Action ResultHandler = null;//<	コールバックハンドラー

	public string Filename = "a.png";//<	キャプチャファイル名

    /// <summary>
    /// 起動時の初期化処理
    /// </summary>
	void Awake()
	{
		this.awake_time = Time.time;
		this.saved_screen_capture = false;
	}
 
    /// <summary>
    /// 毎フレーム更新する処理
    /// </summary>
	void Update()
	{
		this.OnPostRender();
	}
 
    /// <summary>
    /// 起動から一定時間が経過したらスクリーンショットの撮影を開始する
    /// </summary>
	void OnPostRender()
	{
		if(Time.time - this.awake_time > ScreenCapture.wakeUpTime
				&& !this.saved_screen_capture)
		{
			// The flag is set before the coroutine starts, so the following frames, which still
			// reach this check, cannot start a second capture.
			this.saved_screen_capture = true;
			base.StartCoroutine(this.Take());
		}
	}

	/// <summary>
	/// フレームの最後でスクリーンショットを撮影する
	/// </summary>
	/// <returns>Iteratorインターフェース</returns>
	protected IEnumerator Take()
	{
		Debug.Log("キャプ");
		Texture2D tex = new Texture2D(
				                Screen.width,
				                Screen.height,
				                TextureFormat.ARGB32,
				                false);//<	テクスチャを作成

		// v1 フレームが終わるまで待機
		yield return new WaitForEndOfFrame();
		// v2 キャプチャ開始
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		byte[] bytes = tex.EncodeToPNG();
		Object.Destroy(tex);
		File.WriteAllBytes(this.Filename, bytes);

		// キャプチャ済みフラグを立てる
		this.saved_screen_capture = true;
		if(this.ResultHandler != null)
		{
			this.ResultHandler();
		}
		Destroy(this);
	}
}
