// Part of the stand-in for the Unity engine: the frame loop the host drives, the messages it sends to behaviours by reflection, coroutines and scenes.
namespace UnityEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Drives the objects as the engine would: Frame() advances Time, then runs Start, FixedUpdate, Update,
    /// the coroutines, LateUpdate, the end-of-frame coroutines, and removes the objects destroyed during the frame.
    /// </summary>
    public static partial class EngineLoop
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> MethodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> PendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> PendingLoads = new List<KeyValuePair<string, AsyncOperation>>();

        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            Time.Advance();
            foreach (KeyValuePair<string, AsyncOperation> load in PendingLoads.ToArray())
            {
                PendingLoads.Remove(load);
                LoadScene(load.Key, true);
                load.Value.isDone = true;
            }

            StartPending();
            // FixedUpdate is sent exactly once per frame in this stub, however long the frame's
            // step is. Unity runs it zero or more times per frame so that it keeps to its fixed
            // timestep.
            SendToActive("FixedUpdate");
            SendToActive("Update");
            ResumeCoroutines(false);
            SendToActive("LateUpdate");
            RenderCameras();
            ResumeCoroutines(true);
            // Objects given to Destroy are removed here, after the cameras render and the
            // end-of-frame coroutines run. Unity removes them after the Update loop and before
            // rendering.
            foreach (KeyValuePair<Object, float> destroy in PendingDestroys.ToArray())
            {
                if (destroy.Value <= Time.time)
                {
                    PendingDestroys.Remove(destroy);
                    destroy.Key.DestroyNow();
                }
            }

            Coroutines.RemoveAll(coroutine => coroutine.IsFinished);
            Input.EndFrame();
        }

        public static void Run(int frames)
        {
            for (int frame = 0; frame < frames; frame++)
            {
                Frame();
            }
        }

        /// <summary>Destroys every object, forgets the scenes and the registered resources, and resets Time, Input and Screen.</summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in SceneObjects.Where(gameObject => gameObject.transform.parent == null).ToArray())
            {
                gameObject.DestroyNow();
            }

            SceneObjects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            PendingDestroys.Clear();
            PendingLoads.Clear();
            Scenes.Clear();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
        }

        /// <summary>Registers the code that builds the scene of that name, for Application.LoadLevel*.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Scenes[name] = build;
        }

        /// <summary>Sends OnApplicationFocus(focus) to the behaviours of active objects.</summary>
        public static void SetFocus(bool focus)
        {
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                if (!behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
                {
                    Invoke(behaviour, "OnApplicationFocus", focus);
                }
            }
        }

        /// <summary>Calls the method of that name on the target, private ones too, as the engine does; an exception is logged.</summary>
        internal static object Invoke(object target, string methodName, params object[] arguments)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, arguments.Length);
            if (method == null)
            {
                return null;
            }

            object[] parameters = method.GetParameters().Length == 0 ? new object[0] : new[] { arguments.Length > 0 ? arguments[0] : null };
            try
            {
                return method.Invoke(target, parameters);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
                return null;
            }
        }

        /// <summary>Calls the method on each behaviour of an active object; true where one had it.</summary>
        internal static bool SendMessage(GameObject gameObject, string methodName, object value)
        {
            if (!gameObject.activeInHierarchy)
            {
                return false;
            }

            bool received = false;
            foreach (MonoBehaviour behaviour in gameObject.Components.OfType<MonoBehaviour>().ToArray())
            {
                if (FindMethod(behaviour.GetType(), methodName, 1) != null)
                {
                    received = true;
                    Invoke(behaviour, methodName, value);
                }
            }

            return received;
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            PendingDestroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        /// <summary>Runs Awake, then OnEnable if the behaviour is enabled.</summary>
        internal static void Awaken(Component component)
        {
            if (component.Awakened)
            {
                return;
            }

            component.Awakened = true;
            if (component is MonoBehaviour)
            {
                Invoke(component, "Awake");
            }

            Behaviour behaviour = component as Behaviour;
            if (behaviour != null && behaviour.enabled && !behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
            {
                Enable(behaviour);
            }
        }

        internal static void Enable(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && !behaviour.EnableSent)
            {
                behaviour.EnableSent = true;
                Invoke(behaviour, "OnEnable");
            }
        }

        internal static void Disable(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && behaviour.EnableSent)
            {
                behaviour.EnableSent = false;
                Invoke(behaviour, "OnDisable");
            }
        }

        internal static void Destroyed(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null)
            {
                return;
            }

            StopCoroutines(behaviour, coroutine => true);
            if (behaviour.Awakened)
            {
                Invoke(behaviour, "OnDestroy");
            }

            Behaviours.Remove(behaviour);
        }

        /// <summary>After SetActive or a change of parent: wakes and enables, or disables, the objects below.</summary>
        internal static void OnActivationChanged(GameObject gameObject, bool wasActive)
        {
            bool isActive = gameObject.activeInHierarchy;
            if (isActive == wasActive)
            {
                return;
            }

            foreach (GameObject child in ActiveSubtree(gameObject).ToArray())
            {
                foreach (Component component in child.Components.ToArray())
                {
                    if (!isActive)
                    {
                        Disable(component);
                        if (component is MonoBehaviour)
                        {
                            StopCoroutines((MonoBehaviour)component, coroutine => true);
                        }
                    }
                    else if (!component.Awakened)
                    {
                        Awaken(component);
                    }
                    else if (component is Behaviour && ((Behaviour)component).enabled)
                    {
                        Enable(component);
                    }
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }

            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the game object '{0}' is inactive!", owner.name));
                return null;
            }

            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine coroutine in Coroutines.Where(coroutine => coroutine.Owner == (object)owner && match(coroutine)).ToArray())
            {
                coroutine.IsFinished = true;
                Coroutines.Remove(coroutine);
            }
        }

        /// <summary>Builds the scene of that name; all objects of the scene are destroyed first unless additive.</summary>
        internal static bool LoadScene(string name, bool additive)
        {
            Action build;
            if (!Scenes.TryGetValue(name, out build))
            {
                Debug.LogError(string.Format("Level '{0}' couldn't be loaded because it has not been registered.", name));
                return false;
            }

            if (!additive)
            {
                foreach (GameObject gameObject in SceneObjects.Where(gameObject => gameObject.transform.parent == null && !gameObject.IsAsset).ToArray())
                {
                    gameObject.DestroyNow();
                }
            }

            build();
            return true;
        }

        internal static bool LoadSceneNextFrame(string name, AsyncOperation operation)
        {
            if (!Scenes.ContainsKey(name))
            {
                Debug.LogError(string.Format("Level '{0}' couldn't be loaded because it has not been registered.", name));
                return false;
            }

            PendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
            return true;
        }

        private static IEnumerable<GameObject> ActiveSubtree(GameObject gameObject)
        {
            yield return gameObject;
            foreach (Transform child in gameObject.transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    foreach (GameObject descendant in ActiveSubtree(child.gameObject))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>Calls Start on each enabled behaviour that has not had it, including those that these Starts create.</summary>
        private static void StartPending()
        {
            while (true)
            {
                MonoBehaviour[] pending = Behaviours.Where(behaviour => !behaviour.Started && behaviour.Awakened && behaviour.isActiveAndEnabled).ToArray();
                if (pending.Length == 0)
                {
                    return;
                }

                foreach (MonoBehaviour behaviour in pending)
                {
                    if (behaviour.Started || !behaviour.isActiveAndEnabled)
                    {
                        continue;
                    }

                    behaviour.Started = true;
                    IEnumerator routine = Invoke(behaviour, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(behaviour, routine, null);
                    }
                }
            }
        }

        private static void SendToActive(string methodName)
        {
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                MethodInfo method = FindMethod(behaviour.GetType(), methodName, 0);
                if (behaviour.Started && behaviour.isActiveAndEnabled && method != null && method.GetParameters().Length == 0)
                {
                    Invoke(behaviour, methodName);
                }
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (!coroutine.IsFinished && !coroutine.Owner.IsDestroyed && coroutine.IsReady(endOfFrame))
                {
                    coroutine.Step();
                }
            }
        }

        /// <summary>The method of that name, most derived first, taking <paramref name="argumentCount"/> parameters where there is such a one.</summary>
        private static MethodInfo FindMethod(Type type, string methodName, int argumentCount)
        {
            Dictionary<string, MethodInfo[]> methods;
            if (!MethodCache.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo[]>();
                MethodCache[type] = methods;
            }

            MethodInfo[] found;
            if (!methods.TryGetValue(methodName, out found))
            {
                List<MethodInfo> candidates = new List<MethodInfo>();
                for (Type current = type; current != null && current != typeof(MonoBehaviour) && current != typeof(ScriptableObject); current = current.BaseType)
                {
                    candidates.AddRange(current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(method => method.Name == methodName && method.GetParameters().Length <= 1 && !method.IsGenericMethodDefinition));
                }

                found = candidates.ToArray();
                methods[methodName] = found;
            }

            return found.FirstOrDefault(method => method.GetParameters().Length == argumentCount) ?? found.FirstOrDefault();
        }
    }

    public partial class YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of enumerators, the innermost one running, and what it waits for.</summary>
    public sealed partial class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private int lastFrame;
        private float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.Owner = owner;
            this.Routine = routine;
            this.MethodName = methodName;
            this.stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; private set; }

        internal IEnumerator Routine { get; private set; }

        internal string MethodName { get; private set; }

        internal bool IsFinished { get; set; }

        internal bool IsReady(bool endOfFrame)
        {
            if (this.waitingFor is WaitForEndOfFrame)
            {
                return endOfFrame;
            }

            if (endOfFrame)
            {
                return false;
            }

            if (this.waitingFor is Coroutine)
            {
                return ((Coroutine)this.waitingFor).IsFinished;
            }

            if (this.waitingFor is AsyncOperation)
            {
                return ((AsyncOperation)this.waitingFor).isDone;
            }

            return Time.frameCount > this.lastFrame && Time.time >= this.resumeTime;
        }

        /// <summary>Runs the innermost enumerator to its next yield; a yielded enumerator runs nested at once, a finished one hands back to its caller.</summary>
        internal void Step()
        {
            this.lastFrame = Time.frameCount;
            this.waitingFor = null;
            while (!this.IsFinished)
            {
                IEnumerator current = this.stack.Peek();
                bool moved;
                try
                {
                    moved = current.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    this.IsFinished = true;
                    return;
                }

                if (!moved)
                {
                    this.stack.Pop();
                    this.IsFinished = this.stack.Count == 0;
                    continue;
                }

                if (current.Current is IEnumerator)
                {
                    this.stack.Push((IEnumerator)current.Current);
                    continue;
                }

                this.waitingFor = current.Current;
                WaitForSeconds wait = this.waitingFor as WaitForSeconds;
                this.resumeTime = wait != null ? Time.time + wait.Seconds : 0f;
                return;
            }
        }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        public WaitForSeconds(float seconds)
        {
            this.Seconds = seconds;
        }

        internal float Seconds { get; private set; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A scene load in progress; done once the scene is built.</summary>
    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress
        {
            // Progress reads only 0 until the scene is built and 1 afterwards. Unity reports
            // fractional progress while a scene loads.
            get { return this.isDone ? 1f : 0f; }
        }
    }
}
