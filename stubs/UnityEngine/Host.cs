// Stand-in for the game engine, not the engine: the scene list, the frame loop and the life cycle of
// components (Awake, Start, FixedUpdate, Update, coroutines, deferred Destroy), Instantiate, Time, Input,
// Application and Debug. The host program registers the scenes, presses the mouse and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroys = new List<Object>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static AsyncOperation loading;
        static bool building;
        internal static int level;

        /// <summary>The mouse button as the player holds it; Input reports the changes frame by frame.</summary>
        public static bool mouseHeld;
        /// <summary>The clips played since the host last cleared this list.</summary>
        public static readonly List<string> clips = new List<string>();
        public static bool quit;

        /// <summary>Forgets every scene, object and the clock, as a fresh start of the program.</summary>
        public static void Reset()
        {
            Clear();
            scenes.Clear();
            clips.Clear();
            quit = mouseHeld = Input.mouse = false;
            Time.time = 0;
        }

        static void Clear()
        {
            foreach (var g in objects.ToList()) Kill(g);
            coroutines.Clear();
            destroys.Clear();
            loading = null;
        }

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Marks an object and its children as a template: not in the scene, only its clones live.</summary>
        public static GameObject Prefab(GameObject g)
        {
            g.prefab = true;
            foreach (var child in g.transform.children) Prefab(child.gameObject);
            return g;
        }

        /// <summary>Destroys every object, builds the scene, then sends Awake as a scene load does.</summary>
        public static void LoadScene(int index)
        {
            Clear();
            level = index;
            building = true;
            scenes[index].build();
            building = false;
            foreach (var g in objects.ToList()) AwakeTree(g);
        }

        internal static AsyncOperation Load(int index, float progress) => loading = new AsyncOperation { scene = index, progress = progress };
        public static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        /// <summary>One frame; a scene whose load was done for a whole frame replaces the old one first.</summary>
        public static void Frame()
        {
            Input.Next();
            if (loading != null && loading.replace) LoadScene(loading.scene);
            var live = objects.Where(g => !g.prefab && g.activeInHierarchy).SelectMany(g => g.components).ToList();
            var behaviours = live.OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => Runs(b) && !b.started))
            {
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine && routine.MoveNext()) coroutines.Add((b, routine));
            }
            foreach (var b in behaviours) if (Runs(b) && b.started) Send(b, "FixedUpdate");
            foreach (var b in behaviours) if (Runs(b) && b.started) Send(b, "Update");
            foreach (var co in coroutines.ToList())
            {
                if (co.owner == null) coroutines.Remove(co);
                else if (!(co.routine.Current is AsyncOperation op && !op.isDone) && !co.routine.MoveNext()) coroutines.Remove(co);
            }
            foreach (var c in live.OfType<ITick>()) if (!((Object)c).destroyed && ((Component)c).gameObject.activeInHierarchy) c.Tick();
            foreach (var o in destroys.ToList()) Kill(o);
            destroys.Clear();
            Time.time += Time.deltaTime;
            if (loading == null) return;
            loading.replace = loading.isDone;
            loading.progress = Math.Min(1, loading.progress + 0.25f);
        }

        static bool Runs(Behaviour b) => !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy;

        /// <summary>Calls the parameterless method of that name, public or private, if the script has one.</summary>
        internal static object Send(MonoBehaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        /// <summary>Awake for each component not yet awoken on the active scene objects of this tree.</summary>
        internal static void AwakeTree(GameObject g)
        {
            if (building || g.prefab || g.destroyed || !g.activeInHierarchy) return;
            foreach (var c in g.components.Where(c => !c.awoken).ToList())
            {
                c.awoken = true;
                if (c is MonoBehaviour b) Send(b, "Awake");
            }
            foreach (var child in g.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
                g.transform.parent?.children.Remove(g.transform);
                g.components.ForEach(c => c.destroyed = true);
                objects.Remove(g);
            }
            else if (o is Component c) c.gameObject.components.Remove(c);
        }

        /// <summary>
        /// Clones the tree with every field; a reference into the tree points at the clone's part, a
        /// material is copied, other references stay. The clone keeps the original's position.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = Copy(original, null, map);
            foreach (var (from, to) in map)
                if (from is Component)
                    for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!f.IsDefined(typeof(NonSerializedAttribute))) f.SetValue(to, Remap(f.GetValue(from), map));
            root.name = original.name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            AwakeTree(root);
            return root;
        }

        static GameObject Copy(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(from.name, from.transform.GetType()) { tag = from.tag, layer = from.layer, activeSelf = from.activeSelf };
            map[from] = g;
            map[from.transform] = g.transform;
            foreach (var c in from.components.Where(c => !(c is Transform))) map[c] = g.Add(c.GetType());
            g.transform.SetParent(parent);
            foreach (var child in from.transform.children) Copy(child.gameObject, g.transform, map);
            return g;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
            if (value is Material m) return new Material(m);
            if (value is Object[] array)
            {
                var copy = (Object[])array.Clone();
                for (int i = 0; i < copy.Length; i++) copy[i] = (Object)Remap(copy[i], map);
                return copy;
            }
            return value;
        }
    }

    internal interface ITick
    {
        void Tick();
    }

    public class AsyncOperation
    {
        public float progress;
        internal int scene;
        internal bool replace;
        public bool isDone => progress >= 1;
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime = 0.02f;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static bool mouse, down, up;
        static KeyCode? released, releasing;

        /// <summary>The host lets go of a key; GetKeyUp reports it in the next frame.</summary>
        public static void Release(KeyCode key) => releasing = key;

        internal static void Next()
        {
            down = Host.mouseHeld && !mouse;
            up = !Host.mouseHeld && mouse;
            mouse = Host.mouseHeld;
            released = releasing;
            releasing = null;
        }

        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyUp(KeyCode key) => released == key;
    }

    public static class Application
    {
        public static int loadedLevel => Host.level;
        public static AsyncOperation LoadLevelAsync(string name) => Host.Load(Host.SceneIndex(name), 0);
        public static void LoadLevel(int index) => Host.Load(index, 1);
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() => Host.quit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Break() { }
    }
}
