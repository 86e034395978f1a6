// Stand-in for UnityEngine (art assets, renderers, Animator, Canvas, Camera, 2D physics, Android bridge), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        /// <summary>
        /// Every sprite reports this fixed 100 by 100 rectangle unless stub code sets it, whereas a
        /// Unity sprite's rect is the area it takes in its texture.
        /// </summary>
        public Rect rect { get; internal set; } = new Rect(0f, 0f, 100f, 100f);
        public Texture2D texture { get; internal set; }
    }

    public class Font : Object { }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    /// <summary>A plain byte holder: no pixels are decoded, only a PNG's size is read.</summary>
    public class Texture2D : Texture
    {
        internal byte[] m_Data = new byte[0];

        internal Texture2D() { }

        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            m_Data = data;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
            {
                m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            // This stub accepts any non-empty data and returns true, and data that is not a PNG
            // leaves the size unchanged. Unity decodes PNG and JPG, resizes the texture to the
            // image and returns false when the bytes cannot be decoded.
            return true;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public int shortNameHash { get { return Animator.StringToHash(m_Name ?? ""); } }

        public bool IsName(string name) { return m_Name == name; }
    }

    /// <summary>Keeps the state last played; a trigger enters the state named in TriggerStates (else one named after it).</summary>
    public class Animator : Behaviour
    {
        /// <summary>Trigger name → state entered when it is set (the controllers are not here).</summary>
        public static readonly Dictionary<string, string> TriggerStates = new Dictionary<string, string>();

        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        string m_State = "";

        public float speed { get; set; } = 1f;

        public void Play(string stateName) { m_State = stateName; }
        public void Play(string stateName, int layer) { m_State = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; }

        public void SetTrigger(string name)
        {
            m_State = TriggerStates.TryGetValue(name, out var s) ? s : name;
        }

        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Name = m_State }; }

        /// <summary>CRC-32 of the name, as a signed int.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    /// <summary>Orthographic camera; screen pixels map to world units at Screen.height / (2 * orthographicSize).</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 6.4f;

        /// <summary>The first active enabled camera, else a default one created on demand.</summary>
        public static Camera main
        {
            // Unity returns the first enabled camera tagged MainCamera, or null when there is
            // none. This stub ignores tags and creates a camera instead of returning null.
            get
            {
                foreach (var o in World.FindAll(typeof(Camera)))
                    if (((Camera)o).enabled) return (Camera)o;
                var go = new GameObject("Main Camera");
                go.transform.position = new Vector3(0f, 0f, -10f);
                return go.AddComponent<Camera>();
            }
        }

        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3((position.x - Screen.width * 0.5f) / ppu + c.x, (position.y - Screen.height * 0.5f) / ppu + c.y, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3((position.x - c.x) * ppu + Screen.width * 0.5f, (position.y - c.y) * ppu + Screen.height * 0.5f, position.z - c.z);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        internal abstract bool Contains(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        /// <summary>
        /// Only the box's position and scale count, not the object's rotation, so a rotated box is
        /// tested as if it were axis-aligned, unlike Unity's colliders.
        /// </summary>
        internal override bool Contains(Vector2 point)
        {
            Vector2 c = transform.TransformPoint(offset);
            Vector3 s = transform.lossyScale;
            return Math.Abs(point.x - c.x) <= Math.Abs(size.x * s.x) * 0.5f && Math.Abs(point.y - c.y) <= Math.Abs(size.y * s.y) * 0.5f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool Contains(Vector2 point)
        {
            Vector2 c = transform.TransformPoint(offset);
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return (point - c).sqrMagnitude <= r * r;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>Point queries only: a hit is every enabled collider on an active object whose area holds the origin.</summary>
    public static class Physics2D
    {
        /// <summary>
        /// The direction is ignored here. Unity casts a ray along it and returns hits sorted by
        /// distance, while this returns the colliders containing origin in FindAll's order.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var o in World.FindAll(typeof(Collider2D)))
            {
                var c = (Collider2D)o;
                if (c.enabled && c.Contains(origin)) hits.Add(new RaycastHit2D { collider = c, point = origin });
            }
            return hits.ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hits = RaycastAll(origin, direction);
            return hits.Length > 0 ? hits[0] : default(RaycastHit2D);
        }
    }

    /// <summary>No device here: Java calls answer defaults.</summary>
    // The device's android.os.Build fields (as SystemInfo tells them); a handle is an index in s_Names.
    public static class AndroidJNI
    {
        static readonly System.Collections.Generic.List<string> s_Names = new System.Collections.Generic.List<string> { "" };
        static readonly System.Collections.Generic.Dictionary<string, string> s_Fields = new System.Collections.Generic.Dictionary<string, string>
        {
            { "android/os/Build$VERSION.RELEASE", "10" },
            { "android/os/Build.MANUFACTURER", "Generic" },
            { "android/os/Build.MODEL", SystemInfo.deviceModel },
        };

        static IntPtr Handle(string name)
        {
            lock (s_Names)
            {
                int i = s_Names.IndexOf(name);
                if (i < 0) { s_Names.Add(name); i = s_Names.Count - 1; }
                return new IntPtr(i);
            }
        }

        public static IntPtr FindClass(string name) { return Handle(name); }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return Handle(s_Names[(int)clazz] + "." + name); }
        public static string GetStaticStringField(IntPtr clazz, IntPtr fieldID) { return s_Fields.TryGetValue(s_Names[(int)fieldID], out string v) ? v : null; }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
