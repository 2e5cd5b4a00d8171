// The scene table's part for the shop: Gacha, Trade, Menu (the gem shop, contact, cache), Help and FAQ,
// and the buy-gems popup (the PurchaseGems prefab) that the header, the gacha, the mini game and the menu open.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Each entry is both the child name under Canvas/Help/Content and the name of the HelpManager
    /// field that receives that child's Title text, so an entry with no matching field or child
    /// breaks the Help scene's setup.
    /// </summary>
    static readonly string[] ShopHelpItems = { "story", "storyGauge", "affection", "gem", "useOfMaterials", "dataTransfer", "compatibleTerminal",
        "inquire", "privacyPolicy", "termsOfService", "notationBasedOnFundSettlementLaw", "displayBasedOnSpecifiedCommercialTransactionsLaw", "credit" };
    /// <summary>
    /// Same contract as ShopHelpItems, for the children under Canvas/FAQ/Content and the fields of
    /// FAQScript.
    /// </summary>
    static readonly string[] ShopFaqItems = { "whatIsProblemShareHousedHouse", "aboutTheStory", "aboutMission", "aboutMindCheck", "aboutStressCheck",
        "aboutPoints", "aboutReliability", "aboutDiamond", "aboutHeart", "aboutMindHeartVoice", "aboutEvents", "aboutGacha", "aboutTrade" };

    /// <summary>
    /// Registers the buy-gems prefab's wiring first, then one setup per shop scene; each setup
    /// finds or creates the scene's objects, hands them to the screen's manager and wires buttons
    /// to its methods.
    /// </summary>
    static partial void ShopScenes()
    {
        // the buy-gems popup (Prefab/PurchaseGems): a row per store item of storeitem/get, whose button buys it through the Purchaser
        // (the store's answer comes to the Purchaser: a failure sets PurchaseManager.isPurchaseFailed, a paid one is granted by storeitem/log/add)
        UnityHost.RegisterPrefab("Prefab/PurchaseGems", prefab => prefab.AddComponent<PrefabButtons>().wire = pop =>
        {
            // A null product list wires no rows, but the close button below is still wired.
            foreach (Purchaser.PurchaseProduct p in NBPTMainSystem.purchaseProducts ?? new Purchaser.PurchaseProduct[0])
            {
                // `id` is declared inside the loop, so each button's lambda keeps its own product
                // id; it names both the row object and the product bought.
                string id = p.UnityProductId;
                // A product on sale gets " SALE" after its id, e.g. id "gem100" shows "gem100
                // SALE".
                pop.transform.Find(id + "/Title").GetComponent<Text>().text = id + (p.IsSale ? " SALE" : "");
                Button(pop.transform.Find(id).gameObject, () => Purchaser.Instance.BuyProductID(id));
            }
            Button(pop.transform.Find("CloseButton").gameObject, () => pop.SetActive(false));
        });

        Scene("Gacha", () =>
        {
            // One ChangeSceneAsync is shared by the gacha and both of its list popups.
            ChangeSceneAsync change = ShopChangeScene();
            GachaManager g = ShopAdd<GachaManager>("Canvas/Gacha");
            g.oneDrawButton = UnityHost.SceneObject("Canvas/Gacha/OneDrawButton").GetComponent<Button>();
            g.oneDrawButtonText = ShopText("Canvas/Gacha/OneDrawButton/Text");
            g.allDrawButton = UnityHost.SceneObject("Canvas/Gacha/AllDrawButton").GetComponent<Button>();
            g.allDrawButtonText = ShopText("Canvas/Gacha/AllDrawButton/Text");
            Button(g.oneDrawButton.gameObject, g.GachaOneDraw);
            Button(g.allDrawButton.gameObject, g.GachaAllDraw);
            Button(UnityHost.SceneObject("Canvas/Gacha/ItemListButton"), g.ShowItemList);
            Button(UnityHost.SceneObject("Canvas/Gacha/InfoButton"), g.GachaInfo);
            g.scoreLeftText = ShopText("Canvas/Gacha/Score/Have");
            g.scoreRightText = ShopText("Canvas/Gacha/Score/All");
            g.commingSoonText = ShopText("Canvas/Gacha/CommingSoon");
            // One call fills three references: ShopScroll returns the MyScroll and hands back the
            // ScrollRect and content through its out parameters.
            g.gachaThumnailMyScroll = ShopScroll("Canvas/Gacha/Scroll", out g.gachaScrollRect, out g.gachaContent);
            g.GachaThumnailObject = ShopThumnail("Canvas/Gacha/Templates/Thumnail");
            g.GachaHeaderFooterObject = UnityHost.SceneObject("Canvas/Gacha/Templates/HeaderFooter");
            // The template holder is hidden once its children are referenced; the manager keeps
            // hold of the inactive templates.
            UnityHost.SceneObject("Canvas/Gacha/Templates").SetActive(false);
            g.tabManager = ShopTabs(UnityHost.SceneObject("Canvas/Gacha/Tabs"), 6, 0);
            g.tabManager.gachaManager = g;
            GachaItemListManager list = ShopAdd<GachaItemListManager>("Canvas/ItemListPOPUP");
            g.ItemListPOPUP = list.gameObject;
            // The popup's manager treats the popup object itself as its canvas.
            list.canvas = g.ItemListPOPUP;
            list.changeSceneAsync = change;
            // Only the out parameters are kept here; the MyScroll that ShopScroll returns is not
            // stored.
            ShopScroll("Canvas/ItemListPOPUP/Scroll", out list.gachaScrollRect, out list.gachaContent);
            // Both rows come from under /Templates/, so ShopItemRow hides their Templates parent.
            list.enableGachaItem = ShopItemRow("Canvas/ItemListPOPUP/Templates/Enable");
            list.disableGachaItem = ShopItemRow("Canvas/ItemListPOPUP/Templates/Disable");
            // Runs after the rows are taken from the popup, wiring its CloseButton and hiding it
            // until the gacha shows it.
            ShopPopup(g.ItemListPOPUP);
            GachaDrawItemListManager drawn = ShopAdd<GachaDrawItemListManager>("Canvas/DrawItemListPOPUP");
            g.DrawItemListPOPUP = drawn.gameObject;
            drawn.canvas = g.DrawItemListPOPUP;
            drawn.changeSceneAsync = change;
            ShopScroll("Canvas/DrawItemListPOPUP/Scroll", out drawn.gachaScrollRect, out drawn.gachaContent);
            drawn.enableGachaItem = ShopItemRow("Canvas/DrawItemListPOPUP/Templates/Enable");
            ShopPopup(g.DrawItemListPOPUP);
            // Each screen gets its own copy of the buy-gems popup; Menu makes another one at its
            // own setup.
            g.purchaseGemsPOP = ShopPurchaseGems();
            // Runs last, after every reference of the scene is set.
            ShopSettle();
        });

        Scene("Trade", () =>
        {
            TradeManager t = ShopAdd<TradeManager>("Canvas/Trade");
            t.changeSceneAsync = ShopChangeScene();
            t.tradeButton = UnityHost.SceneObject("Canvas/Trade/TradeButton").GetComponent<Button>();
            t.checkButton = UnityHost.SceneObject("Canvas/Trade/CheckButton").GetComponent<Button>();
            Button(t.tradeButton.gameObject, t.TradeItem);
            Button(t.checkButton.gameObject, t.GoScenarioAlbum);
            t.needPointText = ShopText("Canvas/Trade/NeedPoint");
            t.currentText = ShopText("Canvas/Trade/CurrentPoint");
            t.limitText = ShopText("Canvas/Trade/Limit");
            t.commingSoonText = ShopText("Canvas/Trade/CommingSoon");
            t.thumnailMyScroll = ShopScroll("Canvas/Trade/Scroll", out t.scrollRect, out t.content);
            t.thumnailObject = ShopThumnail("Canvas/Trade/Templates/Thumnail");
            t.headerFooterObject = UnityHost.SceneObject("Canvas/Trade/Templates/HeaderFooter");
            // Same pattern as Gacha: the templates are referenced, then their holder is hidden.
            UnityHost.SceneObject("Canvas/Trade/Templates").SetActive(false);
            t.tabManager = ShopTabs(UnityHost.SceneObject("Canvas/Trade/Tabs"), 6, 0);
            t.POPUPObject = UnityHost.SceneObject("Canvas/TradePOPUP");
            // The path has no "/Templates/", so ShopItemRow leaves the Item's parent (the popup)
            // active; ShopPopup below hides it instead.
            t.gachaItemScript = ShopItemRow("Canvas/TradePOPUP/Item").GetComponent<GachaItemScript>();
            ShopPopup(t.POPUPObject);
            ShopSettle();
        });

        Scene("Menu", () =>
        {
            ChangeSceneAsync change = ShopChangeScene();
            MenuScript menu = ShopAdd<MenuScript>("Canvas/Menu");
            menu.purchaseGemsPOP = ShopPurchaseGems();
            Button(UnityHost.SceneObject("Canvas/Menu/ShopButton"), menu.Shop);
            Button(UnityHost.SceneObject("Canvas/Menu/InquireButton"), menu.Inquire);
            Button(UnityHost.SceneObject("Canvas/Menu/ClearCacheButton"), menu.ClearCache);
            // Help and FAQ are loaded without SetReturnScene, unlike the pages in the loop below.
            Button(UnityHost.SceneObject("Canvas/Menu/HelpButton"), () => change.LoadSceneAsync("Help"));
            Button(UnityHost.SceneObject("Canvas/Menu/FAQButton"), () => change.LoadSceneAsync("FAQ"));
            // C# gives each foreach iteration its own `page`, so every button loads its own scene,
            // e.g. the "TradeButton" child loads "Trade".
            foreach (string page in new[] { "ScenarioAlbum", "ImageAlbum", "VoiceAlbum", "Trade", "StressCheckTop", "MyDate", "Config", "LanguageSelect" })
                Button(UnityHost.SceneObject("Canvas/Menu/" + page + "Button"), () => { change.SetReturnScene(); change.LoadSceneAsync(page); });
            ShopSettle();
        });

        Scene("Help", () =>
        {
            // Its result is not kept, because no button in Help changes scene.
            ShopChangeScene();
            HelpManager h = ShopAdd<HelpManager>("Canvas/Help");
            // The popup object is found or made with a CanvasGroup on it.
            h.popUpObj = UnityHost.SceneObject("Canvas/HelpPOPUP", typeof(CanvasGroup));
            h.popUpTitleText = ShopText("Canvas/HelpPOPUP/Title");
            ShopScroll("Canvas/HelpPOPUP/Scroll", out h.helpCanvasScrollRect, out h.helpCanvasContent);
            h.popUpText = ShopText("Canvas/HelpPOPUP/Scroll/Content/Text");
            Button(UnityHost.SceneObject("Canvas/HelpPOPUP/CloseButton"), () => h.popUpObj.SetActive(false));
            h.popUpObj_toiawase = UnityHost.SceneObject("Canvas/ToiawasePOPUP");
            h.toiawaseScrollRect = UnityHost.SceneObject("Canvas/ToiawasePOPUP/Scroll").GetComponent<ScrollRect>();
            h.toiawaseContentSizeFitter = UnityHost.SceneObject("Canvas/ToiawasePOPUP/Scroll/Content").GetComponent<ContentSizeFitter>();
            // MailerRequest is added to the MailButton object itself, and the button calls its
            // static OpenMailer.
            Button(ShopAdd<MailerRequest>("Canvas/ToiawasePOPUP/Scroll/Content/MailButton").gameObject, MailerRequest.OpenMailer);
            Button(UnityHost.SceneObject("Canvas/ToiawasePOPUP/CloseButton"), () => h.popUpObj_toiawase.SetActive(false));
            foreach (string item in ShopHelpItems)
            {
                Text title = ShopText("Canvas/Help/Content/" + item + "/Title");
                // Puts the Title text into the HelpManager field named like the item, e.g. item
                // "gem" fills field `gem`.
                Set(h, item, title);
                // "inquire" opens the contact popup; every other item loads its own text into the
                // help popup and then shows it.
                if (item == "inquire") Button(title.transform.parent.gameObject, h.ShowToiawase);
                else Button(title.transform.parent.gameObject, () => { h.SetPOPUPHelpText(item); h.ShowHelpCanvas(); });
            }
            ShopSettle();
        });

        Scene("FAQ", () =>
        {
            ShopChangeScene();
            FAQScript f = ShopAdd<FAQScript>("Canvas/FAQ");
            f.popUpObj = UnityHost.SceneObject("Canvas/FAQPOPUP", typeof(CanvasGroup));
            f.popUpTitleText = ShopText("Canvas/FAQPOPUP/Title");
            ShopScroll("Canvas/FAQPOPUP/Scroll", out f.scrollRect, out f.content);
            f.popUpText = ShopText("Canvas/FAQPOPUP/Scroll/Content/Text");
            Button(UnityHost.SceneObject("Canvas/FAQPOPUP/CloseButton"), () => f.popUpObj.SetActive(false));
            foreach (string item in ShopFaqItems)
            {
                Text title = ShopText("Canvas/FAQ/Content/" + item + "/Title");
                Set(f, item, title);
                // Sets the popup text before showing it, so the popup never opens with the
                // previous item's text.
                Button(title.transform.parent.gameObject, () => { f.SetPOPUPHelpText(item); f.ShowHelpCanvas(); });
            }
            ShopSettle();
        });
    }

    /// <summary>The buy-gems popup in a screen's Canvas: a copy of the PurchaseGems prefab, hidden until the screen opens it.</summary>
    static GameObject ShopPurchaseGems()
    {
        // Instantiate makes a fresh copy, so the popup closed on one screen is a separate object
        // from the one on another screen.
        GameObject pop = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/PurchaseGems"));
        // Passing false keeps the prefab's local layout, rather than its world position, under the
        // screen's Canvas.
        pop.transform.SetParent(UnityHost.SceneObject("Canvas").transform, false);
        // Renamed because Instantiate names the copy "PurchaseGems(Clone)".
        pop.name = "PurchaseGems";
        pop.SetActive(false);
        return pop;
    }

    /// <summary>A popup with its close button, hidden until the screen opens it.</summary>
    static void ShopPopup(GameObject pop)
    {
        // The close button must be a child named CloseButton directly under the popup's own path.
        Button(UnityHost.SceneObject(PathOf(pop) + "/CloseButton"), () => pop.SetActive(false));
        pop.SetActive(false);
    }

    /// <summary>A paged scroll view: ScrollRect and MyScroll with its back/next buttons, and its content.</summary>
    static MyScroll ShopScroll(string path, out ScrollRect rect, out GameObject content)
    {
        // The object at `path` is found or made with both a ScrollRect and a MyScroll.
        MyScroll scroll = UnityHost.SceneObject(path, typeof(ScrollRect), typeof(MyScroll)).GetComponent<MyScroll>();
        rect = scroll.GetComponent<ScrollRect>();
        content = UnityHost.SceneObject(path + "/Content", typeof(ContentSizeFitter));
        // Without this the ScrollRect would have no content to move.
        rect.content = content.GetComponent<RectTransform>();
        // Back is added before Next, so they sit at positions 0 and 1 of the buttons list, after
        // any buttons already in it.
        scroll.buttons.Add(UnityHost.SceneObject(path + "/BackButton").GetComponent<Button>());
        scroll.buttons.Add(UnityHost.SceneObject(path + "/NextButton").GetComponent<Button>());
        return scroll;
    }

    /// <summary>
    /// Sets up a thumbnail template: a ThumnailScript whose own Image is the picture and whose
    /// ClearIcon child's Image is the clear mark.
    /// </summary>
    static GameObject ShopThumnail(string path)
    {
        ThumnailScript s = ShopAdd<ThumnailScript>(path);
        GameObject thumnail = s.gameObject;
        s.thumnail = thumnail.GetComponent<Image>();
        s.clearIcon = UnityHost.SceneObject(path + "/ClearIcon").GetComponent<Image>();
        return thumnail;
    }

    /// <summary>A list row (GachaItemScript): its own button, image, title and sub text.</summary>
    static GameObject ShopItemRow(string path)
    {
        GachaItemScript s = ShopAdd<GachaItemScript>(path);
        GameObject row = s.gameObject;
        s.button = row.GetComponent<Button>();
        s.itemImage = UnityHost.SceneObject(path + "/Image").GetComponent<Image>();
        s.titleText = ShopText(path + "/Title");
        s.subText = ShopText(path + "/Sub");
        // For a template such as ".../ItemListPOPUP/Templates/Enable" this hides Templates; a live
        // row such as "Canvas/TradePOPUP/Item" stays visible.
        if (path.Contains("/Templates/")) row.transform.parent.gameObject.SetActive(false);
        return row;
    }
}
