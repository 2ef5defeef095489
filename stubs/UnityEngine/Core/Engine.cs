// Stand-in for the Unity engine (not Unity's code): the engine's own bookkeeping.
// Keeps the scene's objects, sends MonoBehaviour messages by reflection, runs one frame at a
// time (Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy), and
// copies hierarchies for Instantiate. Driven by UnityEngine.StandIn.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class Invocation
        {
            public readonly string Method;
            public float Due;
            public readonly float Repeat;
            public Invocation(string method, float due, float repeat) { Method = method; Due = due; Repeat = repeat; }
        }

        private static readonly List<GameObject> sObjects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> sPendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Stopwatch Clock = Stopwatch.StartNew();
        internal static int MainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        internal static bool InEndOfFrame;

        /// <summary>Work the engine does once a frame after the scripts (scene loads, web requests).</summary>
        internal static event Action FrameEnd;

        // The list is locked where it changes and where a search reads it: an app's worker thread may
        // look for an object (a singleton's Instance) while the main thread makes or destroys them.
        internal static IEnumerable<GameObject> SceneObjects() { lock (sObjects) return sObjects.Where(g => !g.destroyed).ToArray(); }

        internal static void Register(GameObject go) { lock (sObjects) if (!sObjects.Contains(go)) sObjects.Add(go); }

        internal static void EnterScene(GameObject go)
        {
            go.inScene = true;
            Register(go);
            foreach (Transform c in go.transform) EnterScene(c.gameObject);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (sMethods)
            {
                if (sMethods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    if (m != null) break;
                }
                sMethods[(type, name)] = m;
                return m;
            }
        }

        internal static object Message(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                var result = m.Invoke(mb, ps.Length == 0 ? null : new[] { args.Length > 0 ? args[0] : null });
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            foreach (RequireComponent req in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in req.Types) if (t != null && c.gameObject.GetComponent(t) == null) c.gameObject.AddComponent(t);
            mb.awoken = true;
            Message(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Message(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (!go.inScene) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                if (active)
                {
                    if (!mb.awoken) Awaken(mb);
                    else if (mb.enabled) Message(mb, "OnEnable");
                }
                else if (mb.awoken)
                {
                    if (mb.enabled) Message(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        // ---- frames ----

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in sObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed) list.Add(mb);
            }
            return list;
        }

        internal static void RunFrame()
        {
            MainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            Time.Advance();
            var live = LiveBehaviours().ToList();
            foreach (var mb in live.Where(m => !m.started).ToArray())
            {
                mb.started = true;
                Message(mb, "Start");
            }
            Each("FixedUpdate");
            Each("Update");
            foreach (var mb in LiveBehaviours()) RunInvocations(mb);
            foreach (var mb in LiveBehaviours()) ResumeCoroutines(mb, false);
            Each("LateUpdate");
            Input.EndFrame();
            InEndOfFrame = true;
            foreach (var mb in LiveBehaviours()) ResumeCoroutines(mb, true);
            InEndOfFrame = false;
            FrameEnd?.Invoke();
            RunDestroys(false);
        }

        private static void Each(string message)
        {
            foreach (var mb in LiveBehaviours())
                if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Message(mb, message);
        }

        private static void RunInvocations(MonoBehaviour mb)
        {
            foreach (var inv in mb.invocations.ToArray())
            {
                if (inv.Due > Time.time || mb.destroyed) continue;
                if (inv.Repeat > 0) inv.Due += inv.Repeat; else mb.invocations.Remove(inv);
                var m = FindMethod(mb.GetType(), inv.Method);
                try { m?.Invoke(mb, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        private static void ResumeCoroutines(MonoBehaviour mb, bool endOfFrame)
        {
            foreach (var co in mb.coroutines.ToArray())
                if (!co.Done && co.Ready(endOfFrame)) co.MoveNext();
        }

        internal static void BroadcastApplicationMessage(string message, object arg)
        {
            foreach (var mb in LiveBehaviours()) Message(mb, message, arg);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            lock (sPendingDestroy) sPendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void RunDestroys(bool all)
        {
            KeyValuePair<Object, float>[] due;
            lock (sPendingDestroy)
            {
                due = sPendingDestroy.Where(p => all || p.Value <= Time.time).ToArray();
                foreach (var p in due) sPendingDestroy.Remove(p);
            }
            foreach (var p in due) if (!p.Key.destroyed) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool wasActive = go.activeInHierarchy;
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c, wasActive);
                go.transform.mParent?.children.Remove(go.transform);
                go.destroyed = true;
                lock (sObjects) sObjects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c, bool wasActive)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (wasActive && mb.enabled) Message(mb, "OnDisable");
                mb.StopAllCoroutines();
                mb.invocations.Clear();
                Message(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Destroys every root object not kept by DontDestroyOnLoad (a new scene).</summary>
        internal static void UnloadScene()
        {
            foreach (var go in sObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
        }

        /// <summary>Ends the program's run: OnApplicationQuit, then every object destroyed.</summary>
        internal static void Shutdown()
        {
            Application.RaiseQuitting();
            BroadcastApplicationMessage("OnApplicationQuit", null);
            foreach (var go in sObjects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            lock (sPendingDestroy) sPendingDestroy.Clear();
        }

        // ---- components lookup ----

        internal static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (var c in t.gameObject.components) if (c is T x && !c.destroyed) list.Add(x);
            foreach (var child in t.children.ToArray()) Collect(child, includeInactive, list);
        }

        // ---- copies (Instantiate) ----

        /// <summary>The fields Unity would serialize: public or [SerializeField] ones of the app's
        /// classes, and the whole state of the engine's own components.</summary>
        internal static FieldInfo[] CopyableFields(Type type)
        {
            lock (sFields)
            {
                if (sFields.TryGetValue(type, out var fields)) return fields;
                var list = new List<FieldInfo>();
                var engineAssembly = typeof(Engine).Assembly;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                     && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly && t.Assembly != engineAssembly) continue;
                        bool own = t.Assembly == engineAssembly;
                        if (own || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                    }
                }
                fields = list.ToArray();
                sFields[type] = fields;
                return fields;
            }
        }

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            var copy = CopyHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            var t = copy.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null)
            {
                t.mParent = parent;
                parent.children.Add(t);
            }
            if (parent == null || parent.gameObject.inScene)
            {
                EnterScene(copy);
                AwakenTree(copy);
            }
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, placeholder = source.placeholder };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            var st = (RectTransform)source.transform;
            var gt = (RectTransform)go.transform;
            map[st] = gt;
            gt.anchorMin = st.anchorMin; gt.anchorMax = st.anchorMax; gt.pivot = st.pivot; gt.sizeDelta = st.sizeDelta;
            gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                InitSerializedFields(nc);
                go.components.Add(nc);
                map[c] = nc;
                if (c is Behaviour b && !b.enabled) ((Behaviour)nc).enabled = false;
            }
            foreach (var child in source.transform.children)
            {
                if (child.destroyed) continue;
                var cc = CopyHierarchy(child.gameObject, map);
                cc.transform.mParent = gt;
                gt.children.Add(cc.transform);
            }
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (var f in CopyableFields(from.GetType()))
            {
                var v = f.GetValue(from);
                if (TryMapValue(v, f.FieldType, map, out var mapped)) f.SetValue(to, mapped);
            }
        }

        private static bool TryMapValue(object v, Type type, Dictionary<Object, Object> map, out object mapped)
        {
            mapped = v;
            if (v == null) return !type.IsValueType;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) mapped = m; return true; }
            if (v is Events.UnityEventBase ev) { mapped = ev.CopyFor(t => t != null && map.TryGetValue(t, out var m) ? m : t); return true; }
            if (v is string || type.IsPrimitive || type.IsEnum || v is ValueType) return true;
            if (v is Array arr && arr.Rank == 1)
            {
                var et = arr.GetType().GetElementType();
                var na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) { TryMapValue(arr.GetValue(i), et, map, out var e); na.SetValue(e, i); }
                mapped = na;
                return true;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = v.GetType().GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) { TryMapValue(item, et, map, out var e); nl.Add(e); }
                mapped = nl;
                return true;
            }
            return false;
        }

        private static void AwakenTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) Awaken(c);
            foreach (Transform child in go.transform) AwakenTree(child.gameObject);
        }

        /// <summary>As the engine's serializer does, a serialized field of an event, list, array or
        /// plain serializable class is never null on a component: an empty one is made.</summary>
        internal static void InitSerializedFields(Component c)
        {
            if (c.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (var f in CopyableFields(c.GetType()))
            {
                var ft = f.FieldType;
                if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || f.GetValue(c) != null) continue;
                if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (!ft.IsAbstract && !ft.IsInterface && !typeof(Delegate).IsAssignableFrom(ft) && ft.IsSerializable
                         && (ft.IsGenericType ? ft.GetGenericTypeDefinition() == typeof(List<>) : true)
                         && ft.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(c, Activator.CreateInstance(ft));
            }
        }

        // ---- placeholders (there are no prefab files) ----

        internal static Transform CreatePlaceholderChild(Transform parent, string name)
        {
            var go = new GameObject(name, parent.gameObject.inScene) { placeholder = true };
            go.transform.mParent = parent;
            parent.children.Add(go.transform);
            return go.transform;
        }

        /// <summary>A component on a placeholder gets a placeholder child for each of its serialized
        /// fields of a Component or GameObject type that is null.</summary>
        internal static void FillPlaceholderFields(Component c)
        {
            int depth = 0;
            for (var t = c.transform; t != null; t = t.mParent) depth++;
            if (depth > 8 || c.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (var f in CopyableFields(c.GetType()))
            {
                var ft = f.FieldType;
                if (f.GetValue(c) != null) continue;
                if (ft == typeof(GameObject))
                    f.SetValue(c, CreatePlaceholderChild(c.transform, f.Name).gameObject);
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                {
                    var child = CreatePlaceholderChild(c.transform, f.Name);
                    f.SetValue(c, child.gameObject.GetComponent(ft));
                }
            }
        }
    }
}
