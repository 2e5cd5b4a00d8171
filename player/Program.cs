// The start: does the engine host's part. Starts the game server stand-in (NBPT_SERVER), sets the data folder, registers the scene table, calls the
// [RuntimeInitializeOnLoadMethod] methods (Startup.RuntimeInit loads the first scene), then runs frames
// and reads the player's commands from stdin (README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Runs 60 frames after start-up, before the first command is read. It then reads one command
    /// per line until the input ends or a line trims to "quit". It always returns 0.
    /// </summary>
    public static int Main(string[] args)
    {
        // A set NBPT_DATA wins over the player-data folder next to the program.
        string data = Environment.GetEnvironmentVariable("NBPT_DATA") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "player-data");
        Start(data);
        UnityHost.Frames(60);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            // An exception from any command is printed as "error: " plus its message, and the loop
            // goes on to the next line, so one bad command does not end the session.
            try { Console.Write(Command(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        return 0;
    }

    /// <summary>What the engine does when the game starts: the data folder, the scene table, the init methods.</summary>
    public static void Start(string dataFolder)
    {
        // The steps run in a fixed order. The server value is set into NBPT_SERVER only when that
        // variable is unset, so a value already in the environment wins. The host is reset before
        // seeding so it knows the data folder. The scene table is registered before the init
        // methods run, because those methods may load a scene by name.
        string server = GameServer.Start(dataFolder);
        if (Environment.GetEnvironmentVariable("NBPT_SERVER") == null) Environment.SetEnvironmentVariable("NBPT_SERVER", server);
        UnityHost.Reset(dataFolder);
        SeedDownloads(dataFolder);
        SceneTable.Register();
        UnityHost.RunInitializeOnLoadMethods(Assembly.Load("NBPT"));
    }

    /// <summary>
    /// What the game's download (its Download scene, not in this code) leaves in the data folder: the asset bundles,
    /// under the names the game looks for. Each folder of AssetBundles/ becomes one bundle (a zip, as the stand-in reads them).
    /// </summary>
    static void SeedDownloads(string dataFolder)
    {
        string target = System.IO.Path.Combine(dataFolder, "AssetBundles");
        Directory.CreateDirectory(target);
        // Each folder under the program's own AssetBundles directory becomes one zip, named by
        // passing the folder name through Encrypt_Decrypt.EncryptionString. For example, folder
        // AssetBundles/x becomes dataFolder/AssetBundles/ followed by EncryptionString("x").
        foreach (string dir in Directory.GetDirectories(System.IO.Path.Combine(AppContext.BaseDirectory, "AssetBundles")))
        {
            string bundle = System.IO.Path.Combine(target, Encrypt_Decrypt.EncryptionString(System.IO.Path.GetFileName(dir)));
            // An existing bundle file is kept as it is. To rebuild a bundle after its folder
            // changes, the file in the data folder must be deleted first.
            if (!File.Exists(bundle)) System.IO.Compression.ZipFile.CreateFromDirectory(dir, bundle);
        }
    }

    /// <summary>Runs one command of the player and returns what it prints.</summary>
    public static string Command(string line)
    {
        // The line is split into at most three parts, so the last part keeps its spaces. For
        // example, "type Canvas/ServerLayer/InputField abc def" gives the name
        // "Canvas/ServerLayer/InputField" and the text "abc def".
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        // An empty or all-space line only advances 60 frames.
        if (words.Length == 0) { UnityHost.Frames(60); return string.Empty; }
        string arg = words.Length > 1 ? words[1] : null;
        string rest = words.Length > 2 ? words[2] : null;
        switch (words[0])
        {
            case "frames":
                // A count that is not a number makes int.Parse throw, and Main prints that as an
                // error.
                UnityHost.Frames(arg == null ? 60 : int.Parse(arg));
                return string.Empty;
            case "scene":
                SceneManager.LoadScene(arg);
                UnityHost.Frame();
                return string.Empty;
            case "key":
                Input.Press(arg);
                UnityHost.Frame();
                return string.Empty;
            case "click":
                // The name and the rest are joined again so object names with spaces work: "click
                // Start Button" looks up "Start Button".
                return Click(arg + (rest != null ? " " + rest : ""));
            case "type":
                GameObject field = Find(arg);
                InputField input = field != null ? Get<InputField>(field) : null;
                if (input == null) return "no active InputField " + arg + "\n";
                input.TypeAndEndEdit(rest ?? string.Empty);
                return string.Empty;
            case "call":
                return Call(arg, rest);
            case "show":
                return Show();
            default:
                return "commands: frames N | click NAME | call Type.Method [ARG] | type NAME TEXT | key KEY | scene NAME | show | quit\n";
        }
    }

    /// <summary>
    /// GameObject.Find is tried first. If it finds nothing, every object from Objects() is compared
    /// by plain name or by full path, such as "Canvas/Menu/SkipButton", and the first match is
    /// returned.
    /// </summary>
    static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go != null) return go;
        foreach (GameObject o in Objects()) if (o.name == name || Path(o) == name) return o;
        return null;
    }

    /// <summary>
    /// Returns the first component of type T on the object, or null when there is none. The class
    /// constraint is what allows the null return.
    /// </summary>
    static T Get<T>(GameObject go) where T : class
    {
        T[] found = go.GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }

    static string Click(string name)
    {
        GameObject go = Find(name);
        if (go == null) return "no active object " + name + "\n";
        // a tap: the pointer enters, goes down, comes up (a click) and leaves
        PointerEventData data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pressPosition = Input.mousePosition };
        // ExecuteHierarchy sends each event to the object or its nearest parent that handles it.
        // Only the click step decides the result: clicked is null when nothing up the hierarchy
        // implements IPointerClickHandler.
        ExecuteEvents.ExecuteHierarchy<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
        ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data));
        ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        GameObject clicked = ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(go, h => h.OnPointerExit(data));
        return clicked == null ? "nothing on " + name + " answers a click\n" : string.Empty;
    }

    static string Call(string target, string arg)
    {
        // For "ADVManager.SkipAPP", typeName is "ADVManager" and method is "SkipAPP". The type
        // name is compared without its namespace.
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
        foreach (GameObject go in Objects())
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                // Only the first active and enabled component with that type name is searched. If
                // it has no matching method, the command returns at once and other components of
                // the same type are not tried.
                if (mb.GetType().Name != typeName || !mb.isActiveAndEnabled) continue;
                foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    // With no argument only parameterless methods match; with an argument only
                    // methods with exactly one parameter match.
                    if (m.Name != method || ps.Length != (arg == null ? 0 : 1)) continue;
                    object[] values = arg == null ? new object[0] : new[] { Convert(arg, ps[0].ParameterType) };
                    object result = m.Invoke(mb, values);
                    // A method that returns an IEnumerator is started as a coroutine on the same
                    // component, so its body runs in the following frames.
                    if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                    return string.Empty;
                }
                return "no public method " + method + " on " + typeName + "\n";
            }
        return "no active " + typeName + "\n";
    }

    static object Convert(string value, Type type)
    {
        // A GameObject argument is looked up by name and may be null. An enum is parsed from its
        // member name. Anything else goes through ChangeType with the invariant culture, so "0.5"
        // always reads as one half.
        if (type == typeof(GameObject)) return Find(value);
        if (type.IsEnum) return Enum.Parse(type, value);
        return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Lists the active scene's name, then each object's InputField text and every non-empty Text.
    /// Line breaks inside a Text are escaped as \n so each item stays on one output line.
    /// </summary>
    static string Show()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("scene ").Append(SceneManager.GetActiveScene().name).Append('\n');
        foreach (GameObject go in Objects())
        {
            foreach (InputField f in go.GetComponents<InputField>()) sb.Append(Path(go)).Append(" [input] \"").Append(f.text).Append("\"\n");
            foreach (Text t in go.GetComponents<Text>())
                if (t.text.Length > 0) sb.Append(Path(go)).Append(": \"").Append(t.text.Replace("\n", "\\n")).Append("\"\n");
        }
        return sb.ToString();
    }

    static IEnumerable<GameObject> Objects()
    {
        // GetComponentsInChildren without arguments skips inactive children. Together with the
        // root filter, this means only objects active in the hierarchy are listed.
        foreach (GameObject root in SceneRoots())
            foreach (Transform t in root.GetComponentsInChildren<Transform>()) yield return t.gameObject;
    }

    static List<GameObject> SceneRoots()
    {
        List<GameObject> roots = new List<GameObject>();
        // FindObjectsOfTypeAll also returns inactive objects, so roots are kept only when they
        // have no parent and are active in the hierarchy.
        foreach (Transform t in UnityEngine.Object.FindObjectsOfTypeAll<Transform>())
            if (t.parent == null && t.gameObject.activeInHierarchy) roots.Add(t.gameObject);
        return roots;
    }

    static string Path(GameObject go)
    {
        string p = go.name;
        // Walks up to the root and prepends each parent's name, giving for example
        // "Canvas/Menu/SkipButton".
        for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
        return p;
    }
}
