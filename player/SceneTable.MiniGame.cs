// The scene table's part for the mini games: MiniGame (lobby), MiniGameMain (the mind-check question), MiniGameResult,
// and the stress check: StressCheckTop, StressCheckMain, StressCheckResult.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Each builder adds its scripts with ShopAdd and ends with ShopSettle. shopFilled is static
    /// and emptied only by ShopSettle, so a builder that skipped it would leave its entries for the
    /// next scene.
    /// </summary>
    static partial void MiniGameScenes()
    {
        Scene("MiniGame", () =>
        {
            // ShopAdd notes any placeholder references the manager got; those still unset when
            // ShopSettle runs at the end are emptied.
            MiniGameManager m = ShopAdd<MiniGameManager>("Canvas/MiniGame");
            m.changeSceneAsync = ShopChangeScene();
            m.NowMiniGameGaugeText = ShopText("Canvas/MiniGame/Stamina");
            m.NeedMiniGameGaugeText = ShopText("Canvas/MiniGame/NeedStamina");
            Button(UnityHost.SceneObject("Canvas/MiniGame/StartButton"), m.MiniGameStart);
            Button(UnityHost.SceneObject("Canvas/MiniGame/SkipButton"), m.POPUPShowMiniGameSkip);
            // skip popup: a tab per number of skips (1-5) and the decide button
            m.POPUP_Skip = UnityHost.SceneObject("Canvas/POPUP_Skip");
            // There are five tabs, one per skip count, and tabNo starts at -1, below any tab index
            // 0 to 4.
            m.tabManager = ShopTabs(m.POPUP_Skip, 5, -1);
            // The same five tab objects are also kept as buttons for the skip counts.
            m.SkipTimesButtons = Children<Button>(m.POPUP_Skip, "Tab1", "Tab2", "Tab3", "Tab4", "Tab5");
            m.decideButton = UnityHost.SceneObject("Canvas/POPUP_Skip/DecideButton").GetComponent<Button>();
            Button(m.decideButton.gameObject, m.MiniGameSkip);
            Button(UnityHost.SceneObject("Canvas/POPUP_Skip/CloseButton"), () => m.POPUP_Skip.SetActive(false));
            // The popup is wired first and then hidden until the skip button shows it.
            m.POPUP_Skip.SetActive(false);
            // stamina refill with gems
            ReplenishManager r = ShopAdd<ReplenishManager>("Canvas/POPUP_Replenish");
            m.POPUP_Replenish = r.gameObject;
            r.miniGameManager = m;
            // The refill popup's parent object is the popup itself, and it gets a link back to the
            // mini game manager.
            r.parentObject = m.POPUP_Replenish;
            r.replenishText = ShopText("Canvas/POPUP_Replenish/Text");
            Button(UnityHost.SceneObject("Canvas/POPUP_Replenish/RecoverButton"), r.ReplenishMiniGameGauge);
            Button(UnityHost.SceneObject("Canvas/POPUP_Replenish/CloseButton"), () => m.POPUP_Replenish.SetActive(false));
            m.POPUP_Replenish.SetActive(false);
            m.POPUP_PurchaseGems = ShopPurchaseGems();
            // ShopSettle comes last, after every ShopAdd and assignment. It empties only fields
            // that still hold their placeholder, so anything assigned above is kept.
            ShopSettle();
        });

        Scene("MiniGameMain", () =>
        {
            MiniGameMain q = ShopAdd<MiniGameMain>("Canvas/MiniGameMain");
            q.changeSceneAsync = ShopChangeScene();
            q.question = ShopText("Canvas/MiniGameMain/Question");
            q.selection01 = ShopText("Canvas/MiniGameMain/Answer1/Text");
            q.selection02 = ShopText("Canvas/MiniGameMain/Answer2/Text");
            q.selection03 = ShopText("Canvas/MiniGameMain/Answer3/Text");
            // The index is copied into no, so each answer passes its own number, 1 to 3.
            for (int i = 1; i <= 3; i++) { int no = i; Button(UnityHost.SceneObject("Canvas/MiniGameMain/Answer" + i), () => q.Answer(no)); }
            ShopSettle();
        });

        Scene("MiniGameResult", () =>
        {
            MiniGameResult r = ShopAdd<MiniGameResult>("Canvas/MiniGameResult");
            r.changeSceneAsync = ShopChangeScene();
            r.showRewordedVideoScript = r.GetComponent<ShowRewardedVideoScript>();
            r.textSpaceObject = UnityHost.SceneObject("Canvas/MiniGameResult/Tips");
            r.tipsText = ShopText("Canvas/MiniGameResult/Tips/Text");
            r.POPUP_LL = UnityHost.SceneObject("Canvas/MiniGameResult/POPUP_LL");
            r.POPUP_S = UnityHost.SceneObject("Canvas/MiniGameResult/POPUP_S");
            r.mainOnlyLayer = UnityHost.SceneObject("Canvas/MiniGameResult/MainOnly");
            r.pointText = ShopText("Canvas/MiniGameResult/MainOnly/Point");
            r.staminaText = ShopText("Canvas/MiniGameResult/MainOnly/Stamina");
            r.playMoreButton = UnityHost.SceneObject("Canvas/MiniGameResult/MainOnly/PlayMoreButton").GetComponent<Button>();
            r.adRewardButton = UnityHost.SceneObject("Canvas/MiniGameResult/MainOnly/AdRewardButton").GetComponent<Button>();
            r.mainAndEventLayer = UnityHost.SceneObject("Canvas/MiniGameResult/MainAndEvent");
            r.event_pointText = ShopText("Canvas/MiniGameResult/MainAndEvent/Point");
            r.event_staminaText = ShopText("Canvas/MiniGameResult/MainAndEvent/Stamina");
            r.event_eventPointText = ShopText("Canvas/MiniGameResult/MainAndEvent/EventPoint");
            r.event_PlayMoreButton = UnityHost.SceneObject("Canvas/MiniGameResult/MainAndEvent/PlayMoreButton").GetComponent<Button>();
            r.event_AdRewardButton = UnityHost.SceneObject("Canvas/MiniGameResult/MainAndEvent/AdRewardButton").GetComponent<Button>();
            r.event_GoEventButton = UnityHost.SceneObject("Canvas/MiniGameResult/MainAndEvent/GoEventButton").GetComponent<Button>();
            // The main-only and main-and-event layers share the same handlers for play more and
            // for the ad reward.
            foreach (Button b in new[] { r.playMoreButton, r.event_PlayMoreButton }) Button(b.gameObject, r.PlayMore);
            foreach (Button b in new[] { r.adRewardButton, r.event_AdRewardButton }) Button(b.gameObject, r.ShowAds);
            Button(r.event_GoEventButton.gameObject, () => r.changeSceneAsync.LoadSceneAsync("Event"));
            Button(UnityHost.SceneObject("Canvas/MiniGameResult/BackButton"), () => r.changeSceneAsync.LoadSceneAsync("MiniGame"));
            ShopSettle();
        });
        Scene("StressCheckTop", () =>
        {
            StressCheckManager s = ShopAdd<StressCheckManager>("Canvas/StressCheck");
            s.changeSceneAsync = ShopChangeScene();
            // The category buttons A, B, C and All map to indices 0 to 3. Each one's "ON" child is
            // kept as its image, and its click sets that category.
            s.categoryButtons = Children<Button>(UnityHost.SceneObject("Canvas/StressCheck/Category"), "A", "B", "C", "All");
            s.buttonImages = new GameObject[4];
            for (int i = 0; i < 4; i++) { int no = i; s.buttonImages[i] = s.categoryButtons[i].transform.Find("ON").gameObject; Button(s.categoryButtons[i].gameObject, () => s.SetCategory(no)); }
            s.startButton = UnityHost.SceneObject("Canvas/StressCheck/StartButton").GetComponent<Button>();
            Button(s.startButton.gameObject, s.CheckStart);
            Button(UnityHost.SceneObject("Canvas/StressCheck/HistoryButton"), s.CheckHistory);
            Button(UnityHost.SceneObject("Canvas/StressCheck/NoImplementButton"), s.NoImplement);
            s.historyPOP = UnityHost.SceneObject("Canvas/HistoryPOPUP");
            s.TabBUttons = Children<Button>(s.historyPOP, "Tab1", "Tab2", "Tab3");
            s.historyDateTexts = Children<Text>(s.historyPOP, "Tab1/Date", "Tab2/Date", "Tab3/Date");
            s.TabOnImages = new GameObject[3];
            // The three history tabs pass indices 0 to 2 to SetHistory, and each tab's "ON" child
            // is kept.
            for (int i = 0; i < 3; i++) { int no = i; s.TabOnImages[i] = s.TabBUttons[i].transform.Find("ON").gameObject; Button(s.TabBUttons[i].gameObject, () => s.SetHistory(no)); }
            s.scrollRect = UnityHost.SceneObject("Canvas/HistoryPOPUP/Scroll").GetComponent<ScrollRect>();
            s.contentSizeFitter = UnityHost.SceneObject("Canvas/HistoryPOPUP/Scroll/Content").GetComponent<ContentSizeFitter>();
            s.historyText = ShopText("Canvas/HistoryPOPUP/Scroll/Content/Result");
            s.memoText = ShopText("Canvas/HistoryPOPUP/Scroll/Content/Memo");
            s.inputField = UnityHost.SceneObject("Canvas/HistoryPOPUP/MemoInput").GetComponent<InputField>();
            // Both listeners ignore the string and pass the InputField itself: the text is set on
            // every change and sent when editing ends.
            s.inputField.onValueChanged.AddListener(t => s.SetMemoText(s.inputField));
            s.inputField.onEndEdit.AddListener(t => s.SendMemoText(s.inputField));
            ShopPopup(s.historyPOP);
            ShopSettle();
        });

        Scene("StressCheckMain", () =>
        {
            StressCheckMain m = ShopAdd<StressCheckMain>("Canvas/StressCheckMain");
            m.changeSceneAsync = ShopChangeScene();
            // The gauge and its arrow each get their own GaugeMaskScript, on separate objects.
            m.gaugeMaskScript = ShopAdd<GaugeMaskScript>("Canvas/StressCheckMain/Gauge");
            m.gaugeMaskScript_arrow = ShopAdd<GaugeMaskScript>("Canvas/StressCheckMain/GaugeArrow");
            m.questionText = ShopText("Canvas/StressCheckMain/Question");
            GameObject answers = UnityHost.SceneObject("Canvas/StressCheckMain/Answers");
            m.answerButtons = Children<Button>(answers, "Answer1", "Answer2", "Answer3", "Answer4");
            m.answerTexts = Children<Text>(answers, "Answer1/Text", "Answer2/Text", "Answer3/Text", "Answer4/Text");
            m.answerTexts_Select = Children<Text>(answers, "Answer1/Select/Text", "Answer2/Select/Text", "Answer3/Select/Text", "Answer4/Select/Text");
            m.selectImageObjects = new GameObject[4];
            // Answers here are 0-based, so Answer1 gives 0, unlike the 1-based answers in
            // MiniGameMain.
            for (int i = 0; i < 4; i++) { int no = i; m.selectImageObjects[i] = m.answerButtons[i].transform.Find("Select").gameObject; Button(m.answerButtons[i].gameObject, () => m.Answer(no)); }
            m.back = UnityHost.SceneObject("Canvas/StressCheckMain/BackButton").GetComponent<Button>();
            m.next = UnityHost.SceneObject("Canvas/StressCheckMain/NextButton").GetComponent<Button>();
            Button(m.back.gameObject, m.Back);
            Button(m.next.gameObject, m.Next);
            ShopSettle();
        });

        Scene("StressCheckResult", () =>
        {
            ChangeSceneAsync change = ShopChangeScene();
            StressCheckResult r = ShopAdd<StressCheckResult>("Canvas/StressCheckResult");
            r.resultText = ShopText("Canvas/StressCheckResult/Result");
            r.memoText = ShopText("Canvas/StressCheckResult/Memo");
            InputField input = UnityHost.SceneObject("Canvas/StressCheckResult/MemoInput").GetComponent<InputField>();
            input.onValueChanged.AddListener(t => r.SetMemoText(input));
            input.onEndEdit.AddListener(t => r.SendMemoText(input));
            Button(UnityHost.SceneObject("Canvas/StressCheckResult/BackButton"), () => change.LoadSceneAsync("StressCheckTop"));
            ShopSettle();
        });
    }

    /// <summary>
    /// The change-scene object goes through ShopAdd, so its placeholders are noted and settled like
    /// any other script's.
    /// </summary>
    static ChangeSceneAsync ShopChangeScene()
    {
        return ShopAdd<ChangeSceneAsync>("ChangeSceneAsync");
    }

    /// <summary>
    /// No component type is passed, so the Text must already be on the object SceneObject returns.
    /// </summary>
    static Text ShopText(string path)
    {
        return UnityHost.SceneObject(path).GetComponent<Text>();
    }

    /// <summary>A row of tabs (Tab1..n, each with ON/OFF) under a parent, each tab's button choosing it.</summary>
    static TabManager ShopTabs(GameObject parent, int count, int first)
    {
        // The TabManager is added straight to the parent rather than through ShopAdd, so its
        // placeholders are noted here in the same way.
        TabManager tabs = parent.AddComponent<TabManager>();
        shopFilled.AddRange(ShopPlaceholders(tabs));
        tabs.tabNo = first;
        for (int i = 0; i < count; i++)
        {
            int no = i;
            // The tab is found by full path. For a parent "POPUP_Skip" under "Canvas", PathOf
            // gives "Canvas/POPUP_Skip", so the tab is "Canvas/POPUP_Skip/Tab1".
            GameObject tab = UnityHost.SceneObject(PathOf(parent) + "/Tab" + (i + 1));
            tabs.tabList.Add(new TabManager.Tab { ON = tab.transform.Find("ON").gameObject, OFF = tab.transform.Find("OFF").gameObject, Icon = null });
            Button(tab, () => tabs.ChangeTab(no));
        }
        return tabs;
    }

    // placeholders that the components of the scene being built got for their references: (component, field, placeholder)
    static readonly List<Tuple<Component, FieldInfo, UnityEngine.Object>> shopFilled = new List<Tuple<Component, FieldInfo, UnityEngine.Object>>();

    /// <summary>A project component on a scene object; the blank placeholders it gets for its references are noted for ShopSettle.</summary>
    static T ShopAdd<T>(string path) where T : Component
    {
        T c = UnityHost.SceneObject(path, typeof(T)).GetComponent<T>();
        shopFilled.AddRange(ShopPlaceholders(c));
        return c;
    }

    /// <summary>
    /// This walks from the component's type up to, but not including, MonoBehaviour. DeclaredOnly
    /// means each field is read once, and the null check ends the walk for types outside
    /// MonoBehaviour. A field counts as a placeholder when its object, or a Component's object, is
    /// a root object named exactly like the field. For example, tipsText holding a Text on a root
    /// "tipsText" is noted, but the same Text under Canvas is not.
    /// </summary>
    static IEnumerable<Tuple<Component, FieldInfo, UnityEngine.Object>> ShopPlaceholders(Component c)
    {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object v = f.GetValue(c);
                GameObject go = v is Component part ? part.gameObject : v as GameObject;
                if (go != null && go.transform.parent == null && go.name == f.Name) yield return Tuple.Create(c, f, (UnityEngine.Object)v);
            }
    }

    /// <summary>The end of a scene's build: references to project scripts that the scene leaves empty go back to null
    /// (their placeholders would run as scripts of the scene; the host drops a placeholder whose field is emptied).</summary>
    static void ShopSettle()
    {
        // Only MonoBehaviour placeholders are emptied; Text or Image placeholders stay. The cast
        // to object makes the check plain reference equality, so a field the builder reassigned is
        // left as it is.
        foreach (Tuple<Component, FieldInfo, UnityEngine.Object> p in shopFilled)
            if (p.Item3 is MonoBehaviour && p.Item2.GetValue(p.Item1) == (object)p.Item3) p.Item2.SetValue(p.Item1, null);
        // The list is cleared so the next scene's build starts with no entries.
        shopFilled.Clear();
    }

    static string PathOf(GameObject go)
    {
        string p = go.name;
        // The path is built from the object upward: "Tab1" under "POPUP_Skip" under "Canvas" gives
        // "Canvas/POPUP_Skip/Tab1".
        for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
        return p;
    }
}
