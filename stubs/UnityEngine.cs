// Stand-in for the Unity engine: only the members that src/ calls, run in process without a renderer.
using System.Buffers.Binary;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public string name;

        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Clone((GameObject)original, map);
            foreach (var o in map.Values)
                foreach (var f in o.GetType().GetFields(All))
                    if (f.GetValue(o) is Object r && map.TryGetValue(r, out var c))
                        f.SetValue(o, c);
            return copy;
        }

        static GameObject Clone(GameObject o, Dictionary<Object, Object> map)
        {
            var g = (GameObject)o.MemberwiseClone();
            map[o] = g;
            g.components = o.components.Select(c => map[c] = (Component)c.MemberwiseClone()).Cast<Component>().ToList();
            g.transform.children = o.transform.children.Select(t => Clone(t.gameObject, map).transform).ToList();
            return g;
        }

        /// <summary>
        /// Only detaches the object from its parent; Unity destroys it, while here it stays
        /// findable.
        /// </summary>
        public static void Destroy(Object o) => ((GameObject)o).transform.SetParent(null);

        /// <summary>
        /// Searches inactive objects too, unlike Unity's FindObjectOfType, which skips them by
        /// default.
        /// </summary>
        public static T FindObjectOfType<T>() => GameObject.scene.SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> scene = new();
        internal List<Component> components = new();
        public bool activeSelf { get; private set; } = true;

        public GameObject()
        {
            AddComponent<Transform>();
            scene.Add(this);
        }

        public Transform transform => GetComponent<Transform>();

        public T AddComponent<T>() where T : Component, new()
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T)))
                components.RemoveAll(c => c is Transform);
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public void SendMessage(string methodName)
        {
            foreach (var c in components.ToList())
                c.GetType().GetMethod(methodName, All)?.Invoke(c, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new();
        internal Transform parent;
        public Vector3 localScale;

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            // Runs the whole routine at once and ignores its yields, unlike Unity, which resumes
            // it across frames.
            while (routine.MoveNext()) { }
        }
    }

    public class Texture2D : Object
    {
        public int width, height;
    }

    public class Sprite : Object
    {
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    public record struct Rect(float x, float y, float width, float height);

    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z);

    public class WWW
    {
        public Texture2D texture;

        public WWW(string url)
        {
            var file = new Uri(url).LocalPath;
            if (File.Exists(file))
            {
                var png = File.ReadAllBytes(file);
                texture = new Texture2D { width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)) };
            }
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new() =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T { name = path } : null;
    }

    public static class Application
    {
        public static string loadedLevelName;

        /// <summary>
        /// Clears the scene at once and records the name; Unity loads that scene's own objects.
        /// </summary>
        public static void LoadLevel(string name)
        {
            GameObject.scene.Clear();
            loadedLevelName = name;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new();
        public static string GetString(string key) => values.GetValueOrDefault(key, string.Empty);
        public static void SetString(string key, string value) => values[key] = value;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action calls;
        public void AddListener(Action call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public Image image => GetComponent<Image>();
    }
}
