// Stand-in for the Unity engine (UnityEngine and its UI, EventSystems, Events, SceneManagement and
// InputSystem parts): only the members the game's scripts call, and the small player loop that the
// host drives one frame at a time. It renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();
    }

    public class ScriptableObject : Object { }

    /// <summary>
    /// A blank placeholder with a name.
    /// </summary>
    public class Sprite : Object { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            PlayerLoop.objects.Add(this);
            // Every new GameObject gets a RectTransform here; in Unity a new GameObject gets a
            // plain Transform, and only UI objects have a RectTransform.
            transform = AddComponent<RectTransform>();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (value) PlayerLoop.Enable(this);
            else PlayerLoop.Disable();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in require.types)
                    if (!components.Any(required.IsInstanceOfType)) AddComponent(required);

            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            // The name is copied once here. In Unity a component's name always is its GameObject's
            // name, and setting one renames the other.
            component.name = name;
            components.Add(component);
            PlayerLoop.components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.GetComponents<T>());
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), found, includeInactive);
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public int childCount => children.Count;

        /// <summary>
        /// The parent's position plus localPosition; rotation and scale do not enter it.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void SetAsLastSibling()
        {
            parent?.children.Remove(this);
            parent?.children.Add(this);
        }

        internal bool IsUnder(Transform root) => this == root || (parent != null && parent.IsUnder(root));
    }

    /// <summary>
    /// Every GameObject's transform; anchoredPosition is localPosition's x and y.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled sends no OnEnable or OnDisable here, unlike Unity; it only decides
        /// whether Start and Update are sent.
        /// </summary>
        public bool enabled { get; set; } = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal double resumeAt;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// The player loop: the host runs one frame at a time and loads scenes through it.
    /// </summary>
    public static class PlayerLoop
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static double time;
        internal static string pendingScene;
        static int frameCount;

        public static void RunFrame(float deltaTime)
        {
            frameCount++;
            time += deltaTime;
            Time.deltaTime = deltaTime;

            foreach (Component c in components.ToArray())
                if (c.gameObject.activeInHierarchy) Wake(c, false);

            foreach (Behaviour b in Live())
            {
                if (b.started) continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine) StartCoroutine((MonoBehaviour)b, routine);
            }

            // Only Update is sent each frame here; LateUpdate and FixedUpdate never are, unlike in
            // Unity.
            foreach (Behaviour b in Live())
                if (b.started) Send(b, "Update");

            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && Ready(co)) Advance(co);
            coroutines.RemoveAll(co => co.done);

            DG.Tweening.DOTween.Step(deltaTime);
            LeanTween.Step();

            if (pendingScene != null) Load(pendingScene);
        }

        /// <summary>
        /// Destroys every object of the current scene, then has the host's loader build the named one.
        /// </summary>
        public static void Load(string sceneName)
        {
            pendingScene = null;
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            DG.Tweening.DOTween.Clear();
            LeanTween.Clear();
            SceneManagement.SceneManager.sceneLoader(sceneName);
        }

        static IEnumerable<Behaviour> Live() =>
            components.ToArray().OfType<Behaviour>().Where(b => b.awoken && b.enabled && b.gameObject.activeInHierarchy);

        internal static void Enable(GameObject root)
        {
            if (!root.activeInHierarchy) return;
            foreach (Component c in components.ToArray())
                if (c.gameObject.activeInHierarchy && c.transform.IsUnder(root.transform)) Wake(c, true);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner) co.done = true;
        }

        internal static void Disable()
        {
            foreach (Coroutine co in coroutines)
                if (!co.owner.gameObject.activeInHierarchy) co.done = true;
        }

        static void Wake(Component c, bool enabling)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            else if (!enabling) return;
            if (b.enabled) Send(b, "OnEnable");
        }

        static object Send(Behaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            return method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        // null waits a frame, WaitForSeconds that long, a Coroutine or an IEnumerator until it ends.
        static bool Ready(Coroutine co) => co.waitFor switch
        {
            Coroutine inner => inner.done,
            WaitForSeconds _ => time >= co.resumeAt - 1e-4,
            _ => co.frame < frameCount,
        };

        static void Advance(Coroutine co)
        {
            co.frame = frameCount;
            if (!co.routine.MoveNext())
            {
                co.done = true;
                return;
            }
            co.waitFor = co.routine.Current is IEnumerator nested ? StartCoroutine(co.owner, nested) : co.routine.Current;
            if (co.waitFor is WaitForSeconds wait) co.resumeAt = time + wait.seconds;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 up => new Vector2(0f, 1f);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp(t, 0f, 1f);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0f, 1f);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    /// <summary>
    /// Holds only its Euler angles: nothing here rotates anything.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1f, 1f, 1f);

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
    }

    public static class Time
    {
        public static float time => (float)PlayerLoop.time;
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so this never returns maxInclusive; Unity's float Range can
        /// return either end.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        /// <summary>
        /// The host ends when this is raised.
        /// </summary>
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Screen and world are one space here, so the local point is the point less the rectangle's
        /// position.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
    }

    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(params Type[] types) => this.types = types;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only interactable is checked here. Unity's Button also ignores clicks while the
            // Button is disabled or its object is inactive.
            if (interactable) onClick.Invoke();
        }
    }

    public class Shadow : Behaviour
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }

    public class LayoutElement : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public GameObject pointerDrag;
        public Vector2 position, delta;
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Set by the host: builds the named scene.
        /// </summary>
        public static Action<string> sceneLoader;

        /// <summary>
        /// The load happens at the end of the current frame.
        /// </summary>
        public static void LoadScene(string sceneName) => PlayerLoop.pendingScene = sceneName;
    }
}

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        /// <summary>
        /// A mouse is always present here; the Input System gives null when no mouse is connected.
        /// </summary>
        public static Mouse current { get; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();
    }

    /// <summary>
    /// The pointer position, moved by the host.
    /// </summary>
    public class Vector2Control
    {
        public Vector2 value;

        public Vector2 ReadValue() => value;
    }
}
