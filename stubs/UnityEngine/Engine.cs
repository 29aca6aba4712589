/*
 * Stand-in for the Unity engine's object model, written for this project: GameObject, components,
 * MonoBehaviour's lifecycle and coroutines, and Engine, the stand-in-only frame driver that the
 * console host and the tests use in place of Unity's player loop. Only the members called here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Not part of Unity: runs frames, presses keys, loads scenes through the host's loader and
    /// resets everything for a test.
    /// </summary>
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string name, IEnumerator routine)> coroutines = new List<(MonoBehaviour, string, IEnumerator)>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static string pendingScene;

        /// <summary>Builds the scene of the given name; called when a LoadScene takes effect.</summary>
        public static Action<string> SceneLoader;
        public static string SceneName { get; private set; }
        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>The key counts as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) => keys.Add(key);

        public static void RunFrame(float deltaTime) {
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> starting;
            while ((starting = Live().Where(b => !b.started).ToList()).Count > 0) {
                foreach (var b in starting) {
                    b.started = true;
                    b.Invoke("Start");
                }
            }
            foreach (var b in Live().ToList()) {
                if (b && b.gameObject.activeInHierarchy) b.Invoke("Update");
            }
            foreach (var c in coroutines.ToList()) {
                if (coroutines.Contains(c) && !c.routine.MoveNext()) coroutines.Remove(c);
            }
            keys.Clear();
            if (pendingScene != null) {
                SceneName = pendingScene;
                pendingScene = null;
                foreach (var o in objects.Where(o => !o.kept).ToList()) o.Destroy();
                SceneLoader?.Invoke(SceneName);
            }
        }

        /// <summary>Destroys every object and forgets the scene; PlayerPrefs is read anew from prefsPath.</summary>
        public static void Reset(string prefsPath) {
            foreach (var o in objects.ToList()) o.Destroy();
            coroutines.Clear();
            keys.Clear();
            pendingScene = null;
            SceneName = null;
            SceneLoader = null;
            PlayerPrefs.Reset(prefsPath);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>());
    }

    public class Object {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is object && !o.destroyed;

        public static void DontDestroyOnLoad(Object target) {
            if (target is GameObject o) o.kept = true;
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name) {
            this.name = name;
            transform = (Transform)AddComponent(typeof(RectTransform));
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed;

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (activeSelf && c is MonoBehaviour b) b.Enable();
            return c;
        }

        public void SetActive(bool value) {
            if (value == activeSelf) return;
            activeSelf = value;
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) {
                if (value) b.Enable();
                else b.Disable();
            }
        }

        internal void Destroy() {
            SetActive(false);
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component {
        public Transform parent { get; private set; }
        public Vector3 localEulerAngles;

        public void SetParent(Transform parent) => this.parent = parent;
    }

    /// <summary>
    /// Centre pivot on a canvas of scale 1: the rect lies around anchoredPosition, sized sizeDelta.
    /// </summary>
    public class RectTransform : Transform {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        /// <summary>Bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] corners) {
            float left = anchoredPosition.x + rect.x, bottom = anchoredPosition.y + rect.y;
            corners[0] = new Vector3(left, bottom, 0);
            corners[1] = new Vector3(left, bottom + sizeDelta.y, 0);
            corners[2] = new Vector3(left + sizeDelta.x, bottom + sizeDelta.y, 0);
            corners[3] = new Vector3(left + sizeDelta.x, bottom, 0);
        }
    }

    /// <summary>
    /// Awake, OnEnable, Start, Update and OnDisable are found by name on the script, as Unity does.
    /// </summary>
    public class MonoBehaviour : Component {
        internal bool awake, started;

        public void StartCoroutine(string methodName, object value) {
            var routine = (IEnumerator)Invoke(methodName, value);
            if (routine.MoveNext()) Engine.coroutines.Add((this, methodName, routine));
        }

        public void StopCoroutine(string methodName) =>
            Engine.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);

        internal void Enable() {
            if (!awake) {
                awake = true;
                Invoke("Awake");
            }
            Invoke("OnEnable");
        }

        internal void Disable() {
            Invoke("OnDisable");
            Engine.coroutines.RemoveAll(c => c.owner == this);
        }

        internal object Invoke(string methodName, params object[] args) {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, args.Select(a => a.GetType()).ToArray(), null);
            return method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}
