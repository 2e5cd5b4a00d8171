/*
 * Runs the studio's content tools end to end on the GameTest harness. Each test opens a tool scene
 * through Command, fills fields, picks dropdown items and taps buttons, then checks the listed
 * rows, the JSON the tools write under Store, and the scene the game lands in. Tap always waits
 * for the scene it names, so each assertion reads the scene it expects. Preview tests check the
 * ADVManager.BoolDic flag and the generated scenario text, play it in Main and check the tool
 * comes back with its inputs. Dispose clears Store after the base teardown.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace NBPT.Tests;

using Assert = Xunit.Assert;

// The studio's content tools against the tools' server replacement (GameServer's store in <dataFolder>-tools):
// each tool saves an entry, lists it, loads it back and deletes it; the story tools' previews play in Main and come back.
public class ToolTests : GameTest
{
    /// <summary>
    /// Derived from dataFolder on every read, so a dataFolder of "X" gives "X-tools". Tests seed
    /// files here before a tool opens (an image, a resource) and read the tools' saved JSON from
    /// here afterwards.
    /// </summary>
    string Store { get { return dataFolder + "-tools"; } }

    /// <summary>The game started, then the tool's entry scene opened (the studio opens its tools directly).
    /// On a later start the player is registered and the prologue still pending: Loading starts it in Main.</summary>
    void Open(string scene, bool laterStart = false)
    {
        StartGame();
        if (laterStart) { RunUntilScene("PrivacyPolicy"); Restart(); RunUntilScene("Main"); }
        // One frame runs after start-up before the scene command is sent.
        UnityHost.Frame();
        Command("scene " + scene);
    }

    /// <summary>
    /// The command's reply must be empty, so a typing command that reports anything fails the test
    /// at that step instead of at a later assertion.
    /// </summary>
    static void Type(string field, string text) { Assert.Equal(string.Empty, Command("type " + field + " " + text)); }
    /// <summary>
    /// Opens the dropdown, then clicks the item. The item names follow the "Item N: label" form
    /// Unity's Dropdown gives its generated items.
    /// </summary>
    static void Pick(string dropdown, string item) { Click(dropdown); Click(item); }
    /// <summary>
    /// Waits for the named scene (60 is the limit passed to RunUntilScene), then two more frames
    /// before the caller reads the new scene's objects.
    /// </summary>
    static void Tap(string button, string scene) { Click(button); RunUntilScene(scene, 60); UnityHost.Frames(2); }
    /// <summary>
    /// GameObject.Find returns null for a missing path, so a wrong path fails with a
    /// NullReferenceException here.
    /// </summary>
    static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }
    static string Input(string path) { return GameObject.Find(path).GetComponent<InputField>().text; }

    [Xunit.Fact]
    public void StoryToolSavesAScenarioWithChoicesListsLoadsAndDeletesIt()
    {
        Open("StoryList");
        Tap("NewButton", "StoryManager");
        Type("inputfield_title", "朝の約束");
        Type("inputfield_stage", "2");
        Type("inputfield_storyNo", "3");
        Type("inputfield_honbun01", "おはよう。");
        Pick("dropdown_honbun01Select", "Item 1: 選択肢あり");
        Type("inputfield_honbun01Select01", "一緒に行こう。");
        Type("inputfield_honbun01Select01_SelectText", "行く");
        Type("inputfield_honbun01Select01_Trust", "5");
        Tap("SaveButton", "StoryList");
        Assert.Equal("朝の約束", Text("storyListObject_0/text_title"));
        // The management id joins the entry id 1 with the typed stage 2 and story number 3 as
        // "1_2_3".
        Assert.Equal("1_2_3", Text("storyListObject_0/text_managementID"));
        // The trust value must be stored as the JSON number 5, not as a quoted string.
        Assert.Contains("\"honbun01Select01_Trust\":5", File.ReadAllText(Path.Combine(Store, "ScenarioDataRegistration", "ScenarioDataRegistration_1.json")));

        Tap("storyListObject_0/button_hensyu", "StoryManager");
        Assert.Equal("1", Text("Tool/text_id"));
        Type("inputfield_title", "朝の約束・改");
        Tap("SaveButton", "StoryList"); // an entry loaded for editing keeps its id
        // Saving the edited entry left a single row, so no entry numbered 2 was created.
        Assert.Null(GameObject.Find("storyListObject_1"));
        Tap("NewButton", "StoryManager");
        // A new form's file dropdown lists the stored scenario files, and picking one fills the
        // form from it.
        Pick("dropdown", "Item 1: ScenarioDataRegistration_1.json"); // the scenario file list loads it back
        Assert.Equal("朝の約束・改", Input("Tool/inputfield_title"));
        Assert.Equal("行く", Input("Honbun01Select/inputfield_honbun01Select01_SelectText"));

        Tap("ReturnButton", "StoryList");
        // Delete needs no scene change; two frames let the list refresh before the row and the
        // stored file are checked.
        Click("storyListObject_0/button_delete");
        UnityHost.Frames(2);
        Assert.Null(GameObject.Find("storyListObject_0"));
        Assert.Empty(Directory.GetFiles(Path.Combine(Store, "ScenarioDataRegistration")));
    }

    [Xunit.Fact]
    public void StoryPreviewPlaysInMainAndTheToolComesBackWithItsInputs()
    {
        Open("StoryManager", laterStart: true);
        Type("inputfield_honbun01", "おはよう。");
        Pick("dropdown_honbun01Select", "Item 1: 選択肢あり");
        Type("inputfield_honbun01Select01", "一緒に行こう。");
        Type("inputfield_honbun01Select01_SelectText", "行く");
        Tap("PreviewButton", "Main");
        Assert.True(ADVManager.BoolDic["StoryManager"]);
        Assert.Equal("Tmp_Scenario", ADVManager.scenario);
        // The typed choice becomes a label, a seladd pointing at *select01_01, a select, the
        // choice's text, and a jump on to *honbun02.
        Assert.StartsWith("*honbun01|\nおはよう。\n[seladd text=\"行く\" target=*select01_01]\n[select]\n*select01_01|\n\n一緒に行こう。\n[next target=*honbun02]", CreateStoryManager.scenarioText);

        Assert.Contains("おはよう。", PlayScenario());
        Assert.Equal("StoryManager", Scene); // the scenario's end while BoolDic["StoryManager"] holds
        UnityHost.Frames(2);
        Assert.Equal("一緒に行こう。", Input("Honbun01Select/inputfield_honbun01Select01"));
        Assert.Equal("選択肢あり", Text("dropdown_honbun01Select/Label"));
        Assert.False(ADVManager.BoolDic["StoryManager"]);
        Assert.Empty(UnityHost.Exceptions); // the restored form's fields have started (InputFieldCustom's Scrollbar)
    }

    [Xunit.Fact]
    public void APreviewedEffectWithItsTimeInQuotesPlaysOn()
    {
        Open("StoryManager", laterStart: true);
        Type("inputfield_honbun01", "[ef file=\"white\" time=\"500\" wait=\"false\"]\nおはよう。\n\n[蒼真 制服 正面 笑顔 出]\n「ん？」\n\n[蒼真 ガクガク time=\"500\"]\n[ef file=color,0x000000,width,960,height,540]\nおやすみ。"); // the form GetNameEqual's comment shows
        Tap("PreviewButton", "Main");
        // Each line is reached by polling what the screen shows, not by counting frames, because
        // effects take time to finish.
        RunUntil(() => Show().Contains("おはよう。"), "the line after the effect");
        Image effect = GameObject.Find("Canvas/BG/efimage").GetComponent<Image>();
        Assert.Equal("white", effect.sprite?.name);                            // the effect's image is loaded by its name
        Command("click TapButton");
        RunUntil(() => Show().Contains("「ん？」"), "the character's line");
        Command("click TapButton");
        RunUntil(() => Show().Contains("おやすみ。"), "the line after the shake and the colour");
        // 40 frames give the colour effect time to reach full opacity before its colour is
        // compared.
        UnityHost.Frames(40);
        Assert.Equal(new Color(0, 0, 0, 1), effect.color);                      // a colour effect fades in in its colour
        Assert.Contains("おやすみ。", PlayScenario());
        Assert.Empty(UnityHost.Exceptions);                                     // the character's shake read its time in quotes too
    }

    [Xunit.Fact]
    public void ACharacterWhoseImageIsNoPrefabShowsWhenSkippedTo()
    {
        // The shipped resources are copied file by file so that the appended outfit line changes
        // only this test's copy.
        string root = dataFolder + "-resources";                               // the shipped data and an outfit drawn as a plain image
        foreach (string f in Directory.GetFiles(Resources.Root, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(root, Path.GetRelativePath(Resources.Root, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        // Fields are tab-separated; the outfit names a plain png file rather than a prefab.
        File.AppendAllText(Path.Combine(root, "chara", "chara_info.txt"), "dress\t体操着\t正面\tfile=\"souma_taisou.png\"\n");
        string shipped = Resources.Root;
        // Swapped only inside the try, so the finally block always restores the shipped root and
        // deletes the copy.
        Resources.Root = root;
        try
        {
            Open("StoryManager", laterStart: true);
            Type("inputfield_honbun01", "一行目。\n\n二行目。\n\n[蒼真 体操着 正面 笑顔 出]\n\n【蒼真】\n「はい。」\n\n三行目。\n");
            Tap("PreviewButton", "Main");
            PlayScenario();                                                     // read once, so that skip goes through it
            // After the first playback ends, the game returns to the tool, and the same preview is
            // started again for the skip.
            RunUntilScene("StoryManager");
            Tap("PreviewButton", "Main");
            RunUntil(() => Show().Contains("一行目"), "the first line");
            Click("Canvas/Menu/SkipButton");
            RunUntil(() => Show().Contains("三行目"), "skipped to the last line");
            // The character's base layer shows the sprite named after the png, so the outfit was
            // drawn even though the line it appears on was skipped over.
            Assert.Equal("souma_taisou", GameObject.Find("Canvas/CharaLayer/chara0/base").GetComponent<Image>().sprite.name);
        }
        finally { Resources.Root = shipped; Directory.Delete(root, true); }
    }

    [Xunit.Fact]
    public void EventToolsKeepEventsTheirRoutesAndRouteScenarios()
    {
        // The event tools nest: events, then their routes, then each route's scenarios. Each level
        // is reached from a button on the row above it.
        Open("EventList", laterStart: true);
        Tap("NewButton", "EventManager");
        Type("inputfield_Managementid", "ev_summer");
        Type("inputfield_eventName", "夏祭り");
        Tap("SaveButton", "EventList");
        Assert.Equal("夏祭り", Text("eventListObject_0/text_name"));
        Tap("eventListObject_0/button_hensyu", "EventManager");
        Assert.Equal("ev_summer", Input("Tool/inputfield_Managementid"));
        Type("inputfield_eventName", "夏祭り2");
        Tap("SaveButton", "EventList");
        // Editing the loaded event keeps it as row 0 and shows the new name.
        Assert.Equal("夏祭り2", Text("eventListObject_0/text_name"));

        Tap("eventListObject_0/button_route", "EventRoute_List");
        Tap("NewButton", "EventRoute_Manager");
        Type("inputfield_Managementid", "route_a");
        Type("inputfield_titleName", "花火ルート");
        Tap("SaveButton", "EventRoute_List");
        Assert.Equal("route_a", Text("eventroot_ListObject_0/text_managementID"));
        Assert.Equal("花火ルート", Text("eventroot_ListObject_0/text_name")); // the route's inputs are saved, not only its ids
        // The route's file is stored under a folder named after its event's file, one level below
        // the event registrations.
        Assert.True(File.Exists(Path.Combine(Store, "EventRoute_Registration", "EventRegistration_1.json", "EventRoute_Registration_1.json")));

        Tap("eventroot_ListObject_0/button_scenario", "EventRoute_Scenario_List");
        Tap("NewButton", "EventRoute_Scenario_Manager");
        Type("inputfield_title", "花火");
        Type("inputfield_stage", "1");
        Type("inputfield_storyNo", "4");
        Type("inputfield_honbun01", "きれいだね。");
        Tap("SaveButton", "EventRoute_Scenario_List");
        Assert.Equal("花火", Text("storyListObject_0/text_title"));
        Tap("storyListObject_0/button_hensyu", "EventRoute_Scenario_Manager");
        // Stage 1 and story number 4 give "1_1_4" after the entry id 1.
        Assert.Equal("1_1_4", Text("Tool/text_Managementid"));
        Pick("dropdown", "Item 1: EventRoute_Scenario_Registration_1.json"); // read back through GetScenarioData
        // The body read back ends with a newline that was not typed.
        Assert.Equal("きれいだね。\n", Input("Tool/inputfield_honbun01"));
        Tap("PreviewButton", "Main");
        // The flag key is spelt EventRoot_Scenario_Manager, while the scene is
        // EventRoute_Scenario_Manager.
        Assert.True(ADVManager.BoolDic["EventRoot_Scenario_Manager"]);
        Assert.StartsWith("*honbun01|\nきれいだね。", CreateEventRoot_Scenario_Manager.scenarioText);
        Assert.Contains("きれいだね。", PlayScenario());
        Assert.Equal("EventRoute_Scenario_Manager", Scene); // the preview's end comes back to the tool
        UnityHost.Frames(2);
        Assert.Equal("きれいだね。\n", Input("Tool/inputfield_honbun01"));
        Assert.False(ADVManager.BoolDic["EventRoot_Scenario_Manager"]);

        Tap("ReturnButton", "EventRoute_Scenario_List");
        // Deletion goes from the innermost level outwards: scenario, route, event. After that no
        // JSON file is left anywhere under Store.
        Click("storyListObject_0/button_delete");
        Tap("ReturnButton", "EventRoute_List");
        Click("eventroot_ListObject_0/button_delete");
        Tap("ReturnButton", "EventList");
        Click("eventListObject_0/button_delete");
        UnityHost.Frames(2);
        Assert.Null(GameObject.Find("eventListObject_0"));
        Assert.Empty(Directory.GetFiles(Store, "*.json", SearchOption.AllDirectories));
    }

    [Xunit.Fact]
    public void ItemShopAndCommentToolsKeepTheirEntriesAndShowTheStoredImage()
    {
        // The image exists in the store before the item tool opens. Its width of 64 (against a
        // height of 32) shows that the sprite came from this file.
        Directory.CreateDirectory(Path.Combine(Store, "Image"));
        File.WriteAllBytes(Path.Combine(Store, "Image", "ring.png"), new Texture2D(64, 32).EncodeToPNG());
        Open("ItemList");
        Tap("NewButton", "ItemManager");
        Type("inputfield_itemName", "指輪");
        Type("inputfield_item_effect", "3");
        Type("inputfield_itemImageURL", "ring.png");
        Tap("SaveButton", "ItemList");
        Assert.Equal("指輪", Text("itemListObject_0/text_name"));
        Tap("itemListObject_0/button_hensyu", "ItemManager");
        Assert.Equal(64, GameObject.Find("Tool/itemImage").GetComponent<Image>().sprite.texture.width);
        Tap("ReturnButton", "ItemList");
        Click("itemListObject_0/button_delete");
        UnityHost.Frames(2);
        Assert.Null(GameObject.Find("itemListObject_0"));

        Command("scene ShopList");
        Tap("NewButton", "ShopManager");
        Type("inputfield_itemName", "ダイヤ10個");
        Type("inputfield_item_price", "120");
        // The type dropdown's fourth item is the value 4, which the shop list then shows.
        Pick("dropdown_type", "Item 4: 4");
        Tap("SaveButton", "ShopList");
        Assert.Equal("120", Text("shopListObject_0/text_price"));
        Assert.Equal("4", Text("shopListObject_0/text_type"));
        Command("scene CommentManager"); // the comment tool writes to the same shop registrations
        UnityHost.Frames(3); // its image request first (a save meanwhile is refused)
        Type("inputfield_Managementid", "comment_1");
        Tap("SaveButton", "ShopList");
        // The comment's save lands in ShopList as a second row beside the shop entry.
        Assert.Equal("comment_1", Text("shopListObject_1/text_managementID"));
        Tap("shopListObject_0/button_hensyu", "ShopManager");
        Assert.Equal("ダイヤ10個", Input("Tool/inputfield_itemName"));
        Command("scene CommentList");
        // Both rows are deleted from the comment list, row 1 first.
        Click("shopListObject_1/button_delete");
        Click("shopListObject_0/button_delete");
        UnityHost.Frames(2);
        Assert.Null(GameObject.Find("shopListObject_0"));
    }

    [Xunit.Fact]
    public void StillToolSavesNumberedRowsAndReloadsThem()
    {
        Open("StillManager");
        UnityHost.Frames(2);
        Click("AddButton");
        Click("AddButton");
        Click("AddButton");
        // Rows are read in their order under Content, which is the order they were added.
        GameObject[] rows = GameObject.Find("Content").GetComponentsInChildren<CreateStillRegistration>().Select(r => r.gameObject).ToArray();
        Assert.Equal(new[] { "スチル１", "スチル２", "スチル３" }, rows.Select(r => r.GetComponent<CreateStillRegistration>().stillNoText.text));
        rows[0].GetComponent<CreateStillRegistration>().stillFileName.text = "still_a";
        rows[2].GetComponent<CreateStillRegistration>().stillFileName.text = "still_c";
        // The row's own PushDelete button is invoked directly, removing the middle row.
        rows[1].transform.Find("PushDelete").GetComponent<Button>().onClick.Invoke();
        Click("SaveButton");
        UnityHost.Frames(5);
        // Reopening the scene reloads the saved rows.
        Command("scene StillManager");
        UnityHost.Frames(5);
        CreateStillRegistration[] loaded = GameObject.Find("Content").GetComponentsInChildren<CreateStillRegistration>();
        Assert.Equal(new[] { "still_a", "still_c" }, loaded.Select(r => r.stillFileName.text));
        // After reload the second row is numbered by its position (スチル２), not by its number when
        // it was added (３).
        Assert.Equal("スチル２", loaded[1].stillNoText.text);
    }

    [Xunit.Fact]
    public void ScriptWorkTitlePlaysALocalFileOrAServerScenarioComesBackAndStartsTheGame()
    {
        // The local scenario sits in dataFolder's ExternalResources/scenario folder, under a name
        // the game already knows.
        string dir = Path.Combine(dataFolder, "ExternalResources", "scenario"); // Application.dataPath/../ExternalResources
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "pr_1_01.txt"), "【蒼真】\n「ローカルの台本だよ。」\n"); // a scenario the game knows, rewritten
        StartGame();
        RunUntilScene("PrivacyPolicy");
        Command("scene ScriptWorkTitle"); // the studio's build opens it after Loading (Loading.cs: isDebugTopLoaded)
        // Local playback reads that file, and the playback ends back in ScriptWorkTitle.
        Click("Canvas/LocalButton");
        Click("Canvas/LocalLayer/DecideButton");
        Assert.Contains("ローカルの台本だよ。", PlayScenario());
        Assert.Equal("ScriptWorkTitle", Scene);

        UnityHost.Frames(2);
        Click("Canvas/ServerButton");
        Type("InputField", "mc_1_01");
        Pick("LanguageSelectDropdown", "Item 2: en");
        Pick("RouteSelectDropdown", "Item 1: route2");
        Click("Canvas/ServerLayer/DecideButton");
        Assert.Contains("「待ってたよ。一緒に行こう。」", PlayScenario());
        Assert.Equal("ScriptWorkTitle", Scene);
        // The last user/scenario/start request must carry the typed scenario id and the picked
        // language.
        var start = GameServer.Requests.Last(r => r.Key == "user/scenario/start").Value;
        Assert.Equal(new[] { "mc_1_01", "en" }, new[] { start["scenarioID"], start["lang"] });

        UnityHost.Frames(2);
        Click("Canvas/StartNormalMode"); // the tutorial done: on to the asset download, as a normal start
        RunUntilScene("DownloadAssets");
    }

    [Xunit.Fact]
    public void ResourcesToolDownloadsTheServersNewFilesOnceAndWebTestPostsItsScenarioId()
    {
        // The store's Resources folder stands in for the server's files. The tool writes its
        // download straight into dataFolder.
        Directory.CreateDirectory(Path.Combine(Store, "Resources"));
        File.WriteAllText(Path.Combine(Store, "Resources", "bg_01.txt"), "背景");
        Open("ResourcesUpLoad");
        RunUntil(() => File.Exists(Path.Combine(dataFolder, "bg_01.txt")), "the resource never came");
        Assert.Equal("背景", File.ReadAllText(Path.Combine(dataFolder, "bg_01.txt")));
        File.Delete(Path.Combine(dataFolder, "bg_01.txt"));
        Command("scene ResourcesUpLoad"); // nothing changed on the server: nothing is downloaded again
        // Thirty frames pass with no download, so the deleted file is not written back.
        UnityHost.Frames(30);
        Assert.False(File.Exists(Path.Combine(dataFolder, "bg_01.txt")));

        Command("scene WebTest");
        // WebTest's request is found among the recorded server requests, keyed by the script name
        // and carrying scenario_id "1".
        RunUntil(() => GameServer.Requests.Any(r => r.Key == "GetScenarioList.php" && r.Value["scenario_id"] == "1"), "WebTest never posted");
    }

    /// <summary>
    /// Runs the base teardown first, then removes the tools' store. A missing or locked folder
    /// throws an IOException (DirectoryNotFoundException is one), which is ignored so that cleanup
    /// cannot fail the test.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        try { Directory.Delete(Store, true); } catch (IOException) { }
    }
}
