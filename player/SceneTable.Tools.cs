// The scene table's part for the studio's content tools: StoryList/StoryManager, EventList/EventManager,
// EventRoute_List/EventRoute_Manager, EventRoute_Scenario_List/EventRoute_Scenario_Manager, ItemList/ItemManager,
// ShopList/ShopManager, CommentList/CommentManager, StillManager, ResourcesUpLoad, WebTest.
// Each tool's form has its UI fields on child objects named after the fields; each list instantiates its row prefab.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Registers the row prefabs' wiring first, then each tool's list and form scenes.
    /// </summary>
    static partial void ToolScenes()
    {
        // A null path means each field's child is found by the field's own name.
        UnityHost.RegisterPrefab("Tools/StoryListObject", p => ToolFields(p.AddComponent<CreateStoryListObjectScript>(), null));
        UnityHost.RegisterPrefab("Tools/EventListObject", p => ToolFields(p.AddComponent<CreateEventListObjectScript>(), null));
        UnityHost.RegisterPrefab("Tools/EventRouteListObject", p => ToolFields(p.AddComponent<CreateEventRoot_ListObjectScript>(), null));
        UnityHost.RegisterPrefab("Tools/EventRouteScenarioListObject", p => ToolFields(p.AddComponent<CreateEventRoot_Scenario_ListObjectScript>(), null));
        UnityHost.RegisterPrefab("Tools/ItemListObject", p => ToolFields(p.AddComponent<ItemListObjectScript>(), null));
        UnityHost.RegisterPrefab("Tools/ShopListObject", p => ToolFields(p.AddComponent<CreateShopListObjectScript>(), null));
        UnityHost.RegisterPrefab("Tools/StillRegistration", p =>
        {
            ToolFields(p.AddComponent<CreateStillRegistration>(), null);
            // The open state has two choices, at positions 0 and 1.
            p.GetComponent<CreateStillRegistration>().openType.options = ToolOptions("未開放", "開放");
            // Each row wires its own four buttons; Up moves the row by -1 and Down by +1.
            p.AddComponent<PrefabButtons>().wire = r =>
            {
                CreateStillRegistration row = r.GetComponent<CreateStillRegistration>();
                Button(r.transform.Find("PushAdd").gameObject, row.PushAdd);
                Button(r.transform.Find("PushDelete").gameObject, row.PushDelete);
                Button(r.transform.Find("PushUp").gameObject, () => row.PushMove(-1));
                Button(r.transform.Find("PushDown").gameObject, () => row.PushMove(1));
            };
        });

        Scene("StoryList", () =>
        {
            // The first argument is the list's field that receives the prefab loaded from the
            // second.
            CreateStoryList list = ToolList<CreateStoryList>("storyListObjectPrefab", "Tools/StoryListObject");
            Button(UnityHost.SceneObject("Canvas/NewButton"), list.EditNewItemRegistrationData);
        });
        Scene("StoryManager", () =>
        {
            CreateStoryManager story = ToolForm<CreateStoryManager>();
            // The scenario dropdown loads data, and the two select dropdowns run the select check.
            StoryForm(story, story.GetScenarioData, story.HonbunSelectCheck);
            Button(UnityHost.SceneObject("Canvas/SaveButton"), story.PushStoryText);
            Button(UnityHost.SceneObject("Canvas/PreviewButton"), story.PreView);
            Button(UnityHost.SceneObject("Canvas/ReturnButton"), story.ReturnStoryList);
        });

        Scene("EventList", () =>
        {
            CreateEventList list = ToolList<CreateEventList>("eventListObjectPrefab", "Tools/EventListObject");
            Button(UnityHost.SceneObject("Canvas/NewButton"), list.EditNewEventRegistrationData);
        });
        Scene("EventManager", () =>
        {
            CreateEventManager ev = ToolForm<CreateEventManager>();
            Button(UnityHost.SceneObject("Canvas/SaveButton"), ev.PushEventRegistration);
            Button(UnityHost.SceneObject("Canvas/ReturnButton"), ev.ReturnEventList);
        });
        Scene("EventRoute_List", () =>
        {
            CreateEventRoot_List list = ToolList<CreateEventRoot_List>("eventroot_ListObjectPrefab", "Tools/EventRouteListObject");
            Button(UnityHost.SceneObject("Canvas/NewButton"), list.EditNewEventRoot_RegistrationData);
            Button(UnityHost.SceneObject("Canvas/ReturnButton"), list.ReturnScene);
        });
        Scene("EventRoute_Manager", () =>
        {
            CreateEventRoot_Manager route = ToolForm<CreateEventRoot_Manager>();
            // Three type choices whose text is their own index.
            route.dropdown_type.options = ToolOptions("0", "1", "2");
            Button(UnityHost.SceneObject("Canvas/SaveButton"), route.PushEventRoute_Registration);
            Button(UnityHost.SceneObject("Canvas/ReturnButton"), route.ReturnEventRoute_List);
        });
        Scene("EventRoute_Scenario_List", () =>
        {
            CreateEventRoot_Scenario_List list = ToolList<CreateEventRoot_Scenario_List>("eventroot_Scenario_ListObjectPrefab", "Tools/EventRouteScenarioListObject");
            Button(UnityHost.SceneObject("Canvas/NewButton"), list.EditNewEventRoute_Scenario_RegistrationData);
            Button(UnityHost.SceneObject("Canvas/ReturnButton"), list.ReturnScene);
        });
        Scene("EventRoute_Scenario_Manager", () =>
        {
            CreateEventRoot_Scenario_Manager scenario = ToolForm<CreateEventRoot_Scenario_Manager>();
            StoryForm(scenario, scenario.GetScenarioData, scenario.HonbunSelectCheck);
            Button(UnityHost.SceneObject("Canvas/SaveButton"), scenario.PushStoryText);
            Button(UnityHost.SceneObject("Canvas/PreviewButton"), scenario.PreView);
            Button(UnityHost.SceneObject("Canvas/ReturnButton"), scenario.ReturnEventRoute_Scenario_List);
        });

        Scene("ItemList", () =>
        {
            CreateItemList list = ToolList<CreateItemList>("itemListObjectPrefab", "Tools/ItemListObject");
            Button(UnityHost.SceneObject("Canvas/NewButton"), list.EditNewItemRegistrationData);
        });
        Scene("ItemManager", () =>
        {
            ItemManager item = ToolForm<ItemManager>();
            item.dropdown_type.options = ToolOptions("0", "1", "2");
            Button(UnityHost.SceneObject("Canvas/SaveButton"), item.PushItemRegistration);
            Button(UnityHost.SceneObject("Canvas/ImageButton"), item.GetImage);
            Button(UnityHost.SceneObject("Canvas/ReturnButton"), item.ReturnItemList);
        });
        Scene("ShopList", () =>
        {
            CreateShopList list = ToolList<CreateShopList>("shopListObjectPrefab", "Tools/ShopListObject");
            Button(UnityHost.SceneObject("Canvas/NewButton"), list.EditNewEventRegistrationData);
        });
        Scene("ShopManager", () =>
        {
            CreateShopManager shop = ToolForm<CreateShopManager>();
            // Six type choices, "0" to "5", each matching its index.
            shop.dropdown_type.options = ToolOptions("0", "1", "2", "3", "4", "5");
            Button(UnityHost.SceneObject("Canvas/SaveButton"), shop.PushShopRegistration);
            Button(UnityHost.SceneObject("Canvas/ImageButton"), shop.GetImage);
            Button(UnityHost.SceneObject("Canvas/ReturnButton"), shop.ReturnShopList);
        });
        // the comment tool: a copy of the shop tool on the dev server; nothing loads its scenes (the player's `scene`)
        Scene("CommentList", () =>
        {
            // Reuses the shop tool's prefab field name and row prefab, so CommentDataList needs a
            // field named shopListObjectPrefab.
            CommentDataList list = ToolList<CommentDataList>("shopListObjectPrefab", "Tools/ShopListObject");
            Button(UnityHost.SceneObject("Canvas/NewButton"), list.EditNewEventRegistrationData);
        });
        Scene("CommentManager", () =>
        {
            CommentDataCreateManager comment = ToolForm<CommentDataCreateManager>();
            Button(UnityHost.SceneObject("Canvas/SaveButton"), comment.PushShopRegistration);
            Button(UnityHost.SceneObject("Canvas/ReturnButton"), comment.ReturnShopList);
        });

        Scene("StillManager", () =>
        {
            // Unlike the other forms, this one is wired field by field by name instead of through
            // ToolFields.
            CreateStillManager still = UnityHost.SceneObject("Canvas/Tool", typeof(CreateStillManager)).GetComponent<CreateStillManager>();
            Set(still, "Content", UnityHost.SceneObject("Canvas/Scroll View/Viewport/Content"));
            Set(still, "stillRegistration_prefab", Resources.Load<GameObject>("Tools/StillRegistration"));
            Dropdown file = UnityHost.SceneObject("Canvas/RegistrationFile", typeof(Dropdown)).GetComponent<Dropdown>();
            file.captionText = UnityHost.SceneObject("Canvas/RegistrationFile/Label", typeof(Text)).GetComponent<Text>();
            file.options = ToolOptions("StillRegistration_1", "StillRegistration_2", "StillRegistration_3");
            // Choosing another file reloads the still data.
            file.onValueChanged.AddListener(v => still.GetStillRegistrationData());
            Set(still, "dropdown_RegistrationFile", file);
            Button(UnityHost.SceneObject("Canvas/AddButton"), still.AddStillRegistration);
            Button(UnityHost.SceneObject("Canvas/SaveButton"), still.PushStillRegistration);
        });

        // Only the UI fields are bound; this scene wires no buttons.
        Scene("ResourcesUpLoad", () => ToolForm<ResourcesUpLoad>());

        // a web request check: posts its scenario_id to its URL (set in the scene) and logs the answer
        Scene("WebTest", () =>
        {
            TestWebRequest test = UnityHost.SceneObject("TestWebRequest", typeof(TestWebRequest)).GetComponent<TestWebRequest>();
            test.URL = "http://scenario-host.example/sharefile/Test/php/GetScenarioList.php";
            test.scenario_id = "1";
        });
    }

    /// <summary>A tool's form "Canvas/Tool" with each UI field on a child named after it (the two-choice fields of a
    /// story form grouped under HonbunNNSelect, which its select dropdown shows and hides).</summary>
    static T ToolForm<T>() where T : Component
    {
        // Maps a field to its child path, e.g. "inputfield_honbun01Select02" becomes
        // "Honbun01Select/inputfield_honbun01Select02", while other names stay as they are.
        Func<string, string> path = name =>
        {
            // Matches only honbun numbers 01–09, since the pattern requires a 0 before the digit.
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(name, "^inputfield_honbun0(\\d)Select0\\d");
            return m.Success ? "Honbun0" + m.Groups[1].Value + "Select/" + name : name;
        };
        GameObject tool = UnityHost.SceneObject("Canvas/Tool");
        ToolFields(typeof(T), tool, null, path); // the fields first: they start before the form (an InputFieldCustom finds its Scrollbar in Start)
        // The form is added only after the first pass has walked every field path.
        T form = tool.AddComponent<T>();
        // The second pass repeats the lookups and this time assigns them to the new form.
        ToolFields(typeof(T), tool, form, path);
        return form;
    }

    /// <summary>
    /// Uses the component's own type and object.
    /// </summary>
    static void ToolFields(Component c, Func<string, string> path) { ToolFields(c.GetType(), c.gameObject, c, path); }

    /// <summary>Points each serialized UI field of a component at a child of its object (path from the field name).</summary>
    static void ToolFields(Type type, GameObject go, Component c, Func<string, string> path)
    {
        // Walks from the type up to, but not into, MonoBehaviour; DeclaredOnly makes each level
        // give only its own fields, so none is visited twice.
        for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only UI-component fields (Text, Button, Dropdown and the like) that Unity would
                // serialize are bound: public ones or those marked SerializeField.
                if (!typeof(UIBehaviour).IsAssignableFrom(f.FieldType) || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                Transform child = go.transform;
                // Each path segment is found under the last, e.g. "Honbun01Select" and then its
                // child "inputfield_honbun01Select02".
                foreach (string part in (path == null ? f.Name : path(f.Name)).Split('/')) child = child.Find(part);
                // Takes the component of the field's declared type from that child.
                Component ui = child.GetComponent(f.FieldType);
                // With no component given (the first pass in ToolForm), nothing is assigned.
                if (c == null) continue;
                Set(c, f.Name, ui);
                // A Dropdown's caption is its child named Label.
                if (ui is Dropdown d) d.captionText = child.Find("Label").GetComponent<Text>();
            }
    }

    /// <summary>A tool's list "Canvas/Tool": its content object and the row prefab it instantiates.</summary>
    static T ToolList<T>(string prefabField, string prefab) where T : Component
    {
        // The list sits on "Canvas/Tool", found or made with T on it.
        T list = UnityHost.SceneObject("Canvas/Tool", typeof(T)).GetComponent<T>();
        Set(list, "contentObj", UnityHost.SceneObject("Canvas/Scroll View/Viewport/Content"));
        Set(list, prefabField, Resources.Load<GameObject>(prefab));
        return list;
    }

    /// <summary>The story forms' dropdowns: the scenario file (loads it), the ticket, the two select switches.</summary>
    static void StoryForm(Component form, UnityEngine.Events.UnityAction load, UnityEngine.Events.UnityAction selectCheck)
    {
        // Finds a field by name, public or not, and casts its value to Dropdown.
        Func<string, Dropdown> get = n => (Dropdown)form.GetType().GetField(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(form);
        get("dropdown").onValueChanged.AddListener(v => load());
        get("dropdown_ticket").options = ToolOptions("0", "1", "2", "3");
        // Both select dropdowns get the no-choice/has-choice options and rerun the select check on
        // any change.
        foreach (string n in new[] { "dropdown_honbun01Select", "dropdown_honbun02Select" })
        {
            get(n).options = ToolOptions("選択肢なし", "選択肢あり");
            get(n).onValueChanged.AddListener(v => selectCheck());
        }
    }

    static System.Collections.Generic.List<Dropdown.OptionData> ToolOptions(params string[] texts)
    {
        // One option per string, in order, so option index equals argument position.
        return new System.Collections.Generic.List<Dropdown.OptionData>(Array.ConvertAll(texts, t => new Dropdown.OptionData(t)));
    }

}
