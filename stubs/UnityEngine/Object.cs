// Stand-in for the Unity engine: objects, game objects, components and Instantiate/Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Equality here is plain reference equality, so a destroyed object does not compare equal to
    /// null as it does in Unity.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;

        public string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var clone = Clone(original);
            (clone as GameObject)?.transform.SetParent(parent);
            return (T)clone;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = Clone(original);
            if (clone is GameObject go)
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }
            return (T)clone;
        }

        public static void Destroy(Object obj)
        {
            // Destroying a component does nothing in this stub, while Unity removes that component
            // from its game object.
            if (obj is GameObject go) EngineLoop.DestroyAtEndOfFrame(go);
        }

        public override string ToString() => name;

        static Object Clone(Object original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject go)
            {
                var clone = CloneTree(go, map);
                clone.name += "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component && pair.Key is not Transform)
                        CopyFields(pair.Key, pair.Value, map);
                return clone;
            }
            // A component cloned on its own becomes a bare instance with no game object in this
            // stub. Unity copies the component's whole game object and returns the component on
            // that copy.
            var copy = (Object)Activator.CreateInstance(original.GetType());
            CopyFields(original, copy, map);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
        {
            var clone = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.SetActive(original.activeSelf);
            map[original] = clone;
            map[original.transform] = clone.transform;
            original.transform.CopyTo(clone.transform);
            foreach (var component in original.components.Where(c => c is not Transform))
                map[component] = clone.AddComponent(component.GetType());
            foreach (var child in original.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
            return clone;
        }

        /// <summary>
        /// Copies the fields Unity serializes (public or [SerializeField], and every field of the
        /// engine's own types); references into the copied tree point at the clone's own parts.
        /// </summary>
        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField)) || type.Assembly == typeof(Object).Assembly;
                    if (serialized && !field.IsNotSerialized && !field.IsInitOnly)
                        field.SetValue(target, MapValue(field.GetValue(source), map));
                }
            }
        }

        static object MapValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(MapValue(item, map));
                return copy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isPrefab;

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
            EngineLoop.Register(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject _gameObject;

        public GameObject gameObject { get => _gameObject; internal set => _gameObject = value; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine to its first yield now; the player loop resumes it in later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            if (coroutine.Step())
                coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() => coroutines.Clear();
    }

    public class ScriptableObject : Object
    {
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] Transform _parent;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 position
        {
            // Only the parents' positions are summed here. Unity's world position also applies
            // each parent's rotation and scale.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        internal virtual void CopyTo(Transform other)
        {
            other.localPosition = localPosition;
            other.localScale = localScale;
            other.rotation = rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        internal override void CopyTo(Transform other)
        {
            base.CopyTo(other);
            ((RectTransform)other).pivot = pivot;
        }
    }
}
