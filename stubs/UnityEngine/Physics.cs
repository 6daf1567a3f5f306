// Stand-in for the engine (UnityEngine): plain physics. Boxes aligned to the axes, no gravity, no pushing apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float maxAngularVelocity = 7f, mass = 1f;
        public bool isKinematic;

        /// <summary>
        /// Ignores the force mode, mass and inertia, adding the torque, turned to world space,
        /// straight to the angular velocity; Unity scales it by the time step for Force and
        /// Acceleration and by inertia for Force and Impulse.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity = angularVelocity + transform.rotation * torque;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Vector3 center, size = Vector3.one;
        internal Vector3 min => transform.position + center - size / 2;
        internal Vector3 max => transform.position + center + size / 2;
    }

    public class BoxCollider : Collider { }

    public class Collider2D : Component
    {
        public bool enabled = true, isTrigger;
        public Vector2 size = new Vector2(1, 1);
    }

    public class BoxCollider2D : Collider2D { }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit
    {
        public Transform transform;
        public float distance;
        public Vector3 point;
    }

    // A wheel pushes the body it hangs from along the body's forward by its motor torque, and turns it by its steer angle while it drives.
    public class WheelCollider : Component
    {
        public float steerAngle, motorTorque;

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0);
        }
    }

    public static class Physics
    {
        static HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();

        static bool Live(Component c) => !c.gameObject.destroyed && c.gameObject.activeInHierarchy;
        static IEnumerable<T> All<T>() where T : Component => Engine.all.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            bool found = false;
            // Trigger colliders are always skipped here; Unity hits them by default, as
            // Physics.queriesHitTriggers starts true.
            foreach (Collider c in All<Collider>().Where(c => c.enabled && !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector3 min = c.min, max = c.max;
                float near = 0, far = Mathf.Infinity;
                bool inside = true;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    inside &= origin[i] > min[i] && origin[i] < max[i];
                    if (Mathf.Abs(d[i]) < 1e-6f) { if (origin[i] < min[i] || origin[i] > max[i]) far = -1; continue; }
                    float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (inside || near > far || near > maxDistance || (found && near >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { transform = c.transform, distance = near, point = origin + d * near };
                found = true;
            }
            return found;
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody rb in All<Rigidbody>().ToList())
            {
                var wheels = rb.gameObject.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<WheelCollider>()).ToList();
                if (wheels.Count > 0)
                {
                    float torque = wheels.Sum(w => w.motorTorque), steer = wheels.Select(w => w.steerAngle).OrderBy(s => -Mathf.Abs(s)).First();
                    rb.velocity = rb.transform.forward * torque / rb.mass;
                    rb.angularVelocity = Vector3.up * (torque == 0 ? 0 : steer * Mathf.Deg2Rad * Math.Sign(torque));
                }
                if (rb.isKinematic) continue;
                rb.transform.position = rb.transform.position + rb.velocity * dt;
                if (rb.angularVelocity.magnitude > 0)
                    rb.transform.rotation = Quaternion.Euler(rb.angularVelocity * Mathf.Rad2Deg * dt) * rb.transform.rotation;
            }

            var now = new HashSet<(Component, Component)>();
            var boxes = All<Collider>().Where(c => c.enabled).ToList();
            var moving = boxes.Select(c => c.GetComponent<Rigidbody>() != null).ToList();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Collider a = boxes[i], b = boxes[j];
                    if (!moving[i] && !moving[j]) continue;
                    if (Overlap(a.min, a.max, b.min, b.max, 3)) now.Add((a, b));
                }
            var flat = All<Collider2D>().Where(c => c.enabled).ToList();
            for (int i = 0; i < flat.Count; i++)
                for (int j = i + 1; j < flat.Count; j++)
                {
                    Collider2D a = flat[i], b = flat[j];
                    Vector3 ea = new Vector3(a.size.x, a.size.y) / 2, eb = new Vector3(b.size.x, b.size.y) / 2;
                    if ((a.isTrigger || b.isTrigger) && Overlap(a.transform.position - ea, a.transform.position + ea, b.transform.position - eb, b.transform.position + eb, 2))
                        now.Add((a, b));
                }

            foreach (var (a, b) in now)
                Send(a, b, touching.Contains((a, b)) ? "Stay" : "Enter");
            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && Live(p.Item1) && Live(p.Item2)).ToList())
                Send(a, b, "Exit");
            touching = now;
        }

        static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, int axes)
        {
            for (int i = 0; i < axes; i++)
                if (!(amin[i] < bmax[i] && bmin[i] < amax[i])) return false;
            return true;
        }

        static void Send(Component a, Component b, string phase)
        {
            if (a is Collider2D)
            {
                // 2D pairs need no Rigidbody2D, count only when one of them is a trigger, and get
                // only the Enter message; Unity needs a Rigidbody2D on one side and also sends
                // Stay and Exit.
                if (phase == "Enter") { Engine.Send(a.gameObject, "OnTriggerEnter2D", b); Engine.Send(b.gameObject, "OnTriggerEnter2D", a); }
            }
            else if (((Collider)a).isTrigger || ((Collider)b).isTrigger)
            {
                Engine.Send(a.gameObject, "OnTrigger" + phase, b);
                Engine.Send(b.gameObject, "OnTrigger" + phase, a);
            }
            else if (phase != "Stay")
            {
                // Solid pairs get Enter and Exit only; Unity also sends OnCollisionStay on every
                // step they touch.
                Engine.Send(a.gameObject, "OnCollision" + phase, new Collision { gameObject = b.gameObject });
                Engine.Send(b.gameObject, "OnCollision" + phase, new Collision { gameObject = a.gameObject });
            }
        }
    }
}
