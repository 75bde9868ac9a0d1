// Stand-in for the Unity engine: colliders, ray casts, 2D overlap tests, layer masks and the orthographic Camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
        internal static readonly string[] names = new string[32];
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        /// <summary>
        /// Only a Rigidbody on the hit collider's own GameObject is returned here, while Unity
        /// gives the collider's attached Rigidbody, which may sit on a parent.
        /// </summary>
        public Rigidbody rigidbody { get { return collider == null ? null : collider.GetComponent<Rigidbody>(); } }
    }

    public class Rigidbody : Component
    {
        [field: SerializeField] public Vector3 velocity { get; set; }
        [field: SerializeField] public bool isKinematic { get; set; }
        [field: SerializeField] public bool useGravity { get; set; } = true;
        [field: SerializeField] public float mass { get; set; } = 1f;
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!enabled || !gameObject.activeInHierarchy) return false;
            if (!RaycastLocal(ray, out hitInfo) || hitInfo.distance > maxDistance) { hitInfo = default(RaycastHit); return false; }
            return true;
        }
        internal virtual bool RaycastLocal(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                var e = size * 0.5f;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
        internal override bool RaycastLocal(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var o = transform.InverseTransformPoint(ray.origin);
            var d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            if (d.sqrMagnitude < 1E-20f) return false;
            var box = new Bounds(center, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
            var localRay = new Ray(o, d);
            if (!box.IntersectRay(localRay, out float t)) return false;
            var worldPoint = transform.TransformPoint(localRay.GetPoint(t));
            // The normal is always the reversed ray direction here, unlike Unity, which reports
            // the normal of the box face that was hit.
            hit = new RaycastHit { point = worldPoint, distance = Vector3.Distance(ray.origin, worldPoint), normal = -ray.direction, collider = this };
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f); } }
        internal override bool RaycastLocal(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var c = transform.TransformPoint(center); float r = WorldRadius;
            var oc = ray.origin - c; float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            // A ray that starts inside the sphere falls through to the far root and hits the far
            // side, unlike Unity, where Physics.Raycast does not detect colliders the ray starts
            // inside.
            if (t < 0f) t = -b + Mathf.Sqrt(disc);
            if (t < 0f) return false;
            var p = ray.GetPoint(t);
            hit = new RaycastHit { point = p, distance = t, normal = (p - c).normalized, collider = this };
            return true;
        }
    }

    /// <summary>
    /// No mesh is kept here: bounds have zero size at the transform position and ray casts never
    /// hit, unlike Unity, which tests against the assigned mesh.
    /// </summary>
    public class MeshCollider : Collider { }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            foreach (var c in Engine.specials.OfType<Collider>().ToArray())
            {
                if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy || Engine.IsHidden(c.gameObject)) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                if (c.RaycastLocal(ray, out var hit) && hit.distance <= maxDistance) yield return hit;
            }
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Hits(ray, maxDistance, layerMask).OrderBy(h => h.distance).ToList();
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Hits(ray, maxDistance, layerMask).Any(); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(new Ray(origin, direction), maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Hits(ray, maxDistance, layerMask).OrderBy(h => h.distance).ToArray(); }
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        [field: SerializeField] public Vector2 velocity { get; set; }
        [field: SerializeField] public float angularVelocity { get; set; }
        [field: SerializeField] public bool isKinematic { get; set; }
        [field: SerializeField] public RigidbodyType2D bodyType { get; set; }
        [field: SerializeField] public float gravityScale { get; set; } = 1f;
        [field: SerializeField] public float mass { get; set; } = 1f;
        [field: SerializeField] public bool simulated { get; set; } = true;
        [field: SerializeField] public bool freezeRotation { get; set; }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public float rotation { get { return transform.eulerAngles.z; } set { transform.eulerAngles = new Vector3(0, 0, value); } }
        /// <summary>
        /// The transform is moved at once in this stub, unlike Unity, which performs the move
        /// during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 p) { position = p; }
        public void MoveRotation(float angle) { rotation = angle; }
        /// <summary>
        /// Velocity changes immediately and bodyType is ignored, unlike Unity, which applies the
        /// force in the next simulation step and does not move kinematic bodies with forces.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.fixedDeltaTime / mass; }
        /// <summary>
        /// In this stub, bodies never report sleeping and Sleep and WakeUp do nothing, unlike
        /// Unity, which tracks the body's sleep state.
        /// </summary>
        public bool IsSleeping() { return false; }
        public void WakeUp() { }
        public void Sleep() { }
    }

    public class Collider2D : Behaviour
    {
        [field: SerializeField] public Vector2 offset { get; set; }
        [field: SerializeField] public bool isTrigger { get; set; }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal Vector2 WorldCenter { get { return transform.TransformPoint(offset); } }
        internal Vector2 AbsScale { get { var s = transform.lossyScale; return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        public virtual Bounds bounds { get { return new Bounds(WorldCenter, Vector3.zero); } }
        public bool OverlapPoint(Vector2 point) { return Physics2D.Distance(this, point) <= 0f; }
        public bool IsTouching(Collider2D other) { return Physics2D.Overlaps(this, other); }
    }

    public class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector2.Scale(size, AbsScale)); } }
    }

    public class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        internal float WorldRadius { get { var s = AbsScale; return radius * Mathf.Max(s.x, s.y); } }
        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * WorldRadius * 2f); } }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        // Signed distance from a point to the collider's shape (<= 0 inside).
        internal static float Distance(Collider2D c, Vector2 p)
        {
            var center = c.WorldCenter;
            if (c is CircleCollider2D cc) return (p - center).magnitude - cc.WorldRadius;
            if (c is BoxCollider2D bc)
            {
                var half = Vector2.Scale(bc.size, bc.AbsScale) * 0.5f;
                float dx = Mathf.Abs(p.x - center.x) - half.x, dy = Mathf.Abs(p.y - center.y) - half.y;
                float outside = new Vector2(Mathf.Max(dx, 0f), Mathf.Max(dy, 0f)).magnitude;
                return outside + Mathf.Min(Mathf.Max(dx, dy), 0f);
            }
            return (p - center).magnitude;
        }

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca) return Distance(b, a.WorldCenter) <= ca.WorldRadius;
            if (b is CircleCollider2D cb) return Distance(a, b.WorldCenter) <= cb.WorldRadius;
            if (a is BoxCollider2D && b is BoxCollider2D)
            {
                var ba = a.bounds; var bb = b.bounds;
                return ba.min.x <= bb.max.x && ba.max.x >= bb.min.x && ba.min.y <= bb.max.y && ba.max.y >= bb.min.y;
            }
            return false;
        }

        static IEnumerable<Collider2D> Candidates(int layerMask, float minDepth, float maxDepth)
        {
            foreach (var c in Engine.specials.OfType<Collider2D>().ToArray())
            {
                if (c.destroyed || !c.isActiveAndEnabled) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                float z = c.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                yield return c;
            }
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Candidates(layerMask, minDepth, maxDepth).Where(c => Distance(c, point) <= radius).ToArray();
        }
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return OverlapCircleAll(point, radius, layerMask, minDepth, maxDepth).FirstOrDefault();
        }
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var all = OverlapCircleAll(point, radius, layerMask, minDepth, maxDepth);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Candidates(layerMask, minDepth, maxDepth).FirstOrDefault(c => Distance(c, point) <= 0f);
        }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Candidates(layerMask, minDepth, maxDepth).Where(c => Distance(c, point) <= 0f).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            direction = direction.normalized;
            float step = 0f, limit = Mathf.Min(distance, 10000f);
            var cands = Candidates(layerMask, float.NegativeInfinity, float.PositiveInfinity).ToList();
            for (int i = 0; i < 10000 && step <= limit; i++)
            {
                var p = origin + direction * step;
                float d = float.PositiveInfinity; Collider2D hit = null;
                foreach (var c in cands) { float cd = Distance(c, p); if (cd < d) { d = cd; hit = c; } }
                if (hit == null) break;
                // The normal is always the reversed cast direction here, unlike Unity, which
                // reports the surface normal of the collider that was hit.
                if (d <= 1E-4f) return new RaycastHit2D { point = p, distance = step, collider = hit, normal = -direction };
                step += Mathf.Max(d, 1E-3f);
            }
            return default(RaycastHit2D);
        }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        [field: SerializeField] public bool orthographic { get; set; } = true;
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public float farClipPlane { get; set; } = 1000f;
        [field: SerializeField] public float depth { get; set; }
        [field: SerializeField] public int cullingMask { get; set; } = -1;
        [field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        [field: SerializeField] public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        [field: SerializeField] public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                return Engine.specials.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
            }
        }
        /// <summary>
        /// Unity's Camera.current is the camera that is rendering, and null outside rendering,
        /// while this stub simply returns main.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return Engine.specials.OfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public int pixelWidth { get { return Mathf.RoundToInt(Screen.width * rect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight); } }
        /// <summary>
        /// Assigning aspect has no effect in this stub, unlike Unity, where it overrides the ratio
        /// computed from the viewport.
        /// </summary>
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } set { } }

        // Viewport (0..1) and distance along the view direction to world space.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
            float halfW = halfH * aspect;
            var local = new Vector3((v.x * 2f - 1f) * halfW, (v.y * 2f - 1f) * halfH, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            float halfW = halfH * aspect;
            if (halfH == 0f || halfW == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / halfW * 0.5f + 0.5f, local.y / halfH * 0.5f + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
            var origin = transform.position;
            return new Ray(origin, ViewportToWorldPoint(new Vector3(v.x, v.y, 1f)) - origin);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
        /// <summary>
        /// Both methods have empty bodies here: Render draws nothing, unlike Unity, which renders
        /// the camera on demand.
        /// </summary>
        public void Render() { }
        public void ResetAspect() { }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored here, while Unity uses it for the depth buffer's bit
        /// depth.
        /// </summary>
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }
}
