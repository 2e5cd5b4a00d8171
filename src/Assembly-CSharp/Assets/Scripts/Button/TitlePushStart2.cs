/*
 * The first tap plays the confirm sound and starts an AlphaMotion fade-out. Update then waits for
 * the fade to end before it loads nextScene through Stopover. With no AlphaMotion set, the scene
 * loads on the next frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// タイトル画面をタップしたらフェードアウトして次のシーンへ（Stopoverで読み込み）
public class TitlePushStart2 : MonoBehaviour
{
    public string nextScene = "ChangeName";
    [SerializeField]
    AlphaMotion alphaMotion;
    bool isPushed;

    public void PushStart()
    {
        if (isPushed)
        {
            return;
        }
        // Update reads this flag too, so it is set even when there is no AlphaMotion to start.
        isPushed = true;
        AudioManager.Instance.PlaySysSEStart("sysse_ok");
        if (alphaMotion != null)
        {
            alphaMotion.InitAlphaUpdate();
            alphaMotion.motiontype = MotionType.FADE_OUT;
            alphaMotion.OnEnable();
        }
    }

    void Update()
    {
        // フェードアウトの終了を待ってシーン遷移
        if (isPushed && (alphaMotion == null || alphaMotion.GetAnimationEnd()))
        {
            // Disabling the component stops Update, so the scene load is not requested again on
            // later frames.
            enabled = false;
            Stopover.nextScene = nextScene;
            Stopover.nowloading = true;
            SceneManager.LoadScene("Stopover");
        }
    }
}
