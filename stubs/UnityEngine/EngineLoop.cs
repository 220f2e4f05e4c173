// Stand-in for the Unity engine: the frame loop (stand-in only), time, input, application, screen, debug.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Stand-in only: runs frames and resets the scene.</summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        public static bool QuitRequested { get; internal set; }

        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Step(deltaTime);
        }

        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            Input.BeginFrame();
            foreach (var c in Scene())
                (c as AudioSource)?.Advance(deltaTime);
            foreach (var c in Scene())
                if (c.isOn && !c.started && Live(c))
                {
                    c.started = true;
                    Lifecycle.Send(c, "Start");
                }
            Each("Update");
            foreach (var c in Scene())
                if (c is MonoBehaviour mb && mb.routines.Count > 0)
                    foreach (var r in mb.routines.ToArray())
                    {
                        if (!Live(c) || !mb.routines.Contains(r)) continue;
                        bool more = false;
                        // Each routine moves one step per frame whatever it yields, unlike Unity,
                        // which waits on yielded instructions such as WaitForSeconds or a nested
                        // coroutine.
                        try { more = r.MoveNext(); }
                        catch (Exception e) { Debug.LogException(e, c); }
                        if (!more) mb.routines.Remove(r);
                    }
            Each("LateUpdate");
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var g in objects)
            {
                g.destroyed = true;
                foreach (var c in g.comps) c.destroyed = true;
            }
            objects.Clear();
            pendingDestroy.Clear();
            QuitRequested = false;
            Time.time = Time.deltaTime = Time.timeSinceLevelLoad = 0f;
            Input.Clear();
        }

        static bool Live(Component c) { return !c.destroyed && c.go.activeInHierarchy; }

        static void Each(string message)
        {
            foreach (var c in Scene())
                if (c.isOn && c.started && Live(c)) Lifecycle.Send(c, message);
        }

        // Components of active objects, roots in creation order, parents before children.
        static List<Component> Scene()
        {
            var list = new List<Component>();
            foreach (var g in objects.ToArray())
                if (g.tr.m_Parent == null && g.activeInHierarchy) Walk(g, list);
            return list;
        }

        static void Walk(GameObject g, List<Component> list)
        {
            list.AddRange(g.comps);
            foreach (var t in g.tr.children)
                if (t.go.m_Active) Walk(t.go, list);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Lifecycle.Deactivate(g);
                g.tr.m_Parent?.children.Remove(g.tr);
                g.tr.m_Parent = null;
                MarkDestroyed(g);
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                Lifecycle.Disable(c);
                if (c.awoken) Lifecycle.Send(c, "OnDestroy");
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            foreach (var c in g.comps)
                if (c.awoken) Lifecycle.Send(c, "OnDestroy");
            g.destroyed = true;
            objects.Remove(g);
            foreach (var c in g.comps) c.destroyed = true;
            foreach (var t in g.tr.children) MarkDestroyed(t.go);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public enum TouchPhase
    {
        Began = 0,
        Ended = 3,
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<string> pressed = new HashSet<string>(), next = new HashSet<string>();

        /// <summary>Stand-in only: presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) { next.Add(key.ToString().ToLowerInvariant()); }
        /// <summary>Stand-in only: presses a key by its name ("1", "escape") for the next frame.</summary>
        public static void PressKey(string name) { next.Add(name.ToLowerInvariant()); }
        /// <summary>Stand-in only: clicks a mouse button (down and up) in the next frame.</summary>
        public static void PressMouseButton(int button) { next.Add("mouse " + button); }
        /// <summary>Stand-in only: moves the mouse pointer to a screen position.</summary>
        public static void MoveMouse(Vector3 position) { mousePosition = position; }

        internal static void BeginFrame()
        {
            pressed.UnionWith(next);
            next.Clear();
        }

        internal static void EndFrame() { pressed.Clear(); }
        internal static void Clear() { pressed.Clear(); next.Clear(); }

        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key.ToString().ToLowerInvariant()); }
        /// <summary>
        /// A name that is not a key gives false here, unlike Unity, which throws an
        /// ArgumentException.
        /// </summary>
        public static bool GetKeyDown(string name) { return pressed.Contains(name.ToLowerInvariant()); }
        public static bool GetMouseButtonDown(int button) { return pressed.Contains("mouse " + button); }
        /// <summary>
        /// One simulated click counts as both down and up in the same frame, whereas in Unity the
        /// release is reported in the frame the button actually goes up.
        /// </summary>
        public static bool GetMouseButtonUp(int button) { return pressed.Contains("mouse " + button); }
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Always empty, so GetTouch throws for any index.
        /// </summary>
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Fixed values: never the editor and always LinuxPlayer, whatever the machine is.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Only sets QuitRequested, which stops EngineLoop.Run, unlike Unity, which closes the
        /// player.
        /// </summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }

        public static string persistentDataPath
        {
            get
            {
                // Uses GAME_DATA_PATH or a Game folder under local application data, creating it,
                // unlike Unity's per-platform path chosen by the engine.
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768, unlike Unity, which reports the actual screen or window.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        public static Resolution currentResolution { get { return new Resolution { width = 1024, height = 768 }; } }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false, unlike Unity, where it is true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        /// <summary>
        /// Does nothing, unlike Unity, which pauses the editor.
        /// </summary>
        public static void Break() { }
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// The context is ignored; Unity uses it to highlight that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
