// Stand-in for the Unity engine's player loop. Not the real engine: a small driver for the host
// program and the tests (Frame, Run, Reset, RegisterScene are stand-in-only API) that runs
// invokes, coroutines, Start, Update, tweens, deferred destroys and scene loads frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly this step, whereas Unity's deltaTime follows the
        /// real frame rate.
        /// </summary>
        public const float DeltaTime = 1f / 60f;

        private class Routine { public MonoBehaviour owner; public IEnumerator body; public double resumeAt; public int resumeFrame; }
        private class Pending { public MonoBehaviour owner; public string method; public double due; public long seq; }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Pending> invokes = new List<Pending>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static long seqCounter;
        private static int pendingScene = -1;

        internal static double now;
        internal static int frame;
        internal static int activeScene = -1;

        public static bool QuitRequested { get; internal set; }

        /// <summary>Live objects in creation order.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToArray(); } }

        public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : string.Empty; }

        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("Scene with build index " + index + " is not in the build");
            pendingScene = index;
        }

        internal static void RequestScene(string name) { RequestScene(scenes.FindIndex(s => s.Key == name)); }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / DeltaTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            frame++;
            now += DeltaTime;

            foreach (Pending p in invokes.Where(p => p.due <= now + 1e-6).OrderBy(p => p.due).ThenBy(p => p.seq).ToArray())
            {
                if (!invokes.Remove(p) || p.owner.IsDestroyed) continue;
                Call(p.owner, p.method);
            }

            // Coroutines resume here, ahead of Start and Update, whereas Unity resumes yield null
            // and WaitForSeconds after all Update calls of the frame.
            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r)) continue;
                if (r.owner.IsDestroyed || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
                if (r.resumeAt <= now + 1e-6 && r.resumeFrame <= frame) Step(r);
            }

            MonoBehaviour[] live = behaviours.ToArray();
            foreach (MonoBehaviour b in live)
            {
                if (b.awoken && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            }

            DG.Tweening.DOTween.Tick(DeltaTime);
            ChartboostSDK.Chartboost.Tick();

            FlushDestroys();
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                foreach (GameObject go in objects.Where(o => !o.destroyed && o.transform.parent == null && !o.keepOnLoad).ToArray()) DestroyNow(go);
                FlushDestroys();
                activeScene = index;
                scenes[index].Value();
            }
            Input.EndFrame();
        }

        /// <summary>Destroys every object at once and forgets scenes, timers, input and tweens.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(o => !o.destroyed && o.transform.parent == null).ToArray()) DestroyNow(go);
            FlushDestroys();
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            routines.Clear();
            scenes.Clear();
            pendingScene = activeScene = -1;
            now = 0;
            frame = 0;
            QuitRequested = false;
            Input.EndFrame();
            AudioSource.Played.Clear();
            DG.Tweening.DOTween.Clear();
            ChartboostSDK.Chartboost.Clear();
        }

        internal static long NextSeq() { return ++seqCounter; }

        internal static object Create(Type type) { return Activator.CreateInstance(type, true); }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b) behaviours.Add(b);
        }

        /// <summary>Calls Awake on every behaviour under root that is active and not yet awake, in creation order.</summary>
        internal static void Awaken(GameObject root)
        {
            // Awake runs in creation order here, whereas Unity gives no guaranteed Awake order
            // between objects.
            var sleeping = root.transform.Subtree().SelectMany(t => t.gameObject.components).OfType<MonoBehaviour>()
                .Where(b => !b.awoken).OrderBy(b => b.seq).ToArray();
            foreach (MonoBehaviour b in sleeping)
            {
                if (b.awoken || b.IsDestroyed || !b.gameObject.activeInHierarchy) continue;
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().All(p => p.IsOptional));
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message or invoked method by name; exceptions are printed, as Unity logs them.</summary>
        internal static void Call(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            try
            {
                m.Invoke(target, m.GetParameters().Select(p => p.DefaultValue).ToArray());
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e) { Console.WriteLine("exception: " + e); }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add(new Pending { owner = owner, method = method, due = now + time, seq = NextSeq() });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(p => p.owner == (object)owner && (method == null || p.method == method));
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        private static void Step(Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more) { routines.Remove(r); return; }
            // Only WaitForSeconds adds a delay here, and any other yielded value, a nested
            // coroutine included, resumes on the next frame; Unity waits for a yielded coroutine
            // to finish.
            var wait = r.body.Current as WaitForSeconds;
            r.resumeAt = now + (wait != null ? wait.seconds : 0);
            r.resumeFrame = frame + 1;
        }

        internal static void DestroyLater(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        private static void FlushDestroys()
        {
            while (toDestroy.Count > 0)
            {
                Object obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c && !(obj is Transform))
            {
                Kill(c);
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject root = obj is Transform t ? t.gameObject : (GameObject)obj;
            Transform[] tree = root.transform.Subtree().ToArray();
            foreach (Transform node in tree)
                foreach (Component comp in node.gameObject.components.ToArray()) Kill(comp);
            foreach (Transform node in tree)
            {
                node.gameObject.destroyed = true;
                objects.Remove(node.gameObject);
            }
            if (root.transform.parent != null) root.transform.parent.children.Remove(root.transform);
        }

        private static void Kill(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b)
            {
                // No OnDisable is sent before OnDestroy here, unlike Unity, which calls OnDisable
                // first on an enabled behaviour being destroyed.
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
                invokes.RemoveAll(p => p.owner == (object)b);
                routines.RemoveAll(r => r.owner == (object)b);
            }
            c.destroyed = true;
        }

        /// <summary>
        /// Instantiate: clones the whole tree and every component, remaps references into the
        /// original tree to the clone, then wakes the clone if it is active.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<object, object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CloneTree(source, null, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);
            if (position.HasValue) copy.transform.localPosition = position.Value;
            if (parent != null) copy.transform.SetParent(parent, position.HasValue);
            if (copy.activeInHierarchy) Awaken(copy);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.SetActive(false);
            if (parent != null) copy.transform.SetParent(parent, false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rt) ((RectTransform)copy.transform).anchoredPosition = rt.anchoredPosition;
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component cc = (Component)Create(c.GetType());
                cc.gameObject = copy;
                copy.components.Add(cc);
                Register(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in source.transform.children.ToArray()) CloneTree(child.gameObject, copy.transform, map, pairs);
            if (source.activeSelf) copy.SetActiveQuiet();
            return copy;
        }

        /// <summary>
        /// Copies what Unity would serialize: every field of the stand-ins' own components, and
        /// the public or [SerializeField] fields of the game's scripts.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            Assembly engine = typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (!serialized || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsInitOnly) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object && map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is UnityEvent ev) return ev.Remapped(o => o != null && map.TryGetValue(o, out object m) ? m : o);
            // Any other reference, such as a List or a serializable class instance, stays shared
            // with the original, whereas Unity's Instantiate gives the clone its own copy.
            return value;
        }
    }
}
