using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

// Scenes and prefabs are not written: a scene is the short list of root components that the start creates when
// SceneManager.LoadScene(name) is called, and a prefab that the code spawns or loads by name is a blank placeholder
// GameObject carrying the components its callers expect.
public static partial class Scenes
{
    public const string First = "Login";

    public static readonly Assembly GameAssembly = typeof(Singleton<>).Assembly;

    // The root components of each scene, in the order they are created, and the prefabs whose components are not
    // (only) the class of the same name. Each part of the game adds its own in its Scenes.*.cs file.
    static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]>();
    static readonly Dictionary<string, string[]> prefabs = new Dictionary<string, string[]>();

    static Scenes()
    {
        AddLogin();
        AddLobby();
        AddGamePlay();
        AddTools();
    }

    static void Scene(string name, params string[] rootComponents)
    {
        scenes[name] = rootComponents;
    }

    static void Prefab(string name, params string[] components)
    {
        prefabs[name] = components;
    }

    public static void Install()
    {
        SceneManager.SceneBuilder = Build;
        Resources.PrefabFactory = MakePrefab;
    }

    static void Build(string name)
    {
        if (!scenes.TryGetValue(name, out string[] roots))
            throw new ArgumentException("no scene " + name);
        foreach (string typeName in roots)
        {
            var go = new GameObject(typeName);
            go.AddComponent(GameAssembly.GetType(typeName, true));
        }
    }

    static GameObject MakePrefab(string path)
    {
        string name = path.Substring(path.LastIndexOf('/') + 1);
        var go = new GameObject(name);
        if (prefabs.TryGetValue(name, out string[] components))
        {
            foreach (string typeName in components)
                go.AddComponent(GameAssembly.GetType(typeName, true));
        }
        else
        {
            Type type = GameAssembly.GetType(name);
            if (type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                go.AddComponent(type);
        }
        return go;
    }

    public static IEnumerable<GameObject> Roots()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
    }

    // The board's cells, when a level is on screen.
    public static string DescribeBoard()
    {
        return null;
    }
}
