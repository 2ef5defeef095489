// Stand-in for the Unity engine (not Unity's code): assets, Resources and scenes.
// There are no scene or art files: Resources.Load of a prefab gives a blank placeholder GameObject
// named after it that carries the app's MonoBehaviour class of the same name when one exists, with
// the wiring of its prefab file (Resources/<path>.prefab, see Prefabs.cs) when there is one; art (sprites, textures, clips, materials, fonts) is a blank object. Text assets are read
// from the Resources folder in Application.dataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// Creates the object with its constructor only; Unity also runs Awake and OnEnable on a
        /// new ScriptableObject, which this stub does not.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class TextAsset : Object
    {
        private readonly byte[] mBytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { mBytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(mBytes); } }
        public byte[] bytes { get { return mBytes; } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<(Type, string), Object> sCache = new Dictionary<(Type, string), Object>();
        private static Dictionary<string, Type> sBehaviours;

        private static string Folder { get { return Path.Combine(Application.dataPath, "Resources"); } }

        /// <summary>The app's MonoBehaviour classes by simple name, for placeholder prefabs.</summary>
        internal static Type BehaviourNamed(string name)
        {
            if (sBehaviours == null)
            {
                var map = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (asm == typeof(Object).Assembly || asm.IsDynamic) continue;
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !map.ContainsKey(t.Name))
                            map[t.Name] = t;
                }
                sBehaviours = map;
            }
            return sBehaviours.TryGetValue(name, out var type) ? type : null;
        }

        private static string FindFile(string path)
        {
            string basePath = Path.Combine(Folder, path);
            if (File.Exists(basePath)) return basePath;
            string dir = Path.GetDirectoryName(basePath);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(basePath) + ".*").OrderBy(f => f).FirstOrDefault();
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            lock (sCache)
            {
                if (sCache.TryGetValue((type, path), out var cached) && cached != null) return cached;
                var asset = Create(path, type);
                if (asset != null) sCache[(type, path)] = asset;
                return asset;
            }
        }

        private static Object Create(string path, Type type)
        {
            string name = path.Split('/').Last();
            if (type == typeof(TextAsset))
            {
                var file = FindFile(path);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            // Any path asked for as a GameObject, Object or Component yields a placeholder even
            // when no such prefab exists, where Unity returns null.
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                // The prefab file's references are set before the placeholder fills the fields left null.
                var prefab = new GameObject(name, false) { resourcePath = path };
                var behaviour = BehaviourNamed(name);
                if (behaviour != null) prefab.AddComponent(behaviour);
                prefab.placeholder = true;
                PrefabFile.Apply(prefab, Path.Combine(Folder, path + ".prefab"));
                foreach (var c in prefab.components.ToArray()) Engine.FillPlaceholderFields(c);
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
                return prefab;
            }
            // Art and other concrete types likewise come back as a blank named instance for any
            // path, where Unity returns null for a missing asset.
            if (type.IsAbstract) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Folder, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
                .Select(f => Load((path.Length == 0 ? "" : path.TrimEnd('/') + "/") + Path.GetFileNameWithoutExtension(f), type))
                .Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Loads at once and returns a request that is already done, whereas Unity finishes
            // loading over later frames.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.isDone = true;
            return request;
        }

        /// <summary>
        /// Frees nothing and is done at once; Unity unloads assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
        public static void UnloadAsset(Object asset) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get; internal set; }
        public bool IsValid() { return name != null; }
        public GameObject[] GetRootGameObjects()
        {
            return Engine.SceneObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray();
        }
    }

    /// <summary>Scenes are empty (there are no scene files): loading one in Single mode destroys the
    /// objects not kept by DontDestroyOnLoad, and completes over the next frame.</summary>
    public static class SceneManager
    {
        private static readonly List<Scene> sLoaded = new List<Scene> { new Scene { name = "Main", buildIndex = 0, isLoaded = true } };
        private static Scene sActive = sLoaded[0];
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return sLoaded.Count; } }
        public static Scene GetActiveScene() { return sActive; }
        public static Scene GetSceneByName(string name) { return sLoaded.FirstOrDefault(s => s.name == name); }
        public static Scene GetSceneAt(int index) { return sLoaded[index]; }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) return false;
            var old = sActive;
            sActive = scene;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        /// <summary>
        /// The scene switch happens within this call, while Unity completes LoadScene in the next
        /// frame.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) { Finish(name, mode); }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation { progress = 0.9f };
            int frame = Time.frameCount;
            Action step = null;
            step = () =>
            {
                if (Time.frameCount <= frame || !op.allowSceneActivation) return;
                Engine.FrameEnd -= step;
                Finish(name, mode);
                op.isDone = true;
            };
            Engine.FrameEnd += step;
            return op;
        }

        private static void Finish(string name, LoadSceneMode mode)
        {
            // Any name loads, and buildIndex is the count of loaded scenes, unlike Unity, which
            // gives the build settings index and will not load a scene missing from the build.
            var scene = new Scene { name = name, buildIndex = sLoaded.Count, isLoaded = true };
            if (mode == LoadSceneMode.Single)
            {
                Engine.UnloadScene();
                foreach (var s in sLoaded) sceneUnloaded?.Invoke(s);
                sLoaded.Clear();
                sActive = scene;
                Time.LevelLoaded();
            }
            sLoaded.Add(scene);
            sceneLoaded?.Invoke(scene, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var scene = GetSceneByName(name);
            // Only drops the scene from the list, at once; Unity destroys the scene's objects
            // asynchronously.
            if (scene.IsValid()) { sLoaded.Remove(scene); sceneUnloaded?.Invoke(scene); }
            return new AsyncOperation { isDone = true };
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }
    }
}
