/*
 * Creates the instance lazily, whenever the stored one is null, on a new GameObject kept across
 * scene loads by DontDestroyOnLoad, and then returns it.
 */
using UnityEngine;

/// <summary>
/// インタースティシャル広告 (IronSource) : Startup が起動時に作るシングルトン。表示を求める呼び出し元はまだない
/// </summary>
public class ShowInterstitialScript : MonoBehaviour
{
    private static ShowInterstitialScript mInstance = null;

    public static ShowInterstitialScript Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject();
                go.name = "ShowInterstitialScript";
                mInstance = go.AddComponent<ShowInterstitialScript>();
                DontDestroyOnLoad(go);
            }

            Assert.NonNull(mInstance);
            return mInstance;
        }
    }
}
