// The scene table's part for the mini games: MiniGame (lobby), MiniGameMain (the mind-check question), MiniGameResult,
// and the stress check: StressCheckTop, StressCheckMain, StressCheckResult.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static partial void MiniGameScenes()
    {
        Scene("MiniGame", () =>
        {
            MiniGameManager m = ShopAdd<MiniGameManager>("Canvas/MiniGame");
            m.changeSceneAsync = ShopChangeScene();
            m.NowMiniGameGaugeText = ShopText("Canvas/MiniGame/Stamina");
            m.NeedMiniGameGaugeText = ShopText("Canvas/MiniGame/NeedStamina");
            Button(UnityHost.SceneObject("Canvas/MiniGame/StartButton"), m.MiniGameStart);
            Button(UnityHost.SceneObject("Canvas/MiniGame/SkipButton"), m.POPUPShowMiniGameSkip);
            // skip popup: a tab per number of skips (1-5) and the decide button
            m.POPUP_Skip = UnityHost.SceneObject("Canvas/POPUP_Skip");
            m.tabManager = ShopTabs(m.POPUP_Skip, 5, -1);
            m.SkipTimesButtons = Children<Button>(m.POPUP_Skip, "Tab1", "Tab2", "Tab3", "Tab4", "Tab5");
            m.decideButton = UnityHost.SceneObject("Canvas/POPUP_Skip/DecideButton").GetComponent<Button>();
            Button(m.decideButton.gameObject, m.MiniGameSkip);
            Button(UnityHost.SceneObject("Canvas/POPUP_Skip/CloseButton"), () => m.POPUP_Skip.SetActive(false));
            m.POPUP_Skip.SetActive(false);
            // stamina refill with gems
            ReplenishManager r = ShopAdd<ReplenishManager>("Canvas/POPUP_Replenish");
            m.POPUP_Replenish = r.gameObject;
            r.miniGameManager = m;
            r.parentObject = m.POPUP_Replenish;
            r.replenishText = ShopText("Canvas/POPUP_Replenish/Text");
            Button(UnityHost.SceneObject("Canvas/POPUP_Replenish/RecoverButton"), r.ReplenishMiniGameGauge);
            Button(UnityHost.SceneObject("Canvas/POPUP_Replenish/CloseButton"), () => m.POPUP_Replenish.SetActive(false));
            m.POPUP_Replenish.SetActive(false);
            m.POPUP_PurchaseGems = ShopPurchaseGems("Canvas/PurchaseGems");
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
            foreach (Button b in new[] { r.playMoreButton, r.event_PlayMoreButton }) Button(b.gameObject, r.PlayMore);
            foreach (Button b in new[] { r.adRewardButton, r.event_AdRewardButton }) Button(b.gameObject, r.ShowAds);
            Button(r.event_GoEventButton.gameObject, () => r.changeSceneAsync.LoadSceneAsync("Event"));
            Button(UnityHost.SceneObject("Canvas/MiniGameResult/BackButton"), () => r.changeSceneAsync.LoadSceneAsync("MiniGame"));
            ShopSettle();
        });
    }

    static ChangeSceneAsync ShopChangeScene()
    {
        return ShopAdd<ChangeSceneAsync>("ChangeSceneAsync");
    }

    static Text ShopText(string path)
    {
        return UnityHost.SceneObject(path).GetComponent<Text>();
    }

    /// <summary>A row of tabs (Tab1..n, each with ON/OFF) under a parent, each tab's button choosing it.</summary>
    static TabManager ShopTabs(GameObject parent, int count, int first)
    {
        TabManager tabs = parent.AddComponent<TabManager>();
        shopFilled.AddRange(ShopPlaceholders(tabs));
        tabs.tabNo = first;
        for (int i = 0; i < count; i++)
        {
            int no = i;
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

    /// <summary>The end of a scene's build: placeholders of references the scene set are dropped, and references to project
    /// scripts that the scene leaves empty go back to null (their placeholders would run as scripts of the scene).</summary>
    static void ShopSettle()
    {
        foreach (Tuple<Component, FieldInfo, UnityEngine.Object> p in shopFilled)
        {
            bool kept = p.Item2.GetValue(p.Item1) == (object)p.Item3;
            if (kept && !(p.Item3 is MonoBehaviour)) continue;
            if (kept) p.Item2.SetValue(p.Item1, null);
            ShopDrop(p.Item3 is Component part ? part.gameObject : (GameObject)p.Item3);
        }
        shopFilled.Clear();
    }

    static void ShopDrop(GameObject go)
    {
        if (go == null) return;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            foreach (Tuple<Component, FieldInfo, UnityEngine.Object> p in ShopPlaceholders(mb).ToList())
                ShopDrop(p.Item3 is Component part ? part.gameObject : (GameObject)p.Item3);
        UnityEngine.Object.DestroyImmediate(go);
    }

    static string PathOf(GameObject go)
    {
        string p = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
        return p;
    }
}
