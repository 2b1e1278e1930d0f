// Stand-in of Unity's 3D physics (rigidbodies, sphere and box colliders, contacts, triggers, raycasts) for running the game's scripts outside Unity: plain, in fixed steps.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each fixed step, every live non-kinematic body is integrated and then moved in substeps
    /// while its colliders are tested against all live colliders, and kinematic bodies are only
    /// tested in place. Contacts collect in a dictionary keyed by an ordered collider pair, and
    /// comparing it with the previous step's dictionary gives the Enter, Stay and Exit messages.
    /// Raycasts test the same live colliders directly.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        internal ContactPoint[] _contacts;

        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }

        /// <summary>As in Unity: the other body's object if it has a rigidbody, else the other collider's object.</summary>
        public GameObject gameObject
        {
            get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; }
        }

        public ContactPoint[] contacts
        {
            get { return (ContactPoint[])_contacts.Clone(); }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();

        internal Vector3 force;
        internal Vector3 torque;

        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;

        public Rigidbody()
        {
            all.Add(this);
            Physics.Hook();
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        /// <summary>A force is applied over the next physics step (Force and Acceleration) or at once as a velocity change.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float m = Mathf.Max(mass, 1e-7f);
            switch (mode)
            {
                case ForceMode.Force: this.force += force / m; break;
                case ForceMode.Acceleration: this.force += force; break;
                case ForceMode.Impulse: velocity += force / m; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            float inertia = Mathf.Max(Inertia(), 1e-7f);
            switch (mode)
            {
                case ForceMode.Force: this.torque += torque / inertia; break;
                case ForceMode.Acceleration: this.torque += torque; break;
                case ForceMode.Impulse: angularVelocity += torque / inertia; break;
                case ForceMode.VelocityChange: angularVelocity += torque; break;
            }
        }

        /// <summary>A torque given in the body's own axes.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        /// <summary>
        /// Unity derives a per-axis inertia tensor from all of the body's colliders, but this stub
        /// uses one scalar: 0.4·m·r² when a sphere collider is on the same object, else the mass
        /// itself, so a body with mass 2 and no sphere turns twice as slowly under the same torque
        /// as one with mass 1.
        /// </summary>
        float Inertia()
        {
            SphereCollider s = GetComponent<SphereCollider>();
            if (s == null)
                return mass;
            float r = s.WorldRadius;
            return 0.4f * mass * r * r;
        }

        internal bool Alive
        {
            get { return this != null && gameObject.activeInHierarchy && !gameObject.Dormant; }
        }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();

        public bool enabled = true;
        public bool isTrigger;

        public Collider()
        {
            all.Add(this);
            Physics.Hook();
        }

        /// <summary>The rigidbody on this object or the nearest parent, as Unity attaches compound colliders.</summary>
        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        internal bool Alive
        {
            get { return this != null && enabled && gameObject.activeInHierarchy && !gameObject.Dormant; }
        }

        internal bool InLayers(int layerMask)
        {
            return (layerMask & (1 << gameObject.layer)) != 0;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 WorldCenter
        {
            get { return transform.TransformPoint(center); }
        }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    /// <summary>A box that stays axis-aligned in world space: its size and center are scaled by the transform's lossy scale, its rotation is ignored.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(center, s);
            Vector3 h = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
            min = c - h;
            max = c + h;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        const float ContactOffset = 0.01f;

        static bool _hooked;
        static Dictionary<(Collider, Collider), ContactInfo> _touching = new Dictionary<(Collider, Collider), ContactInfo>();
        static Dictionary<(Collider, Collider), ContactInfo> _found = new Dictionary<(Collider, Collider), ContactInfo>();

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        struct ContactInfo
        {
            public Vector3 point;
            public Vector3 normal;      // from the second collider towards the first
            public Vector3 relativeVelocity;
            public bool trigger;
        }

        internal static void Hook()
        {
            if (_hooked)
                return;
            _hooked = true;
            StandIn.Player.FixedStep += Simulate;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>The nearest collider the ray enters within maxDistance (a ray starting inside a collider does not hit it, as in Unity).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
                return false;
            bool hitTriggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            bool hit = false;
            float best = maxDistance;
            foreach (Collider c in Live())
            {
                if ((c.isTrigger && !hitTriggers) || !c.InLayers(layerMask))
                    continue;
                if (RayCollider(origin, dir, c, out float t, out Vector3 normal) && t <= best)
                {
                    best = t;
                    hit = true;
                    hitInfo = new RaycastHit { point = origin + dir * t, normal = normal, distance = t, collider = c };
                }
            }
            return hit;
        }

        static List<Collider> Live()
        {
            Collider.all.RemoveAll(c => c == null);
            return Collider.all.FindAll(c => c.Alive);
        }

        /// <summary>One physics step: bodies move by their velocity, gravity and forces; spheres are pushed out of solid
        /// colliders; then the collision and trigger messages of the step are sent.</summary>
        static void Simulate(float dt)
        {
            Rigidbody.all.RemoveAll(b => b == null);
            List<Collider> colliders = Live();
            _found.Clear();

            foreach (Rigidbody body in Rigidbody.all.ToArray())
            {
                if (!body.Alive)
                    continue;
                List<Collider> own = colliders.FindAll(c => c.attachedRigidbody == body);
                if (body.isKinematic)
                {
                    body.force = body.torque = Vector3.zero;
                    Detect(body, own, colliders, false);
                    continue;
                }
                Integrate(body, dt);

                float minRadius = float.MaxValue;
                foreach (Collider c in own)
                {
                    if (c is SphereCollider s && !s.isTrigger)
                        minRadius = Mathf.Min(minRadius, Mathf.Max(s.WorldRadius, 0.01f));
                }
                float travel = body.velocity.magnitude * dt;
                // Unlike Unity's default discrete detection, a body with solid spheres moves in
                // substeps of at most half its smallest radius, capped at 200. For example, at 10
                // m/s with dt 0.02 it travels 0.2: a radius of 0.5 gives 1 step, and a radius of
                // 0.05 gives 0.2 / 0.025 = 8 steps.
                int steps = minRadius == float.MaxValue ? 1 : Mathf.Clamp(Mathf.CeilToInt(travel / (0.5f * minRadius)), 1, 200);
                for (int i = 0; i < steps; i++)
                {
                    body.transform.position += body.velocity * (dt / steps);
                    Detect(body, own, colliders, true);
                }
            }
            SendMessages();
        }

        static void Integrate(Rigidbody body, float dt)
        {
            Vector3 v = body.velocity + body.force * dt;
            if (body.useGravity)
                v += gravity * dt;
            body.velocity = v * Mathf.Clamp01(1f - body.drag * dt);

            Vector3 w = (body.angularVelocity + body.torque * dt) * Mathf.Clamp01(1f - body.angularDrag * dt);
            if (w.magnitude > body.maxAngularVelocity)
                w = w.normalized * body.maxAngularVelocity;
            body.angularVelocity = w;
            body.force = body.torque = Vector3.zero;

            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
                body.transform.rotation = Quaternion.AngleAxis(angle, w.normalized) * body.transform.rotation;
        }

        /// <summary>Finds what the body's colliders touch (no user code runs meanwhile, so the lists stay valid); solid
        /// spheres are pushed out and lose their speed into the surface. A kinematic body only meets triggers and moving bodies.</summary>
        static void Detect(Rigidbody body, List<Collider> own, List<Collider> colliders, bool resolve)
        {
            foreach (Collider a in own)
            {
                foreach (Collider b in colliders)
                {
                    if (own.Contains(b))
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && body.isKinematic && (b.attachedRigidbody == null || b.attachedRigidbody.isKinematic))
                        continue;
                    if (!Touch(a, b, trigger ? 0f : ContactOffset, out Vector3 point, out Vector3 normal, out float depth))
                        continue;
                    Rigidbody other = b.attachedRigidbody;
                    Vector3 otherVelocity = other != null ? other.velocity : Vector3.zero;
                    var info = new ContactInfo { point = point, normal = normal, relativeVelocity = body.velocity - otherVelocity, trigger = trigger };
                    var key = Key(a, b, ref info);
                    if (!_found.ContainsKey(key))
                        _found[key] = info;

                    // Only sphere colliders are pushed out, so a box on a moving body overlaps
                    // solid colliders and is still reported as touching. There is no bounce or
                    // friction either, only removal of the speed into the surface, whereas Unity
                    // resolves every collider shape and applies its physic materials.
                    if (!trigger && resolve && a is SphereCollider && depth > 0f)
                    {
                        // Only the body being stepped is pushed and slowed, whatever the masses,
                        // whereas Unity shares the response between two dynamic bodies by their
                        // masses.
                        body.transform.position += normal * depth;
                        float into = Vector3.Dot(body.velocity - otherVelocity, normal);
                        if (into < 0f)
                            body.velocity -= normal * into;
                    }
                }
            }
        }

        static (Collider, Collider) Key(Collider a, Collider b, ref ContactInfo info)
        {
            if (Collider.all.IndexOf(a) <= Collider.all.IndexOf(b))
                return (a, b);
            info.normal = -info.normal;
            info.relativeVelocity = -info.relativeVelocity;
            return (b, a);
        }

        static void SendMessages()
        {
            var previous = _touching;
            _touching = new Dictionary<(Collider, Collider), ContactInfo>(_found);
            foreach (var pair in _touching)
            {
                bool stay = previous.ContainsKey(pair.Key);
                if (pair.Value.trigger)
                    SendTrigger(pair.Key.Item1, pair.Key.Item2, stay ? "OnTriggerStay" : "OnTriggerEnter");
                else
                    SendCollision(pair.Key.Item1, pair.Key.Item2, pair.Value, stay ? "OnCollisionStay" : "OnCollisionEnter");
            }
            foreach (var pair in previous)
            {
                if (_touching.ContainsKey(pair.Key) || !pair.Key.Item1.Alive || !pair.Key.Item2.Alive)
                    continue;
                if (pair.Value.trigger)
                    SendTrigger(pair.Key.Item1, pair.Key.Item2, "OnTriggerExit");
                else
                    SendCollision(pair.Key.Item1, pair.Key.Item2, pair.Value, "OnCollisionExit");
            }
        }

        static void SendTrigger(Collider a, Collider b, string message)
        {
            Deliver(a, message, b);
            Deliver(b, message, a);
        }

        static void SendCollision(Collider a, Collider b, ContactInfo info, string message)
        {
            Deliver(a, message, MakeCollision(a, b, info.point, info.normal, info.relativeVelocity));
            Deliver(b, message, MakeCollision(b, a, info.point, -info.normal, -info.relativeVelocity));
        }

        /// <summary>
        /// A Collision here always carries exactly one contact point, whereas Unity can report
        /// several for one touching pair.
        /// </summary>
        static Collision MakeCollision(Collider self, Collider other, Vector3 point, Vector3 normal, Vector3 relativeVelocity)
        {
            return new Collision
            {
                collider = other,
                rigidbody = other.attachedRigidbody,
                relativeVelocity = relativeVelocity,
                _contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } },
            };
        }

        /// <summary>To the collider's object and, for a compound collider, to its rigidbody's object.</summary>
        static void Deliver(Collider to, string message, object arg)
        {
            if (to == null || to.gameObject == null)
                return;
            to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Whether a touches b (within offset); normal points from b towards a, depth is how far a is inside b.</summary>
        static bool Touch(Collider a, Collider b, float offset, out Vector3 point, out Vector3 normal, out float depth)
        {
            point = normal = Vector3.zero;
            depth = 0f;
            if (a is SphereCollider sa)
            {
                if (b is SphereCollider sb)
                    return SphereSphere(sa.WorldCenter, sa.WorldRadius, sb.WorldCenter, sb.WorldRadius, offset, out point, out normal, out depth);
                if (b is BoxCollider bb)
                {
                    bb.WorldBox(out Vector3 min, out Vector3 max);
                    return SphereBox(sa.WorldCenter, sa.WorldRadius, min, max, offset, out point, out normal, out depth);
                }
            }
            else if (a is BoxCollider ba)
            {
                ba.WorldBox(out Vector3 min, out Vector3 max);
                if (b is SphereCollider sb)
                {
                    bool t = SphereBox(sb.WorldCenter, sb.WorldRadius, min, max, offset, out point, out normal, out depth);
                    normal = -normal;
                    return t;
                }
                if (b is BoxCollider bb)
                {
                    bb.WorldBox(out Vector3 min2, out Vector3 max2);
                    return BoxBox(min, max, min2, max2, offset, out point, out normal, out depth);
                }
            }
            return false;
        }

        static bool SphereSphere(Vector3 ca, float ra, Vector3 cb, float rb, float offset, out Vector3 point, out Vector3 normal, out float depth)
        {
            Vector3 d = ca - cb;
            float dist = d.magnitude;
            normal = dist > 1e-6f ? d / dist : Vector3.up;
            point = cb + normal * rb;
            depth = ra + rb - dist;
            return depth > -offset;
        }

        static bool SphereBox(Vector3 c, float r, Vector3 min, Vector3 max, float offset, out Vector3 point, out Vector3 normal, out float depth)
        {
            Vector3 q = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
            Vector3 d = c - q;
            float dist = d.magnitude;
            if (dist > 1e-6f)
            {
                normal = d / dist;
                point = q;
                depth = r - dist;
                return depth > -offset;
            }
            // The centre is inside the box: out through the nearest face.
            float[] gaps = { c.x - min.x, max.x - c.x, c.y - min.y, max.y - c.y, c.z - min.z, max.z - c.z };
            Vector3[] normals = { Vector3.left, Vector3.right, Vector3.down, Vector3.up, Vector3.back, Vector3.forward };
            int k = 0;
            for (int i = 1; i < 6; i++)
            {
                if (gaps[i] < gaps[k])
                    k = i;
            }
            normal = normals[k];
            point = c + normal * gaps[k];
            depth = r + gaps[k];
            return true;
        }

        static bool BoxBox(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB, float offset, out Vector3 point, out Vector3 normal, out float depth)
        {
            Vector3 lo = Vector3.Max(minA, minB);
            Vector3 hi = Vector3.Min(maxA, maxB);
            Vector3 overlap = hi - lo;
            point = (lo + hi) * 0.5f;
            depth = Mathf.Min(overlap.x, Mathf.Min(overlap.y, overlap.z));
            Vector3 centreA = (minA + maxA) * 0.5f, centreB = (minB + maxB) * 0.5f;
            if (depth == overlap.x)
                normal = centreA.x >= centreB.x ? Vector3.right : Vector3.left;
            else if (depth == overlap.y)
                normal = centreA.y >= centreB.y ? Vector3.up : Vector3.down;
            else
                normal = centreA.z >= centreB.z ? Vector3.forward : Vector3.back;
            return depth > -offset;
        }

        static bool RayCollider(Vector3 o, Vector3 d, Collider c, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            if (c is SphereCollider s)
            {
                Vector3 centre = s.WorldCenter;
                float r = s.WorldRadius;
                Vector3 m = o - centre;
                float cc = Vector3.Dot(m, m) - r * r;
                if (cc <= 0f)
                    return false;
                float b = Vector3.Dot(m, d);
                float disc = b * b - cc;
                if (b > 0f || disc < 0f)
                    return false;
                t = -b - Mathf.Sqrt(disc);
                normal = (o + d * t - centre).normalized;
                return true;
            }
            if (c is BoxCollider box)
            {
                box.WorldBox(out Vector3 min, out Vector3 max);
                if (o.x > min.x && o.x < max.x && o.y > min.y && o.y < max.y && o.z > min.z && o.z < max.z)
                    return false;
                float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
                float tMin = 0f, tMax = float.MaxValue;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    if (Mathf.Abs(dd[i]) < 1e-9f)
                    {
                        if (oo[i] < lo[i] || oo[i] > hi[i])
                            return false;
                        continue;
                    }
                    float t1 = (lo[i] - oo[i]) / dd[i], t2 = (hi[i] - oo[i]) / dd[i];
                    if (t1 > t2)
                    {
                        float tmp = t1;
                        t1 = t2;
                        t2 = tmp;
                    }
                    if (t1 > tMin)
                    {
                        tMin = t1;
                        axis = i;
                    }
                    tMax = Mathf.Min(tMax, t2);
                    if (tMin > tMax)
                        return false;
                }
                if (axis < 0)
                    return false;
                t = tMin;
                float side = dd[axis] > 0f ? -1f : 1f;
                normal = axis == 0 ? new Vector3(side, 0f, 0f) : axis == 1 ? new Vector3(0f, side, 0f) : new Vector3(0f, 0f, side);
                return true;
            }
            return false;
        }
    }
}
