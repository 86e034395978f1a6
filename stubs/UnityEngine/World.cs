// Stand-in for UnityEngine (the object world: components, activation, destruction, cloning, serialized defaults), written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static int s_BuildingAssets;
        static readonly Assembly s_Stubs = typeof(World).Assembly;
        const int MaxFillDepth = 3;

        // ---- components and activation ----

        internal static Component AddComponent(GameObject go, Type type, int depth, List<Type> chain)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.Name);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t, depth, chain);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            var list = new List<Type>(chain ?? new List<Type>()) { type };
            Fill(c, c, type, depth, list);
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
                Refresh(mb);
            }
            return c;
        }

        /// <summary>Brings a behaviour's messages in line with its state: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null) return;
            bool active = b.m_GameObject.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Messages.Send(b, "Awake");
                if (b.m_Destroyed) return;
                active = b.m_GameObject.activeInHierarchy;
            }
            bool enabled = active && b.m_Enabled;
            if (enabled != b.m_EnabledState)
            {
                b.m_EnabledState = enabled;
                Messages.Send(b, enabled ? "OnEnable" : "OnDisable");
            }
            if (!b.m_GameObject.activeInHierarchy) Coroutines.Stop(b, c => true);
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (var go in Subtree(root))
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb) Refresh(mb);
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var result = new List<GameObject>();
            void Walk(Transform t)
            {
                result.Add(t.m_GameObject);
                foreach (var c in t.m_Children.ToArray()) Walk(c);
            }
            Walk(root.m_Transform);
            return result;
        }

        internal static void StartPending()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var b in s_Behaviours.ToArray())
                {
                    if (b.m_Started || b.m_Destroyed || !b.m_EnabledState) continue;
                    b.m_Started = true;
                    any = true;
                    Messages.Send(b, "Start");
                }
                if (!any) return;
            }
        }

        internal static void SendAll(string message)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (b.m_Started && b.m_EnabledState && !b.m_Destroyed && Messages.Has(b, message))
                    Messages.Send(b, message);
        }

        /// <summary>Sends a message to every live behaviour (OnApplicationQuit, OnApplicationPause...).</summary>
        internal static void Broadcast(string message, object arg)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Awoken) Messages.Send(b, message, arg);
        }

        // ---- destruction ----

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                var all = Subtree(go);
                foreach (var g in all) g.m_Dying = true;
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb) Refresh(mb);
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components) Forget(c);
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.m_EnabledState) { mb.m_EnabledState = false; Messages.Send(mb, "OnDisable"); }
                    if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                }
                comp.m_GameObject?.m_Components.Remove(comp);
                Forget(comp);
            }
            else
            {
                Messages.Send(obj, "OnDestroy");
                obj.m_Destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Remove(mb);
                Coroutines.Stop(mb, x => true);
                Invocations.Cancel(mb, null);
            }
        }

        // ---- queries ----

        internal static T[] Collect<T>(GameObject go, bool children, bool includeInactive, bool all)
        {
            var result = new List<T>();
            foreach (var g in children ? Subtree(go) : new List<GameObject> { go })
            {
                if (children && !includeInactive && !g.activeInHierarchy) continue;
                foreach (var c in g.m_Components)
                    if (c is T t && !c.m_Destroyed)
                    {
                        result.Add(t);
                        if (!all) return result.ToArray();
                    }
            }
            return result.ToArray();
        }

        internal static List<Object> FindAll(Type type)
        {
            var result = new List<Object>();
            foreach (var go in s_Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) result.Add(c);
            }
            return result;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                // A plain object is copied shallowly here, so its arrays, lists and nested class
                // instances stay shared with the original. Unity's Instantiate instead copies the
                // serialized data into new instances.
                var copy = (Object)MemberwiseCloneOf(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).m_GameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneObject(src, map);
            clone.m_OutOfScene = true;     // no messages until the whole tree is copied
            clone.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            clone.m_OutOfScene = false;
            RefreshTree(clone);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.m_OutOfScene = false;
            go.m_Active = src.m_Active;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                if (copy is MonoBehaviour mb) s_Behaviours.Add(mb);
                map[c] = copy;
            }
            foreach (var child in src.m_Transform.m_Children)
            {
                var cc = CloneObject(child.m_GameObject, map);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Transform ft)
            {
                var tt = (Transform)to;
                tt.m_LocalPosition = ft.m_LocalPosition;
                tt.m_LocalRotation = ft.m_LocalRotation;
                tt.m_LocalScale = ft.m_LocalScale;
                ((RectTransform)tt).m_SizeDelta = ((RectTransform)ft).m_SizeDelta;
                return;
            }
            if (from is Behaviour fb) ((Behaviour)to).m_Enabled = fb.m_Enabled;
            to.hideFlags = from.hideFlags;
            CopyObjectFields(from, to, from.GetType(), map, 0);
        }

        static void CopyObjectFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly != s_Stubs && !IsSerialized(f)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (CloneValue(f.GetValue(from), map, depth, out object v)) f.SetValue(to, v);
                }
        }

        static bool IsCoreBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        /// <summary>The value a copy holds: objects of the copied tree are remapped, collections copied.</summary>
        static bool CloneValue(object v, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            if (v == null || v is string) return true;
            Type type = v.GetType();
            if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            if (type.IsValueType) return true;
            // Returning false leaves the field as the copy already holds it. That is a fresh
            // instance's default in a component, or the shared reference from a memberwise clone.
            // Unity serializes down to ten nested levels, where this stops after six.
            if (v is Delegate || depth > 6) return false;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    if (CloneValue(arr.GetValue(i), map, depth + 1, out var e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                    if (CloneValue(item, map, depth + 1, out var e)) list.Add(e);   // runtime listeners are not carried
                result = list;
                return true;
            }
            if (IsSerializableClass(type))
            {
                object copy = MemberwiseCloneOf(v);
                CopyObjectFields(v, copy, type, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }

        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object MemberwiseCloneOf(object o) { return s_MemberwiseClone.Invoke(o, null); }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !t.Assembly.GetName().Name.StartsWith("System")
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        // ---- placeholders for serialized fields ----

        static readonly Dictionary<Type, List<FieldInfo>> s_GameFields = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> GameFields(Type type)
        {
            if (s_GameFields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != s_Stubs && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) list.Add(f);
            s_GameFields[type] = list;
            return list;
        }

        /// <summary>
        /// Gives each serialized field of a game class that is still null what deserializing a prefab would:
        /// a placeholder child/object for UnityEngine.Object references, "" for strings, empty (or
        /// Object.SerializedLength long) arrays and lists, new instances of serializable classes.
        /// </summary>
        internal static void Fill(Component owner, object target, Type type, int depth, List<Type> chain)
        {
            foreach (var f in GameFields(type))
            {
                if (Object.SerializedEmpty != null && Object.SerializedEmpty(type, f.Name)) continue;
                object current = f.GetValue(target);
                if (current is Array sized && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                {
                    // an array the code made with its size: the inspector sets each element
                    for (int i = 0; i < sized.Length; i++)
                        if (sized.GetValue(i) == null)
                            sized.SetValue(MakeValue(owner, f.FieldType.GetElementType(), f.Name + "[" + i + "]", type, depth, chain), i);
                    continue;
                }
                // a list the code made empty is replaced by the serialized one when that has a length
                if (current != null && !(current is IList made && made.Count == 0 && !f.FieldType.IsArray
                    && Object.SerializedLength != null && Object.SerializedLength(type, f.Name) > 0)) continue;
                object v = MakeValue(owner, f.FieldType, f.Name, type, depth, chain);
                if (v != null) f.SetValue(target, v);
            }
        }

        static object MakeValue(Component owner, Type ft, string name, Type holder, int depth, List<Type> chain)
        {
            if (ft == typeof(string)) return "";
            if (typeof(Object).IsAssignableFrom(ft)) return MakePlaceholder(owner, ft, name, depth, chain);
            if (ft == typeof(AnimationCurve)) return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
            bool isList = ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
            if (ft.IsArray || isList)
            {
                Type elem = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                int n = 0;
                if (Object.SerializedLength != null && depth <= MaxFillDepth)
                {
                    try { n = Math.Max(0, Object.SerializedLength(holder, name)); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                IList items = ft.IsArray ? (IList)Array.CreateInstance(elem, n) : (IList)Activator.CreateInstance(ft);
                for (int i = 0; i < n; i++)
                {
                    object e = MakeValue(owner, elem, name + "[" + i + "]", holder, depth, chain)
                        ?? (elem.IsValueType ? Activator.CreateInstance(elem) : null);
                    if (ft.IsArray) items[i] = e; else items.Add(e);
                }
                return items;
            }
            if (IsSerializableClass(ft) && depth < MaxFillDepth && !chain.Contains(ft))
            {
                object inst = Activator.CreateInstance(ft, true);
                var sub = new List<Type>(chain) { ft };
                Fill(owner, inst, ft, depth + 1, sub);
                return inst;
            }
            return null;
        }

        static Object MakePlaceholder(Component owner, Type ft, string name, int depth, List<Type> chain)
        {
            // a child of that name already in the prefab (made by the start's prefab table) is the one referred to
            bool isObject = ft == typeof(GameObject) || ft == typeof(Object);
            Transform made = owner != null && !ft.IsAbstract && (isObject || typeof(Component).IsAssignableFrom(ft)) ? owner.transform.Find(name) : null;
            if (made != null && (isObject || made.GetComponent(ft) != null))
                return isObject ? (Object)made.gameObject : made.GetComponent(ft);
            if (depth >= MaxFillDepth || ft.IsAbstract || chain.Contains(ft)) return null;
            if (ft == typeof(GameObject) || ft == typeof(Object) || typeof(Component).IsAssignableFrom(ft))
            {
                if (owner == null || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
                var child = made != null ? made.gameObject : new GameObject(name);
                // Unity leaves an unassigned object reference null on AddComponent and never
                // creates objects for it. Here a child GameObject named after the field is made or
                // reused under the owner, and the requested component is added to it.
                child.m_Transform.SetParent(owner.transform, false);
                if (ft == typeof(GameObject) || ft == typeof(Object)) return child;
                return AddComponent(child, ft, depth + 1, chain);
            }
            // Unity likewise creates no ScriptableObject for an unassigned reference. Here a new
            // instance is filled in turn and sent Awake and OnEnable at once.
            if (typeof(ScriptableObject).IsAssignableFrom(ft))
            {
                var so = (ScriptableObject)Activator.CreateInstance(ft, true);
                so.name = name;
                Fill(owner, so, ft, depth + 1, new List<Type>(chain) { ft });
                Messages.Send(so, "Awake");
                Messages.Send(so, "OnEnable");
                return so;
            }
            Object asset;
            try { asset = (Object)Activator.CreateInstance(ft, true); }
            catch (MissingMethodException) { return null; }
            asset.name = name;
            return asset;
        }
    }
}
