// The scene table's part for the events: Event (list and join), EventRoute (route choice), EventMain, EventData,
// the gates EventAffection/EventEndAffection and EventMission/EventEndMission, EventEndRoute (ending route choice)
// and EventEndingAfter (ending rewards).
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Registers each event scene with its build action; the affection and mission builders are
    /// each registered under two names.
    /// </summary>
    static partial void EventScenes()
    {
        Scene("Event", () =>
        {
            // EventScript makes a fresh object under the parent path and adds the script, so every
            // reference the manager uses is assigned by hand on the lines that follow.
            EventManager m = EventScript<EventManager>("Canvas/Event");
            // The path has no slash, so EventObject leaves this ChangeSceneAsync object at the
            // root of the scene.
            m.changeSceneAsync = EventScript<ChangeSceneAsync>("ChangeSceneAsync");
            // The join and joining buttons get their labels set on their Text children and are
            // kept on the manager.
            m.joinButton = EventButton("Canvas/JoinButton", m.JoinEvent, "参加する");
            m.joiningButton = EventButton("Canvas/JoiningButton", m.GoEventMain, "参加中");
            m.needCoinText = EventPart<Text>("Canvas/NeedCoin");
            m.progressText = EventPart<Text>("Canvas/Progress");
            m.limitText = EventPart<Text>("Canvas/Limit");
            // EventCarousel returns the MyScroll and writes the scroll rect, content and two
            // templates straight into the manager's fields through the out parameters.
            m.eventThumnailMyScroll = EventCarousel(typeof(ThumnailScript), out m.eventScrollRect, out m.eventContent, out m.eventThumnailObject, out m.eventHeaderFooterObject);
            m.POPUP_PurchaseGems = EventPopup("Canvas/POPUP_PurchaseGems", "ダイヤを購入しよう！");
            // There are six tabs, and the tab manager is given a link back to this EventManager.
            m.tabManager = EventTabs(6);
            m.tabManager.eventManager = m;
        });

        Scene("EventRoute", () =>
        {
            EventRouteManager m = EventScript<EventRouteManager>("Canvas/EventRoute");
            m.banner = EventPart<Image>("Canvas/Banner");
            m.changeSceneAsync = EventScript<ChangeSceneAsync>("ChangeSceneAsync");
            m.decideButton = EventButton("Canvas/DecideButton", m.DecideRoute);
            m.progress = UnityHost.SceneObject("Canvas/Progress");
            m.progressText = EventPart<Text>("Canvas/Progress/Text");
            m.eventRouteThumnailMyScroll = EventCarousel(typeof(ThumnailScript), out m.eventRouteScrollRect, out m.eventRouteContent, out m.eventRouteThumnailObject, out m.eventRouteHeaderFooterObject);
            m.tabManager = EventTabs(6);
        });

        Scene("EventMain", () =>
        {
            EventMain m = EventScript<EventMain>("Canvas/EventMain");
            m.changeSceneAsync = EventScript<ChangeSceneAsync>("ChangeSceneAsync");
            m.headLineText = EventPart<Text>("Canvas/HeadLine");
            m.limitTimeText = EventPart<Text>("Canvas/LimitTime");
            m.itemText = EventPart<Text>("Canvas/Item");
            m.banner = EventPart<Image>("Canvas/Banner");
            m.thumnailMyScroll = EventCarousel(typeof(ThumnailScript), out m.scrollRect, out m.content, out m.thumnailObject, out m.headerFooterObject);
            // Chara1 to Chara6 fill indices 0 to 5.
            m.characterImageObjects = new GameObject[6];
            for (int i = 0; i < 6; i++) m.characterImageObjects[i] = UnityHost.SceneObject("Canvas/Characters/Chara" + (i + 1));
            // These buttons are only wired to their handlers; the manager keeps no reference to
            // them.
            EventButton("Canvas/StoryButton", m.NextScenarioStart);
            EventButton("Canvas/EventDataButton", m.EventData);
            EventButton("Canvas/FAQButton", m.FAQ);
        });

        Scene("EventData", () =>
        {
            EventData m = EventScript<EventData>("Canvas/EventData");
            m.changeSceneAsync = EventScript<ChangeSceneAsync>("ChangeSceneAsync");
            m.routeText = EventPart<Text>("Canvas/Route");
            m.pointText = EventPart<Text>("Canvas/Point");
            m.progressText = EventPart<Text>("Canvas/Progress");
            m.eventRouteThumnailMyScroll = EventCarousel(typeof(ThumnailScript), out m.eventRouteScrollRect, out m.eventRouteContent, out m.eventRouteThumnailObject, out m.eventRouteHeaderFooterObject);
            m.POPUP_Perchase = EventPopup("Canvas/POPUP_Perchase", "ダイヤを購入しよう！");
            // The refill popup is in story-point mode (false). It gets a link back to EventData,
            // and the popup field is the refill object itself.
            ReplenishManager replenish = EventReplenish("Canvas/POPUP_Replenish", false);
            replenish.eventData = m;
            m.POPUP_Replenish = replenish.gameObject;
            EventButton("Canvas/EndButton", m.EventEnd);
            EventButton("Canvas/AddPointButton", m.AddPoint);
            EventButton("Canvas/AlbumButton", m.GoScenarioAlbum);
            // Back uses the same ChangeSceneAsync that the screen's own scene loads use.
            EventButton("Canvas/BackButton", m.changeSceneAsync.LoadReturnSceneAsync);
        });

        // the story point gate (also before an ending's scenario)
        Action affection = () =>
        {
            EventAffection m = EventScript<EventAffection>("Canvas/EventAffection");
            m.changeSceneAsync = EventScript<ChangeSceneAsync>("ChangeSceneAsync");
            m.requiredValueText = EventPart<Text>("Canvas/Required");
            m.currentValueText = EventPart<Text>("Canvas/Current");
            m.banner = EventPart<Image>("Canvas/Banner");
            // The refill button calls ReplenishOrPurchase; the clear button moves on to the next
            // story.
            m.replenishWithGemsButton = EventButton("Canvas/ReplenishButton", m.ReplenishOrPurchase, "ダイヤで補充");
            m.clearButton = EventButton("Canvas/ClearButton", m.NextStory, "ストーリーへ");
            m.PurchaseGemsCanvas = EventPopup("Canvas/PurchaseGemsCanvas", "ダイヤを購入して、好感度を上げよう");
            // In story-point mode, the gem buttons call ReplenishEventAffection and the points-up
            // template carries IncrasedEventAffectionManager.
            ReplenishManager replenish = EventReplenish("Canvas/ReplenishCanvas", false);
            m.ReplenishCanvas = replenish.gameObject;
            // The screen keeps the points-up template that EventReplenish made.
            m.IncreasedEventAffection = replenish.IncreasedAffection;
            EventButton("Canvas/BackButton", m.changeSceneAsync.LoadReturnSceneAsync);
        };
        // The same builder serves both names, so the ending gate is built exactly like the story
        // gate.
        Scene("EventAffection", affection);
        Scene("EventEndAffection", affection);

        // the mission point gate (also before an ending's scenario)
        Action mission = () =>
        {
            EventMission m = EventScript<EventMission>("Canvas/EventMission");
            m.changeSceneAsync = EventScript<ChangeSceneAsync>("ChangeSceneAsync");
            m.requiredValueText = EventPart<Text>("Canvas/Required");
            m.currentValueText = EventPart<Text>("Canvas/Current");
            m.banner = EventPart<Image>("Canvas/Banner");
            m.replenishWithGemsButton = EventButton("Canvas/ReplenishButton", m.Replenish, "ダイヤで補充");
            m.checkButton = EventButton("Canvas/CheckButton", m.GoCheck, "ミニゲームへ");
            m.clearButton = EventButton("Canvas/ClearButton", m.NextStory, "ストーリーへ");
            m.PurchaseGemsCanvas = EventPopup("Canvas/PurchaseGemsCanvas", "ダイヤを購入しよう！");
            // In mission mode, the gem buttons call ReplenishEventMission and the template carries
            // IncrasedEventMissionManager. The template still goes into the field named
            // IncreasedAffection.
            ReplenishManager replenish = EventReplenish("Canvas/ReplenishCanvas", true);
            replenish.eventMission = m;
            m.ReplenishCanvas = replenish.gameObject;
            m.IncreasedEventMission = replenish.IncreasedAffection;
            EventButton("Canvas/BackButton", m.changeSceneAsync.LoadReturnSceneAsync);
        };
        // As with the affection gate, both names build the identical mission screen.
        Scene("EventMission", mission);
        Scene("EventEndMission", mission);

        Scene("EventEndRoute", () =>
        {
            EventEndRoute m = EventScript<EventEndRoute>("Canvas/EventEndRoute");
            m.banner = EventPart<Image>("Canvas/Banner");
            m.changeSceneAsync = EventScript<ChangeSceneAsync>("ChangeSceneAsync");
            m.decideButton = EventButton("Canvas/DecideButton", m.DecideEnd);
            m.needPoint = UnityHost.SceneObject("Canvas/NeedPoint");
            m.needPointText = EventPart<Text>("Canvas/NeedPoint/Text");
            m.thumnailMyScroll = EventCarousel(typeof(ThumnailScript), out m.scrollRect, out m.content, out m.thumnailObject, out m.headerFooterObject);
            // There are only two tabs here, against six on the other tabbed event screens.
            m.tabManager = EventTabs(2);
        });

        Scene("EventEndingAfter", () =>
        {
            EventEndingAfter m = EventScript<EventEndingAfter>("Canvas/EventEndingAfter");
            m.banner = EventPart<Image>("Canvas/Banner");
            // The carousel template carries EventRewardItemScript instead of ThumnailScript, so it
            // gets the icon, title and description texts.
            m.thumnailMyScroll = EventCarousel(typeof(EventRewardItemScript), out m.scrollRect, out m.content, out m.thumnailObject, out m.headerFooterObject);
            ChangeSceneAsync change = EventScript<ChangeSceneAsync>("ChangeSceneAsync");
            // Close always goes to MyPage, not to the return scene.
            EventButton("Canvas/CloseButton", () => change.LoadSceneAsync("MyPage"));
        });
    }

    /// <summary>The gem refill popup (ReplenishManager, hidden until the screen shows it): its text, a button per number
    /// of gems (1-3) for story or mission points, and the template of the points-up popup that a refill shows.</summary>
    static ReplenishManager EventReplenish(string path, bool mission)
    {
        // The popup object also gets a CanvasGroup, which is kept as replenishCanvasGroup.
        ReplenishManager r = EventScript<ReplenishManager>(path, typeof(CanvasGroup));
        r.parentObject = r.gameObject;
        r.replenishCanvasGroup = r.GetComponent<CanvasGroup>();
        r.replenishText = EventPart<Text>(path + "/Text");
        r.replenishAffectionButtons = new Button[3];
        // gems is copied inside the loop so each lambda keeps its own count: Button1 refills 1,
        // Button3 refills 3. The captured mission flag picks which refill method is called.
        for (int i = 0; i < 3; i++)
        {
            int gems = i + 1;
            r.replenishAffectionButtons[i] = EventButton(path + "/Button" + gems, () => { if (mission) r.ReplenishEventMission(gems); else r.ReplenishEventAffection(gems); });
        }
        EventButton(path + "/CloseButton", () => r.gameObject.SetActive(false));
        // The template's one script is chosen by the mode and is stored in IncreasedAffection for
        // either mode.
        r.IncreasedAffection = EventObject("Canvas/Templates/Increased", mission ? typeof(IncrasedEventMissionManager) : typeof(IncrasedEventAffectionManager));
        // The template was made by EventObject with that single script, so the first MonoBehaviour
        // on it is the points-up manager. Each field is set to the Text on the child of the same
        // name.
        foreach (string field in new[] { "beforeText", "nowText", "yourChoice" })
            Set(r.IncreasedAffection.GetComponents<MonoBehaviour>()[0], field, EventPart<Text>("Canvas/Templates/Increased/" + field));
        // The shared Templates parent is made inactive, so the templates stay hidden and serve
        // only as copies.
        UnityHost.SceneObject("Canvas/Templates").SetActive(false);
        // The popup stays hidden until its screen shows it.
        r.gameObject.SetActive(false);
        return r;
    }

    /// <summary>A scene object that carries a project script T (and other components) whose references the scene sets itself:
    /// a plain object, so that no placeholders are made for the script's fields (placeholder managers would run).</summary>
    static T EventScript<T>(string path, params Type[] with) where T : Component
    {
        return EventObject(path, with).AddComponent<T>();
    }

    /// <summary>
    /// The last path segment names a new object, and the rest of the path finds its parent:
    /// "Canvas/Templates/Thumnail" makes "Thumnail" under "Canvas/Templates". With no slash (index
    /// -1), or a slash only at index 0, the object stays at the root.
    /// </summary>
    static GameObject EventObject(string path, params Type[] components)
    {
        int slash = path.LastIndexOf('/');
        GameObject go = new GameObject(path.Substring(slash + 1));
        // SetParent with false keeps the object's local position, rotation and scale, not its
        // world ones.
        if (slash > 0) go.transform.SetParent(UnityHost.SceneObject(path.Substring(0, slash)).transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>A scene object at the path with its engine component T (a Text, Button, Image...).</summary>
    static T EventPart<T>(string path) where T : Component
    {
        // The component type is passed to SceneObject along with the path, and then read back from
        // the object.
        return UnityHost.SceneObject(path, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// The label is optional; when it is given, it goes on the Text child at path + "/Text". The
    /// button is returned so a manager can keep it.
    /// </summary>
    static Button EventButton(string path, UnityEngine.Events.UnityAction onClick, string label = null)
    {
        Button b = EventPart<Button>(path);
        if (label != null) EventPart<Text>(path + "/Text").text = label;
        b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>A popup that the screen shows: its message and a close button.</summary>
    static GameObject EventPopup(string path, string message)
    {
        // The popup's message is set, its close button only hides it, and it starts hidden.
        GameObject popup = UnityHost.SceneObject(path);
        EventPart<Text>(path + "/Text").text = message;
        EventButton(path + "/CloseButton", () => popup.SetActive(false));
        popup.SetActive(false);
        return popup;
    }

    /// <summary>The paged carousel: a ScrollRect with MyScroll and its prev/next buttons, the content it fills,
    /// and the row templates (a thumbnail with its script, a header/footer spacer) kept inactive.</summary>
    static MyScroll EventCarousel(Type item, out ScrollRect rect, out GameObject content, out GameObject thumnail, out GameObject headerFooter)
    {
        // The ScrollView gets both ScrollRect and MyScroll. The prev and next buttons are appended
        // to MyScroll.buttons in that order.
        MyScroll scroll = EventScript<MyScroll>("Canvas/ScrollView", typeof(ScrollRect));
        rect = scroll.GetComponent<ScrollRect>();
        scroll.buttons.Add(EventPart<Button>("Canvas/PrevButton"));
        scroll.buttons.Add(EventPart<Button>("Canvas/NextButton"));
        content = UnityHost.SceneObject("Canvas/ScrollView/Content", typeof(ContentSizeFitter));
        // The content's RectTransform becomes what the ScrollRect scrolls.
        rect.content = content.GetComponent<RectTransform>();
        thumnail = EventObject("Canvas/Templates/Thumnail", item);
        // Any item type other than ThumnailScript goes to the reward branch.
        if (item == typeof(ThumnailScript))
        {
            ThumnailScript t = thumnail.GetComponent<ThumnailScript>();
            t.thumnail = EventPart<Image>("Canvas/Templates/Thumnail/Image");
            t.clearIcon = EventPart<Image>("Canvas/Templates/Thumnail/ClearIcon");
            // The clear icon starts hidden on the template.
            t.clearIcon.gameObject.SetActive(false);
        }
        else
        {
            EventRewardItemScript r = thumnail.GetComponent<EventRewardItemScript>();
            r.itemIcon = EventPart<Image>("Canvas/Templates/Thumnail/Icon");
            r.titleText = EventPart<Text>("Canvas/Templates/Thumnail/Title");
            r.DescriptionText = EventPart<Text>("Canvas/Templates/Thumnail/Description");
        }
        headerFooter = UnityHost.SceneObject("Canvas/Templates/HeaderFooter");
        // The templates' parent is made inactive so the row templates do not show in the scene.
        UnityHost.SceneObject("Canvas/Templates").SetActive(false);
        return scroll;
    }

    /// <summary>The heroines' tabs (or the ending types'): each a button that changes the tab.</summary>
    static TabManager EventTabs(int count)
    {
        // Tabs are Tab1 up to TabN. The index is copied into no, so ChangeTab gets a 0-based
        // index: Tab1 gives 0.
        TabManager tabs = EventScript<TabManager>("Canvas/Tabs");
        for (int i = 0; i < count; i++)
        {
            int no = i;
            string path = "Canvas/Tabs/Tab" + (i + 1);
            // tabList is filled in button order, so list index and tab number match.
            tabs.tabList.Add(new TabManager.Tab { ON = UnityHost.SceneObject(path + "/ON"), OFF = UnityHost.SceneObject(path + "/OFF") });
            EventButton(path, () => tabs.ChangeTab(no));
        }
        return tabs;
    }
}
