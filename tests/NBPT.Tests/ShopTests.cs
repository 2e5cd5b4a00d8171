using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

/// <summary>A player past the prologue: the game started, Top tapped, the Stopover's fetches done (character/get, user/status),
/// then a screen opened by ChangeSceneAsync.LoadSceneAsync as MyPage's footer buttons do.</summary>
public abstract class ShopGame : GameTest
{
    protected void Open(string scene)
    {
        foreach (string key in new[] { "nbpt_first_startup", "nbpt_first_privacy_policy", "nbpt_prologue" }) PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.SetString("nbpt_user_token", "token-100001-new-player");
        PlayerPrefs.Save();
        ChangeSceneAsync.isProcessing = false;
        ChangeSceneAsync.returnSceneName.Clear();
        StartGame();
        RunUntilScene("Top");
        Click("TapToStart");
        RunUntil(() => Scene == "MyPage" || GameServer.Requests.Count(r => r.Key == "user/status") >= 2 && NBPTMainSystem.characterGet != null, "the Stopover never got through");
        UnityHost.Frames(30);
        Go(scene);
    }

    /// <summary>A screen's ChangeSceneAsync (the footer's where the screen has none) loading a scene.</summary>
    protected static void Go(string scene)
    {
        RunUntil(() => !ChangeSceneAsync.isProcessing, "the last scene change never ended");
        ChangeSceneAsync change = Object.FindObjectOfType<ChangeSceneAsync>() ?? new GameObject("Footer").AddComponent<ChangeSceneAsync>();
        change.LoadSceneAsync(scene);
        RunUntilScene(scene);
        UnityHost.Frames(10);
    }

    protected static int Count(string endpoint) { return GameServer.Requests.Count(r => r.Key == endpoint); }
    protected static string Posted(string endpoint, string field) { return GameServer.Requests.Last(r => r.Key == endpoint).Value[field]; }
}
