// Stand-in for Unity, not the engine: the frame loop, messages, coroutines, scenes, time, input state,
// PlayerPrefs and the console in place of a screen, driven by the start (example/).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private class Routine
        {
            public Object Owner;
            public IEnumerator Body;
            public float Until;
            public int Frame;
        }

        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool Quitting { get; internal set; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static bool Building;
        internal static string SceneName;
        internal static string PendingScene;

        private static readonly List<Routine> _routines = new List<Routine>();
        private static readonly List<GameObject> _destroyed = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static float _time, _fixedTime;
        private static int _frame;

        public static void Reset()
        {
            foreach (GameObject go in Objects.Where(o => o.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }

            _routines.Clear();
            _fixedTime = 0;
            InputSystem.InputSystem.Controls.Clear();
            Time.timeScale = 1;
            Quitting = false;
            PendingScene = null;
            PlayerPrefs.Load();
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject go in Objects.Where(o => !o._kept && o.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }

            SceneName = name;
            Building = true;
            Scenes[name]();
            Building = false;

            foreach (GameObject go in Objects.Where(o => !o._alive).ToArray())
            {
                go._alive = true;
                Refresh(go);
            }

            SceneManager.Loaded();
            Each(null);
        }

        public static GameObject Prefab(GameObject go)
        {
            Objects.Remove(go);
            go.transform._children.ForEach(child => Prefab(child.gameObject));
            return go;
        }

        public static GameObject Find(string name, bool includeInactive = false) =>
            Objects.Where(go => go.name == name).OrderByDescending(go => go.activeInHierarchy).FirstOrDefault(go => includeInactive || go.activeInHierarchy);

        public static void Key(string key, bool down)
        {
            ButtonControl control = (ButtonControl)InputSystem.InputSystem.FindControl("<Keyboard>/" + key);
            control.wasPressedThisFrame |= down && !control.isPressed;
            control.wasReleasedThisFrame |= !down && control.isPressed;
            control.isPressed = down;
        }

        public static void Frame()
        {
            _frame++;
            // Every frame lasts exactly 1/60 s of unscaled time, unlike Unity, which measures real
            // time. At timeScale 1, fixed steps of 0.02 s then run 0 or 1 times per frame: the
            // accumulator reads 0.0167, 0.0333, 0.0300, 0.0267, 0.0233 and 0.0200 over six frames,
            // which gives five steps every six frames.
            Time.unscaledDeltaTime = 1f / 60;
            _fixedTime += Time.unscaledDeltaTime * Time.timeScale;

            while (_fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics2D.Step();
            }

            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            _time += Time.deltaTime;
            Each("Update");
            Each("LateUpdate");

            // Coroutines resume here after LateUpdate, while Unity resumes yield null and
            // WaitForSeconds coroutines after Update and before LateUpdate.
            foreach (Routine routine in _routines.ToArray())
            {
                if (routine.Owner == null)
                {
                    _routines.Remove(routine);
                }
                else if (routine.Frame < _frame && _time >= routine.Until)
                {
                    Step(routine);
                }
            }

            foreach (Animator animator in Objects.ToArray().SelectMany(go => go._components.OfType<Animator>()).Where(a => a.isActiveAndEnabled))
            {
                animator.Tick();
            }

            foreach (ButtonControl control in InputSystem.InputSystem.Controls.Values)
            {
                control.wasPressedThisFrame = control.wasReleasedThisFrame = false;
            }

            foreach (GameObject go in _destroyed.ToArray())
            {
                DestroyNow(go);
            }

            _destroyed.Clear();

            if (PendingScene != null)
            {
                string scene = PendingScene;
                PendingScene = null;
                LoadScene(scene);
            }
        }

        private static void Each(string message)
        {
            MonoBehaviour[] behaviours = Objects.ToArray().SelectMany(go => go._components.OfType<MonoBehaviour>()).ToArray();

            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b._started && b._awoken && b.isActiveAndEnabled))
            {
                behaviour._started = true;
                Send(behaviour, "Start");
            }

            foreach (MonoBehaviour behaviour in behaviours.Where(b => message != null && b._started && b.isActiveAndEnabled))
            {
                Send(behaviour, message);
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (!go._alive || go._destroyed)
            {
                return;
            }

            bool active = go.activeInHierarchy && !go._destroyPending;

            foreach (Behaviour behaviour in go._components.OfType<Behaviour>().ToArray())
            {
                if (active && !behaviour._awoken)
                {
                    behaviour._awoken = true;
                    Send(behaviour, "Awake");
                }

                bool enabled = active && behaviour.enabled;

                if (enabled != behaviour._onEnabled)
                {
                    behaviour._onEnabled = enabled;
                    Send(behaviour, enabled ? "OnEnable" : "OnDisable");
                }
            }

            foreach (Transform child in go.transform._children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (delay > 0)
            {
                StartCoroutine(obj, DestroyLater(obj, delay));
            }
            else if (obj is GameObject go && !go._destroyPending)
            {
                MarkDestroyed(go);
                _destroyed.Add(go);
            }
        }

        private static IEnumerator DestroyLater(Object obj, float delay)
        {
            yield return new WaitForSeconds(delay);
            Destroy(obj, 0);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyPending = true;
            go.transform._children.ForEach(child => MarkDestroyed(child.gameObject));
        }

        private static void DestroyNow(GameObject go)
        {
            if (go._destroyed)
            {
                return;
            }

            MarkDestroyed(go);
            Refresh(go);
            Kill(go);
            go.transform.parent?._children.Remove(go.transform);
        }

        private static void Kill(GameObject go)
        {
            foreach (Component component in go._components)
            {
                if (component._awoken)
                {
                    Send(component, "OnDestroy");
                }

                component._destroyed = true;
            }

            go._destroyed = true;
            Objects.Remove(go);
            go.transform._children.ForEach(child => Kill(child.gameObject));
        }

        internal static Coroutine StartCoroutine(Object owner, IEnumerator body)
        {
            Routine routine = new Routine { Owner = owner, Body = body };
            _routines.Add(routine);
            Step(routine);
            return new Coroutine();
        }

        private static void Step(Routine routine)
        {
            try
            {
                if (routine.Body.MoveNext())
                {
                    routine.Frame = _frame;
                    // Any yielded value other than WaitForSeconds, including a Coroutine, waits
                    // only until the next frame, whereas Unity waits for a yielded Coroutine to
                    // finish.
                    routine.Until = _time + ((routine.Body.Current as WaitForSeconds)?.seconds ?? 0);
                    return;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }

            _routines.Remove(routine);
        }

        internal static void SendMessage(GameObject go, string method, object argument = null)
        {
            foreach (MonoBehaviour behaviour in go._components.OfType<MonoBehaviour>().ToArray())
            {
                Send(behaviour, method, argument);
            }
        }

        private static void Send(Component target, string method, object argument = null)
        {
            if (target._destroyed)
            {
                return;
            }

            Type type = target.GetType();

            if (!_methods.TryGetValue((type, method), out MethodInfo info))
            {
                _methods[(type, method)] = info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }

            try
            {
                info?.Invoke(target, info.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public class Coroutine
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 s with no setter, unlike Unity, where this default can be changed.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale { get; set; } = 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit()
        {
            PlayerPrefs.Save();
            // Only raises a flag for whatever runs the frames. Unity ends the player instead and
            // ignores the call in the editor.
            Engine.Quitting = true;
        }

        public static void OpenURL(string url) => Console.WriteLine("open " + url);
        public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.Scenes.ContainsKey(levelName);
    }

    public static class PlayerPrefs
    {
        private const string File = "PlayerPrefs.txt";
        /// <summary>
        /// Values are kept as untyped text, one tab-separated pair per line in a file in the
        /// working directory. Unity gives the default when a key holds another type, but here
        /// GetInt on a value saved by SetFloat goes through int.Parse: 2 reads back as 2, while 1.5
        /// throws.
        /// </summary>
        private static Dictionary<string, string> _values = new Dictionary<string, string>();

        internal static void Load() =>
            _values = System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

        public static void Save() => System.IO.File.WriteAllLines(File, _values.Select(p => p.Key + "\t" + p.Value));

        public static bool HasKey(string key) => _values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => _values.TryGetValue(key, out string value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => _values.GetValueOrDefault(key, defaultValue);
        public static void SetInt(string key, int value) => _values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => _values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => _values[key] = value;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = Engine.SceneName };
        public static void LoadScene(string sceneName) => Engine.PendingScene = sceneName;
        internal static void Loaded() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
    }
}
