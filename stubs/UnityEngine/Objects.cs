// Part of the stand-in for the Unity engine: the object model (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, ScriptableObject).
namespace UnityEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver,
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

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        /// <summary>The first component (or object) of the type on an active object of the scene.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject gameObject in EngineLoop.SceneObjects.Where(gameObject => gameObject.activeInHierarchy))
            {
                if (type.IsInstanceOfType(gameObject))
                {
                    return gameObject;
                }

                Component found = gameObject.Components.FirstOrDefault(type.IsInstanceOfType);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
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

        public GameObject(string name)
        {
            this.name = name;
            this.components.Add(new Transform { GameObjectOwner = this });
            EngineLoop.SceneObjects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)this.components[0]; }
        }

        public int layer { get; set; }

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

        /// <summary>An active object of the scene with that name, or at that path of names separated by '/' (from a root where it starts with '/').</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject gameObject in EngineLoop.SceneObjects.Where(gameObject => gameObject.activeInHierarchy))
            {
                Transform current = gameObject.transform;
                int index = path.Length - 1;
                while (index >= 0 && current != null && current.name == path[index])
                {
                    current = current.parent;
                    index--;
                }

                if (index < 0 && (current == null || !name.StartsWith("/")))
                {
                    return gameObject;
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

        public T GetComponent<T>()
        {
            return this.components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return this.components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return this.GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        /// <summary>The object's own components first, then its children's, depth first; inactive objects only if asked for.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return this.Descendants(includeInactive).SelectMany(gameObject => gameObject.components.OfType<T>()).ToArray();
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

        /// <summary>Adds the component (and those its [RequireComponent] asks for); Awake and OnEnable run when the object is active.</summary>
        internal Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!this.components.Any(require.Type.IsInstanceOfType))
                {
                    this.AddComponent(require.Type);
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

        internal void Attach(Component component)
        {
            component.GameObjectOwner = this;
            this.components.Add(component);
            if (component is MonoBehaviour)
            {
                EngineLoop.Behaviours.Add((MonoBehaviour)component);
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

        /// <summary>Destroys the children first; OnDisable, then OnDestroy, on each behaviour.</summary>
        internal override void DestroyNow()
        {
            if (this.IsDestroyed)
            {
                return;
            }

            foreach (Transform child in this.transform.Children.ToArray())
            {
                child.gameObject.DestroyNow();
            }

            if (this.activeInHierarchy)
            {
                this.components.ForEach(EngineLoop.Disable);
            }

            foreach (Component component in this.components.ToArray())
            {
                EngineLoop.Destroyed(component);
                component.IsDestroyed = true;
            }

            this.IsDestroyed = true;
            this.transform.parent = null;
            EngineLoop.SceneObjects.Remove(this);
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

        /// <summary>The name of the component's object.</summary>
        public override string name
        {
            get { return this.GameObjectOwner != null ? this.GameObjectOwner.name : null; }
            set { this.GameObjectOwner.name = value; }
        }

        internal GameObject GameObjectOwner { get; set; }

        internal bool Awakened { get; set; }

        public T GetComponent<T>() { return this.gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return this.gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return this.gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return this.gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            this.gameObject.SendMessage(methodName, value, options);
        }

        internal override void DestroyNow()
        {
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

    /// <summary>Position, rotation and scale relative to the parent, and the tree of objects; enumerating it gives the children.</summary>
    public partial class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        internal Transform()
        {
            this.localRotation = Quaternion.identity;
            this.localScale = Vector3.one;
        }

        /// <summary>Setting it keeps the object's world position, rotation and scale.</summary>
        public Transform parent
        {
            get { return this.parentTransform; }
            set { this.SetParent(value, true); }
        }

        public int childCount
        {
            get { return this.children.Count; }
        }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; }

        public Vector3 localScale { get; set; }

        public Vector3 position
        {
            get { return this.parentTransform != null ? this.parentTransform.LocalToWorld.MultiplyPoint3x4(this.localPosition) : this.localPosition; }
            set { this.localPosition = this.parentTransform != null ? this.parentTransform.LocalToWorld.inverse.MultiplyPoint3x4(value) : value; }
        }

        public Vector3 forward
        {
            get { return this.Rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return this.Rotation * Vector3.up; }
        }

        internal List<Transform> Children
        {
            get { return this.children; }
        }

        private Quaternion Rotation
        {
            get { return this.parentTransform != null ? this.parentTransform.Rotation * this.localRotation : this.localRotation; }
        }

        private Vector3 LossyScale
        {
            get
            {
                Vector3 parentScale = this.parentTransform != null ? this.parentTransform.LossyScale : Vector3.one;
                return new Vector3(parentScale.x * this.localScale.x, parentScale.y * this.localScale.y, parentScale.z * this.localScale.z);
            }
        }

        private Matrix4x4 LocalToWorld
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(this.localPosition, this.localRotation, this.localScale);
                return this.parentTransform != null ? this.parentTransform.LocalToWorld * local : local;
            }
        }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return this.children.ToArray().GetEnumerator();
        }

        /// <summary>Moves the object under <paramref name="parent"/>; its world position, rotation and scale stay if asked.</summary>
        internal void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == this.parentTransform)
            {
                return;
            }

            Vector3 worldPosition = this.position;
            Quaternion worldRotation = this.Rotation;
            Vector3 worldScale = this.LossyScale;
            bool wasActive = this.gameObject.activeInHierarchy;
            if (this.parentTransform != null)
            {
                this.parentTransform.children.Remove(this);
            }

            this.parentTransform = IsNull(parent) ? null : parent;
            if (this.parentTransform != null)
            {
                this.parentTransform.children.Add(this);
            }

            if (worldPositionStays)
            {
                Vector3 parentScale = this.parentTransform != null ? this.parentTransform.LossyScale : Vector3.one;
                this.position = worldPosition;
                this.localRotation = this.parentTransform != null ? Quaternion.Inverse(this.parentTransform.Rotation) * worldRotation : worldRotation;
                this.localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }

            if (!this.gameObject.IsDestroyed)
            {
                EngineLoop.OnActivationChanged(this.gameObject, wasActive);
            }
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

        internal bool IsActiveAndEnabled
        {
            get { return this.enabledValue && !this.IsDestroyed && this.gameObject.activeInHierarchy; }
        }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool Started { get; set; }

        internal bool EnableSent { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        /// <summary>Starts the coroutine method of that name, which may take one argument.</summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            IEnumerator routine = EngineLoop.Invoke(this, methodName, value) as IEnumerator;
            return routine != null ? EngineLoop.StartCoroutine(this, routine, methodName) : null;
        }

        /// <summary>Stops the coroutines started by that method name.</summary>
        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, coroutine => coroutine.MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, coroutine => true);
        }
    }

    public partial class ScriptableObject : Object
    {
    }
}
