// Stand-in for Unity: the engine's static services and the host's frame loop. EngineHost is the
// stand-in's own door for the host program and the tests: scenes, prefabs, one frame at a time,
// and a plain text picture of the scene in place of a renderer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// This is a writable field in this stub, whereas in Unity deltaTime is a read-only
        /// property set by the engine.
        /// </summary>
        public static float deltaTime = 1f / 60f;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 800 by 600 here whatever the window, whereas Unity reports the real
        /// screen size.
        /// </summary>
        public static int width = 800;
        public static int height = 600;
    }

    public static class Input
    {
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        public static Vector3 mousePosition;

        public static float GetAxis(string axisName)
        {
            // An axis that was never set gives 0 here, unlike Unity, which throws for an axis not
            // set up in the input manager.
            lock (s_axes)
                return s_axes.TryGetValue(axisName, out var v) ? v : 0f;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_down.Contains(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            lock (s_axes)
                s_axes[axisName] = value;
        }

        /// <summary>The key reads as pressed down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            s_pressed.Add(key);
        }

        internal static void BeginFrame()
        {
            s_down.Clear();
            s_down.UnionWith(s_pressed);
            s_pressed.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + message);
        }

        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            // Only sets a flag for the host to read, whereas Unity closes the player.
            EngineHost.QuitRequested = true;
        }

        public static void LoadLevel(int index)
        {
            EngineHost.PendingScene = index;
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return EngineHost.Prefabs.TryGetValue(path, out var prefab) ? prefab : null;
        }
    }

    /// <summary>An orthographic camera: its position is the screen's centre.</summary>
    public class Camera : Behaviour
    {
        public float pixelsPerUnit = 1f;

        public static Camera main
        {
            // Returns the first active Camera found, whatever its tag, whereas Unity returns the
            // first enabled camera tagged MainCamera.
            get { return FindObjectOfType<Camera>(); }
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var d = world - transform.position;
            return new Vector3(d.x * pixelsPerUnit + Screen.width / 2f, d.y * pixelsPerUnit + Screen.height / 2f, 0);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            return new Vector3((screen.x - Screen.width / 2f) / pixelsPerUnit + transform.position.x,
                (screen.y - Screen.height / 2f) / pixelsPerUnit + transform.position.y, 0);
        }
    }

    public static class EngineHost
    {
        class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
            public float Repeat;
        }

        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static bool s_loading;
        static float s_time;

        internal static bool BuildingPrefab;
        internal static int PendingScene = -1;

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(int index, Action build)
        {
            s_scenes[index] = build;
        }

        /// <summary>Builds a prefab original, which stays out of the scene until instantiated.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            BuildingPrefab = true;
            try
            {
                Prefabs[path] = build();
            }
            finally
            {
                BuildingPrefab = false;
            }
        }

        /// <summary>Replaces the scene now: every object is destroyed, then the scene is built and woken.</summary>
        public static void LoadScene(int index)
        {
            PendingScene = -1;
            foreach (var go in SceneObjects.Where(o => o.transform.parent == null).ToList())
                go.DestroyNow();
            s_invokes.Clear();
            s_destroys.Clear();
            s_loading = true;
            try
            {
                s_scenes[index]();
            }
            finally
            {
                s_loading = false;
            }
            foreach (var go in SceneObjects.ToList())
                AwakeHierarchy(go);
        }

        internal static void AwakeIfReady(MonoBehaviour mb)
        {
            if (!mb.m_awoken && !s_loading && mb.gameObject.m_inScene && mb.gameObject.activeInHierarchy)
            {
                mb.m_awoken = true;
                mb.CallMessage("Awake");
            }
        }

        internal static void AwakeHierarchy(GameObject go)
        {
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>())
                AwakeIfReady(mb);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            s_invokes.Add(new Invocation { Target = target, Method = method, Due = s_time + delay, Repeat = repeat });
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_destroys.Add(new KeyValuePair<Object, float>(obj, s_time + delay));
        }

        static List<MonoBehaviour> liveBehaviours()
        {
            return SceneObjects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.m_components.OfType<MonoBehaviour>())
                .Where(mb => !mb.m_destroyed && mb.m_awoken).ToList();
        }

        static void callAll(string message)
        {
            foreach (var mb in liveBehaviours())
                if (mb.m_started && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
                    mb.CallMessage(message);
        }

        /// <summary>
        /// One frame of the player loop: Start, FixedUpdate, physics and triggers, Update,
        /// LateUpdate, due Invokes, due Destroys, then a pending LoadLevel.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            s_time += deltaTime;
            Input.BeginFrame();
            foreach (var mb in liveBehaviours().Where(b => !b.m_started))
            {
                mb.m_started = true;
                mb.CallMessage("Start");
            }
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it on its fixed
            // timestep, zero or more times per frame.
            callAll("FixedUpdate");
            Physics2D.Step(deltaTime);
            callAll("Update");
            callAll("LateUpdate");

            foreach (var inv in s_invokes.Where(i => i.Due <= s_time).ToList())
            {
                if (inv.Repeat > 0 && inv.Target)
                    inv.Due += inv.Repeat;
                else
                    s_invokes.Remove(inv);
                if (inv.Target && inv.Target.gameObject.activeInHierarchy)
                    inv.Target.CallMessage(inv.Method);
            }
            foreach (var pair in s_destroys.Where(d => d.Value <= s_time).ToList())
            {
                s_destroys.Remove(pair);
                if (pair.Key)
                    pair.Key.DestroyNow();
            }
            if (PendingScene >= 0)
                LoadScene(PendingScene);
        }

        /// <summary>Each active object with its position, rotation, scale, pivot, sprite and texts, indented under its parent.</summary>
        public static string Picture()
        {
            var sb = new StringBuilder();
            foreach (var go in SceneObjects.Where(o => o.transform.parent == null && o.activeInHierarchy))
                draw(sb, go, 0);
            return sb.ToString();
        }

        static void draw(StringBuilder sb, GameObject go, int depth)
        {
            var t = go.transform;
            var p = t.position;
            sb.Append(new string(' ', depth * 2)).Append(go.name)
              .Append(string.Format(CultureInfo.InvariantCulture, " at ({0:0.#}, {1:0.#})", p.x, p.y));
            if (Math.Abs(t.eulerAngles.z) > 0.05f)
                sb.Append(string.Format(CultureInfo.InvariantCulture, " rot {0:0.#}", t.eulerAngles.z));
            if (t.localScale != Vector3.one)
                sb.Append(string.Format(CultureInfo.InvariantCulture, " scale ({0:0.##}, {1:0.##})", t.localScale.x, t.localScale.y));
            var pivot = ((RectTransform)t).pivot;
            if (pivot != new Vector2(0.5f, 0.5f))
                sb.Append(string.Format(CultureInfo.InvariantCulture, " pivot ({0:0.##}, {1:0.##})", pivot.x, pivot.y));
            foreach (var image in go.m_components.OfType<UI.Image>().Where(i => i.sprite != null))
                sb.Append(" [").Append(image.sprite.name).Append(']');
            foreach (var text in go.m_components.OfType<UI.Text>())
                sb.Append(" \"").Append(text.text.Replace("\n", " | ")).Append('"');
            sb.Append('\n');
            foreach (var child in t.m_children.Where(c => c.gameObject.activeSelf))
                draw(sb, child.gameObject, depth + 1);
        }
    }
}
