/*
 * Shows an IronSource rewarded video, using the named placement or the default one when the name
 * is null or empty. The reward becomes a flag for the screen that asked: the first of
 * FragmentManager, MiniGameResult and LoginBonusManager with showRewordedVideoStart set gets its
 * add flag raised.
 */
using UnityEngine;

/// <summary>
/// リワード広告 (IronSource) : 報酬は showRewordedVideoStart を立てた画面へ渡す (その画面の Update が拾う)
/// </summary>
public class ShowRewardedVideoScript : MonoBehaviour
{
    public void ShowRewardedVideo(string placement)
    {
        // 報酬の受け取りは画面に依らず一つだけ
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        // Removing before adding keeps exactly one subscription even after many calls, because
        // removing a handler that is not subscribed does nothing.
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;

        if (string.IsNullOrEmpty(placement))
        {
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            IronSource.Agent.showRewardedVideo(placement);
        }
    }

    static void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        Debug.Log("広告報酬 : " + placement.getPlacementName());

        if (FragmentManager.showRewordedVideoStart)
        {
            FragmentManager.addFragmentStart = true;
        }
        else if (MiniGameResult.showRewordedVideoStart)
        {
            MiniGameResult.addBonusPointStart = true;
        }
        else if (LoginBonusManager.showRewordedVideoStart)
        {
            LoginBonusManager.addBonusItemStart = true;
        }

        // 広告一回で報酬一回 : 残ったフラグが後の広告の報酬を横取りしないよう全て下ろす
        FragmentManager.showRewordedVideoStart = false;
        MiniGameResult.showRewordedVideoStart = false;
        LoginBonusManager.showRewordedVideoStart = false;
    }
}
