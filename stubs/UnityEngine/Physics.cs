// Part of the stand-in for the Unity engine: cameras, rays and ray casts. A ray cast tests the
// axis-aligned bounds of the active, enabled box colliders of the scene; there is no other physics.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial struct Ray
    {
        private Vector3 normalizedDirection;

        public Ray(Vector3 origin, Vector3 direction)
            : this()
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get { return this.normalizedDirection; }
            set { this.normalizedDirection = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return this.origin + (this.direction * distance);
        }
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public float distance { get; internal set; }

        public Vector3 point { get; internal set; }
    }

    public partial struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
            : this()
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; set; }

        public Vector3 size { get; set; }

        public Vector3 min
        {
            get { return this.center - (this.size * 0.5f); }
        }

        public Vector3 max
        {
            get { return this.center + (this.size * 0.5f); }
        }

        /// <summary>Slab test: the distance along the ray to the first point inside the box.</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis];
                float direction = ray.direction[axis];
                if (Mathf.Abs(direction) < 1e-8f)
                {
                    if (origin < this.min[axis] || origin > this.max[axis])
                    {
                        distance = 0f;
                        return false;
                    }

                    continue;
                }

                float first = (this.min[axis] - origin) / direction;
                float second = (this.max[axis] - origin) / direction;
                near = Mathf.Max(near, Mathf.Min(first, second));
                far = Mathf.Min(far, Mathf.Max(first, second));
            }

            distance = Mathf.Max(near, 0f);
            return near <= far && far >= 0f;
        }
    }

    public abstract partial class Collider : Component
    {
        private static readonly List<Collider> all = new List<Collider>();

        protected Collider()
        {
            Collider.all.Add(this);
            this.enabled = true;
        }

        public bool enabled { get; set; }

        public abstract Bounds bounds { get; }

        internal static List<Collider> All
        {
            get
            {
                Collider.all.RemoveAll(collider => collider == null);
                return Collider.all;
            }
        }
    }

    public partial class BoxCollider : Collider
    {
        public BoxCollider()
        {
            this.size = Vector3.one;
        }

        public Vector3 center { get; set; }

        public Vector3 size { get; set; }

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = this.transform.lossyScale;
                // Rotation is ignored here, so the box stays axis-aligned at its scaled size;
                // Unity's bounds enclose the rotated box.
                return new Bounds(this.transform.position + Vector3.Scale(this.center, scale), Vector3.Scale(this.size, scale));
            }
        }
    }

    public static partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = Physics.RaycastAll(ray, maxDistance, layerMask);
            hitInfo = default(RaycastHit);
            for (int index = 0; index < hits.Length; index++)
            {
                if (index == 0 || hits[index].distance < hitInfo.distance)
                {
                    hitInfo = hits[index];
                }
            }

            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider collider in Collider.All)
            {
                float distance;
                // A box that contains the ray's origin is hit at distance 0 here, because
                // IntersectRay clamps near to zero; Unity's ray casts do not detect a collider the
                // ray starts inside.
                if (collider.enabled && collider.gameObject.activeInHierarchy && (layerMask & (1 << collider.gameObject.layer)) != 0 &&
                    collider.bounds.IntersectRay(ray, out distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = collider, distance = distance, point = ray.GetPoint(distance) });
                }
            }

            return hits.ToArray();
        }
    }

    /// <summary>A perspective camera: it casts rays through the screen; it renders nothing.</summary>
    public partial class Camera : Behaviour
    {
        public Camera()
        {
            this.nearClipPlane = 0.3f;
            this.farClipPlane = 1000f;
            this.fieldOfView = 60f;
            this.cullingMask = -1;
        }

        public float nearClipPlane { get; set; }

        public float farClipPlane { get; set; }

        /// <summary>The vertical field of view, in degrees.</summary>
        public float fieldOfView { get; set; }

        public int cullingMask { get; set; }

        /// <summary>The ray from the near plane through a screen point (pixels, origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float halfHeight = Mathf.Tan(this.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            Vector3 local = new Vector3((((2f * position.x) / Screen.width) - 1f) * halfWidth, (((2f * position.y) / Screen.height) - 1f) * halfHeight, 1f);
            Vector3 direction = this.transform.rotation * local;
            return new Ray(this.transform.position + (direction * this.nearClipPlane), direction);
        }
    }
}
