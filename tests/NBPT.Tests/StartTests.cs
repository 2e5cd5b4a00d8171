using UnityEngine;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The start: Startup.RuntimeInit, first-run registration, loading, and what comes next.
public class StartTests : GameTest
{
    [Xunit.Fact]
    public void FirstRunRegistersLoadsAndShowsThePrivacyPolicy()
    {
        StartGame();
        RunUntilScene("PrivacyPolicy");
        Assert.Equal("token-100001-new-player", PlayerPrefs.GetString("nbpt_user_token"));
        Assert.Equal(1, PlayerPrefs.GetInt("nbpt_first_startup"));
        Assert.Contains(GameServer.Requests, r => r.Key == "user/register");
    }
}
