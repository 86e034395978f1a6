using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

// A fresh world for a test: the engine stand-in reset, an empty data folder, the start's scenes installed.
public static class World
{
    public static void Fresh()
    {
        // A new GUID gives each Fresh its own folder. Restart keeps it.
        string folder = Path.Combine(Path.GetTempPath(), "hexa-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("HEXA_DATA_DIR", folder);
        EngineLoop.Reset();
        Scenes.Install();
        NewRun();
    }

    // The app started again on the same device: a new engine world, the same data folder (PlayerPrefs, saved files,
    // the server stand-in's state).
    public static void Restart()
    {
        EngineLoop.Reset();
        Scenes.Install();
        NewRun();
    }

    // A new run of the app: the game's static state back to its first values, the popup queue empty, and the
    // singletons that Application.Quit marked as quitting may be made again.
    static void NewRun()
    {
        GameStatics.Restore();
        POPUP_DEFINE.Clear();
        POPUP_DEFINE.POPUP_STATE = 0;
        foreach (Type type in Scenes.GameAssembly.GetTypes())
        {
            Type parent = type.BaseType;
            // Only a closed generic base has its own static field for each subclass.
            if (parent != null && parent.IsGenericType && !parent.ContainsGenericParameters)
                parent.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, false);
        }
    }

    // A fresh world with the server stand-in running (stop it with GameServerHost.Stop()), the login scene loaded and
    // the guest button pressed; returns once the Lobby scene is loaded.
    public static void LoginAsGuest()
    {
        Fresh();
        GameServerHost.EnsureRunning();
        SceneManager.LoadScene(Scenes.First);
        EngineLoop.RunFor(3f);
        Commands.Click("guestLoginButton");
        // At most 120 × 0.5 s = 60 s of engine time.
        for (int i = 0; i < 120 && SceneManager.ActiveSceneName != "Lobby"; i++)
            EngineLoop.RunFor(0.5f);
        if (SceneManager.ActiveSceneName != "Lobby")
            throw new InvalidOperationException("the guest login did not reach the Lobby");
    }
}

// The first values of the game's static fields, taken when the test assembly is loaded, and put back on demand.
static class GameStatics
{
    const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly List<KeyValuePair<FieldInfo, object>> first = new List<KeyValuePair<FieldInfo, object>>();

    [ModuleInitializer]
    internal static void Take()
    {
        foreach (Type type in Scenes.GameAssembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            try
            {
                // Static constructors run first, so the snapshot holds the values after
                // initialization. A type whose constructor throws is left out.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
            catch (Exception)
            {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(Declared | BindingFlags.Static).Where(f => !f.IsLiteral))
            {
                try
                {
                    first.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance))));
                }
                catch (Exception)
                {
                    // a value that cannot be copied keeps whatever the tests leave in it
                }
            }
        }
    }

    public static void Restore()
    {
        foreach (KeyValuePair<FieldInfo, object> entry in first)
        {
            // Each Restore copies the snapshot again, so a test that changes the restored objects
            // never changes the snapshot.
            object value = Copy(entry.Value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            // A readonly static keeps its object. Instead, the fresh copy's fields are written
            // into it.
            if (!entry.Key.IsInitOnly)
                entry.Key.SetValue(null, value);
            else if (value != null && !value.GetType().IsValueType && !(value is Array) && !IsShared(value))
                CopyFields(value, entry.Key.GetValue(null));
        }
    }

    static bool IsShared(object value)
    {
        return value is string || value is Type || value is Delegate || value is MemberInfo || value is UnityEngine.Object;
    }

    static object Copy(object value, Dictionary<object, object> done)
    {
        if (value == null || value.GetType().IsPrimitive || value.GetType().IsEnum || IsShared(value))
            return value;
        if (done.TryGetValue(value, out object made))
            return made;
        if (value is Array array)
        {
            Array copy = (Array)array.Clone();
            // The copy is recorded before its elements are copied, so cycles and shared references
            // end at the same copy.
            done[value] = copy;
            // Clone already holds the values of primitive arrays. Arrays of more than one rank
            // keep the elements Clone shared with the source.
            if (array.Rank == 1 && !array.GetType().GetElementType().IsPrimitive)
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), done), i);
            return copy;
        }
        // Makes the object without running any constructor, so only the copied fields decide its
        // state. Boxed structs come here too.
        made = RuntimeHelpers.GetUninitializedObject(value.GetType());
        done[value] = made;
        CopyFields(value, made, done);
        return made;
    }

    static void CopyFields(object from, object to, Dictionary<object, object> done = null)
    {
        for (Type t = from.GetType(); t != null; t = t.BaseType)
            foreach (FieldInfo field in t.GetFields(Declared | BindingFlags.Instance))
                field.SetValue(to, done == null ? field.GetValue(from) : Copy(field.GetValue(from), done));
    }
}
