// Stand-in for the Unity engine (not Unity's code, not Unity API): the host that runs frames and
// gives the input a person gives on a touch screen. Paths are GameObject names from a root
// object, as Transform.Find takes them ("Canvas/ViewMenu(Clone)/Button").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace UnityEngine.StandIn
{
    public static partial class Host
    {
        /// <summary>Frames a second that Step() keeps to when it is called in a loop.</summary>
        public const int FrameRate = 30;
        private static double sLastFrameEnd = -1;

        public static bool QuitRequested { get { return Application.QuitRequested; } }

        /// <summary>Runs one frame, waiting first so that frames come about 30 times a second.</summary>
        public static void Step()
        {
            double now = Engine.Clock.Elapsed.TotalSeconds;
            double wait = sLastFrameEnd < 0 ? 0 : sLastFrameEnd + 1.0 / FrameRate - now;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            Engine.RunFrame();
            sLastFrameEnd = Engine.Clock.Elapsed.TotalSeconds;
        }

        /// <summary>Runs frames for the given real time.</summary>
        public static void Run(double seconds)
        {
            double end = Engine.Clock.Elapsed.TotalSeconds + seconds;
            do Step(); while (Engine.Clock.Elapsed.TotalSeconds < end && !QuitRequested);
        }

        /// <summary>Runs frames until the condition holds or the time is up; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, double seconds)
        {
            double end = Engine.Clock.Elapsed.TotalSeconds + seconds;
            while (!condition())
            {
                if (Engine.Clock.Elapsed.TotalSeconds >= end) return false;
                Step();
            }
            return true;
        }

        /// <summary>Ends the program's run: OnApplicationQuit, then every object is destroyed.</summary>
        public static void Shutdown()
        {
            Engine.Shutdown();
            PlayerPrefs.Save();
        }

        /// <summary>Clears the scene as a scene load does (objects kept by DontDestroyOnLoad stay,
        /// as the process-wide singletons that own them do) and re-reads the folders and prefs from
        /// the environment (for tests). A test that makes kept objects destroys them itself.</summary>
        public static void Reset()
        {
            Engine.UnloadScene();
            Engine.RunDestroys(true);
            Application.QuitRequested = false;
            Application.ResetPaths();
            PlayerPrefs.Reload();
        }

        /// <summary>The object at a path: the first name is a root object, the rest as Transform.Find.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (var root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0]))
            {
                if (parts.Length == 1) return root;
                var t = FindActive(root.transform, parts[1].Split('/'), 0);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        private static Transform FindActive(Transform t, string[] names, int index)
        {
            if (index == names.Length) return t;
            Transform fallback = null;
            foreach (var child in t.children.ToArray())
            {
                if (child.destroyed || child.name != names[index]) continue;
                var found = FindActive(child, names, index + 1);
                if (found == null) continue;
                if (found.gameObject.activeInHierarchy) return found;
                fallback = fallback ?? found;
            }
            return fallback;
        }

        private static GameObject Require(string path)
        {
            var go = Find(path);
            if (go == null) throw new ArgumentException("No object at " + path);
            return go;
        }

        /// <summary>The active hierarchy, one object a line, with its components and their texts.</summary>
        public static string Tree(string path = null)
        {
            var sb = new StringBuilder();
            var roots = path == null
                ? Engine.SceneObjects().Where(g => g.transform.parent == null)
                : new[] { Require(path) };
            foreach (var root in roots) Print(root.transform, 0, sb);
            return sb.ToString();
        }

        private static readonly List<KeyValuePair<Type, Func<Component, string>>> sDescribers = new List<KeyValuePair<Type, Func<Component, string>>>();

        /// <summary>Lets the host show something of an app component in Tree() (e.g. a state).</summary>
        public static void Describe<T>(Func<T, string> describe) where T : Component
        {
            sDescribers.Add(new KeyValuePair<Type, Func<Component, string>>(typeof(T), c => describe((T)c)));
        }

        private static string Describer(Component c)
        {
            foreach (var d in sDescribers) if (d.Key.IsInstanceOfType(c)) return d.Value(c);
            return null;
        }

        private static void Print(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(t.name);
            var parts = new List<string>();
            foreach (var c in t.gameObject.components)
            {
                if (c is Transform || c.destroyed) continue;
                var d = c.Describe() ?? Describer(c);
                parts.Add(d == null ? c.GetType().Name : c.GetType().Name + " " + d);
            }
            if (parts.Count > 0) sb.Append(" [").Append(string.Join(", ", parts)).Append(']');
            sb.Append('\n');
            foreach (var child in t.children.ToArray()) Print(child, depth + 1, sb);
        }
    }
}
