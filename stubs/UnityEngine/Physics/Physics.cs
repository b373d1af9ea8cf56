// Part of the Unity engine stand-in: physics: ray casts against the colliders of the active objects (a box
// collider's box, as placed by its transform; another collider its bounds): the nearest enabled collider the ray
// enters within the distance, on a layer of the mask (by default every layer but "Ignore Raycast"); a ray starting
// inside a collider does not hit it, as in Unity. Nothing else of physics is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        // Unity's Physics.DefaultRaycastLayers: every layer but "Ignore Raycast"
        private const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray)
        {
            RaycastHit hitInfo;
            return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        /// <summary>The nearest collider on the ray within maxDistance whose object's layer the mask holds.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool hit = false;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit candidate;
                if ((layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Raycast(ray, out candidate, maxDistance)
                    && (!hit || candidate.distance < hitInfo.distance))
                {
                    hitInfo = candidate;
                    hit = true;
                }
            }
            return hit;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider { get; set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        /// <summary>Where the ray enters the collider within maxDistance, if it does (an enabled collider of an active
        /// object, the ray starting outside it).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            Matrix4x4 toBox = BoxToWorld().inverse;
            Vector3 origin = toBox.MultiplyPoint3x4(ray.origin);
            Vector3 direction = toBox.MultiplyVector(ray.direction);
            Bounds box = Box();
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int face = 0;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Approximately(direction[axis], 0f))
                {
                    if (origin[axis] < box.min[axis] || origin[axis] > box.max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float near = (box.min[axis] - origin[axis]) / direction[axis];
                float far = (box.max[axis] - origin[axis]) / direction[axis];
                if (near > far)
                {
                    float swap = near;
                    near = far;
                    far = swap;
                }
                if (near > enter)
                {
                    enter = near;
                    face = direction[axis] > 0f ? -(axis + 1) : axis + 1;
                }
                exit = Mathf.Min(exit, far);
            }
            if (enter > exit || enter < 0f || enter > maxDistance)
            {
                return false;
            }
            Vector3 normal = Vector3.zero;
            normal[Math.Abs(face) - 1] = Math.Sign(face);
            hitInfo = new RaycastHit
            {
                point = ray.GetPoint(enter),
                normal = BoxToWorld().MultiplyVector(normal).normalized,
                distance = enter,
                collider = this
            };
            return true;
        }

        /// <summary>The collider's shape as a box in a space of its own, and that space's placement in the world: by
        /// default its bounds in the world's space.</summary>
        protected virtual Bounds Box()
        {
            return bounds;
        }

        protected virtual Matrix4x4 BoxToWorld()
        {
            return Matrix4x4.identity;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>The world's axis-aligned box around the collider's box as its transform places it.</summary>
        public override Bounds bounds
        {
            get
            {
                Matrix4x4 toWorld = transform.localToWorldMatrix;
                Bounds world = new Bounds(toWorld.MultiplyPoint3x4(center), Vector3.zero);
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 offset = new Vector3((corner & 1) == 0 ? -0.5f : 0.5f, (corner & 2) == 0 ? -0.5f : 0.5f, (corner & 4) == 0 ? -0.5f : 0.5f);
                    world.Encapsulate(toWorld.MultiplyPoint3x4(center + Vector3.Scale(offset, size)));
                }
                return world;
            }
        }

        protected override Bounds Box()
        {
            return new Bounds(center, size);
        }

        protected override Matrix4x4 BoxToWorld()
        {
            return transform.localToWorldMatrix;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        private static readonly List<string> Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        private int _mask;

        public int value
        {
            get { return _mask; }
            set { _mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { _mask = intVal };
        }

        /// <summary>The built-in layers by name; a name of the game's own (set up in the editor in Unity) gets
        /// the next free user layer (8 to 31) the first time it is asked for; -1 once they are all taken.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int layer = Names.IndexOf(layerName);
            if (layer < 0 && Names.Count < 32)
            {
                Names.Add(layerName);
                layer = Names.Count - 1;
            }
            return layer;
        }
    }

    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.normalized;
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            _normal = inNormal.normalized;
            _distance = d;
        }

        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            _normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            _distance = -Vector3.Dot(_normal, a);
        }

        public Vector3 normal
        {
            get { return _normal; }
            set { _normal = value; }
        }

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(_normal, point) + _distance;
        }

        public bool GetSide(Vector3 point)
        {
            return GetDistanceToPoint(point) > 0f;
        }

        public bool Raycast(Ray ray, out float enter)
        {
            float a = Vector3.Dot(ray.direction, _normal);
            float num = -Vector3.Dot(ray.origin, _normal) - _distance;
            if (Mathf.Approximately(a, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = num / a;
            return enter > 0f;
        }
    }

    public static class GeometryUtility
    {
        /// <summary>The six planes of the camera's view (left, right, bottom, top, near, far), normals inwards.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float near = camera.nearClipPlane;
            float far = camera.farClipPlane;
            Vector3 nbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, near));
            Vector3 ntl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, near));
            Vector3 ntr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, near));
            Vector3 nbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, near));
            Vector3 fbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, far));
            Vector3 ftl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, far));
            Vector3 ftr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, far));
            Vector3 fbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, far));
            Vector3 centre = (nbl + ntr + fbl + ftr) * 0.25f;
            return new[]
            {
                Inward(nbl, fbl, ftl, centre),
                Inward(nbr, ntr, ftr, centre),
                Inward(nbl, nbr, fbr, centre),
                Inward(ntl, ftl, ftr, centre),
                Inward(nbl, ntl, ntr, centre),
                Inward(fbl, fbr, ftr, centre)
            };
        }

        private static Plane Inward(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
        {
            Plane plane = new Plane(a, b, c);
            return plane.GetSide(inside) ? plane : new Plane(-plane.normal, -plane.distance);
        }

        /// <summary>True when the box is not wholly behind any of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                Vector3 farthest = new Vector3(n.x >= 0f ? bounds.max.x : bounds.min.x, n.y >= 0f ? bounds.max.y : bounds.min.y, n.z >= 0f ? bounds.max.z : bounds.min.z);
                if (plane.GetDistanceToPoint(farthest) < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
