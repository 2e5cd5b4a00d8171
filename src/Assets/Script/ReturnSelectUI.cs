// シナリオを終えて戻った画面で開く UI の指定 (ADVManager が終了時に書く)
public static class ReturnSelectUI
{
	public static string returnUIName = string.Empty;
	public static string returnShowType = string.Empty;
}
