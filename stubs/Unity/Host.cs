// Stand-in for the Unity engine's player loop: the host (the example program or a test) calls
// Host.Frame once a frame with its delta time. Life-cycle messages (Awake, OnEnable, Start, Update,
// FixedUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit, OnValidate), coroutines,
// Invoke, serialization defaults and Instantiate live here. Plain C#, written from the project's calls.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int frameCount;
        internal static float time;

        /// <summary>
        /// Set by Application.Quit; the host ends its loop when it sees it.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Runs one frame: Start where due, FixedUpdate, coroutines waiting for it, Update, the other
        /// coroutines, due Invokes, then the destroys asked for during the frame.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            // Both deltas get the value passed in, with no time scale applied, where in Unity
            // deltaTime is the unscaled delta multiplied by Time.timeScale.
            Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
            time += deltaTime;
            frameCount++;
            foreach (var b in LiveBehaviours().Where(b => !b.started))
            {
                b.started = true;
                Lifecycle.Send(b, "Start");
            }
            // FixedUpdate runs exactly once per frame with the frame's own delta, where Unity runs
            // it on a fixed timestep, zero or several times in one frame.
            foreach (var b in LiveBehaviours())
                Lifecycle.Send(b, "FixedUpdate");
            ResumeCoroutines(true);
            // Update is sent, but no LateUpdate follows it, which Unity sends after Update on
            // every frame.
            foreach (var b in LiveBehaviours())
                Lifecycle.Send(b, "Update");
            ResumeCoroutines(false);
            foreach (var call in invokes.Where(i => i.due <= time).ToList())
            {
                invokes.Remove(call);
                if (!call.owner.destroyed)
                    Lifecycle.Send(call.owner, call.method);
            }
            DestroyNow(pendingDestroy.ToArray());
            pendingDestroy.Clear();
            Input.mouseButtonsDown.Clear();
        }

        /// <summary>
        /// Raises OnApplicationQuit on every running script.
        /// </summary>
        public static void Quit()
        {
            foreach (var b in LiveBehaviours())
                Lifecycle.Send(b, "OnApplicationQuit");
        }

        public static void Pause(bool pause)
        {
            foreach (var b in LiveBehaviours())
                Lifecycle.Send(b, "OnApplicationPause", pause);
        }

        /// <summary>
        /// What the editor does when a value changes in the Inspector.
        /// </summary>
        public static void Validate(Component component) => Lifecycle.Send(component, "OnValidate");

        /// <summary>
        /// Unloads the scene and the engine's own state, so a test starts from nothing.
        /// </summary>
        public static void Reset()
        {
            DestroyNow(Scene.Where(g => g.transform.parent == null).ToArray());
            Scene.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            time = 0;
            QuitRequested = false;
            Application.isPlaying = true;
            Application.isFocused = true;
            Application.ClearLogCallbacks();
            LocalizationSettings.ClearListeners();
        }

        private static List<MonoBehaviour> LiveBehaviours() =>
            Scene.ToList().SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(Lifecycle.IsLive).ToList();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.done = true;
                    break;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    coroutine.done = coroutine.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingFor = top.Current;
                coroutine.waitFrame = frameCount;
                return;
            }
            coroutines.Remove(coroutine);
        }

        private static void ResumeCoroutines(bool fixedPhase)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                    c.done = true;
                if (c.done)
                {
                    coroutines.Remove(c);
                    continue;
                }
                if (frameCount <= c.waitFrame || fixedPhase != (c.waitingFor is WaitForFixedUpdate))
                    continue;
                // Any other yielded value resumes one frame after the yield, with no timing of its
                // own: in Unity a WaitForSeconds waits for its scaled seconds and a
                // WaitForEndOfFrame resumes at the end of the same frame.
                bool ready = c.waitingFor switch
                {
                    WaitUntil until => until.predicate(),
                    AsyncOperation operation => operation.isDone,
                    Coroutine other => other.done,
                    _ => true,
                };
                if (ready)
                    Step(c);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, time + delay));

        internal static void DestroyLater(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !pendingDestroy.Contains(obj))
                pendingDestroy.Add(obj);
        }

        /// <summary>
        /// Every script of the objects is disabled before any is destroyed, so OnDisable still sees
        /// the others alive, as when Unity unloads a scene.
        /// </summary>
        private static void DestroyNow(params Object[] objects)
        {
            var components = new List<Component>();
            foreach (var obj in objects.Where(o => !o.destroyed))
            {
                if (obj is GameObject go)
                    components.AddRange(go.SelfAndDescendants().SelectMany(g => g.components));
                else if (obj is Component component)
                    components.Add(component);
                else
                    obj.destroyed = true;
            }
            foreach (var c in components.Where(c => c.onEnableCalled))
            {
                c.onEnableCalled = false;
                Lifecycle.Send(c, "OnDisable");
            }
            foreach (var c in components.Where(c => c.awoken && !c.destroyed))
                Lifecycle.Send(c, "OnDestroy");
            foreach (var c in components)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            foreach (var go in objects.OfType<GameObject>().Where(g => !g.destroyed))
            {
                foreach (var g in go.SelfAndDescendants().ToList())
                {
                    g.destroyed = true;
                    Scene.Remove(g);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
        }
    }

    internal static class Lifecycle
    {
        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> methods = new ConcurrentDictionary<(Type, string), MethodInfo>();

        internal static bool IsLive(Component c) =>
            !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        /// <summary>
        /// Calls the script's method of that name (private ones too), if it has one. As in Unity, an
        /// exception is logged and the engine goes on.
        /// </summary>
        internal static void Send(Component c, string name, params object[] args)
        {
            MethodInfo method = methods.GetOrAdd((c.GetType(), name), key => Find(key.Item1, key.Item2, args.Length));
            // Outside play mode only OnValidate and the scripts marked ExecuteInEditMode run.
            if (method == null || (!Application.isPlaying && name != "OnValidate" && !c.GetType().IsDefined(typeof(ExecuteInEditMode), true)))
                return;
            try
            {
                // A message method that returns IEnumerator, such as a coroutine Start, only has
                // its iterator created and dropped here, so its body never runs; Unity starts such
                // a method as a coroutine.
                method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, c);
            }
        }

        private static MethodInfo Find(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                if (method != null)
                    return method;
            }
            return null;
        }

        internal static void Refresh(GameObject go)
        {
            foreach (var g in go.SelfAndDescendants().ToList())
                foreach (var c in g.components.ToList())
                    Refresh(c);
        }

        /// <summary>
        /// Awake once the object is first active, then OnEnable or OnDisable as the script becomes
        /// live or stops being live.
        /// </summary>
        internal static void Refresh(Component c)
        {
            if (c.destroyed)
                return;
            if (c.gameObject.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            bool live = IsLive(c);
            if (live && !c.onEnableCalled)
            {
                c.onEnableCalled = true;
                Send(c, "OnEnable");
            }
            else if (!live && c.onEnableCalled)
            {
                c.onEnableCalled = false;
                Send(c, "OnDisable");
            }
        }
    }

    /// <summary>
    /// What Unity's serializer leaves in a component: the fields it serializes are never null, and
    /// Instantiate copies them.
    /// </summary>
    internal static class Serializer
    {
        private const int MaxDepth = 10;
        private static readonly object Skip = new object();

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        continue;
                    yield return f;
                }
            }
        }

        private static bool IsSerializableType(Type t) =>
            !t.IsPrimitive && !t.IsEnum && !t.IsGenericType && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 &&
            !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) &&
            t.Namespace?.StartsWith("System") != true;

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > MaxDepth)
                return;
            foreach (var field in SerializedFields(target.GetType()))
            {
                Type t = field.FieldType;
                object value = field.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string))
                        value = "";
                    else if (t.IsArray)
                        value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t) || (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract))
                        value = Activator.CreateInstance(t);
                    else if (IsSerializableType(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        value = Activator.CreateInstance(t, true);
                        FillDefaults(value, depth + 1);
                    }
                    else
                        continue;
                    field.SetValue(target, value);
                }
                else if (t.IsValueType && IsSerializableType(t))
                {
                    FillDefaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// A copy as Unity's serializer makes it: references into the copied hierarchy point at the
        /// copies, serializable classes, lists and arrays are new, UnityEvents are fresh.
        /// </summary>
        internal static object Copy(object value, Type t, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case UnityEventBase _:
                    // The copy gets a new, empty event, so listeners set in the Inspector are
                    // lost; Unity's Instantiate copies those serialized persistent listeners and
                    // drops only the ones added at run time.
                    return Activator.CreateInstance(value.GetType());
                case Array array:
                    var newArray = Array.CreateInstance(t.GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        object item = Copy(array.GetValue(i), t.GetElementType(), map, depth);
                        newArray.SetValue(item == Skip ? null : item, i);
                    }
                    return newArray;
            }
            if (t.IsPrimitive || t.IsEnum)
                return value;
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value)
                {
                    object itemCopy = Copy(item, t.GetGenericArguments()[0], map, depth);
                    list.Add(itemCopy == Skip ? null : itemCopy);
                }
                return list;
            }
            if (!IsSerializableType(value.GetType()) || depth > MaxDepth)
                return Skip;
            Type type = value.GetType();
            object copy = t.IsValueType ? value
                : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var field in SerializedFields(from.GetType()))
            {
                object copy = Copy(field.GetValue(from), field.FieldType, map, depth);
                if (copy != Skip)
                    field.SetValue(to, copy);
            }
        }
    }

    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CloneTree(original, null, map, pairs);
            copy.name = original.name + "(Clone)";
            foreach (var (from, to) in pairs)
                Serializer.CopyFields(from, to, map, 0);
            foreach (var g in original.SelfAndDescendants())
                ((GameObject)map[g]).activeSelfValue = g.activeSelfValue;
            Lifecycle.Refresh(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelfValue = false };
            if (parent != null)
            {
                copy.transform.SetParent(parent);
            }
            map[original] = copy;
            map[original.transform] = copy.transform;
            pairs.Add((original.transform, copy.transform));
            foreach (var c in original.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[c] = clone;
                pairs.Add((c, clone));
            }
            foreach (var child in original.transform.children)
                CloneTree(child.gameObject, copy.transform, map, pairs);
            return copy;
        }
    }
}
