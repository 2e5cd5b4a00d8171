/*
 * Fetches text by busy-waiting on the calling thread until the request finishes. An HTTP or
 * network error returns null.
 */
using UnityEngine.Networking;

// URL (http(s) / file) のテキストを取得する。取れなければ null (呼び出し側はローカル・ビルド内へ順に戻る)
public class GetText
{
	public static string TextFromWebRequest(string url)
	{
		UnityWebRequest request = UnityWebRequest.Get(url);
		request.SendWebRequest();
		while (!request.isDone)
		{
		}
		if (request.isHttpError || request.isNetworkError)
			return null;
		return request.downloadHandler.text;
	}
}
