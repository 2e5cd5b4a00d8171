/*
 * Starts the game from empty PlayerPrefs and checks the first-run path (registration, loading,
 * privacy policy, prologue), the later start that goes straight to Top, retry dialogs for failed
 * requests, ChangeSceneAsync's list of return scenes, data transfer, Stopover's choice of the next
 * screen, and a store purchase left pending and granted at the next start. Tests drive the game
 * with StartGame, Restart and clicks, then check the requests GameServer recorded and the saved
 * PlayerPrefs. PlayerPrefs survive Restart while the recorded requests start again empty, so each
 * check after a Restart sees only that start's posts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The start: Startup.RuntimeInit, first-run registration, loading, Top, and the moves between screens.
public class StartTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test begins with the shared FakeStore
    /// reset.
    /// </summary>
    public StartTests() { FakeStore.Reset(); }

    static bool Posted(string endpoint, string field = null, string value = null)
    {
        // Without a field, any request to the endpoint matches; with one, the request must carry
        // that field with exactly the given value, and a request lacking the field does not match.
        return GameServer.Requests.Any(r => r.Key == endpoint && (field == null || r.Value.TryGetValue(field, out string v) && v == value));
    }

    /// <summary>First run as far as the privacy policy; then a second start with the prologue finished.</summary>
    void ToTop()
    {
        StartGame();
        RunUntilScene("PrivacyPolicy");
        // The first run has registered by the privacy policy; setting nbpt_prologue before Restart
        // makes the second start skip the prologue and stop at Top.
        PlayerPrefs.SetInt("nbpt_prologue", 1);
        Restart();
        RunUntilScene("Top");
    }

    [Xunit.Fact]
    public void FirstRunRegistersLoadsShowsThePrivacyPolicyThenThePrologue()
    {
        StartGame();
        // LanguageSelect is passed through on a first run before loading finishes.
        RunUntil(() => Scene == "LanguageSelect", "no language select");
        RunUntil(() => Show().Contains("Canvas/Loading/Percent: \"100%\""), "the gauge never reached 100%");
        RunUntilScene("PrivacyPolicy");
        // The token from the register answer is saved in PlayerPrefs.
        Assert.Equal("token-100001-new-player", PlayerPrefs.GetString("nbpt_user_token"));
        Assert.Equal(1, PlayerPrefs.GetInt("nbpt_first_startup"));
        // Registration, store items and user status are all posted before the policy screen
        // appears.
        Assert.True(Posted("user/register") && Posted("storeitem/get") && Posted("user/status"));
        Assert.Contains("本規約に同意", Show());

        // agreeing goes to Top, which sends a new player into the prologue
        Click("AgreeButton");
        RunUntilScene("Main");
        // Agreeing starts pr_1_01, the prologue's scenario, and isPrologue is set.
        Assert.True(Posted("user/scenario/start", "scenarioID", "pr_1_01"));
        Assert.True(NBPTMainSystem.isPrologue);
    }

    [Xunit.Fact]
    public void AFinishedPrologueIsRememberedAndTheSecondStartGoesStraightToTop()
    {
        StartGame();
        RunUntilScene("PrivacyPolicy");
        Click("AgreeButton");
        // the prologue's last scenario: its end goes through Stopover on to "Story"
        PlayScenario();
        RunUntilScene("SelectCharacter");
        // The finish request names the same pr_1_01 scenario that Agree started.
        Assert.True(Posted("user/scenario/finish", "scenarioID", "pr_1_01"));
        Assert.Empty(UnityHost.Exceptions);                                 // the prologue's finish reads the characters

        Restart();
        UnityHost.Frame();
        // One frame after Restart the game is already in DownloadAssets, with no language select.
        Assert.Equal("DownloadAssets", Scene);
        RunUntilScene("Top");
        // Restart cleared the recorded requests, so neither post here means the second start did
        // not register again or start the prologue.
        Assert.False(Posted("user/register") || Posted("user/scenario/start"));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Xunit.Fact]
    public void AFailedRequestShowsTheRetryDialogAndOkRetries()
    {
        // NBPT_SERVER is pointed at an address where the request fails, and the old value is
        // restored in finally, so the retry and later tests reach GameServer again.
        string server = Environment.GetEnvironmentVariable("NBPT_SERVER");
        Environment.SetEnvironmentVariable("NBPT_SERVER", "http://127.0.0.1:9/");
        try
        {
            StartGame();
            RunUntil(() => Show().Contains("ゲームの進行には通信が必要です"), "no retry dialog");
        }
        finally { Environment.SetEnvironmentVariable("NBPT_SERVER", server); }
        // OK is clicked after the variable is restored, so the retry reaches GameServer and the
        // start goes on to the privacy policy.
        Click("OkButton");
        RunUntilScene("PrivacyPolicy");
        Assert.True(Posted("user/register"));

        // a server error answers the same dialog; OK asks again
        Restart();
        // A 500 with an errors body gives the same dialog; GameServer.Reset drops that answer
        // before OK so the retried user/status succeeds.
        GameServer.Answer("user/status", "{\"errors\":\"server error\"}", 500);
        RunUntil(() => Show().Contains("ゲームの進行には通信が必要です"), "no dialog for a server error");
        GameServer.Reset();
        Click("OkButton");
        RunUntil(() => Posted("user/status"), "no retry");

        // so does an error whose body is not JSON
        Restart();
        // A 502 whose body is HTML, not JSON, must still end in the dialog.
        GameServer.Answer("user/status", "<html>Bad Gateway</html>", 502);
        RunUntil(() => Show().Contains("ゲームの進行には通信が必要です"), "no dialog for an error page");
    }

    [Xunit.Fact]
    public void ChangeSceneAsyncFetchesWhatTheScreenNeedsAndGoesBack()
    {
        StartGame();
        RunUntilScene("PrivacyPolicy");
        // SetReturnScene is called while on PrivacyPolicy, which is what returnSceneName holds
        // once Agree has moved to Main.
        Assert.Equal(string.Empty, Command("call ChangeSceneAsync.SetReturnScene"));
        Click("AgreeButton");
        RunUntilScene("Main");
        Assert.True(Posted("user/scenario/start"));
        Assert.Equal(new[] { "PrivacyPolicy" }, ChangeSceneAsync.returnSceneName);
        RunUntil(() => !ChangeSceneAsync.isProcessing, "the move never ended");
        // LoadReturnSceneAsync is called only once the move to Main has ended.
        Assert.Equal(string.Empty, Command("call ChangeSceneAsync.LoadReturnSceneAsync"));

        RunUntilScene("PrivacyPolicy");
        // Going back took the entry off returnSceneName, and one loaded scene shows Main was
        // replaced, not kept alongside.
        Assert.Empty(ChangeSceneAsync.returnSceneName);
        Assert.Equal(1, SceneManager.sceneCount);

        // a failed fetch (YESNO) answered "no" stays on the screen and frees the next move
        GameServer.Answer("user/storystatus/get", "{\"errors\":\"server error\"}", 500);
        Command("call ChangeSceneAsync.LoadSceneAsync Main");
        RunUntil(() => Show().Contains("再接続しますか"), "no reconnect dialog");
        Click("NoButton");
        UnityHost.Frames(10);
        Assert.Equal("PrivacyPolicy", Scene);
        // NO leaves the player on PrivacyPolicy with isProcessing false, so a later move is not
        // blocked.
        Assert.False(ChangeSceneAsync.isProcessing);
    }

    [Xunit.Fact]
    public void TopTransfersDataWithIdAndPassword()
    {
        ToTop();
        // Language type 2 is set before the transfer so the test can check afterwards that the
        // transfer keeps it in PlayerPrefs.
        Config.SetLanguageType(2);
        Click("TransferButton");
        Assert.Contains("Canvas/DataTransferCanvas/Notes: \"Notes\"", Show());
        Command("type InputID NBPT200002");
        Command("type InputPassword secret");
        Click("DecideButton");
        RunUntil(() => Show().Contains("データの引き継ぎが正常に完了しました"), "no transfer done dialog");
        Assert.True(Posted("transfer/do", "transferCode", "NBPT200002") && Posted("transfer/do", "password", "secret"));
        // The transfer replaces the saved token, stores the code used and sets nbpt_first_startup.
        Assert.Equal("token-100001-transferred", PlayerPrefs.GetString("nbpt_user_token"));
        Assert.Equal("NBPT200002", PlayerPrefs.GetString("nbpt_transfer_code"));
        Assert.Equal(1, PlayerPrefs.GetInt("nbpt_first_startup"));
        Assert.Equal(2, PlayerPrefs.GetInt("nbpt_language_type"));
    }

    [Xunit.Fact]
    public void TransferErrorsShowTheirDialogs()
    {
        ToTop();
        Click("TransferButton");
        Command("type InputID NBPT200002");
        GameServer.Answer("transfer/do", "{\"errors\":\"transfer error\"}", 400);
        Click("DecideButton");
        // A 400 with no hour field reads as a wrong ID or password.
        RunUntil(() => Show().Contains("IDまたはパスワードが間違っています"), "no wrong ID dialog");
        Click("OkButton");
        // the account was taken over lately: the server names the hours to wait
        GameServer.Answer("transfer/do", "{\"errors\":\"transfer error\",\"hour\":24}", 400);
        Click("DecideButton");
        // The hour value from the body, 24, appears in the message.
        RunUntil(() => Show().Contains("前回の引き継ぎから24時間経過後"), "no hour limit dialog");
        Click("OkButton");
        // this device's own code is refused before asking the server
        Click("TransferButton");
        Command("type InputID NBPT100001");
        // NBPT100001 pairs NBPT with this player's ID 100001; counting transfer/do before and
        // after shows it was refused with no request.
        int asked = GameServer.Requests.Count(r => r.Key == "transfer/do");
        Click("DecideButton");
        RunUntil(() => Show().Contains("別の端末でご使用ください"), "no own code dialog");
        Assert.Equal(asked, GameServer.Requests.Count(r => r.Key == "transfer/do"));
        // The token is still the registered one, so none of the failed attempts changed the
        // account.
        Assert.Equal("token-100001-new-player", PlayerPrefs.GetString("nbpt_user_token"));
    }

    [Xunit.Fact]
    public void StopoverRedirectsAsTheGameDecides()
    {
        ToTop();
        // Top -> MyPage: the time check (the device clock a day off: a dialog, no recovery), then the unread digest plays first
        GameServer.Answer("time/get", "{\"time\":{\"date\":\"" + DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss") + "\",\"timezone_type\":3,\"timezone\":\"UTC\"}}");
        Click("TapToStart");
        RunUntil(() => Show().Contains("端末の時刻設定に問題があります"), "no clock dialog");
        Assert.False(ApplicationManager.isCheckOK);
        // Resetting the answers before OK gives the next clock check the normal time.
        GameServer.Reset();
        Click("OkButton");
        RunUntilScene("Main");
        Assert.True(Posted("character/get") && Posted("user/sidestory/start", "sideStoryID", "main_digest_01"));
        Assert.Equal("MyPage", ADVManager.returnScene);

        // the digest's end leads to the name change
        PlayScenario();
        RunUntilScene("ChangeName");
        // isCheckOK is true again once the check passes on this later visit.
        Assert.True(ApplicationManager.isCheckOK);
        Assert.True(Posted("user/sidestory/finish", "sideStoryID", "main_digest_01"));

        // digest read, common route unread: its next scenario starts in Story
        GameServer.Answer("user/sidestory/get", "{\"sideStories\":[{\"sideStoryID\":\"main_digest_01\",\"characterIDs\":[],\"read\":true}]}");
        Stopover.nextScene = "MyPage";
        // Setting nextScene and loading Stopover directly runs its choice of screen without a
        // button.
        SceneManager.LoadScene("Stopover");
        RunUntilScene("Story");
        Assert.True(Posted("user/scenario/start", "scenarioID", "mc_1_01"));

        // everything read: the day's login bonus, with MyPage as the way back
        GameServer.Answer("user/storystatus/get", "{\"scenarioData\":[{\"storyID\":\"main_story_common\",\"stages\":[]}]}");
        Stopover.nextScene = "MyPage";
        SceneManager.LoadScene("Stopover");
        RunUntilScene("LoginBonus");
        Assert.True(Posted("user/loginbonus/add") && Posted("user/present/use"));
        // MyPage is last on the return list, so leaving the bonus screen goes back there.
        Assert.Equal("MyPage", ChangeSceneAsync.returnSceneName.Last());
    }

    [Xunit.Fact]
    public void APurchaseLeftPendingIsGrantedAndConfirmedAtTheNextStart()
    {
        ToTop();
        // a paid purchase that the app did not get to grant before it closed
        Crashed store = new Crashed();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()).AddProduct("diamond3", ProductType.Consumable);
        UnityPurchasing.Initialize(store, builder);
        UnityHost.Frame();
        FakeStore.ApproveNextPurchase();
        store.controller.InitiatePurchase("diamond3");
        UnityHost.Frame();

        // On the next start the game's own purchaser receives the pending diamond3, posts
        // storeitem/log/add and confirms it.
        Restart();
        RunUntilScene("Top");
        Assert.True(Posted("storeitem/log/add", "storeItemID", "diamond3"));
        Assert.Empty(NBPTMainSystem.purchaser.GetPendingProducts());
        // confirmed: the store hands it on no more
        Restart();
        RunUntilScene("Top");
        // Restart cleared the requests, so no post here means the confirmed purchase was not
        // handed on again.
        Assert.False(Posted("storeitem/log/add"));
    }

    /// <summary>
    /// Records the controller so the test can start a purchase by hand, and returns Pending for
    /// every purchase, which leaves it unconfirmed in the store.
    /// </summary>
    class Crashed : IStoreListener
    {
        public IStoreController controller;
        public void OnInitialized(IStoreController c, IExtensionProvider e) { controller = c; }
        public void OnInitializeFailed(InitializationFailureReason error) { }
        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) { }
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) { return PurchaseProcessingResult.Pending; }
    }
}
