// Stand-in for the Unity engine (UnityEngine), which can't be had here: not the real one. It holds the
// members that the carousel and its start call, and a plain player loop (PlayerLoop) that runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            source.Copy(copies);
            foreach (Object copy in copies.Values)
            {
                for (Type type = copy.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Object value = field.GetValue(copy) as Object;
                        if (value != null && copies.ContainsKey(value))
                        {
                            field.SetValue(copy, copies[value]);
                        }
                    }
                }
            }
            ((GameObject)copies[source]).transform.SetParent(null);
            return (T)copies[original];
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        private List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            // Each new object gets a RectTransform, unlike Unity, where a GameObject made in code
            // gets a plain Transform.
            transform = AddComponent<RectTransform>();
            PlayerLoop.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        internal bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal Component[] Components
        {
            get { return components.ToArray(); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// No Awake or OnEnable is called here, unlike Unity, which calls them when a behaviour is
        /// added to an active object. Start and Update come only from PlayerLoop.Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T)
                {
                    return (T)component;
                }
            }
            return null;
        }

        /// <summary>
        /// Inactive objects are searched too, unlike Unity, whose GetComponentInChildren by default
        /// returns only components on active objects.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        internal void Copy(Dictionary<Object, Object> copies)
        {
            GameObject copy = (GameObject)Clone();
            copies[this] = copy;
            copy.components = new List<Component>();
            foreach (Component component in components)
            {
                copies[component] = component.Clone();
                copy.components.Add((Component)copies[component]);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copies);
            }
            ((Transform)copies[transform]).children = transform.children.ConvertAll(child => (Transform)copies[child]);
            PlayerLoop.objects.Add(copy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
        }

        /// <summary>
        /// Only a direct child's exact name matches, unlike Unity, where the name may be a path
        /// through several children.
        /// </summary>
        public Transform FindChild(string childName)
        {
            return children.Find(child => child.name == childName);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                sizeDelta.x = size;
            }
            else
            {
                sizeDelta.y = size;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            PlayerLoop.StartCoroutine(routine);
        }
    }

    // The engine's part: each Frame steps the pointer, calls Start once then Update on every active
    // behaviour, and moves coroutines on.
    public static class PlayerLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        private static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static List<KeyValuePair<IEnumerator, float>> routines = new List<KeyValuePair<IEnumerator, float>>();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Input.NextFrame();
            List<KeyValuePair<IEnumerator, float>> waiting = routines;
            routines = new List<KeyValuePair<IEnumerator, float>>();
            foreach (GameObject gameObject in objects.ToArray())
            {
                foreach (Component component in gameObject.Components)
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && gameObject.activeInHierarchy)
                    {
                        if (started.Add(behaviour))
                        {
                            Call(behaviour, "Start");
                        }
                        Call(behaviour, "Update");
                    }
                }
            }
            foreach (KeyValuePair<IEnumerator, float> routine in waiting)
            {
                if (routine.Value - deltaTime > 0)
                {
                    routines.Add(new KeyValuePair<IEnumerator, float>(routine.Key, routine.Value - deltaTime));
                }
                else
                {
                    StartCoroutine(routine.Key);
                }
            }
        }

        public static void Reset()
        {
            objects.Clear();
            started.Clear();
            routines.Clear();
            Input.Reset();
        }

        internal static void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                routines.Add(new KeyValuePair<IEnumerator, float>(routine, wait != null ? wait.seconds : 0));
            }
        }

        private static void Call(MonoBehaviour behaviour, string methodName)
        {
            for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    IEnumerator routine = method.Invoke(behaviour, null) as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(routine);
                    }
                    return;
                }
            }
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }

        public static Vector2 right
        {
            get { return new Vector2(1, 0); }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            Vector2 difference = a - b;
            return (float)Math.Sqrt(difference.x * difference.x + difference.y * difference.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;

        public static float Abs(float value)
        {
            return Math.Abs(value);
        }

        public static float Clamp01(float value)
        {
            return Math.Clamp(value, 0f, 1f);
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool pointerHeld;
        private static bool down;
        private static bool held;
        private static bool up;

        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            pointerHeld = down = held = up = false;
        }

        internal static void NextFrame()
        {
            down = pointerHeld && !held;
            up = !pointerHeld && held;
            held = pointerHeld;
        }

        /// <summary>
        /// The button number is ignored by all three queries, unlike Unity, where each button has
        /// its own state and 0 is the left one.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return down;
        }

        public static bool GetMouseButton(int button)
        {
            return held;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is a pair of settable fields here, unlike Unity's read-only properties,
        /// which report the display.
        /// </summary>
        public static int width;
        public static int height;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public class AnimationCurve
    {
        private float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };
        }

        public float Evaluate(float time)
        {
            return valueStart + (valueEnd - valueStart) * Mathf.Clamp01((time - timeStart) / (timeEnd - timeStart));
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class WWW
    {
        private static HttpClient client = new HttpClient();

        public string text;
        public Texture2D texture;
        public string error;

        /// <summary>
        /// The whole download happens in the constructor and blocks, unlike Unity, where WWW loads
        /// in the background and a coroutine yields it to wait. Here, yielding it only delays the
        /// coroutine by one frame.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                byte[] bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : client.GetByteArrayAsync(uri).Result;
                text = Encoding.UTF8.GetString(bytes);
                // Any bytes, image or not, give a Texture2D whose name is the address, unlike
                // Unity, which decodes the image into the texture.
                texture = new Texture2D { name = url };
            }
            catch (Exception exception)
            {
                error = exception.GetBaseException().Message;
            }
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // System.Text.Json does not honour [NonSerialized], unlike Unity's JsonUtility, so a
            // key named like such a field would be read into it here.
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Only prints the address, unlike Unity, which opens it in the browser or a matching app.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("Application.OpenURL: " + url);
        }
    }
}
