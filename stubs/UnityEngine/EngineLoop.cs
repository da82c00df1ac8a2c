// Stand-in for the Unity engine: the player loop (Start, Update, coroutines, end-of-frame work) and
// scene loading. Unity runs this loop itself; here the host drives it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Stand-in only: what the engine does between frames, driven by the host.</summary>
    public static class EngineLoop
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<GameObject> _toDestroy = new List<GameObject>();
        static readonly List<AsyncOperation> _loads = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }

        /// <summary>The live objects of the loaded scene.</summary>
        public static IReadOnlyList<GameObject> SceneObjects => _objects;

        internal static void Register(GameObject go) => _objects.Add(go);

        /// <summary>Takes an object and its children out of the scene, as a prefab asset is.</summary>
        public static GameObject AsPrefab(GameObject root)
        {
            _objects.Remove(root);
            root.isPrefab = true;
            foreach (var child in root.transform.children)
                AsPrefab(child.gameObject);
            return root;
        }

        internal static void DestroyAtEndOfFrame(GameObject go) => _toDestroy.Add(go);

        internal static void RequestLoad(AsyncOperation load) => _loads.Add(load);

        /// <summary>
        /// This stub sends only Start, Update and OnDestroy by name, while Unity also calls Awake,
        /// OnEnable, LateUpdate and OnDisable, none of which run here.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var behaviours = _objects.Where(o => o.activeInHierarchy)
                                     .SelectMany(o => o.components.OfType<MonoBehaviour>())
                                     .ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                if (!Alive(behaviour)) continue;
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours)
                if (Alive(behaviour)) Send(behaviour, "Update");
            foreach (var behaviour in behaviours)
            {
                foreach (var coroutine in behaviour.coroutines.ToList())
                    if (Alive(behaviour) && behaviour.coroutines.Contains(coroutine) && !coroutine.Resume())
                        behaviour.coroutines.Remove(coroutine);
            }
            EndOfFrame();
        }

        static bool Alive(MonoBehaviour behaviour) => behaviour.enabled && !behaviour.gameObject.destroyed && behaviour.gameObject.activeInHierarchy;

        static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (var type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _messages[key] = method;
            }
            method?.Invoke(behaviour, null);
        }

        static void EndOfFrame()
        {
            foreach (var go in _toDestroy.ToList())
                DestroyTree(go);
            _toDestroy.Clear();

            var load = _loads.LastOrDefault(l => l.allowSceneActivation);
            foreach (var pending in _loads)
                pending.progress = 0.9f;
            if (load == null)
                return;
            foreach (var go in _objects.ToList())
                DestroyTree(go);
            foreach (var pending in _loads)
            {
                pending.progress = 1f;
                pending.isDone = true;
            }
            _loads.Clear();
            SceneManager.Build(load.sceneBuildIndex);
        }

        static void DestroyTree(GameObject go)
        {
            go.destroyed = true;
            _objects.Remove(go);
            foreach (var behaviour in go.components.OfType<MonoBehaviour>())
            {
                behaviour.StopAllCoroutines();
                Send(behaviour, "OnDestroy");
            }
            foreach (var child in go.transform.children.ToList())
                DestroyTree(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly IEnumerator _routine;
        float _waited;

        internal Coroutine(IEnumerator routine) => _routine = routine;

        /// <summary>Runs to the next yield; false once the routine has ended.</summary>
        internal bool Step()
        {
            _waited = 0f;
            return _routine.MoveNext();
        }

        internal bool Resume()
        {
            // Any other yielded value, an AsyncOperation or a nested Coroutine included, resumes
            // the routine on the next frame here. Unity holds the routine until that operation or
            // coroutine has finished.
            float wait = _routine.Current switch
            {
                WaitForSeconds w => w.seconds,
                WaitForSecondsRealtime r => r.seconds,
                _ => 0f,
            };
            _waited += Time.deltaTime;
            return _waited < wait || Step();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int sceneBuildIndex;
        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        static int _active = -1;

        /// <summary>Stand-in only: the build settings' scene list, each scene built by the host.</summary>
        public static void AddScene(int buildIndex, Action build) => _scenes[buildIndex] = build;

        public static Scene GetActiveScene() => new Scene { buildIndex = _active };

        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var load = new AsyncOperation { sceneBuildIndex = sceneBuildIndex };
            EngineLoop.RequestLoad(load);
            return load;
        }

        internal static void Build(int sceneBuildIndex)
        {
            _active = sceneBuildIndex;
            _scenes[sceneBuildIndex]();
        }
    }
}
