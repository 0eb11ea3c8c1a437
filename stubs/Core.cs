// Stand-in for the Unity engine (no Unity on this machine): the object model (objects, game objects,
// components, behaviours, transforms), attributes, time, screen, application and logging.
// Only what the game's scripts, the example host and the tests call; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = string.Empty;
        internal bool isDestroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // Unity's "fake null": a destroyed object compares equal to null
        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The delay t is ignored and removal happens at once. Unity waits at least until the end
        /// of the current frame, then t seconds more. Here a Transform is also detached like any
        /// other component, while Unity refuses to destroy a Transform and logs an error.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
                return;
            if (obj is GameObject go)
                go.DestroyGameObject();
            else if (obj is Component component)
                component.gameObject.RemoveComponent(component);
            else
                obj.isDestroyed = true;
        }

        // clones a game object (or the game object of a component) with its components, field values and children
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only game objects and components can be cloned here. Any other object, such as a
            // ScriptableObject, or a null original ends in a NullReferenceException. Unity clones
            // other objects too and reports a null original with an ArgumentException.
            if (original is GameObject go)
                return go.Clone(parent) as T;
            Component component = original as Component;
            GameObject clone = component.gameObject.Clone(parent);
            return clone.components[component.gameObject.components.IndexOf(component)] as T;
        }

    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // Only the parameterless constructor runs here; Unity also sends Awake and OnEnable to
            // the new instance.
            return new T();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelfValue = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AttachComponent(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.gameObjects.Add(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                    AddComponent(type);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return !isDestroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
                return;
            List<Behaviour> before = ActiveBehavioursInChildren();
            activeSelfValue = value;
            Engine.OnActivationChanged(this, before);
        }

        internal List<Behaviour> ActiveBehavioursInChildren()
        {
            return GetComponentsInChildren<Behaviour>(true).Where(b => b.isActiveAndEnabled).ToList();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            AttachComponent(component);
            Engine.OnComponentAdded(component);
            return component;
        }

        private void AttachComponent(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectComponents(result, includeInactive);
            return result.ToArray();
        }

        private void CollectComponents<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            result.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children.ToList())
                child.gameObject.CollectComponents(result, includeInactive);
        }

        internal void RemoveComponent(Component component)
        {
            Engine.OnComponentRemoved(component);
            components.Remove(component);
            component.isDestroyed = true;
        }

        internal void DestroyGameObject()
        {
            foreach (Transform child in transform.children.ToList())
                child.gameObject.DestroyGameObject();
            foreach (Component component in components.ToList())
                Engine.OnComponentRemoved(component);
            foreach (Component component in components)
                component.isDestroyed = true;
            transform.SetParent(null);
            isDestroyed = true;
            Engine.gameObjects.Remove(this);
        }

        internal GameObject Clone(Transform parent)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CloneWithoutMessages(parent, map, name + "(Clone)");
            foreach (Component component in clone.GetComponentsInChildren<Component>(true))
                CopyFieldsRemapped(map.First(kv => ReferenceEquals(kv.Value, component)).Key, component, map);
            foreach (Component component in clone.GetComponentsInChildren<Component>(true))
                Engine.OnComponentAdded(component);
            return clone;
        }

        private GameObject CloneWithoutMessages(Transform parent, Dictionary<object, object> map, string cloneName)
        {
            GameObject clone = new GameObject(cloneName, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            clone.activeSelfValue = activeSelfValue;
            map[this] = clone;
            map[transform] = clone.transform;
            foreach (Component component in components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.AttachComponent(copy);
                map[component] = copy;
            }
            clone.transform.SetParent(parent, false);
            foreach (Transform child in transform.children)
                child.gameObject.CloneWithoutMessages(clone.transform, map, child.gameObject.name);
            return clone;
        }

        private static void CopyFieldsRemapped(object source, object target, Dictionary<object, object> map)
        {
            for (Type type = source.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.Name.StartsWith("<children>") || field.Name == "parentTransform" || field.Name == "children")
                        continue;
                    object value = field.GetValue(source);
                    field.SetValue(target, value != null && map.TryGetValue(value, out object mapped) ? mapped : value);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue)
                    return;
                bool wasActive = isActiveAndEnabled;
                enabledValue = value;
                Engine.OnEnabledChanged(this, wasActive);
            }
        }

        public bool isActiveAndEnabled { get { return enabledValue && !isDestroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            // Only world position and rotation are restored here. Unity also adjusts localScale so
            // the world scale stays the same, which this stub leaves unchanged.
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        private static float Divide(float value, float by)
        {
            return by == 0f ? 0f : value / by;
        }

        // moves in the object's own rotated axes, as Unity's Space.Self
        public void Translate(float x, float y, float z)
        {
            position += rotation * new Vector3(x, y, z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get; set; } = Vector2.zero;

        public Vector2 offsetMin { get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); } }

        // size from the parent's rect (the screen for a root) and the anchors, as Unity lays out
        public Rect rect
        {
            get
            {
                RectTransform parentRect = parent as RectTransform;
                Vector2 parentSize = parentRect != null ? parentRect.rect.size : new Vector2(Screen.width, Screen.height);
                Vector2 size = Vector2.Scale(parentSize, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-Vector2.Scale(size, pivot), size);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The limits are dropped here; Unity keeps them in the attribute's min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Both just return the game clock here. In Unity, unscaledTime ignores Time.timeScale and
        /// realtimeSinceStartup is wall-clock time.
        /// </summary>
        public static float unscaledTime { get { return time; } }
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed answers; Unity reports whether the game runs inside the Editor and
        /// whether play mode is on.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Starts at 0 here; Unity's default is -1, which means the platform's default rate.
        /// </summary>
        public static int targetFrameRate { get; set; }

        // where the game saves its files; the host sets it
        public static string persistentDataPath { get; set; } = ".";

        /// <summary>
        /// Unity shuts down the running player and ignores Quit in the Editor; here the request is
        /// only recorded in Engine.quitRequested.
        /// </summary>
        public static void Quit()
        {
            Engine.quitRequested = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        private static Resolution[] available = new Resolution[0];

        /// <summary>
        /// The screen starts at a fixed 1280 by 720 here, not at the display's actual size as in
        /// Unity.
        /// </summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }

        // the modes the display offers; the host sets them
        public static Resolution[] resolutions
        {
            get { return (Resolution[])available.Clone(); }
            set { available = (Resolution[])value.Clone(); }
        }

        /// <summary>
        /// Always the whole screen here; Unity reports the device's safe area, which leaves out
        /// notches and rounded corners.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

        /// <summary>
        /// The new size applies at once here; Unity switches when the current frame finishes.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal float resumeTime;
        internal int yieldFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }
}
