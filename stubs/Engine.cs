// Stand-in for the game engine (UnityEngine), which no registry serves: a live scene of objects and
// components, the frame loop and coroutines, with only the members that src/ and the console player call.
// Transforms carry translation only: localScale is kept but moves nothing, and there is no rotation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as the engine's objects do.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.destroyed;
            bool bGone = b is null || b.destroyed;
            if (aGone || bGone) return aGone && bGone;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        /// <summary>
        /// Clones a GameObject with copies of its components and their field values, under parent at the
        /// original's local position. Children of the original are not cloned.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? throw new NotSupportedException("only GameObjects are cloned");
            GameObject clone = new GameObject(source.name + "(Clone)");
            clone.SetActive(source.activeSelf);
            clone.transform.parent = parent;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)c.MemberwiseClone();
                if (copy is MonoBehaviour mb) mb.ResetState();
                clone.Attach(copy);
            }
            return clone as T;
        }

        /// <summary>
        /// Deferred to the end of the frame; a GameObject takes its children with it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null)) Engine.pendingDestroy.Add(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        // Awake runs as the component joins an active object, as it does in the engine.
        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour mb && activeInHierarchy) mb.Wake();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform is null ? value : value - parentTransform.position;
        }

        public Vector3 InverseTransformPoint(Vector3 point) => point - position;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int resumeFrame;
        internal float resumeTime;
    }

    public class MonoBehaviour : Component
    {
        private bool awoken;
        internal bool started;
        private List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            if (Step(coroutine)) coroutines.Add(coroutine);
            return coroutine;
        }

        // Runs the coroutine to its next yield; false once it has ended.
        private static bool Step(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext()) return false;
            coroutine.resumeFrame = Engine.frameCount + 1;
            coroutine.resumeTime = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            return true;
        }

        internal void ResumeCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.resumeFrame > Engine.frameCount || Time.time < coroutine.resumeTime) continue;
                if (!Step(coroutine)) coroutines.Remove(coroutine);
            }
        }

        internal void ResetState()
        {
            awoken = false;
            started = false;
            coroutines = new List<Coroutine>();
        }

        internal void Wake()
        {
            if (awoken) return;
            awoken = true;
            Call("Awake");
        }

        // Awake, Start and Update are found by name, private or public, as the engine does.
        internal void Call(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
    }

    /// <summary>
    /// The host's side of the engine: the scene's objects and one frame of the loop.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int frameCount;

        public static void Reset()
        {
            objects.Clear();
            pendingDestroy.Clear();
            frameCount = 0;
            Time.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
        }

        /// <summary>
        /// Awake and Start for active behaviours that have not had them, Update for the active ones, then
        /// coroutines, then the destroys that the frame asked for.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            frameCount++;
            Time.Advance(seconds);
            List<MonoBehaviour> live = Live().ToList();
            foreach (MonoBehaviour b in live) b.Wake();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b.gameObject.activeInHierarchy)) b.Call("Update");
            foreach (MonoBehaviour b in Live().ToList()) b.ResumeCoroutines();
            foreach (Object obj in pendingDestroy.ToList()) Remove(obj);
            pendingDestroy.Clear();
            Input.mouseButtonDown = false;
        }

        private static IEnumerable<MonoBehaviour> Live() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>();

        private static void Remove(Object obj)
        {
            obj.destroyed = true;
            if (!(obj is GameObject go)) return;
            foreach (Transform child in go.transform.children.ToList()) Remove(child.gameObject);
            foreach (Component c in go.components) c.destroyed = true;
            go.transform.parent = null;
            objects.Remove(go);
        }
    }
}
