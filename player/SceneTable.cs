// The scene table: what Unity would take from each scene file, which doesn't ship. For each scene name, the root
// objects and the project components that its scripts need, named as the code finds them (README).
using System;
using UnityEngine;

public static class SceneTable
{
    public static void Register()
    {
    }

    static void Scene(string name, params Action[] build)
    {
        UnityHost.RegisterScene(name, () => { foreach (Action b in build) b(); });
    }
}
