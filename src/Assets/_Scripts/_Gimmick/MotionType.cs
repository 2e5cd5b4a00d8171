// AlphaMotion.motiontypeの値（AlphaMotion.Updateのswitchと同じ）
public static class MotionType
{
    /// <summary>
    /// Declared as byte constants, so each one fits a byte without a cast.
    /// </summary>
    public const byte NONE = 0;//何もしない
    public const byte FADE_IN = 1;//alphaMaxまで表示
    public const byte FADE_OUT = 2;//0まで非表示
    public const byte LOOP = 3;//alphaMin～alphaMaxのループ
}
