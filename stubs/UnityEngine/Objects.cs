// Part of the stand-in for the Unity engine: the object model (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, ScriptableObject).
namespace UnityEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    /// <summary>Base of every engine object: a destroyed object compares equal to null and converts to false.</summary>
    public partial class Object
    {
        public virtual string name { get; set; }

        internal bool IsDestroyed { get; set; }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            return (aNull && bNull) || (!aNull && !bNull && ReferenceEquals(a, b));
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", this.name, this.GetType().FullName);
        }

        /// <summary>Destroys the object at the end of the frame, or <paramref name="delay"/> seconds later.</summary>
        public static void Destroy(Object obj, float delay = 0f)
        {
            if (!IsNull(obj))
            {
                EngineLoop.ScheduleDestroy(obj, Time.time + delay);
            }
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here, so an asset is destroyed like any other object;
        /// Unity refuses to destroy an asset and logs an error unless the argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Cloner.Clone(original);
            Transform transform = clone is GameObject ? ((GameObject)clone).transform : (clone is Component ? ((Component)clone).transform : null);
            if (transform != null)
            {
                transform.position = position;
                transform.rotation = rotation;
            }

            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>The components of the given type on active objects of the scene.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject gameObject in EngineLoop.SceneObjects)
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (type.IsInstanceOfType(gameObject))
                {
                    found.Add(gameObject);
                }

                found.AddRange(gameObject.Components.Where(component => type.IsInstanceOfType(component)).Cast<Object>());
            }

            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        internal static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.IsDestroyed;
        }

        internal virtual void DestroyNow()
        {
            this.IsDestroyed = true;
        }
    }

    public sealed partial class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            this.components.Add(new Transform { GameObjectOwner = this });
            EngineLoop.SceneObjects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                this.AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return (Transform)this.components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        /// <summary>
        /// The tag starts as null and takes any string in this stub; Unity starts it as "Untagged"
        /// and throws when it is set to a tag that is not defined.
        /// </summary>
        public string tag { get; set; }

        public bool activeSelf
        {
            get { return this.active; }
        }

        /// <summary>False for an asset (a prefab registered in Resources) and below an inactive parent.</summary>
        public bool activeInHierarchy
        {
            get
            {
                Transform parent = this.transform.parent;
                return this.active && !this.IsAsset && !this.IsDestroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        internal bool IsAsset { get; set; }

        internal List<Component> Components
        {
            get { return this.components; }
        }

        /// <summary>The active object of the scene with that name, or a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject gameObject in EngineLoop.SceneObjects.ToArray())
            {
                if (gameObject.transform.parent != null || !gameObject.activeInHierarchy)
                {
                    continue;
                }

                Transform found = gameObject.name == name ? gameObject.transform : null;
                if (found == null && name.Contains("/"))
                {
                    string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
                    found = parts[0] == gameObject.name ? (parts.Length > 1 ? gameObject.transform.Find(parts[1]) : gameObject.transform) : null;
                }

                if (found == null)
                {
                    found = FindDeep(gameObject.transform, name);
                }

                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }

            return null;
        }

        public void SetActive(bool value)
        {
            if (value == this.active)
            {
                return;
            }

            bool wasActive = this.activeInHierarchy;
            this.active = value;
            EngineLoop.OnActivationChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)this.AddComponent(typeof(T));
        }

        /// <summary>Adds the component (and those its [RequireComponent] asks for); Awake and OnEnable run when the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in require.Types)
                {
                    if (this.GetComponent(required) == null)
                    {
                        this.AddComponent(required);
                    }
                }
            }

            Component component = (Component)Activator.CreateInstance(componentType, true);
            this.Attach(component);
            if (this.activeInHierarchy)
            {
                EngineLoop.Awaken(component);
            }

            return component;
        }

        public T GetComponent<T>()
        {
            return this.components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return this.components.FirstOrDefault(component => type.IsInstanceOfType(component));
        }

        public Component GetComponent(string type)
        {
            return this.components.FirstOrDefault(component => component.GetType().Name == type || component.GetType().FullName == type);
        }

        public T[] GetComponents<T>()
        {
            return this.components.OfType<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return this.components.Where(component => type.IsInstanceOfType(component)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return this.GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type)
        {
            return this.GetComponentsInChildren(type, false).FirstOrDefault();
        }

        /// <summary>The object's own components first, then its children's, depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return this.Descendants(includeInactive).SelectMany(gameObject => gameObject.components.OfType<T>()).ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return this.Descendants(includeInactive).SelectMany(gameObject => gameObject.components.Where(component => type.IsInstanceOfType(component))).ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!EngineLoop.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver && this.activeInHierarchy)
            {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            this.SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject gameObject in this.Descendants(false).ToArray())
            {
                received |= EngineLoop.SendMessage(gameObject, methodName, parameter);
            }

            if (!received && options == SendMessageOptions.RequireReceiver && this.activeInHierarchy)
            {
                Debug.LogError(string.Format("BroadcastMessage {0} has no receiver!", methodName));
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            this.BroadcastMessage(methodName, null, options);
        }

        internal void Attach(Component component)
        {
            component.GameObjectOwner = this;
            this.components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                EngineLoop.Behaviours.Add(behaviour);
            }
        }

        /// <summary>This object and every object below it, depth first; inactive branches are skipped unless asked for.</summary>
        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !this.activeInHierarchy)
            {
                yield break;
            }

            yield return this;
            foreach (Transform child in this.transform.Children.ToArray())
            {
                foreach (GameObject descendant in child.gameObject.Descendants(includeInactive))
                {
                    yield return descendant;
                }
            }
        }

        internal override void DestroyNow()
        {
            if (this.IsDestroyed)
            {
                return;
            }

            if (this.activeInHierarchy)
            {
                foreach (Component component in this.components.ToArray())
                {
                    EngineLoop.Disable(component);
                }
            }

            foreach (Component component in this.components.ToArray())
            {
                EngineLoop.Destroyed(component);
                component.IsDestroyed = true;
            }

            // The children go after the components, which still find them in OnDestroy.
            foreach (Transform child in this.transform.Children.ToArray())
            {
                child.gameObject.DestroyNow();
            }

            this.IsDestroyed = true;
            this.transform.SetParent(null, false);
            EngineLoop.SceneObjects.Remove(this);
        }

        private static Transform FindDeep(Transform transform, string name)
        {
            foreach (Transform child in transform.Children)
            {
                Transform found = child.name == name ? child : FindDeep(child, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }

    public partial class Component : Object
    {
        public GameObject gameObject
        {
            get { return this.GameObjectOwner; }
        }

        public Transform transform
        {
            get { return this.GameObjectOwner != null ? this.GameObjectOwner.transform : null; }
        }

        public override string name
        {
            get { return this.GameObjectOwner != null ? this.GameObjectOwner.name : null; }
            set { this.GameObjectOwner.name = value; }
        }

        internal GameObject GameObjectOwner { get; set; }

        internal bool Awakened { get; set; }

        public T GetComponent<T>() { return this.gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return this.gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return this.gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return this.gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return this.gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return this.gameObject.GetComponentInChildren<T>(); }
        public Component GetComponentInChildren(Type type) { return this.gameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return this.gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return this.gameObject.GetComponentsInChildren(type, includeInactive); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            this.gameObject.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            this.gameObject.SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            this.gameObject.BroadcastMessage(methodName, parameter, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            this.gameObject.BroadcastMessage(methodName, null, options);
        }

        internal override void DestroyNow()
        {
            // Destroying a Transform returns silently in this stub; Unity logs an error and leaves
            // the Transform in place.
            if (this.IsDestroyed || this is Transform)
            {
                return;
            }

            if (this.gameObject.activeInHierarchy)
            {
                EngineLoop.Disable(this);
            }

            EngineLoop.Destroyed(this);
            this.gameObject.Components.Remove(this);
            this.IsDestroyed = true;
        }
    }

    /// <summary>Position, rotation and scale relative to the parent, and the tree of objects.</summary>
    public partial class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        public Transform parent
        {
            get { return this.parentTransform; }
            set { this.SetParent(value, true); }
        }

        public Transform root
        {
            get { return this.parentTransform != null ? this.parentTransform.root : this; }
        }

        public int childCount
        {
            get { return this.children.Count; }
        }

        public Vector3 localPosition
        {
            get { return this.localPositionValue; }
            set { this.localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return this.localRotationValue; }
            set { this.localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return this.localScaleValue; }
            set { this.localScaleValue = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return this.localRotationValue.eulerAngles; }
            set { this.localRotationValue = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return this.parentTransform != null ? this.parentTransform.localToWorldMatrix.MultiplyPoint3x4(this.localPositionValue) : this.localPositionValue; }
            set { this.localPositionValue = this.parentTransform != null ? this.parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value) : value; }
        }

        public Quaternion rotation
        {
            get { return this.parentTransform != null ? this.parentTransform.rotation * this.localRotationValue : this.localRotationValue; }
            set { this.localRotationValue = this.parentTransform != null ? Quaternion.Inverse(this.parentTransform.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return this.rotation.eulerAngles; }
            set { this.rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return this.parentTransform != null ? Vector3.Scale(this.parentTransform.lossyScale, this.localScaleValue) : this.localScaleValue; }
        }

        public Vector3 forward
        {
            get { return this.rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return this.rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return this.rotation * Vector3.up; }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(this.localPositionValue, this.localRotationValue, this.localScaleValue);
                return this.parentTransform != null ? this.parentTransform.localToWorldMatrix * local : local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return this.localToWorldMatrix.inverse; }
        }

        internal List<Transform> Children
        {
            get { return this.children; }
        }

        public void SetParent(Transform parent)
        {
            this.SetParent(parent, true);
        }

        /// <summary>Moves the object under <paramref name="parent"/>; its world position, rotation and scale stay if asked.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == this.parentTransform)
            {
                return;
            }

            Vector3 worldPosition = this.position;
            Quaternion worldRotation = this.rotation;
            Vector3 worldScale = this.lossyScale;
            bool wasActive = this.gameObject.activeInHierarchy;
            if (this.parentTransform != null)
            {
                this.parentTransform.children.Remove(this);
            }

            this.parentTransform = Object.IsNull(parent) ? null : parent;
            if (this.parentTransform != null)
            {
                this.parentTransform.children.Add(this);
            }

            if (worldPositionStays)
            {
                this.position = worldPosition;
                this.rotation = worldRotation;
                Vector3 parentScale = this.parentTransform != null ? this.parentTransform.lossyScale : Vector3.one;
                this.localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }

            if (!this.gameObject.IsDestroyed)
            {
                EngineLoop.OnActivationChanged(this.gameObject, wasActive);
            }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here; Unity
            // throws a UnityException instead.
            return this.children[index];
        }

        /// <summary>The child with that name, or a path of names separated by '/'.</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                current = current.children.FirstOrDefault(child => child.name == part);
                if (current == null)
                {
                    return null;
                }
            }

            return current;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform current = this; current != null; current = current.parentTransform)
            {
                if (current == parent)
                {
                    return true;
                }
            }

            return false;
        }

        public IEnumerator GetEnumerator()
        {
            return this.children.ToArray().GetEnumerator();
        }

        private static float Divide(float value, float by)
        {
            return by != 0f ? value / by : value;
        }
    }

    public partial class Behaviour : Component
    {
        private bool enabledValue = true;

        /// <summary>OnEnable and OnDisable run when this changes on an active object.</summary>
        public bool enabled
        {
            get
            {
                return this.enabledValue;
            }

            set
            {
                if (value == this.enabledValue)
                {
                    return;
                }

                this.enabledValue = value;
                if (this.gameObject != null && this.gameObject.activeInHierarchy && this.Awakened)
                {
                    if (value)
                    {
                        EngineLoop.Enable(this);
                    }
                    else
                    {
                        EngineLoop.Disable(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return this.enabledValue && !this.IsDestroyed && this.gameObject.activeInHierarchy; }
        }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool Started { get; set; }

        internal bool EnableSent { get; set; }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        /// <summary>Starts the coroutine method of that name, which may take one argument.</summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            IEnumerator routine = EngineLoop.Invoke(this, methodName, value == null ? new object[0] : new[] { value }) as IEnumerator;
            return routine != null ? EngineLoop.StartCoroutine(this, routine, methodName) : null;
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, coroutine => coroutine.MethodName == methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.StopCoroutines(this, coroutine => coroutine.Routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineLoop.StopCoroutines(this, coroutine => coroutine == routine);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, coroutine => true);
        }
    }

    public partial class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            EngineLoop.Invoke(instance, "Awake");
            EngineLoop.Invoke(instance, "OnEnable");
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal override void DestroyNow()
        {
            if (!this.IsDestroyed)
            {
                EngineLoop.Invoke(this, "OnDisable");
                EngineLoop.Invoke(this, "OnDestroy");
            }

            base.DestroyNow();
        }
    }
}
