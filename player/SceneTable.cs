// The scene table: what Unity would take from each scene file, which doesn't ship. For each scene name, the root
// objects and the project components that its scripts need, named as the code finds them (README).
// Each part of the game registers its scenes in its own file (SceneTable.*.cs).
using System;
using UnityEngine;

public static partial class SceneTable
{
    public static void Register()
    {
        StartScenes();
        AdvScenes();
        StoryScenes();
        MyPageScenes();
        AlbumScenes();
        EventScenes();
        ShopScenes();
        MiniGameScenes();
        ConfigScenes();
        ToolScenes();
        PadScenes();
    }

    static partial void StartScenes();
    static partial void AdvScenes();
    static partial void StoryScenes();
    static partial void MyPageScenes();
    static partial void AlbumScenes();
    static partial void EventScenes();
    static partial void ShopScenes();
    static partial void MiniGameScenes();
    static partial void ConfigScenes();
    static partial void ToolScenes();
    static partial void PadScenes();

    /// <summary>Sets a serialized field of a scene's component, as the scene file would.</summary>
    static void Set(object component, string field, object value)
    {
        System.Reflection.FieldInfo f = component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        f.SetValue(component, value);
    }

    /// <summary>Child objects of a scene object, each with its component T.</summary>
    static T[] Children<T>(GameObject parent, params string[] names) where T : Component
    {
        T[] found = new T[names.Length];
        for (int i = 0; i < names.Length; i++) found[i] = parent.transform.Find(names[i]).GetComponent<T>();
        return found;
    }

    /// <summary>A scene: its builders make the root objects with UnityHost.SceneObject.</summary>
    static void Scene(string name, params Action[] build)
    {
        UnityHost.RegisterScene(name, () => { foreach (Action b in build) b(); });
    }
}

/// <summary>A prefab's buttons as its file wires them: Instantiate doesn't copy listeners added at run time, so each copy wires its own.</summary>
public class PrefabButtons : MonoBehaviour
{
    public Action<GameObject> wire;
    void Awake() { wire(gameObject); }
}
