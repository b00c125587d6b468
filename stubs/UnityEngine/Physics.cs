// Stand-in for the Unity engine: plain physics, not a physics engine. Colliders are world boxes; bodies fall, move,
// are pushed out of the solid boxes they enter (raising OnCollisionEnter on first contact), and raise trigger messages;
// rays hit the boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collision { public Collider collider; public GameObject gameObject { get { return collider.gameObject; } } }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
        internal abstract Bounds LocalBounds { get; }
        public Bounds bounds { get { return Physics.WorldBounds(transform, LocalBounds); } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        internal override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero); } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, inertiaTensor = Vector3.one;
        public Quaternion inertiaTensorRotation = Quaternion.identity;
        public float mass = 1f, sleepThreshold = 0.005f;
        public bool isKinematic, useGravity = true;
        public CollisionDetectionMode collisionDetectionMode;
        internal Vector3 force;
        internal int stillSteps;
        internal readonly HashSet<Collider> touching = new HashSet<Collider>(), contacts = new HashSet<Collider>();
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            // Step divides the summed force by mass, so Acceleration acts as Force and
            // VelocityChange as Impulse here, whereas Unity ignores mass for those two modes; for
            // example, a VelocityChange of 1 on a body of mass 2 adds 0.5 to the velocity here but
            // 1 in Unity.
            force += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? f / Time.fixedDeltaTime : f;
            stillSteps = 0;
        }
        public bool IsSleeping() { return stillSteps > 10; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 e = local.extents;
            var b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }

        static List<Collider> Active()
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            return Raycast(ray.origin, ray.direction, out hit, maxDistance);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            var ray = new Ray(origin, direction);
            foreach (Collider c in Active())
            {
                // Every collider is hit at its world-aligned bounding box, so rotated boxes and
                // mesh colliders are struck where Unity would find no surface, or at a different
                // point and normal.
                Bounds b = c.bounds;
                if (b.Contains(origin) || !b.IntersectRay(ray, out float d) || d > maxDistance || d >= hit.distance) continue;
                Vector3 p = ray.GetPoint(d);
                hit = new RaycastHit { point = p, distance = d, collider = c, normal = FaceNormal(b, p) };
            }
            return hit.collider != null;
        }

        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 rel = p - b.center, e = b.extents;
            float[] gap = { e.x - Mathf.Abs(rel.x), e.y - Mathf.Abs(rel.y), e.z - Mathf.Abs(rel.z) };
            int axis = gap[0] <= gap[1] && gap[0] <= gap[2] ? 0 : gap[1] <= gap[2] ? 1 : 2;
            Vector3 n = Vector3.zero;
            n[axis] = rel[axis] >= 0 ? 1 : -1;
            return n;
        }

        /// <summary>One fixed step: bodies take gravity and forces, move, are pushed out of solids, and triggers are told.</summary>
        internal static void Step(float dt)
        {
            List<Collider> colliders = Active();
            // Each collider's body is looked up once, and the boxes of colliders that no body carries, which stay put through
            // the step, are worked out once.
            var carrier = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var fixedBoxes = colliders.Where(c => carrier[c] == null).ToDictionary(c => c, c => c.bounds);
            System.Func<Collider, Bounds> box = c => fixedBoxes.TryGetValue(c, out Bounds b) ? b : c.bounds;
            foreach (Rigidbody body in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
            {
                var own = body.GetComponentsInChildren<Collider>().Where(c => c.enabled).ToList();
                var hit = new Dictionary<Collider, Collider>();
                if (!body.isKinematic)
                {
                    // Only position is integrated, so angularVelocity never turns the body, unlike
                    // Unity.
                    body.velocity += ((body.useGravity ? gravity : Vector3.zero) + body.force / body.mass) * dt;
                    body.transform.position += body.velocity * dt;
                    foreach (Collider mine in own.Where(c => !c.isTrigger))
                    {
                        Bounds a = mine.bounds;
                        foreach (Collider other in colliders)
                            if (!other.isTrigger && !own.Contains(other) && carrier[other] != body && PushOut(body, a, box(other))) { hit[other] = mine; a = mine.bounds; }
                    }
                    body.stillSteps = body.velocity.sqrMagnitude < body.sleepThreshold ? body.stillSteps + 1 : 0;
                }
                // Only first contacts are reported; no OnCollisionStay, OnCollisionExit or
                // OnTriggerStay is ever sent, whereas Unity sends all three.
                foreach (var pair in hit.Where(p => !body.contacts.Contains(p.Key)).ToList())
                {
                    pair.Key.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = pair.Value }, SendMessageOptions.DontRequireReceiver);
                    if (body) body.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = pair.Key }, SendMessageOptions.DontRequireReceiver);
                }
                body.contacts.Clear();
                body.contacts.UnionWith(hit.Keys);
                body.force = Vector3.zero;
                var now = new HashSet<Collider>();
                foreach (Collider mine in own)
                {
                    Bounds a = mine.bounds;
                    foreach (Collider other in colliders)
                        if (!own.Contains(other) && (mine.isTrigger || other.isTrigger) && a.Intersects(box(other))) now.Add(other);
                }
                foreach (Collider other in now.Where(c => !body.touching.Contains(c)).ToList()) Tell("OnTriggerEnter", body, own, other);
                foreach (Collider other in body.touching.Where(c => !now.Contains(c)).ToList()) Tell("OnTriggerExit", body, own, other);
                body.touching.Clear();
                body.touching.UnionWith(now);
            }
        }

        static void Tell(string message, Rigidbody body, List<Collider> own, Collider other)
        {
            if (other) other.gameObject.SendMessage(message, own.FirstOrDefault(), SendMessageOptions.DontRequireReceiver);
            if (other && body) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        static bool PushOut(Rigidbody body, Bounds a, Bounds b)
        {
            if (!a.Intersects(b)) return false;
            int axis = -1; float best = float.PositiveInfinity, sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
                if (up <= 1e-4f || down <= 1e-4f) return false;
                float depth = Mathf.Min(up, down);
                if (depth < best) { best = depth; axis = i; sign = up < down ? 1 : -1; }
            }
            Vector3 shift = Vector3.zero;
            shift[axis] = sign * best;
            body.transform.position += shift;
            Vector3 v = body.velocity;
            if (v[axis] * sign < 0) { v[axis] = 0; body.velocity = v; }
            return true;
        }
    }
}
