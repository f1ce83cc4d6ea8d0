// Stand-in for what the Unity engine does for a scene that no script calls: the frame loop with
// its messages, the input device, the asset database, the deserializer and animation-free
// bookkeeping. The example and the tests drive it; the game's code never sees this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Stubs
{
    public static class Engine
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<GameObject> objects = new();
        static readonly List<Coroutine> coroutines = new();
        static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new();
        static readonly List<(Object target, float time)> destroys = new();
        static readonly List<(string path, Object asset)> resources = new();
        static readonly HashSet<InputAction> touchedActions = new();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        static float fixedAccumulator;

        internal static readonly Dictionary<string, float> axes = new();

        /// <summary>Frames run since the last reset.</summary>
        static int frameCount;

        #region Frame loop

        /// <summary>
        /// One frame in Unity's order: Start, FixedUpdate with physics steps, Update, navigation,
        /// coroutines, Invoke, UniTask delays, LateUpdate, then the destroys that fell due.
        /// </summary>
        public static void Frame(float deltaTime = 0.02f)
        {
            frameCount++;
            Time.unscaledTime += deltaTime;
            // Unlike Unity, neither this deltaTime nor the fixed steps below are limited by
            // Time.maximumDeltaTime, so one long frame runs every fixed step it owes.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (var behaviour in Behaviours())
                if (!behaviour.started && Live(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }

            float frameDelta = Time.deltaTime;
            fixedAccumulator += frameDelta;
            while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime * 0.9999f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            Broadcast("Update");
            foreach (var agent in FindObjectsOfType<UnityEngine.AI.NavMeshAgent>())
                agent.Move(Time.deltaTime);
            RunCoroutines();
            RunInvokes();
            UniTask.Tick();
            Broadcast("LateUpdate");
            RunDestroys(false);
        }

        /// <summary>Runs frames for the given span of real time.</summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (float t = 0; t < seconds - deltaTime * 0.001f; t += deltaTime)
                Frame(deltaTime);
        }

        internal static void Register(GameObject gameObject) => objects.Add(gameObject);

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var gameObject in objects.ToArray())
                if (gameObject.InScene && gameObject.activeInHierarchy)
                    foreach (var component in gameObject.components.ToArray())
                        if (component is MonoBehaviour behaviour && behaviour.awoken)
                            yield return behaviour;
        }

        static bool Live(Behaviour behaviour)
            => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        static void Broadcast(string message)
        {
            foreach (var behaviour in Behaviours())
                if (behaviour.started && Live(behaviour))
                    Send(behaviour, message);
        }

        /// <summary>Calls a message by name, whatever its access, as Unity finds it on a script.</summary>
        internal static void Send(Component target, string message, object argument = null)
        {
            if (target is not MonoBehaviour)
                return;
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethods(Members | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                messages[key] = method;
            }
            if (method == null)
                return;
            var arguments = method.GetParameters().Length == 1 ? new[] { argument } : null;
            // An exception thrown by a message leaves the frame loop and skips the rest of the
            // frame, whereas Unity logs it and goes on with the other scripts. A message written
            // as an IEnumerator, such as Start, is only called here, which creates the iterator
            // without running its body, whereas Unity runs it as a coroutine.
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        /// <summary>Sends a message to every script on a game object, as SendMessage does.</summary>
        internal static void SendToObject(GameObject gameObject, string message, object argument)
        {
            foreach (var component in gameObject.components.ToArray())
                if (component is MonoBehaviour behaviour && behaviour.awoken && Live(behaviour))
                    Send(behaviour, message, argument);
        }

        internal static void Awaken(Component component)
        {
            component.awoken = true;
            Send(component, "Awake");
            if (component is Behaviour { enabled: true } && !component.destroyed && component.gameObject.activeInHierarchy)
                Send(component, "OnEnable");
        }

        internal static void ActiveChanged(GameObject gameObject, bool wasActive)
        {
            if (!gameObject.InScene || wasActive == gameObject.activeInHierarchy)
                return;
            foreach (var component in gameObject.GetComponentsInChildren<Component>(true))
            {
                // Only what the change reaches: parts whose own objects up to this one are active.
                if (!ActiveUpTo(component.transform, gameObject.transform))
                    continue;
                if (!wasActive && !component.awoken)
                    Awaken(component);
                else if (component is Behaviour { enabled: true } behaviour && behaviour.awoken)
                {
                    Send(behaviour, wasActive ? "OnDisable" : "OnEnable");
                    if (wasActive)
                        coroutines.RemoveAll(c => c.owner == behaviour);
                }
            }
        }

        static bool ActiveUpTo(Transform transform, Transform top)
            => transform == top || transform.gameObject.activeSelf && ActiveUpTo(transform.parentTransform, top);

        #endregion

        #region Coroutines, Invoke and Destroy

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.resumeFrame = frameCount + 1;
            // Any other yielded value, including a nested IEnumerator or Coroutine, just resumes
            // on the next frame, whereas Unity waits for the nested routine to finish.
            coroutine.resumeTime = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        static void RunCoroutines()
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.owner == null)
                    coroutines.Remove(coroutine);
                else if (coroutine.resumeFrame <= frameCount && coroutine.resumeTime <= Time.time)
                    Step(coroutine);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
            => invokes.Add((owner, method, Time.time + time));

        static void RunInvokes()
        {
            foreach (var invoke in invokes.ToArray())
                if (invoke.time <= Time.time)
                {
                    invokes.Remove(invoke);
                    if (invoke.owner != null)
                        Send(invoke.owner, invoke.method);
                }
        }

        internal static void Destroy(Object target, float time)
        {
            if (target is not null)
                destroys.Add((target, Time.time + time));
        }

        static void RunDestroys(bool all)
        {
            while (true)
            {
                var due = destroys.Where(d => all || d.time <= Time.time).ToList();
                if (due.Count == 0)
                    return;
                destroys.RemoveAll(due.Contains);
                foreach (var (target, _) in due)
                    DestroyNow(target);
            }
        }

        static void DestroyNow(Object target)
        {
            if (target.destroyed)
                return;
            switch (target)
            {
                case GameObject gameObject:
                    foreach (var child in gameObject.transform.children.ToArray())
                        DestroyNow(child.gameObject);
                    foreach (var component in gameObject.components.ToArray())
                        DestroyComponent(component);
                    gameObject.destroyed = true;
                    gameObject.transform.parentTransform?.children.Remove(gameObject.transform);
                    objects.Remove(gameObject);
                    break;
                case Transform transform:
                    DestroyNow(transform.gameObject);
                    break;
                case Component component:
                    DestroyComponent(component);
                    component.gameObject.components.Remove(component);
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component component)
        {
            if (component.awoken && component.gameObject.InScene)
            {
                if (component is Behaviour { enabled: true } && component.gameObject.activeInHierarchy)
                    Send(component, "OnDisable");
                Send(component, "OnDestroy");
            }
            component.destroyed = true;
            coroutines.RemoveAll(c => c.owner == component);
        }

        #endregion

        #region Instantiate

        /// <summary>
        /// Copies the object with its children and components, and points every reference inside
        /// the copy at the copy's own parts, as Unity's Instantiate does.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var root = CloneObject(source, map);
            root.name = source.name + "(Clone)";
            root.transform.SetParent(parent, false);
            if (position.HasValue)
                root.transform.position = position.Value;
            if (rotation.HasValue)
                root.transform.rotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Key is not GameObject && pair.Key is not Transform)
                    CopyFields(pair.Key, pair.Value, map);

            if (root.InScene && root.activeInHierarchy)
                foreach (var component in root.GetComponentsInChildren<Component>())
                    if (!component.awoken)
                        Awaken(component);
            return (T)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                layer = source.layer,
                tag = source.tag
            };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            CopyFields(source.transform, copy.transform, map);
            foreach (var component in source.components)
                if (component is not Transform)
                {
                    var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                    clone.gameObject = copy;
                    copy.components.Add(clone);
                    map[component] = clone;
                    if (component is Behaviour behaviour)
                        ((Behaviour)clone).enabled = behaviour.enabled;
                }
            foreach (var child in source.transform.children)
                CloneObject(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>What Unity serializes: public fields and [SerializeField] ones.</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Unlike Unity, the field's type is not checked. A public field of a type Unity cannot
            // serialize, such as a Dictionary, is still written into the copy here, while Unity
            // leaves such fields out of Instantiate's copy.
            for (; type != null && type != typeof(Object); type = type.BaseType)
                foreach (var field in type.GetFields(Members | BindingFlags.DeclaredOnly))
                    if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute))
                        && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        yield return field;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(source.GetType()))
                field.SetValue(target, CopyValue(field.GetValue(source), map));
        }

        /// <summary>
        /// As Unity's deserializer leaves a new script: serializable classes, lists and arrays
        /// that the script left null are made empty.
        /// </summary>
        internal static void Deserialize(object target)
        {
            foreach (var field in SerializedFields(target.GetType()))
            {
                var type = field.FieldType;
                if (field.GetValue(target) != null || type.IsSubclassOf(typeof(Object)))
                    continue;
                if (type.IsArray)
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(target, Activator.CreateInstance(type));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                // Delegates are shared by reference with the original, whereas Unity does not
                // serialize delegate fields, so they are not carried into its clone.
                case string or ValueType or Delegate:
                    return value;
                case Array array:
                    var copy = (Array)array.Clone();
                    for (var i = 0; i < copy.Length; i++)
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
                default:
                    var instance = Activator.CreateInstance(value.GetType(), true);
                    CopyFields(value, instance, map);
                    return instance;
            }
        }

        #endregion

        #region Scene queries

        internal static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var gameObject in objects.ToArray())
                if (gameObject.InScene && gameObject.activeInHierarchy)
                {
                    if (gameObject is T g)
                        found.Add(g);
                    foreach (var component in gameObject.components)
                        if (component is T c && !component.destroyed)
                            found.Add(c);
                }
            return found.ToArray();
        }

        /// <summary>Every enabled collider of an active object in the scene.</summary>
        internal static List<Collider> Colliders()
        {
            var found = new List<Collider>();
            foreach (var collider in FindObjectsOfType<Collider>())
                if (collider.enabled)
                    found.Add(collider);
            return found;
        }

        /// <summary>Destroys the scene's objects as a scene load does, at the end of the frame.</summary>
        internal static void UnloadScene()
        {
            foreach (var gameObject in objects.ToArray())
                if (gameObject.InScene && gameObject.transform.parent is null)
                    Destroy(gameObject, 0);
        }

        #endregion

        #region Device, assets and deserializer

        /// <summary>Presses a button: started, then performed, when the action is enabled.</summary>
        public static void Press(InputAction action)
        {
            touchedActions.Add(action);
            action.Press(true);
        }

        /// <summary>Releases a button: canceled, when the action is enabled.</summary>
        public static void Release(InputAction action)
        {
            touchedActions.Add(action);
            action.Press(false);
        }

        /// <summary>Sets the value a Vector2 action reads, such as a stick or the mouse delta.</summary>
        public static void SetValue(InputAction action, Vector2 value)
        {
            touchedActions.Add(action);
            action.value = value;
        }

        /// <summary>Sets what Input.GetAxis returns for the named axis.</summary>
        public static void SetAxis(string axis, float value) => axes[axis] = value;

        /// <summary>A game object kept outside the scene: no messages, no physics.</summary>
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name) { prefab = true };
            return prefab;
        }

        /// <summary>A blank asset, as art is here: a sprite, a texture, a video clip.</summary>
        public static T Asset<T>(string name) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }

        /// <summary>A silent clip that plays for the given seconds of game time.</summary>
        public static AudioClip Clip(string name, float length)
        {
            var clip = Asset<AudioClip>(name);
            clip.length = length;
            return clip;
        }

        /// <summary>Puts an asset into Resources under a path.</summary>
        public static void AddResource(string path, Object asset) => resources.Add((path, asset));

        internal static IEnumerable<T> LoadResources<T>(Func<string, bool> path)
        {
            foreach (var resource in resources)
                if (path(resource.path))
                {
                    if (resource.asset is T asset)
                        yield return asset;
                    else if (resource.asset is GameObject gameObject && gameObject.GetComponent<T>() is T component)
                        yield return component;
                }
        }

        /// <summary>Sets a serialized field, or a [field: SerializeField] property, by name.</summary>
        public static void Set(object target, string name, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, Members | BindingFlags.DeclaredOnly)
                            ?? type.GetField($"<{name}>k__BackingField", Members | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// Destroys every scene object (OnDestroy runs) and sets time, PlayerPrefs, shader globals,
        /// the cursor, the device and the scene index back to their start.
        /// </summary>
        public static void Reset()
        {
            UnloadScene();
            RunDestroys(true);
            coroutines.Clear();
            invokes.Clear();
            UniTask.Clear();
            Physics.Clear();
            foreach (var action in touchedActions)
            {
                action.Press(false);
                action.value = default;
            }
            touchedActions.Clear();
            axes.Clear();
            frameCount = 0;
            fixedAccumulator = 0;
            Time.time = Time.deltaTime = Time.unscaledTime = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            PlayerPrefs.values.Clear();
            Shader.globals.Clear();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            SceneManager.buildIndex = 0;
            // A fixed seed makes every run after a reset draw the same numbers, whereas Unity
            // seeds its Random differently at each start.
            UnityEngine.Random.generator = new System.Random(0);
        }

        #endregion
    }
}
