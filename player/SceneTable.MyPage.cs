// The scene table's part for MyPage: the Header and Footer prefabs (Startup instantiates them once), MyPage (greeting,
// banners, present box, Twitter share), LoginBonus, FREE (gem fragments for an ad) and MyDate (the profile).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Only registers builders and runs none of them: each RegisterPrefab callback fills in a
    /// prefab object it is given, and each Scene callback fills in that scene's objects. Both kinds
    /// find children by path, add components and fill the fields the scripts read.
    /// </summary>
    static partial void MyPageScenes()
    {
        UnityHost.RegisterPrefab("Prefab/Canvas/Header_Normal", header =>
        {
            HeaderManager manager = header.AddComponent<HeaderManager>();
            // With no component types, MyPagePart only finds the child, so the sale icon is taken
            // as a plain object.
            manager.IAPSaleIcon = MyPagePart(header, "Status/SaleIcon");
            // GetComponent returns the GaugeMaskScript that MyPagePart has just added to
            // StaminaGauge.
            manager.MiniGameGauge_GaugeMaskScript = MyPagePart(header, "Status/StaminaGauge", typeof(GaugeMaskScript)).GetComponent<GaugeMaskScript>();
            manager.MiniGameGauge_GaugeMaskScript.slider = null;   // the header sets the gauge's value itself
            // The return value is dropped because these updaters only need to be attached; the
            // header keeps no field for the gem or heart text.
            MyPagePart(header, "Status/Gem", typeof(Text), typeof(NBPTGemTextUpdate));
            MyPagePart(header, "Status/Heart", typeof(Text), typeof(NBPTHeartTextUpdate));
            // The ChangeSceneAsync added here on ReturnButton is the one the wire callback later
            // looks up for the return click.
            manager.retButtons = new[] { MyPagePart(header, "ReturnButton", typeof(ChangeSceneAsync)) };
            // Nothing is added to GemButton here; its click is bound in the wire callback through
            // HeaderManager.ShowPurchaseGems, which can use the PurchaseGemsPrefab loaded next.
            MyPagePart(header, "Status/GemButton");
            manager.PurchaseGemsPrefab = Resources.Load<GameObject>("Prefab/PurchaseGems");
            // The callback gets a header object as h and looks each button up again by path
            // through h instead of capturing this builder's children. The listeners therefore
            // attach to whatever object is handed in.
            header.AddComponent<PrefabButtons>().wire = h =>
            {
                Button(h.transform.Find("ReturnButton").gameObject, h.transform.Find("ReturnButton").GetComponent<ChangeSceneAsync>().LoadReturnSceneAsync);
                Button(h.transform.Find("Status/GemButton").gameObject, h.GetComponent<HeaderManager>().ShowPurchaseGems);
            };

            HeaderPagenameManager page = header.AddComponent<HeaderPagenameManager>();
            page.statusUI = MyPagePart(header, "Status");
            page.pageNameUI = MyPagePart(header, "PageName", typeof(ScrollRect), typeof(ContentSizeFitter));
            // The ScrollRect and ContentSizeFitter read here are the ones added to PageName on the
            // line above, so those two lines must stay in this order.
            page.scrollRect = page.pageNameUI.GetComponent<ScrollRect>();
            page.contentSizeFitter = page.pageNameUI.GetComponent<ContentSizeFitter>();
            page.pageDescription = MyPagePart(header, "PageName/Description", typeof(Text)).GetComponent<Text>();
            // statusUI, pageNameUI and pagenameOnlyUI must be set before the loop below. They are
            // children of the header, so their parent is not null and the loop skips them. Any
            // public GameObject field whose current value has no parent is replaced by the child
            // PageName/<field name>.
            page.pagenameOnlyUI = MyPagePart(header, "PageNameOnly");
            // one page-name image per screen, named after its field
            foreach (FieldInfo f in typeof(HeaderPagenameManager).GetFields())
                if (f.FieldType == typeof(GameObject) && ((GameObject)f.GetValue(page)).transform.parent == null)
                    f.SetValue(page, MyPagePart(header, "PageName/" + f.Name));
        });

        UnityHost.RegisterPrefab("Prefab/Canvas/Footer_Normal", footer =>
        {
            FooterManager manager = footer.AddComponent<FooterManager>();
            // The ChangeSceneAsync sits on the footer root itself, which is where the wire
            // callback's GetComponent finds it.
            manager.changeSceneAsync = footer.AddComponent<ChangeSceneAsync>();
            manager.moviereward_ballon = MyPagePart(footer, "FreeButton/Balloon");
            manager.moviereward_ballon_nextTime = MyPagePart(footer, "FreeButton/NextTime");
            manager.moviereward_ballon_nextTimeText = MyPagePart(footer, "FreeButton/NextTime/Text", typeof(Text)).GetComponent<Text>();
            manager.eventTapPOP = MyPagePart(footer, "EventTapPOP");
            // The event popup starts hidden, and the footer manager shows it when needed.
            manager.eventTapPOP.SetActive(false);
            MyPagePart(footer, "MyPageButton");
            MyPagePart(footer, "EventButton");
            // Each name serves twice: it names the child "<name>Tab" and the scene that tab loads.
            // For example, "Gacha" makes GachaTab load the scene Gacha.
            string[] tabs = { "Story", "Gacha", "MiniGame", "Menu" };
            footer.AddComponent<PrefabButtons>().wire = f =>
            {
                ChangeSceneAsync c = f.GetComponent<ChangeSceneAsync>();
                Button(f.transform.Find("MyPageButton").gameObject, () => c.LoadSceneAsync("MyPage"));
                // A C# foreach variable is fresh on each pass, so each lambda keeps its own tab
                // name rather than all of them loading "Menu".
                foreach (string tab in tabs) Button(f.transform.Find(tab + "Tab").gameObject, () => c.LoadSceneAsync(tab));
                Button(f.transform.Find("EventButton").gameObject, f.GetComponent<FooterManager>().PushEvent);
                // The free button loads FREE and then calls SetReturnScene, the same pair the
                // MyPage data button uses for MyDate.
                Button(f.transform.Find("FreeButton").gameObject, () => { c.LoadSceneAsync("FREE"); c.SetReturnScene(); });
            };
        });

        // One builder is shared by both mail row prefabs below, so unreceived and received rows
        // get the same four fields.
        Action<GameObject> mailItem = row =>
        {
            MailItemScript item = row.AddComponent<MailItemScript>();
            item.titleText = MyPagePart(row, "Title", typeof(Text)).GetComponent<Text>();
            item.DescriptionText = MyPagePart(row, "Description", typeof(Text)).GetComponent<Text>();
            item.itemIconObject = MyPagePart(row, "ItemIcon", typeof(Image));
            item.recieveButton = MyPagePart(row, "ReceiveButton", typeof(Button)).GetComponent<Button>();
        };
        UnityHost.RegisterPrefab("Prefab/Mail/Mail_Item_S", mailItem);
        UnityHost.RegisterPrefab("Prefab/Mail/Mail_Item_S_Recieved", mailItem);

        Scene("MyPage", () =>
        {
            // This one ChangeSceneAsync is shared by both banner carousels and the MyData button.
            ChangeSceneAsync change = UnityHost.SceneObject("ChangeSceneAsync", typeof(ChangeSceneAsync)).GetComponent<ChangeSceneAsync>();

            HomeCommentScript home = UnityHost.SceneObject("Canvas/Home", typeof(HomeCommentScript)).GetComponent<HomeCommentScript>();
            home.characterImage = UnityHost.SceneObject("Canvas/Home/Character", typeof(Image)).GetComponent<Image>();
            home.commentText = UnityHost.SceneObject("Canvas/Home/Comment", typeof(Text)).GetComponent<Text>();
            Button(home.characterImage.gameObject, home.PlayVoice);
            // Next and Prev step the home character by +1 and -1 through the same CharacterChange
            // call.
            Button(UnityHost.SceneObject("Canvas/Home/Next"), () => home.CharacterChange(1));
            Button(UnityHost.SceneObject("Canvas/Home/Prev"), () => home.CharacterChange(-1));

            BannerManager banners = UnityHost.SceneObject("Canvas/Banners", typeof(BannerManager)).GetComponent<BannerManager>();
            banners.banner = UnityHost.SceneObject("Canvas/Banners/Banner", typeof(ScrollSpriteChange));
            banners.eventBanner = UnityHost.SceneObject("Canvas/Banners/EventBanner", typeof(ScrollSpriteChange));
            // the carousels' stand-in placeholders would run their own Start: the scene has these two only
            UnityEngine.Object.DestroyImmediate(banners.scrollSpriteChange_Banner.gameObject);
            UnityEngine.Object.DestroyImmediate(banners.scrollSpriteChange_EventBanner.gameObject);
            // The old references were read from these fields by the two DestroyImmediate calls
            // above, so the fields are reassigned only afterwards. They now point at the
            // ScrollSpriteChange components added to Banner and EventBanner.
            banners.scrollSpriteChange_Banner = banners.banner.GetComponent<ScrollSpriteChange>();
            banners.scrollSpriteChange_EventBanner = banners.eventBanner.GetComponent<ScrollSpriteChange>();
            foreach (ScrollSpriteChange scroll in new[] { banners.scrollSpriteChange_Banner, banners.scrollSpriteChange_EventBanner })
            {
                // Set fills a field by its name on the carousel. Here it points the carousel at
                // the Image child of its own object.
                Set(scroll, "targetImage", MyPagePart(scroll.gameObject, "Image", typeof(Image)).GetComponent<Image>());
                Set(scroll, "isBanner", true);
                // Both carousels get the scene's shared ChangeSceneAsync.
                scroll.changeSceneAsync = change;
            }

            MailManager mail = UnityHost.SceneObject("Canvas/PresentBox", typeof(MailManager)).GetComponent<MailManager>();
            mail.surprisedmark = UnityHost.SceneObject("Canvas/PresentButton/Badge");
            Button(UnityHost.SceneObject("Canvas/PresentButton"), mail.ShowMail);
            mail.mailCanvas = UnityHost.SceneObject("Canvas/PresentBox/MailCanvas", typeof(CanvasGroup));
            mail.mailScrollRect = UnityHost.SceneObject("Canvas/PresentBox/MailCanvas/List", typeof(ScrollRect)).GetComponent<ScrollRect>();
            mail.mailContent = UnityHost.SceneObject("Canvas/PresentBox/MailCanvas/List/Content", typeof(ContentSizeFitter));
            // The prefab is loaded from the same path that the mailItem builder was registered
            // under.
            mail.mail_item_S_prefab = Resources.Load<GameObject>("Prefab/Mail/Mail_Item_S");
            Set(mail, "mail_item_S_Recieved_prefab", null);
            GameObject unreceived = UnityHost.SceneObject("Canvas/PresentBox/MailCanvas/UnreceivedTab");
            // The unreceived tab passes status 1 and the history tab passes 0 to the same
            // ChangeStatus method.
            Button(unreceived, () => mail.ChangeStatus(1));
            mail.popupSurprisedmark = MyPagePart(unreceived, "Badge");
            Button(UnityHost.SceneObject("Canvas/PresentBox/MailCanvas/HistoryTab"), () => mail.ChangeStatus(0));
            mail.receiveAll = UnityHost.SceneObject("Canvas/PresentBox/MailCanvas/ReceiveAllButton", typeof(Button)).GetComponent<Button>();
            // The listener is added on the Button that the line above stores in receiveAll, so the
            // field and the click use the same component.
            mail.receiveAll.onClick.AddListener(mail.ReceiveAll);
            mail.historyText = UnityHost.SceneObject("Canvas/PresentBox/MailCanvas/HistoryText", typeof(Text)).GetComponent<Text>();
            mail.noUnreceivedText = UnityHost.SceneObject("Canvas/PresentBox/MailCanvas/NoUnreceivedText", typeof(Text)).GetComponent<Text>();
            // Closing only deactivates the mail canvas, and PresentButton's ShowMail reopens it.
            Button(UnityHost.SceneObject("Canvas/PresentBox/MailCanvas/CloseButton"), () => mail.mailCanvas.SetActive(false));

            TwitterAction share = UnityHost.SceneObject("Canvas/Share", typeof(TwitterAction)).GetComponent<TwitterAction>();
            Button(UnityHost.SceneObject("Canvas/Share/TweetButton"), share.TweetActionTweetOnly);
            Button(UnityHost.SceneObject("Canvas/Share/ScreenshotTweetButton"), share.TweetActionScreenShot);

            // "MyDate" is the name under which the profile scene is registered further down.
            Button(UnityHost.SceneObject("Canvas/MyDataButton"), () => { change.LoadSceneAsync("MyDate"); change.SetReturnScene(); });
        });

        Scene("LoginBonus", () =>
        {
            ChangeSceneAsync change = UnityHost.SceneObject("ChangeSceneAsync", typeof(ChangeSceneAsync)).GetComponent<ChangeSceneAsync>();
            // Both scripts live on one object, so the next lines can link the bonus manager to its
            // rewarded-video script with GetComponent.
            GameObject root = UnityHost.SceneObject("Canvas/LoginBonus", typeof(ShowRewardedVideoScript), typeof(LoginBonusManager));
            LoginBonusManager bonus = root.GetComponent<LoginBonusManager>();
            bonus.showRewordedVideoScript = root.GetComponent<ShowRewardedVideoScript>();
            bonus.watchPOPObj = MyPagePart(root, "WatchPOP");
            bonus.todayLoginBonusImage = MyPagePart(root, "WatchPOP/Today", typeof(Image)).GetComponent<Image>();
            bonus.loginBonusText = MyPagePart(root, "WatchPOP/Today/Text", typeof(Text)).GetComponent<Text>();
            bonus.loginBonusNumText = MyPagePart(root, "WatchPOP/Today/Num", typeof(Text)).GetComponent<Text>();
            // Six slots cover the days after today. Index i maps to child Day(i+2), so i=0 is Day2
            // and i=5 is Day7, giving seven days together with Today.
            bonus.sinceTomorrowLoginBonusImage = new Image[6];
            bonus.sinceTomorrowLoginBonusNumText = new Text[6];
            for (int i = 0; i < 6; i++)
            {
                bonus.sinceTomorrowLoginBonusImage[i] = MyPagePart(root, "WatchPOP/Day" + (i + 2), typeof(Image)).GetComponent<Image>();
                bonus.sinceTomorrowLoginBonusNumText[i] = MyPagePart(root, "WatchPOP/Day" + (i + 2) + "/Num", typeof(Text)).GetComponent<Text>();
            }
            bonus.getMore = MyPagePart(root, "WatchPOP/GetMoreButton", typeof(Button)).GetComponent<Button>();
            // Get More starts the rewarded ad through the manager's ShowAds.
            bonus.getMore.onClick.AddListener(bonus.ShowAds);
            bonus.watchedPOPObj = MyPagePart(root, "WatchedPOP");
            bonus.rewardItemImage = MyPagePart(root, "WatchedPOP/Reward", typeof(Image)).GetComponent<Image>();
            bonus.rewardText = MyPagePart(root, "WatchedPOP/Reward/Text", typeof(Text)).GetComponent<Text>();
            bonus.rewardNumText = MyPagePart(root, "WatchedPOP/Reward/Num", typeof(Text)).GetComponent<Text>();
            // WatchPOP starts visible and WatchedPOP starts hidden.
            bonus.watchedPOPObj.SetActive(false);
            // Both popups' close buttons return to the previous scene through the same
            // ChangeSceneAsync.
            Button(MyPagePart(root, "WatchPOP/CloseButton"), change.LoadReturnSceneAsync);
            Button(MyPagePart(root, "WatchedPOP/CloseButton"), change.LoadReturnSceneAsync);
        });

        Scene("FREE", () =>
        {
            // As in LoginBonus, the ad script and the fragment manager share one object and are
            // linked on the next lines.
            GameObject root = UnityHost.SceneObject("Canvas/Free", typeof(ShowRewardedVideoScript), typeof(FragmentManager));
            FragmentManager free = root.GetComponent<FragmentManager>();
            free.showRewordedVideoScript = root.GetComponent<ShowRewardedVideoScript>();
            free.watchButton = MyPagePart(root, "WatchButton", typeof(Button)).GetComponent<Button>();
            free.watchButton.onClick.AddListener(free.ShowAds);
            free.timeFrame = MyPagePart(root, "TimeFrame");
            free.timeFrameText = MyPagePart(root, "TimeFrame/Text", typeof(Text)).GetComponent<Text>();
            free.popUpObject_SS = MyPagePart(root, "PopUpSS");
            free.popUpObject_L = MyPagePart(root, "PopUpL");
            free.LeftText = MyPagePart(root, "PopUpL/Before", typeof(Text)).GetComponent<Text>();
            free.RightText = MyPagePart(root, "PopUpL/After", typeof(Text)).GetComponent<Text>();
            // Both popups start hidden, and each close button below only deactivates its own
            // popup.
            free.popUpObject_SS.SetActive(false);
            free.popUpObject_L.SetActive(false);
            Button(MyPagePart(root, "PopUpSS/CloseButton"), () => free.popUpObject_SS.SetActive(false));
            Button(MyPagePart(root, "PopUpL/CloseButton"), () => free.popUpObject_L.SetActive(false));
            // one fragment image per count (0..9 fragments; ten make a gem), on the screen and in the small popup
            free.FragmentObjects = MyPageParts(root, "Fragments/Fragment", 10);
            // MyPageParts numbers children from 1, so POPUPFragmentObjects[0] is PopUpSS/Fragment1
            // and index 9 is Fragment10.
            free.POPUPFragmentObjects = MyPageParts(root, "PopUpSS/Fragment", 10);
            // the chosen heroine's picture and comment, ready or cooling down
            free.charaLayerObj = MyPagePart(root, "Chara");
            // The image and comment arrays hold six entries each, Image1..Image6 and
            // Comment1..Comment6, in both the ready layer and the cooldown layer.
            free.charaImageObj = MyPageParts(root, "Chara/Image", 6);
            free.charaCommentObj = MyPageParts(root, "Chara/Comment", 6);
            free.CoolTimeLayerObj = MyPagePart(root, "CoolTime");
            free.charaCoolTimeImageObj = MyPageParts(root, "CoolTime/Image", 6);
            free.charaCommentCoolTimeObj = MyPageParts(root, "CoolTime/Comment", 6);
        });

        Scene("MyDate", () =>
        {
            MyDataManager data = UnityHost.SceneObject("Canvas/MyData", typeof(MyDataManager)).GetComponent<MyDataManager>();
            data.userNameText = UnityHost.SceneObject("Canvas/MyData/Name", typeof(Text)).GetComponent<Text>();
            data.idText = UnityHost.SceneObject("Canvas/MyData/ID", typeof(Text)).GetComponent<Text>();
            data.birthDayText = UnityHost.SceneObject("Canvas/MyData/Birthday", typeof(Text)).GetComponent<Text>();
            data.charaTexts = new Text[6];
            // Child numbers start at 1, so charaTexts[0] is Chara1 and charaTexts[5] is Chara6.
            for (int i = 0; i < 6; i++) data.charaTexts[i] = UnityHost.SceneObject("Canvas/MyData/Chara" + (i + 1), typeof(Text)).GetComponent<Text>();
        });
    }

    /// <summary>A child of a scene or prefab object (made as needed), with these components.</summary>
    static GameObject MyPagePart(GameObject parent, string path, params Type[] components)
    {
        // The path may hold slashes to go down several levels, as in "WatchPOP/Today/Num". If Find
        // returns null, reading gameObject throws instead of returning null.
        GameObject go = parent.transform.Find(path).gameObject;
        // Components are added in the order given and are not checked against ones already on the
        // child.
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>Numbered children: path1 .. pathN.</summary>
    static GameObject[] MyPageParts(GameObject parent, string path, int count)
    {
        // A count of 0 gives an empty array. Otherwise the names run from path1 to pathN, so
        // "Chara/Image" with 6 yields Chara/Image1 through Chara/Image6 at indices 0..5.
        GameObject[] parts = new GameObject[count];
        for (int i = 0; i < count; i++) parts[i] = MyPagePart(parent, path + (i + 1));
        return parts;
    }
}
