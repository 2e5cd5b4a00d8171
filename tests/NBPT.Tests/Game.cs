using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the player does: the game server stand-in, a fresh temp data folder, the scene table,
// Startup.RuntimeInit, then frames; presses and reads the screen through the player's own commands.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own folder and no saved
    /// data carries over.
    /// </summary>
    protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "nbpt-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // Cleared before the server and host are set up, so nothing they store is wiped
        // afterwards.
        FreshStatics();
        UnityHost.Log = s => { };
        Environment.SetEnvironmentVariable("NBPT_SERVER", GameServer.Start(dataFolder));   // no test reaches a host the code names
        GameServer.Reset();
        UnityHost.Reset(dataFolder);
        SceneTable.Register();
    }

    /// <summary>Each test is a new run of the program: the game's static state as a new process has it.</summary>
    static void FreshStatics()
    {
        foreach (Type t in typeof(Startup).Assembly.GetTypes())
        {
            // Open generic types have no static fields to set.
            if (t.IsGenericTypeDefinition || t.Name.StartsWith("<")) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (t.TypeInitializer == null) continue;
            // a type initializer runs once per process: call it again as new code
            System.Reflection.Emit.DynamicMethod again = new System.Reflection.Emit.DynamicMethod("again", null, Type.EmptyTypes, t.Module, true);
            System.Reflection.Emit.ILGenerator il = again.GetILGenerator();
            il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            again.Invoke(null, null);
        }
    }

    /// <summary>Starts the game as `dotnet run --project player` does (a restart keeps the data folder).</summary>
    protected void StartGame() { Program.Start(dataFolder); }

    /// <summary>The app started again on the same device (data folder kept).</summary>
    protected void Restart()
    {
        // Host, server and scene table are reset in the same order as in the constructor; only the
        // data folder is kept.
        UnityHost.Reset(dataFolder);
        GameServer.Reset();
        SceneTable.Register();
        StartGame();
    }

    /// <summary>A scene built as the scene table builds one, loaded and run for a frame.</summary>
    protected void LoadScene(string name, Action build)
    {
        UnityHost.RegisterScene(name, build);
        SceneManager.LoadScene(name);
        UnityHost.Frame();
    }

    protected static string Scene { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>Runs frames until the scene is active; fails with what the screen shows if it never comes.</summary>
    protected static void RunUntilScene(string name, int maxFrames = 3000)
    {
        Xunit.Assert.True(UnityHost.RunUntil(() => Scene == name, maxFrames), "scene " + name + " never came; screen:\n" + Show() + Errors());
    }

    protected static void RunUntil(Func<bool> condition, string what, int maxFrames = 3000)
    {
        Xunit.Assert.True(UnityHost.RunUntil(condition, maxFrames), what + "; screen:\n" + Show() + Errors());
    }

    /// <summary>The scenario in Main read to its end: taps, the first of each choice; Main then hands on to Stopover.
    /// Returns what the screen showed on the way.</summary>
    protected static string PlayScenario()
    {
        RunUntilScene("Main");
        string shown = string.Empty;
        // The 50-tap cap makes a scenario that never ends fail the NotEqual below, rather than
        // hang.
        for (int i = 0; i < 50 && Scene == "Main"; i++)
        {
            shown += Show();
            // When a choice is shown, the first one is taken; otherwise the tap goes on.
            Command(GameObject.Find("Canvas_depth1/Select/Select0/SelectButton0") != null ? "click Canvas_depth1/Select/Select0/SelectButton0" : "click TapButton");
            UnityHost.Frames(5);
        }
        Xunit.Assert.NotEqual("Main", Scene);
        return shown;
    }

    protected static string Show() { return Program.Command("show"); }
    protected static string Command(string line) { return Program.Command(line); }
    /// <summary>
    /// A click succeeds only when the command prints nothing.
    /// </summary>
    protected static void Click(string name) { Xunit.Assert.Equal(string.Empty, Program.Command("click " + name)); }

    static string Errors()
    {
        string s = string.Empty;
        foreach (Exception e in UnityHost.Exceptions) s += "\n" + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
        return s;
    }

    public virtual void Dispose()
    {
        UnityHost.Reset(dataFolder);
        GameServer.Reset();
        foreach (string dir in new[] { dataFolder, dataFolder + "-tools" })
            try { if (Directory.Exists(dir)) Directory.Delete(dir, true); } catch (IOException) { }
    }
}
