//プレイヤーの顔表示設定（Config・ConfigOnOffで切り替え、Loadingと設定初期化でONに戻す）
public static class PlayerFaceConfig
{
	/// <summary>
	/// Starts true, so the face shows until something switches it off.
	/// </summary>
	public static bool faceON = true ;
}
