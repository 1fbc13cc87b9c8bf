// Stand-in for the Unity engine (UnityEngine), which cannot run here and is not rebuilt.
// It holds only the members that src/, the example and the tests call, so that the real scripts
// run on .NET: a scene of GameObjects with components and a transform hierarchy, Instantiate,
// Resources.Load of PNG sprites, and the value types. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return "(" + x.ToString("0.##") + ", " + y.ToString("0.##") + ")"; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public override string ToString() { return "(" + x.ToString("0.##") + ", " + y.ToString("0.##") + ", " + z.ToString("0.##") + ")"; }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color cyan { get { return new Color(0, 1, 1); } }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error, which a test can capture with Console.SetError; Unity sends
        /// the message to its console and log instead.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public override string ToString() { return width + " x " + height; }
    }

    // A fixed stand-in display.
    public static class Screen
    {
        public static Resolution currentResolution { get { return new Resolution { width = 1280, height = 800 }; } }
    }

    public class Object
    {
        public string name;

        // Clones a GameObject, or a component's GameObject, with its components and children.
        // Fields of the cloned components that referred into the original hierarchy point at the clone.
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneInto(map, null);
            foreach (Object clone in map.Values)
            {
                if (!(clone is Component)) continue;
                for (Type t = clone.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Object value = f.GetValue(clone) as Object;
                        if (value != null && map.ContainsKey(value))
                            f.SetValue(clone, map[value]);
                    }
            }
            copy.name = source.name + "(Clone)";
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            GameObject go = copy as GameObject ?? ((Component)(Object)copy).gameObject;
            go.transform.localPosition = position;
            return copy;
        }

        // Takes a GameObject and its children out of the scene.
        public static void Destroy(Object obj)
        {
            // The cast makes destroying a component throw here, where Unity removes just that
            // component; and the objects leave the scene at once, while Unity waits for the end of
            // the frame.
            GameObject go = (GameObject)obj;
            go.transform.SetParent(null);
            foreach (GameObject g in go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject))
                GameObject.scene.Remove(g);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return GameObject.scene.Where(g => g.activeInHierarchy)
                .SelectMany(g => new Object[] { g }.Concat(g.components))
                .Where(type.IsInstanceOfType).ToArray();
        }
    }

    public class GameObject : Object
    {
        // The scene: every GameObject made.
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool _active = true;
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            scene.Add(this);
            // Every GameObject gets a RectTransform as its first component, where Unity gives a
            // GameObject made in code a plain Transform; transform and callers'
            // GetComponent<RectTransform> rely on this.
            AddComponent<RectTransform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value) { _active = value; }

        public static GameObject Find(string name)
        {
            return scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T)) && components.Count > 0)
                return (T)components[0];
            T c = new T();
            c._gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(components.OfType<T>());
                foreach (Transform child in transform.children)
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            }
            return found.ToArray();
        }

        internal GameObject CloneInto(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(name);
            copy.components.Clear();
            copy._active = _active;
            copy.tag = tag;
            map[this] = copy;
            foreach (Component c in components)
            {
                Component cc = c.Copy();
                cc._gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            Transform t = copy.transform;
            t.children = new List<Transform>();
            t.parent = null;
            if (parent != null) t.SetParent(parent);
            foreach (Transform child in transform.children)
                child.gameObject.CloneInto(map, t);
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public T GetComponent<T>() where T : class { return _gameObject.GetComponent<T>(); }
        internal Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool IsActive() { return gameObject.activeInHierarchy; }
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Transform parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
        }

        public void DetachChildren()
        {
            foreach (Transform child in children) child.parent = null;
            children.Clear();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public class Canvas : Behaviour { }

    public class Texture : Object { }

    public class Sprite : Object
    {
        public Rect rect;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    public static class Resources
    {
        // Reads Assets/Resources/<path>.png beside the running program; its size comes from the PNG header.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path + ".png");
            // Only Sprite loads succeed here; any other type gives null, where Unity loads any
            // asset type.
            if (systemTypeInstance != typeof(Sprite) || !File.Exists(file))
                return null;
            byte[] header = new byte[24];
            using (FileStream stream = File.OpenRead(file))
                stream.ReadExactly(header, 0, 24);
            int width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
            int height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
            return new Sprite { name = Path.GetFileName(path), rect = new Rect(0, 0, width, height) };
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1);
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite != null)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;
    }
}

namespace UnityEngine.EventSystems
{
    // NoteControl names this namespace; none of its types is called.
    public class EventSystem : MonoBehaviour { }
}
