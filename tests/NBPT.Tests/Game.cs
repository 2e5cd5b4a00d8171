using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player does, in a fresh temp data folder, with the engine stand-in's frames.
public abstract class GameTest : IDisposable
{
    protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "nbpt-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        UnityHost.Log = s => { };
        UnityHost.Reset(dataFolder);
        SceneTable.Register();
    }

    /// <summary>A scene built as the scene table builds one, loaded and run for a frame.</summary>
    protected void LoadScene(string name, Action build)
    {
        UnityHost.RegisterScene(name, build);
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        UnityHost.Frame();
    }

    public virtual void Dispose()
    {
        UnityHost.Reset(dataFolder);
        try { Directory.Delete(dataFolder, true); } catch (IOException) { }
    }
}
