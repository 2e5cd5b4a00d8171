/*
 * Drives the running game from a saved, registered player to a chosen screen, then checks the
 * gacha, point trade, gem purchase, menu, help and FAQ screens through clicks, the text Show
 * returns and the requests GameServer records. ShopGame.Open writes PlayerPrefs and two server
 * answers before StartGame, so the start goes from Top straight to MyPage. Go then waits for the
 * previous scene change before asking the scene's ChangeSceneAsync for the next one. Count and
 * Posted read GameServer.Requests as endpoint keys paired with posted fields.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

/// <summary>A player past the prologue and the digest: the game started, Top tapped, Stopover's fetches done, MyPage shown
/// (the day's login bonus claimed), then a screen opened by MyPage's ChangeSceneAsync as its buttons do.</summary>
public abstract class ShopGame : GameTest
{
    /// <summary>
    /// Everything here must happen before StartGame: the startup, privacy and prologue flags, the
    /// token and the user ID are saved first, so the start treats the player as registered and past
    /// the prologue.
    /// </summary>
    protected void Open(string scene)
    {
        foreach (string key in new[] { "nbpt_first_startup", "nbpt_first_privacy_policy", "nbpt_prologue" }) PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.SetString("nbpt_user_token", "token-100001-new-player");
        PlayerPrefs.SetInt("nbpt_user_id", 100001);
        // Saving the login bonus time first is how the day's bonus counts as already claimed on
        // the way to MyPage.
        NBPTMainSystem.SaveLoginBonusTime();
        PlayerPrefs.Save();
        // Both answers are the API folder's own files with every "read": false turned true, so
        // nothing shows as unread between Top and MyPage.
        foreach (string api in new[] { "user/sidestory/get", "user/storystatus/get" })
            GameServer.Answer(api, System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.ApiFolder, api + ".json")).Replace("\"read\": false", "\"read\": true"));
        StartGame();
        RunUntilScene("Top");
        Click("TapToStart");
        RunUntilScene("MyPage");
        Go(scene);
    }

    /// <summary>The screen's ChangeSceneAsync loading a scene.</summary>
    protected static void Go(string scene)
    {
        // Go is also used from a screen that was itself just reached, so it waits until no scene
        // change is processing and the EventSystem object is active again before asking for
        // another move.
        RunUntil(() => !ChangeSceneAsync.isProcessing && NBPTMainSystem.eventSystemObj.activeSelf, "the last scene change never ended");
        // The request goes through the ChangeSceneAsync found in the current scene, the same path
        // a MyPage button takes, rather than loading the scene directly.
        Object.FindObjectOfType<ChangeSceneAsync>().LoadSceneAsync(scene);
        RunUntilScene(scene);
        // Ten frames give the new screen time to build its content before a test reads Show.
        UnityHost.Frames(10);
    }

    /// <summary>
    /// Counts every recorded request to the endpoint, including those made while Open reached
    /// MyPage.
    /// </summary>
    protected static int Count(string endpoint) { return GameServer.Requests.Count(r => r.Key == endpoint); }
    /// <summary>
    /// Reads the field from the latest request to the endpoint; Last throws if the endpoint was
    /// never called and the dictionary indexer throws if the field is missing, either way failing
    /// the test.
    /// </summary>
    protected static string Posted(string endpoint, string field) { return GameServer.Requests.Last(r => r.Key == endpoint).Value[field]; }
}

// Gacha, trade, the gem shop, the menu, help and FAQ, reached as MyPage's buttons reach them.
public class ShopTests : ShopGame
{
    [Xunit.Fact]
    public void GachaShowsItsContentsDrawsAndPlaysTheWonSideStory()
    {
        Open("Gacha");
        Assert.Contains("Score/All: \"3\"", Show());
        Assert.Contains("OneDrawButton/Text: \"30個\"", Show());
        Click("ItemListButton");
        RunUntil(() => Show().Contains("雨上がりのスチル"), "no gacha contents");
        // Opening the item list posts gacha/detail with the gacha's ID.
        Assert.Equal("gacha_01", Posted("user/gacha/detail", "gachaID"));
        Click("ItemListPOPUP/CloseButton");
        Click("OneDrawButton");
        RunUntil(() => Show().Contains("DrawItemListPOPUP/Scroll/Content/Enable(Clone)/Title: \"雨の日の約束\""), "no draw result");
        // The one-draw button posts all as "false".
        Assert.Equal("false", Posted("user/gacha/play", "all"));
        // The won item is posted to present/use.
        Assert.Equal("3001", Posted("user/present/use", "presentID"));
        // After the single 30-gem draw the player holds 20 gems.
        Assert.Equal(20, NBPTMainSystem.userStatus.coin);

        // the won side story plays in Main, which comes back to the gacha
        Click("DrawItemListPOPUP/Scroll/Content/Enable(Clone)");
        RunUntilScene("Main");
        Assert.Equal("side_gacha_01", Posted("user/sidestory/start", "sideStoryID"));
        Assert.True(NBPTMainSystem.isSideStoryPlay);
        // returnScene records where Main goes after the scenario, so the end of PlayScenario lands
        // back on Gacha.
        Assert.Equal("Gacha", ADVManager.returnScene);
        PlayScenario();
        RunUntilScene("Gacha");

        // too few gems for all the rest (3 x 30 > 20): the buy-gems popup instead of a draw
        UnityHost.Frames(10);
        Click("AllDrawButton");
        UnityHost.Frames(2);
        // The gem shop opens on the canvas, and PurchaseManager records Gacha as the type, which
        // names where the purchase was started.
        Assert.NotNull(GameObject.Find("Canvas/PurchaseGems"));
        Assert.Equal(PurchaseManager.Type.Gacha, PurchaseManager.type);
        // Still one gacha/play request: the refused all-draw posted nothing.
        Assert.Equal(1, Count("user/gacha/play"));
    }

    [Xunit.Fact]
    public void TradeUnlocksASideStoryAndRefusesTooFewPoints()
    {
        Open("Trade");
        // too few points: the trade button is off and nothing is bought
        NBPTMainSystem.userStatus.point = 50;
        Click("Tab2");
        UnityHost.Frames(2);
        Assert.Contains("NeedPoint: \"100個\"", Show());
        Assert.Contains("CurrentPoint: \"50個\"", Show());
        Click("TradeButton");
        UnityHost.Frames(2);
        // No shopitem/buy request at all shows the refusal happened on the client.
        Assert.Equal(0, Count("shopitem/buy"));

        // Raising the points before Tab1 is clicked makes that tab redraw with 100 points.
        NBPTMainSystem.userStatus.point = 100;
        Click("Tab1");
        UnityHost.Frames(2);
        Click("TradeButton");
        RunUntil(() => GameObject.Find("Canvas/TradePOPUP") != null, "no trade");
        Assert.Equal("shop_01", Posted("shopitem/buy", "shopItemID"));
        // A trade pays with points, so purchaseType is "point" rather than a gem purchase.
        Assert.Equal("point", Posted("shopitem/buy", "purchaseType"));
        Assert.Contains("TradePOPUP/Item/Title: \"蒼真のサイドストーリー\"", Show());
        Click("TradePOPUP/Item");
        RunUntilScene("Main");
        Assert.Equal("side_trade_01", Posted("user/sidestory/start", "sideStoryID"));
        // The traded side story returns to ScenarioAlbum, not Trade, unlike the gacha's won story,
        // which returns to Gacha.
        Assert.Equal("ScenarioAlbum", ADVManager.returnScene);
    }

    [Xunit.Fact]
    public void GemsAreBoughtBehindTheParentalGateAndGrantedOnlyWhenPaid()
    {
        // The store's approval state and PurchaseManager's two static flags outlive a test, so
        // they are reset before the flags are polled below.
        FakeStore.Reset();
        PurchaseManager.isPurchaseFailed = PurchaseManager.isProcessPurchase = false;
        Open("Menu");
        Click("ShopButton");
        UnityHost.Frames(2);
        Assert.Contains("未成年者のご利用は、必ず保護者の同意が必要です", Show());
        // NO closes the parental notice without opening the gem list.
        Click("NoButton");
        UnityHost.Frames(2);
        Assert.Null(GameObject.Find("Canvas/PurchaseGems"));
        Click("ShopButton");
        UnityHost.Frames(2);
        Click("YesButton");
        UnityHost.Frames(2);
        // Saying YES stores nbpt_shop_alert as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("nbpt_shop_alert"));
        Assert.Contains("PurchaseGems/diamond7/Title: \"diamond7\"", Show());

        // the billing stand-in answers unpaid: a failure and no gems
        Click("PurchaseGems/diamond1");
        RunUntil(() => PurchaseManager.isPurchaseFailed, "the purchase never failed");
        // The failed purchase posted no storeitem/log/add, so no gems were granted.
        Assert.Equal(0, Count("storeitem/log/add"));

        // paid: granted by the server, then the pending purchase is confirmed
        FakeStore.ApproveNextPurchase();
        Click("PurchaseGems/diamond2");
        RunUntil(() => PurchaseManager.isProcessPurchase, "the purchase was never granted");
        Assert.Equal("diamond2", Posted("storeitem/log/add", "storeItemID"));
        // The receipt posted to the server carries the store's transaction ID.
        Assert.Contains("fake-transaction-1", Posted("storeitem/log/add", "receipt"));
        // Checked only once isProcessPurchase is set, so nothing may still be pending after the
        // grant.
        Assert.Empty(NBPTMainSystem.purchaser.GetPendingProducts());
    }

    [Xunit.Fact]
    public void MenuContactsSupportAndClearsTheCache()
    {
        Open("Menu");
        Click("InquireButton");
        // OpenedUrls collects each URL the game opened; the latest is the inquiry mail.
        string mail = Application.OpenedUrls.Last();
        Assert.StartsWith("mailto:support@app-support.example?subject=", mail);
        // The mailto body is percent-encoded, so it is decoded before looking for the user ID that
        // Open saved and the device model.
        Assert.Contains("UserID   : 100001", System.Uri.UnescapeDataString(mail));
        Assert.Contains("Device   : " + SystemInfo.deviceModel, System.Uri.UnescapeDataString(mail));

        // A Cache folder and a language timestamp are created first, so their removal shows the
        // clear-cache path ran.
        System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Cache");
        PlayerPrefs.SetString("nbpt_timestamp_ja", "1");
        Click("ClearCacheButton");
        UnityHost.Frames(2);
        Click("YesButton");
        // After the clear, the game loads DownloadAssets and then goes on to Top.
        RunUntilScene("DownloadAssets");
        Assert.False(System.IO.Directory.Exists(Application.persistentDataPath + "/Cache"));
        Assert.False(PlayerPrefs.HasKey("nbpt_timestamp_ja"));
        RunUntilScene("Top");
    }

    [Xunit.Fact]
    public void HelpAndFaqShowTheirPagesAndPopups()
    {
        Open("Menu");
        Click("HelpButton");
        RunUntilScene("Help");
        UnityHost.Frames(5);
        // The title is read from SystemTextManager for the current language, so the expected text
        // follows the language setting.
        string title = SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.gem);
        Assert.Contains("Canvas/Help/Content/gem/Title: \"" + title + "\"", Show());
        Click("Canvas/Help/Content/gem");
        UnityHost.Frames(3);
        // The popup's title has its tabs removed, and Show prints newlines as \n, so the expected
        // title and body are rewritten the same way.
        Assert.Contains("HelpPOPUP/Title: \"" + title.Replace("\t", "") + "\"", Show());
        Assert.Contains("HelpPOPUP/Scroll/Content/Text: \"" + SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.gem).Replace("\t", "").Replace("\n", "\\n") + "\"", Show());
        // The inquire entry opens a popup whose MailButton opens a mailto URL.
        Click("Canvas/Help/Content/inquire");
        Click("MailButton");
        Assert.StartsWith("mailto:", Application.OpenedUrls.Last());

        // Help was reached through its own scene change, which Go waits to end before loading FAQ.
        Go("FAQ");
        title = SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutGacha);
        Assert.Contains("Canvas/FAQ/Content/aboutGacha/Title: \"" + title + "\"", Show());
        Click("Canvas/FAQ/Content/aboutGacha");
        UnityHost.Frames(3);
        Assert.Contains("FAQPOPUP/Title: \"" + title.Replace("\t", "") + "\"", Show());
    }
}
