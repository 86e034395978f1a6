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
    // What the editor would have wired in a scene after its roots exist, and the lengths of serialized arrays/lists.
    static readonly Dictionary<string, Action> sceneSetups = new Dictionary<string, Action>();
    // The serialized values a prefab holds beyond its references (plain data the editor saved in it), by prefab name.
    static readonly Dictionary<string, Action<GameObject>> prefabSetups = new Dictionary<string, Action<GameObject>>();
    static readonly Dictionary<string, int> lengths = new Dictionary<string, int>();
    static readonly HashSet<string> empties = new HashSet<string>();

    static Scenes()
    {
        AddLogin();
        AddLobby();
        AddGamePlay();
        AddShop();
        AddSocial();
        AddEvents();
        AddContent();
        AddTools();
    }

    static void Scene(string name, params string[] rootComponents)
    {
        scenes[name] = rootComponents;
    }

    // A component is "Type" (on the prefab's root) or "Child/Path:Type" (on that child, made when missing; "Child/Path:"
    // makes the child alone);
    // "!field": that serialized reference of the root's components is left empty in the prefab (no placeholder);
    // "field=Prefab": that reference points at another prefab asset (Resources.Load), as the editor links a prefab;
    // "~Child/Path": that child is inactive (a row the code copies, standing for a prefab asset outside the scene).
    // A prefab is named by its last path segment, or by its whole Resources path where two prefabs share a name.
    static void Prefab(string name, params string[] components)
    {
        prefabs[name] = components;
    }

    static void SceneSetup(string name, Action setup)
    {
        sceneSetups[name] = setup;
    }

    static void PrefabSetup(string name, Action<GameObject> setup)
    {
        prefabSetups[name] = setup;
    }

    // The length of a serialized array or list field ("Type.field") when a component gets its placeholders.
    static void Length(string typeAndField, int length)
    {
        lengths[typeAndField] = length;
    }

    // A serialized reference ("Type.field") that the scene or prefab leaves empty: the code sets it while running.
    static void Empty(string typeAndField)
    {
        empties.Add(typeAndField);
    }

    public static void Install()
    {
        SceneManager.SceneBuilder = Build;
        Resources.PrefabFactory = MakePrefab;
        UnityEngine.Object.SerializedLength = (type, field) => lengths.TryGetValue(type.Name + "." + field, out int n) ? n : 0;
        UnityEngine.Object.SerializedEmpty = (type, field) => empties.Contains(type.Name + "." + field);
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
        if (sceneSetups.TryGetValue(name, out Action setup))
            setup();
    }

    static GameObject MakePrefab(string path)
    {
        string name = path.Substring(path.LastIndexOf('/') + 1);
        var go = new GameObject(name);
        if (prefabs.TryGetValue(path, out string[] components) || prefabs.TryGetValue(name, out components))
        {
            foreach (string spec in components)
            {
                if (spec.StartsWith("!"))
                {
                    LeaveEmpty(go, spec.Substring(1));
                    continue;
                }
                if (spec.StartsWith("~"))
                {
                    Child(go.transform, spec.Substring(1)).gameObject.SetActive(false);
                    continue;
                }
                int eq = spec.IndexOf('=');
                if (eq > 0)
                {
                    LinkPrefab(go, spec.Substring(0, eq), spec.Substring(eq + 1));
                    continue;
                }
                int colon = spec.IndexOf(':');
                GameObject owner = colon < 0 ? go : Child(go.transform, spec.Substring(0, colon)).gameObject;
                string typeName = spec.Substring(colon + 1);
                if (typeName.Length == 0)
                    continue;
                Assembly stubs = typeof(GameObject).Assembly;
                owner.AddComponent(GameAssembly.GetType(typeName) ?? stubs.GetType(typeName) ?? stubs.GetType("UnityEngine." + typeName)
                    ?? stubs.GetType("UnityEngine.UI." + typeName, true));
            }
            WireOwnComponents(go);
        }
        else
        {
            Type type = GameAssembly.GetType(name);
            if (type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                go.AddComponent(type);
                // a popup's prefab carries the PopupTween its code gets to show and close it
                if (IsPopup(type))
                    go.AddComponent(GameAssembly.GetType("PopupTween", true));
            }
        }
        // a popup's prefab is kept with its Switch (the part on screen) off until the popup is shown
        foreach (MonoBehaviour popup in go.GetComponents<MonoBehaviour>())
            if (IsPopup(popup.GetType()) && popup.GetType().GetField("Switch", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(popup) is GameObject switchObject)
                switchObject.SetActive(false);
        if (prefabSetups.TryGetValue(name, out Action<GameObject> prefabSetup))
            prefabSetup(go);
        return go;
    }

    static bool IsPopup(Type type)
    {
        for (Type t = type.BaseType; t != null; t = t.BaseType)
            if (t.IsGenericType && t.GetGenericTypeDefinition().Name.StartsWith("PopupSingleton"))
                return true;
        return false;
    }

    static Transform Child(Transform parent, string path)
    {
        foreach (string part in path.Split('/'))
        {
            Transform next = parent.Find(part);
            if (next == null)
            {
                next = new GameObject(part).transform;
                next.SetParent(parent, false);
            }
            parent = next;
        }
        return parent;
    }

    static void LeaveEmpty(GameObject go, string fieldName)
    {
        foreach (MonoBehaviour owner in go.GetComponents<MonoBehaviour>())
        {
            FieldInfo field = owner.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null)
                continue;
            var value = field.GetValue(owner) as UnityEngine.Object;
            field.SetValue(owner, null);
            GameObject placeholder = value is Component c ? c.gameObject : value as GameObject;
            if (placeholder != null && placeholder.transform.parent == go.transform && placeholder.name == fieldName)
                UnityEngine.Object.DestroyImmediate(placeholder);
        }
    }

    static void LinkPrefab(GameObject go, string fieldName, string prefabName)
    {
        LeaveEmpty(go, fieldName);
        GameObject asset = Resources.Load<GameObject>(prefabName);
        foreach (MonoBehaviour owner in go.GetComponents<MonoBehaviour>())
        {
            FieldInfo field = owner.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
                field.SetValue(owner, field.FieldType == typeof(GameObject) ? asset : (object)asset.GetComponent(field.FieldType));
        }
    }

    // A prefab's serialized reference to a component of its own object (as the editor wires it): a field that got a
    // bare placeholder child of its name points at the object's own component of that type instead.
    static void WireOwnComponents(GameObject go)
    {
        foreach (MonoBehaviour owner in go.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (owner.GetType().Assembly != GameAssembly)
                continue;
            for (Type t = owner.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Component).IsAssignableFrom(field.FieldType) || typeof(Transform).IsAssignableFrom(field.FieldType)
                        || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
                        continue;
                    Component own = owner.GetComponent(field.FieldType);
                    var placeholder = field.GetValue(owner) as Component;
                    if (own == null || placeholder == null || own == placeholder || placeholder.gameObject.name != field.Name
                        || placeholder.transform.parent != owner.transform || placeholder.GetComponents<Component>().Length > 2)
                        continue;
                    field.SetValue(owner, own);
                    UnityEngine.Object.DestroyImmediate(placeholder.gameObject);
                }
            }
        }
    }

    public static IEnumerable<GameObject> Roots()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
    }

    // The board's cells, when a level is on screen.
    public static string DescribeBoard()
    {
        return SceneManager.ActiveSceneName == "GamePlay" ? GamePlayBoard() : null;
    }
}
