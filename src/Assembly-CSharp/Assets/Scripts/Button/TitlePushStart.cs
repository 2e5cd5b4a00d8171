/*
 * Handles a tap on the top screen: plays the confirm sound and opens MyPage through the Stopover
 * loading scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// トップ画面をタップしたらマイページへ（Stopoverで読み込み）
public class TitlePushStart : MonoBehaviour
{
    bool isPushed;

    public void PushStart()
    {
        if (isPushed)
        {
            return;
        }
        // Set at once so repeated taps return early.
        isPushed = true;
        AudioManager.Instance.PlaySysSEStart("sysse_ok");
        Stopover.nextScene = "MyPage";
        Stopover.nowloading = true;
        SceneManager.LoadScene("Stopover");
    }
}
