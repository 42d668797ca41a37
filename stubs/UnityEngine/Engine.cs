// Stand-in for the Unity engine's player loop: frames on a simulated clock (Start, Update, LateUpdate, Invoke,
// coroutines, deferred Destroy, the main thread's SynchronizationContext), Time, the yield instructions, and
// SceneManager by build index. The player and the tests drive it through UnityEngine.StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Here this is the simulated unscaled clock, which moves only when Step runs; in Unity it
        /// is the real time that has passed since the player started.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - StandIn.Engine.LevelLoadTime;
        /// <summary>
        /// This is only stored, because Step runs no fixed-timestep loop. Unity calls FixedUpdate
        /// at this interval, sometimes several times in one frame.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Advance has no case for this type, so a routine that yields it falls to the default case and
    /// resumes in the next frame after Update, as if it had yielded null. Unity resumes it after
    /// the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string MethodName;
        internal bool Done;
        internal Func<bool> WaitCondition;
        internal bool WaitEndOfFrame;
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public virtual bool isDone => _isDone;

        /// <summary>
        /// Here the value is only ever 0 or 1. Unity reports fractions while a load is under way
        /// and stops at 0.9 while allowSceneActivation is false.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;

        /// <summary>
        /// ProcessPending does not read this, so every pending load is activated as soon as it
        /// runs. In Unity, false holds the load back until the flag is set to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        /// <summary>Stand-in only: marks the operation finished and raises completed.</summary>
        protected internal void SetDone()
        {
            _isDone = true;
            completed?.Invoke(this);
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.unscaledTime + time;
        }

        public override bool keepWaiting => Time.unscaledTime < _until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int _handle;

        public int buildIndex { get; internal set; }

        public string name { get; internal set; }

        public bool isLoaded => _handle != 0 && SceneManager.IsLoaded(this);

        public int handle => _handle;

        public bool IsValid() => _handle != 0;

        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            int h = _handle;
            return GameObject.AllObjects().Where(g => g.transform.parent == null && g._scene._handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;

        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;

        public override bool Equals(object other) => other is Scene s && s == this;

        public override int GetHashCode() => _handle;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, KeyValuePair<string, Action>> _builders = new Dictionary<int, KeyValuePair<string, Action>>();
        private static readonly List<Scene> _loaded = new List<Scene>();
        private static readonly List<KeyValuePair<int, AsyncOperation>> _pending = new List<KeyValuePair<int, AsyncOperation>>();
        private static int _nextHandle = 1;
        private static Scene _active;

        /// <summary>The scene of objects kept across loads (DontDestroyOnLoad).</summary>
        internal static Scene DontDestroyScene = new Scene { _handle = -1, buildIndex = -1, name = "DontDestroyOnLoad" };

        /// <summary>The scene new root objects go to: the scene being built, else the active scene.</summary>
        internal static Scene SceneForNewObjects => _building.IsValid() ? _building : _active;

        private static Scene _building;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => _loaded.Count;

        public static int sceneCountInBuildSettings => _builders.Count;

        /// <summary>Stand-in only: the player registers how each build index is built (no scene files exist).</summary>
        public static void AddSceneBuilder(int buildIndex, string name, Action build)
        {
            _builders[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        internal static void Reset()
        {
            _builders.Clear();
            _loaded.Clear();
            _pending.Clear();
            _active = default;
            _building = default;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        internal static bool IsLoaded(Scene scene) => _loaded.Contains(scene) || scene._handle == -1;

        public static Scene GetActiveScene() => _active;

        /// <summary>
        /// This always returns true and raises activeSceneChanged, even for an invalid or unloaded
        /// scene. Unity returns false for a scene that is not loaded.
        /// </summary>
        public static bool SetActiveScene(Scene scene)
        {
            Scene old = _active;
            _active = scene;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex) => _loaded.FirstOrDefault(s => s.buildIndex == buildIndex);

        public static Scene GetSceneAt(int index) => _loaded[index];

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            // as in Unity, the load completes at the start of the next frame
            LoadSceneAsync(sceneBuildIndex, mode);
        }

        /// <summary>
        /// A name that no builder has gives IndexOf's default key 0. The scene registered at index
        /// 0 is then loaded, or the not-in-build error is logged if there is none. Unity instead
        /// logs that the named scene is not in the build settings.
        /// </summary>
        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName), LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!_builders.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            _pending.Add(new KeyValuePair<int, AsyncOperation>(mode == LoadSceneMode.Single ? sceneBuildIndex : -1 - sceneBuildIndex, op));
            return op;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName));

        private static int IndexOf(string sceneName) => _builders.FirstOrDefault(b => b.Value.Key == sceneName).Key;

        /// <summary>
        /// The scene is unloaded before this returns, and the operation comes back already done;
        /// Unity unloads over later frames. A scene that is not loaded also gives a finished
        /// operation.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            Unload(scene);
            op.SetDone();
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

        private static void Unload(Scene scene)
        {
            if (!_loaded.Contains(scene))
            {
                return;
            }
            foreach (GameObject go in scene.GetRootGameObjects())
            {
                Object.DestroyNow(go);
            }
            _loaded.Remove(scene);
            if (_active == scene)
            {
                _active = _loaded.LastOrDefault();
            }
            sceneUnloaded?.Invoke(scene);
        }

        /// <summary>Runs the loads asked for since the last frame.</summary>
        internal static void ProcessPending()
        {
            while (_pending.Count > 0)
            {
                KeyValuePair<int, AsyncOperation> next = _pending[0];
                _pending.RemoveAt(0);
                bool single = next.Key >= 0;
                int index = single ? next.Key : -1 - next.Key;
                if (single)
                {
                    foreach (Scene s in _loaded.ToArray())
                    {
                        Unload(s);
                    }
                }
                var scene = new Scene { _handle = ++_nextHandle, buildIndex = index, name = _builders[index].Key };
                _loaded.Add(scene);
                _building = scene;
                try
                {
                    _builders[index].Value();
                }
                finally
                {
                    _building = default;
                }
                if (single)
                {
                    SetActiveScene(scene);
                }
                StandIn.Engine.LevelLoadTime = Time.time;
                next.Value.SetDone();
                sceneLoaded?.Invoke(scene, single ? LoadSceneMode.Single : LoadSceneMode.Additive);
            }
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Stand-in only: the frame loop. The player and the tests call Step to run one frame on the simulated clock.
    /// </summary>
    public static class Engine
    {
        private class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
            public float Repeat;
        }

        private class DestroyEntry
        {
            public Object Target;
            public float Due;
        }

        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<DestroyEntry> _destroys = new List<DestroyEntry>();
        private static readonly List<Task> _external = new List<Task>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static FrameSynchronizationContext _mainThreadContext = new FrameSynchronizationContext();

        /// <summary>As Unity's main thread: work posted to it runs in the next frame.</summary>
        private class FrameSynchronizationContext : SynchronizationContext
        {
            private readonly List<KeyValuePair<SendOrPostCallback, object>> _posted = new List<KeyValuePair<SendOrPostCallback, object>>();

            /// <summary>
            /// Send is not overridden, so the base SynchronizationContext runs a sent callback at
            /// once on the calling thread. Unity's context, when Send is called from another
            /// thread, queues the work for the main thread and blocks until it has run.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state)
            {
                lock (_posted)
                {
                    _posted.Add(new KeyValuePair<SendOrPostCallback, object>(callback, state));
                }
            }

            internal void RunPosted()
            {
                KeyValuePair<SendOrPostCallback, object>[] posted;
                lock (_posted)
                {
                    posted = _posted.ToArray();
                    _posted.Clear();
                }
                foreach (KeyValuePair<SendOrPostCallback, object> work in posted)
                {
                    try
                    {
                        work.Key(work.Value);
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
            }
        }

        internal static float LevelLoadTime;

        /// <summary>Exceptions thrown by game code during messages, invokes and coroutines (Unity logs and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Longest real time a frame waits for tracked outside work (HTTP) to finish.</summary>
        public static TimeSpan ExternalTimeout = TimeSpan.FromSeconds(20);

        /// <summary>Forgets every object, scene and timer and restarts the clock.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllObjects())
            {
                Object.DestroyNow(go);
            }
            _behaviours.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            lock (_external)
            {
                _external.Clear();
            }
            _mainThreadContext = new FrameSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(_mainThreadContext);
            Exceptions.Clear();
            SceneManager.Reset();
            Time.time = 0;
            Time.unscaledTime = 0;
            Time.deltaTime = 0;
            Time.unscaledDeltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            LevelLoadTime = 0;
            Random.InitState(0);
            PlayerPrefs.Reset();
            Application.Reset();
        }

        /// <summary>Runs frames until the simulated clock has advanced by the given seconds.</summary>
        public static void Run(float seconds, float frameTime = 1f / 30f)
        {
            float end = Time.unscaledTime + seconds;
            do
            {
                Step(frameTime);
            }
            while (Time.unscaledTime < end - 1e-4f);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step(float dt = 1f / 30f)
        {
            WaitForExternal();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            SceneManager.ProcessPending();

            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._started && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    SendMessage(mb, "Start");
                }
            }
            // Step sends only Start, Update and LateUpdate and never sends FixedUpdate. In Unity,
            // FixedUpdate runs before Update at Time.fixedDeltaTime intervals.
            ForEachActive("Update");
            _mainThreadContext.RunPosted();
            ProcessInvokes();
            ProcessCoroutines(false);
            ForEachActive("LateUpdate");
            ProcessCoroutines(true);
            ProcessDestroys();
        }

        /// <summary>Registers outside work (a real HTTP request); frames wait for it so runs are repeatable.</summary>
        public static void TrackExternal(Task task)
        {
            lock (_external)
            {
                _external.Add(task);
            }
        }

        private static void WaitForExternal()
        {
            Task[] tasks;
            lock (_external)
            {
                tasks = _external.ToArray();
                _external.Clear();
            }
            if (tasks.Length > 0)
            {
                try
                {
                    Task.WaitAll(tasks, ExternalTimeout);
                }
                catch (AggregateException)
                {
                    // the operation reports its own failure
                }
            }
        }

        private static void ForEachActive(string message)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._started && mb.isActiveAndEnabled)
                {
                    SendMessage(mb, message);
                }
            }
        }

        internal static void Register(MonoBehaviour mb)
        {
            _behaviours.Add(mb);
        }

        internal static void Unregister(MonoBehaviour mb)
        {
            _behaviours.Remove(mb);
        }

        #region Messages

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            if (_methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).ToArray();
                if (candidates.Length > 0)
                {
                    found = candidates[0];
                    break;
                }
            }
            _methods[key] = found;
            return found;
        }

        internal static void SendMessage(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null || m.GetParameters().Length != 0)
            {
                return;
            }
            object result = Call(mb, m);
            if (result is IEnumerator routine && mb._alive)
            {
                StartCoroutine(mb, routine, null);
            }
        }

        private static object Call(MonoBehaviour mb, MethodInfo m)
        {
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        #endregion

        #region Invoke

        internal static void Invoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (FindMethod(mb.GetType(), method) == null)
            {
                Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{method} couldn't be called.");
                return;
            }
            _invokes.Add(new InvokeEntry { Target = mb, Method = method, Due = Time.time + Math.Max(0, time), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            _invokes.RemoveAll(i => i.Target == (object)mb && i.Method == method);
        }

        internal static void CancelAllInvokes(MonoBehaviour mb)
        {
            _invokes.RemoveAll(i => i.Target == (object)mb);
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return _invokes.Any(i => i.Target == (object)mb && (method == null || i.Method == method));
        }

        private static void ProcessInvokes()
        {
            foreach (InvokeEntry entry in _invokes.OrderBy(i => i.Due).ToArray())
            {
                if (entry.Due > Time.time + 1e-5f || !_invokes.Contains(entry))
                {
                    continue;
                }
                if (entry.Repeat > 0)
                {
                    entry.Due += entry.Repeat;
                }
                else
                {
                    _invokes.Remove(entry);
                }
                if (entry.Target._alive)
                {
                    Call(entry.Target, FindMethod(entry.Target.GetType(), entry.Method));
                }
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner._alive || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            co.WaitCondition = null;
            co.WaitEndOfFrame = false;
            bool more;
            try
            {
                more = co.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more)
            {
                co.Done = true;
                _coroutines.Remove(co);
                return;
            }
            object current = co.Routine.Current;
            switch (current)
            {
                case WaitForSeconds wait:
                    float until = Time.time + wait.Seconds;
                    co.WaitCondition = () => Time.time >= until - 1e-5f;
                    break;
                case WaitForEndOfFrame _:
                    co.WaitEndOfFrame = true;
                    break;
                case Coroutine nested:
                    co.WaitCondition = () => nested.Done;
                    break;
                case AsyncOperation op:
                    co.WaitCondition = () => op.isDone;
                    break;
                case IEnumerator inner:
                    Coroutine child = StartCoroutine(co.Owner, inner, null);
                    co.WaitCondition = () => child == null || child.Done;
                    break;
                default:
                    int frame = Time.frameCount;
                    co.WaitCondition = () => Time.frameCount > frame;
                    break;
            }
        }

        private static void ProcessCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.Done || !_coroutines.Contains(co) || co.WaitEndOfFrame != endOfFrame)
                {
                    continue;
                }
                if (endOfFrame || co.WaitCondition == null || co.WaitCondition())
                {
                    Advance(co);
                }
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.Owner == (object)owner && c.Routine == routine).ToArray())
            {
                Stop(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.Owner == (object)owner)
            {
                Stop(routine);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.Owner == (object)owner && c.MethodName == methodName).ToArray())
            {
                Stop(co);
            }
        }

        internal static void StopCoroutinesOf(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.Owner == (object)owner).ToArray())
            {
                Stop(co);
            }
        }

        internal static void StopCoroutinesOf(GameObject go)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.Owner.gameObject == (object)go).ToArray())
            {
                Stop(co);
            }
        }

        private static void Stop(Coroutine co)
        {
            co.Done = true;
            _coroutines.Remove(co);
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroys.Add(new DestroyEntry { Target = obj, Due = Time.time + delay });
        }

        private static void ProcessDestroys()
        {
            foreach (DestroyEntry entry in _destroys.ToArray())
            {
                if (entry.Due <= Time.time + 1e-5f)
                {
                    _destroys.Remove(entry);
                    Object.DestroyNow(entry.Target);
                }
            }
        }

        #endregion
    }

    /// <summary>Clones a GameObject tree with its components and serialized field values, as Instantiate does.</summary>
    internal static class GameObjectCloner
    {
        public static GameObject Clone(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CreateTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    CopyFields(source, pair.Value, map);
                }
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent, worldPositionStays);
            }
            if (copy.activeInHierarchy)
            {
                copy.PropagateActivation(true);
            }
            return copy;
        }

        private static GameObject CreateTree(GameObject original, Dictionary<object, object> map)
        {
            Transform transform = original.transform is RectTransform ? new RectTransform() : new Transform();
            var copy = new GameObject(original.name, transform, original.activeSelf) { tag = original.tag, layer = original.layer };
            map[original] = copy;
            map[original.transform] = transform;
            transform.localPosition = original.transform.localPosition;
            transform.localRotation = original.transform.localRotation;
            transform.localScale = original.transform.localScale;
            if (original.transform is RectTransform rt)
            {
                var crt = (RectTransform)transform;
                crt.anchorMin = rt.anchorMin;
                crt.anchorMax = rt.anchorMax;
                crt.pivot = rt.pivot;
                crt.sizeDelta = rt.sizeDelta;
            }
            foreach (Component c in original._components.Skip(1))
            {
                if (!c._alive)
                {
                    continue;
                }
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                map[c] = cc;
                if (c is Behaviour b)
                {
                    ((Behaviour)cc).SetEnabledSilently(b.enabled);
                }
            }
            foreach (Transform child in original.transform.Children)
            {
                GameObject childCopy = CreateTree(child.gameObject, map);
                childCopy.transform.SetParentSilently(transform);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized)
            {
                return false;
            }
            return f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0;
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
            }
            Type type = value.GetType();
            // A reference type without [Serializable] is not cloned, so the copy's field points at
            // the original's instance. Unity does not serialize such a field, so its clone keeps
            // whatever its own constructor and field initializers set.
            if (type.IsValueType || !type.IsSerializable || value is Delegate)
            {
                return value;
            }
            object clone = Activator.CreateInstance(type, true);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Nested serializable objects get every instance field that is not marked
                    // NonSerialized, including private and readonly ones. Unity copies only the
                    // fields it would serialize: public or [SerializeField] fields that are not
                    // readonly.
                    if (!f.IsStatic && !f.IsNotSerialized)
                    {
                        f.SetValue(clone, CopyValue(f.GetValue(value), map));
                    }
                }
            }
            return clone;
        }
    }
}
