// The scene table's part for the story hub: Story, StorySelectRoute, StorySelectEnd, StoryMission, StoryMissionAffection
// (StoryManager with its gem refill canvases and popups), SelectCharacter (also as the console's RouteSelect), ChangeName, BirthDayRegist.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Registers the four popup prefabs, then the hub scenes, which all share StoryHub and, for
    /// route scenes, StoryRoutes.
    /// </summary>
    static partial void StoryScenes()
    {
        // the popups the hub and its refills instantiate
        UnityHost.RegisterPrefab("Prefab/IncreasedAffection", p => StoryPopup<IncrasedAffectionManager>(p));
        UnityHost.RegisterPrefab("Prefab/IncreasedMission", p => StoryPopup<IncrasedMissionManager>(p));
        UnityHost.RegisterPrefab("Prefab/IncreasedEventAffection", p => StoryPopup<IncrasedEventAffectionManager>(p));
        UnityHost.RegisterPrefab("Prefab/IncreasedEventMission", p => StoryPopup<IncrasedEventMissionManager>(p));

        Scene("Story", () =>
        {
            StoryManager story = StoryHub(StoryManager.SceneName.Story, "Prefab/IncreasedAffection");
            story.nextStoryText = UnityHost.SceneObject("Canvas/NextStory", typeof(Text)).GetComponent<Text>();
            story.trustText = UnityHost.SceneObject("Canvas/Trust", typeof(Text)).GetComponent<Text>();
            story.pointText = UnityHost.SceneObject("Canvas/Point", typeof(Text)).GetComponent<Text>();
            Button(UnityHost.SceneObject("Canvas/StartButton"), story.StartNextStory);
            Button(UnityHost.SceneObject("Canvas/StoryGauge/ReplenishButton"), () => story.PurchaseOrReplenishStoryGauge(0));
            // skipButton is set inside StoryHub, so StoryHub must run before this line.
            Button(story.skipButton.gameObject, story.PrologueSkip);
            // The return scene is set before leaving, while Story is still the current scene.
            Button(UnityHost.SceneObject("Canvas/SelectCharacterButton"), () => { story.changeSceneAsync.SetReturnScene(); story.changeSceneAsync.LoadSceneAsync("SelectCharacter"); });
        });
        // true wires both the normal and the happy route; the mission scenes pass false and get
        // only the normal one.
        Scene("StorySelectRoute", () => StoryRoutes(StoryHub(StoryManager.SceneName.StorySelectRoute, "Prefab/IncreasedAffection"), true));
        Scene("StorySelectEnd", () => StoryRoutes(StoryHub(StoryManager.SceneName.StorySelectEnd, "Prefab/IncreasedAffection"), true));
        // The only hub with the mission popup, and the only one whose first refill canvas has
        // mission buttons.
        Scene("StoryMission", () => StoryRoutes(StoryHub(StoryManager.SceneName.StoryMission, "Prefab/IncreasedMission"), false));
        Scene("StoryMissionAffection", () =>
        {
            // Uses the affection popup, and its refill's point buttons call ReplenishAffection,
            // since the mission flag in StoryHub is set only for StoryMission.
            StoryManager story = StoryHub(StoryManager.SceneName.StoryMissionAffection, "Prefab/IncreasedAffection");
            story.endThumnail = UnityHost.SceneObject("Canvas/EndThumnail", typeof(Image)).GetComponent<Image>();
            story.text_Story = UnityHost.SceneObject("Canvas/Text_Story");
            story.text_Ending = UnityHost.SceneObject("Canvas/Text_Ending");
            StoryRoutes(story, false);
        });

        // One setup serves two scene names, so both scenes get the same objects and buttons.
        Action selectCharacter = () =>
        {
            SelectCharacter select = StoryComponent<SelectCharacter>("Canvas/SelectCharacter");
            select.changeSceneAsync = StoryComponent<ChangeSceneAsync>("ChangeSceneAsync");
            for (int i = 1; i <= 6; i++)
            {
                // A per-iteration copy, so "Chara3" passes 3; capturing `i` itself would pass 7
                // for every button.
                int no = i;
                Button(UnityHost.SceneObject("Canvas/SelectCharacter/Chara" + no), () => select.SetSelectCharacter(no));
            }
        };
        Scene("SelectCharacter", selectCharacter);
        Scene("RouteSelect", selectCharacter);   // the console's name entry asks for the route choice under this name

        Scene("ChangeName", () =>
        {
            NameInput_InputField name = StoryComponent<NameInput_InputField>("Canvas/NameInput");
            name.lastNameInputField = UnityHost.SceneObject("Canvas/NameInput/LastName", typeof(InputField)).GetComponent<InputField>();
            name.firstNameInputField = UnityHost.SceneObject("Canvas/NameInput/FirstName", typeof(InputField)).GetComponent<InputField>();
            name.enterButton = UnityHost.SceneObject("Canvas/NameInput/EnterButton").GetComponent<Button>();
            Button(name.enterButton.gameObject, name.Decide);
            name.changeSceneAsync = StoryComponent<ChangeSceneAsync>("ChangeSceneAsync");
        });

        Scene("BirthDayRegist", () =>
        {
            BirthdayMenu menu = StoryComponent<BirthdayMenu>("Canvas/BirthdayMenu");
            menu.DecideButton = UnityHost.SceneObject("Canvas/BirthdayMenu/DecideButton").GetComponent<Button>();
            foreach (string d in new[] { "DropdownYear", "DropdownMonth", "DropdownDay" })
            {
                Dropdown dropdown = UnityHost.SceneObject("Canvas/BirthdayMenu/" + d, typeof(Dropdown)).GetComponent<Dropdown>();
                dropdown.captionText = UnityHost.SceneObject("Canvas/BirthdayMenu/" + d + "/Label", typeof(Text)).GetComponent<Text>();
                // Year and month changes refresh the day list; a change of day itself does not.
                if (d != "DropdownDay") dropdown.onValueChanged.AddListener(v => menu.DropDownDayUpdate());
            }
            Button(menu.DecideButton.gameObject, menu.Regist);
        });
    }

    /// <summary>A story hub scene's StoryManager with its chara images, gauge, gem shop and the two refill canvases.</summary>
    static StoryManager StoryHub(StoryManager.SceneName sceneName, string popup)
    {
        // StoryComponent makes a new "Story" object under Canvas and adds the manager to it.
        StoryManager story = StoryComponent<StoryManager>("Canvas/Story");
        story.sceneName = sceneName;
        story.changeSceneAsync = StoryComponent<ChangeSceneAsync>("ChangeSceneAsync");
        story.skipButton = UnityHost.SceneObject("Canvas/SkipButton").GetComponent<Button>();
        story.charaGameObjects = new GameObject[7];
        // Slot i holds Chara{i}, so index 0 is Chara0 and 6 is Chara6.
        for (int i = 0; i < 7; i++) story.charaGameObjects[i] = UnityHost.SceneObject("Canvas/Chara/Chara" + i);
        GaugeMaskScript gauge = StoryComponent<GaugeMaskScript>("Canvas/StoryGauge");
        gauge.targets = new GameObject[0];
        story.StoryGauge_GaugeMaskScript = gauge;
        // The hub's own popup is the affection one in every scene; the popup argument reaches only
        // the refill canvases.
        story.IncreasedAffection = Resources.Load<GameObject>("Prefab/IncreasedAffection");
        story.PurchaseGemsCanvas = UnityHost.SceneObject("PurchaseGemsCanvas");
        UnityHost.SceneObject("PurchaseGemsCanvas/Message", typeof(Text)).GetComponent<Text>().text = "ダイヤが足りません。ダイヤを購入しますか？";
        Button(UnityHost.SceneObject("PurchaseGemsCanvas/CloseButton"), () => story.PurchaseGemsCanvas.SetActive(false));
        // Hidden only after its close button is wired, so the hub opens it when needed.
        story.PurchaseGemsCanvas.SetActive(false);
        // The first canvas gets mission buttons only in StoryMission; the story-gauge canvas never
        // does.
        story.ReplenishCanvas = StoryReplenishCanvas("ReplenishCanvas", story, popup, sceneName == StoryManager.SceneName.StoryMission);
        story.ReplenishCanvas_StoryGauge = StoryReplenishCanvas("ReplenishCanvas_StoryGauge", story, popup, false);
        return story;
    }

    /// <summary>A route choice / requirement scene's buttons and required-value texts (with or without the happy route).</summary>
    static void StoryRoutes(StoryManager story, bool happy)
    {
        story.currentValueText = UnityHost.SceneObject("Canvas/CurrentValue", typeof(Text)).GetComponent<Text>();
        story.requiredValueNormalText = UnityHost.SceneObject("Canvas/Normal/RequiredValue", typeof(Text)).GetComponent<Text>();
        story.normalRouteButton = UnityHost.SceneObject("Canvas/Normal/RouteButton").GetComponent<Button>();
        story.replenishWithGemsButton_NORMAL = UnityHost.SceneObject("Canvas/Normal/ReplenishWithGemsButton").GetComponent<Button>();
        // The lambda is chosen once at setup: route scenes start route 1, while mission scenes
        // just start the next story.
        Button(story.normalRouteButton.gameObject, happy ? () => story.StartNextStorySelectedRoute(1) : story.StartNextStory);
        Button(story.replenishWithGemsButton_NORMAL.gameObject, () => story.PurchaseOrReplenish(1));
        // Mission scenes stop here, so their scenes need no Happy objects.
        if (!happy) return;
        story.requiredValueHappyText = UnityHost.SceneObject("Canvas/Happy/RequiredValue", typeof(Text)).GetComponent<Text>();
        story.happyRouteButton = UnityHost.SceneObject("Canvas/Happy/RouteButton").GetComponent<Button>();
        story.replenishWithGemsButton = UnityHost.SceneObject("Canvas/Happy/ReplenishWithGemsButton").GetComponent<Button>();
        Button(story.happyRouteButton.gameObject, () => story.StartNextStorySelectedRoute(2));
        Button(story.replenishWithGemsButton.gameObject, () => story.PurchaseOrReplenish(2));
    }

    /// <summary>A gem refill canvas (inactive until the hub opens it): its count text, the 1..5 gem buttons for the
    /// story gauge and for affection (or mission points), a close button, and the popup it shows after a refill.</summary>
    static GameObject StoryReplenishCanvas(string name, StoryManager story, string popup, bool mission)
    {
        // The canvas carries a CanvasGroup, which the refill manager uses below.
        GameObject canvas = UnityHost.SceneObject(name, typeof(CanvasGroup));
        ReplenishManager replenish = StoryComponent<ReplenishManager>(name + "/Replenish");
        replenish.storyManager = story;
        replenish.replenishText = UnityHost.SceneObject(name + "/Replenish/Text", typeof(Text)).GetComponent<Text>();
        replenish.replenishCanvasGroup = canvas.GetComponent<CanvasGroup>();
        replenish.parentObject = canvas;
        replenish.IncreasedAffection = Resources.Load<GameObject>(popup);
        replenish.replenishButtons = new Button[5];
        replenish.replenishAffectionButtons = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            // A per-iteration copy: button i=0 passes 1, and i=4 passes 5.
            int num = i + 1;
            replenish.replenishButtons[i] = UnityHost.SceneObject(name + "/Replenish/Gauge" + num).GetComponent<Button>();
            Button(replenish.replenishButtons[i].gameObject, () => replenish.ReplenishStoryGauge(num));
            replenish.replenishAffectionButtons[i] = UnityHost.SceneObject(name + "/Replenish/Point" + num).GetComponent<Button>();
            // Whether the point buttons refill mission or affection is decided once, per canvas,
            // at setup.
            Button(replenish.replenishAffectionButtons[i].gameObject, mission ? () => replenish.ReplenishMission(num) : () => replenish.ReplenishAffection(num));
        }
        Button(UnityHost.SceneObject(name + "/CloseButton"), () => canvas.SetActive(false));
        canvas.SetActive(false);
        return canvas;
    }

    /// <summary>An "increased" popup prefab: before/now/your-choice texts and its close button (DestroyObject on itself).</summary>
    static void StoryPopup<T>(GameObject prefab) where T : Component
    {
        T popup = prefab.AddComponent<T>();
        // The texts come back in the order asked, matching `fields` position by position:
        // Before→beforeText, Now→nowText, YourChoice→yourChoice.
        Text[] texts = Children<Text>(prefab, "Before", "Now", "YourChoice");
        string[] fields = { "beforeText", "nowText", "yourChoice" };
        for (int i = 0; i < 3; i++)
        {
            // the placeholders filled in by AddComponent give way to the prefab's own texts
            UnityEngine.Object.DestroyImmediate(((Text)popup.GetType().GetField(fields[i]).GetValue(popup)).gameObject);
            // GetField above uses the default lookup, so these three fields must be public on T.
            Set(popup, fields[i], texts[i]);
        }
    }

    /// <summary>A scene's project component on its own object (path "Parent/Name"), its references set by the scene table alone.</summary>
    static T StoryComponent<T>(string path) where T : Component
    {
        // Splits at the last slash: "Canvas/Story" gives name "Story" under "Canvas";
        // "ChangeSceneAsync" has no slash (-1) and becomes a root object.
        int slash = path.LastIndexOf('/');
        GameObject go = new GameObject(path.Substring(slash + 1), typeof(RectTransform));
        // A leading slash (position 0) also leaves the object at the root.
        if (slash > 0) go.transform.SetParent(UnityHost.SceneObject(path.Substring(0, slash)).transform, false);
        return go.AddComponent<T>();
    }
}
