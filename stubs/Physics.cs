// Stand-in for the Unity engine's physics (not Unity itself): rigidbodies against axis-aligned box
// colliders, and raycasts. There is no built-in gravity.
namespace UnityEngine
{
    public enum ForceMode { Force, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
    }

    public class BoxCollider : Component
    {
        public Vector3 size = Vector3.one;
        internal Vector3 Half => Vector3.Scale(transform.lossyScale, size) * .5f;
    }

    /// <summary>A body of mass 1; forces wait for the next physics step, as in Unity.</summary>
    public class Rigidbody : Component
    {
        internal Vector3 v;
        /// <summary>As in Unity, it throws once the body is destroyed.</summary>
        public Vector3 velocity {
            get => this == null ? throw new MissingReferenceException("destroyed Rigidbody") : v;
            set => v = this == null ? throw new MissingReferenceException("destroyed Rigidbody") : value;
        }
        public float drag;
        public bool isKinematic;
        /// <summary>
        /// Stored but never read here; Unity's interpolation smooths the drawn pose between physics
        /// steps.
        /// </summary>
        public RigidbodyInterpolation interpolation;
        internal Vector3 change;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            change += mode == ForceMode.Force ? force * Time.fixedDeltaTime : force;
    }

    public class MissingReferenceException : System.Exception { public MissingReferenceException(string m) : base(m) { } }

    public static class Physics
    {
        static System.Collections.Generic.IEnumerable<BoxCollider> Boxes() => Object.FindObjectsOfType<BoxCollider>();

        /// <summary>Moves each body one axis at a time and stops it at the static boxes it runs into.</summary>
        internal static void Step(float dt) {
            var statics = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(Boxes(), b => b.GetComponent<Rigidbody>() == null));
            // Bodies meet only boxes without a Rigidbody and never each other, unlike Unity, where
            // dynamic bodies also collide.
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) {
                if (rb.isKinematic) { rb.change = Vector3.zero; continue; }
                rb.v = (rb.v + rb.change) / (1 + rb.drag * dt);
                rb.change = Vector3.zero;
                Vector3 p = rb.transform.position, half = rb.GetComponent<BoxCollider>()?.Half ?? Vector3.zero;
                for (int axis = 0; axis < 3; axis++) {
                    if (rb.v[axis] == 0) continue;
                    p[axis] += rb.v[axis] * dt;
                    foreach (BoxCollider box in statics) {
                        Vector3 c = box.transform.position, h = box.Half + half;
                        if (System.Math.Abs(p.x - c.x) < h.x && System.Math.Abs(p.y - c.y) < h.y && System.Math.Abs(p.z - c.z) < h.z) {
                            p[axis] = rb.v[axis] > 0 ? c[axis] - h[axis] : c[axis] + h[axis];
                            rb.v[axis] = 0;
                        }
                    }
                }
                rb.transform.position = p;
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        /// <summary>The nearest box on the mask's layers; a ray that starts inside a box does not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            Vector3 d = direction.normalized;
            foreach (BoxCollider box in Boxes()) {
                if ((layerMask & 1 << box.gameObject.layer) == 0) continue;
                Vector3 c = box.transform.position, h = box.Half, normal = Vector3.zero;
                float near = 0, far = maxDistance;
                for (int axis = 0; axis < 3 && near <= far; axis++) {
                    if (d[axis] == 0) { if (System.Math.Abs(origin[axis] - c[axis]) >= h[axis]) near = float.MaxValue; continue; }
                    float t1 = (c[axis] - h[axis] - origin[axis]) / d[axis], t2 = (c[axis] + h[axis] - origin[axis]) / d[axis];
                    if (System.Math.Min(t1, t2) > near) { near = System.Math.Min(t1, t2); normal = Vector3.zero; normal[axis] = -System.Math.Sign(d[axis]); }
                    far = System.Math.Min(far, System.Math.Max(t1, t2));
                }
                if (near <= far && normal.sqrMagnitude > 0 && near < hitInfo.distance)
                    hitInfo = new RaycastHit { point = origin + d * near, normal = normal, distance = near };
            }
            return hitInfo.distance <= maxDistance;
        }
    }
}
