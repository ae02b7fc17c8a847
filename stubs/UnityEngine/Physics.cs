// Stand-in for the Unity 4 engine's physics: every collider is a plain axis-aligned box (box, sphere
// and mesh alike), rigidbodies get gravity, forces, drag and sleep, a moving body is pushed out of
// solid colliders and its velocity into them dropped (no bounce, no friction), bodies resting on a
// moving body ride along, and contacts and triggers send their messages as the engine does.
// Deterministic: no clock, no threads, no randomness; everything runs in creation order.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    /// <summary>An axis-aligned world box.</summary>
    internal struct Box
    {
        public Vector3 min;
        public Vector3 max;

        public Box(Vector3 min, Vector3 max)
        {
            this.min = min;
            this.max = max;
        }

        public Vector3 center
        {
            get { return (min + max) * 0.5f; }
        }

        public Box Shift(Vector3 d)
        {
            return new Box(min + d, max + d);
        }

        public static Box Union(Box a, Box b)
        {
            return new Box(new Vector3(Math.Min(a.min.x, b.min.x), Math.Min(a.min.y, b.min.y), Math.Min(a.min.z, b.min.z)),
                new Vector3(Math.Max(a.max.x, b.max.x), Math.Max(a.max.y, b.max.y), Math.Max(a.max.z, b.max.z)));
        }

        /// <summary>Per axis: how far the boxes overlap (negative: the gap between them).</summary>
        public static Vector3 Overlap(Box a, Box b)
        {
            return new Vector3(Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x),
                Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y),
                Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z));
        }
    }

    public class Collider : Component
    {
        private bool m_enabled = true;
        private bool m_isTrigger;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_isTrigger; }
            set { m_isTrigger = value; }
        }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>The local box: the unit cube unless the collider says otherwise.</summary>
        internal virtual void LocalBox(out Vector3 center, out Vector3 size)
        {
            // A MeshCollider keeps this unit cube whatever mesh it has. Unity collides against the
            // mesh itself.
            center = Vector3.zero;
            size = Vector3.one;
        }

        /// <summary>The 8 corners of the local box through the transform, then min/max.</summary>
        internal virtual Box WorldBox()
        {
            // Every collider is reduced to the axis-aligned bounds of its local box, so a rotated
            // box collides and is raycast as the larger box around it. Unity instead tests the
            // oriented box.
            Vector3 center;
            Vector3 size;
            LocalBox(out center, out size);
            Transform t = transform;
            Vector3 position = t.position;
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
                Vector3 p = position + rotation * Vector3.Scale(scale, corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Box(min, max);
        }
    }

    public sealed class BoxCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private Vector3 m_size = Vector3.one;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public Vector3 size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        internal override void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = m_center;
            size = m_size;
        }
    }

    public sealed class SphereCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private float m_radius = 0.5f;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public float radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        /// <summary>The cube around the sphere; it does not grow as the ball turns.</summary>
        internal override Box WorldBox()
        {
            // The sphere is handled as this cube in contacts and raycasts, so corner regions count
            // as hits. Unity tests the true sphere surface.
            Vector3 scale = transform.lossyScale;
            float half = m_radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            Vector3 c = transform.TransformPoint(m_center);
            Vector3 h = new Vector3(half, half, half);
            return new Box(c - h, c + h);
        }
    }

    /// <summary>The mesh as its box: the unit cube.</summary>
    public sealed class MeshCollider : Collider
    {
    }

    public sealed class Rigidbody : Component
    {
        [NonSerialized] private Vector3 m_velocity;
        [NonSerialized] private Vector3 m_angularVelocity;
        private float m_mass = 1f;
        private float m_drag;
        private float m_angularDrag = 0.05f;
        private bool m_useGravity = true;
        private bool m_isKinematic;
        [NonSerialized] private bool m_sleeping;
        [NonSerialized] private Vector3 m_force;
        [NonSerialized] private Vector3 m_acceleration;
        [NonSerialized] private Vector3 m_impulse;
        [NonSerialized] private Vector3 m_velocityChange;
        [NonSerialized] private bool m_hasMovePosition;
        [NonSerialized] private Vector3 m_movePosition;
        [NonSerialized] private bool m_hasMoveRotation;
        [NonSerialized] private Quaternion m_moveRotation;
        // Per step: where the body stood when the step began, its velocity before contacts, the step number.
        [NonSerialized] internal Vector3 m_start;
        [NonSerialized] internal Vector3 m_stepVelocity;
        [NonSerialized] internal int m_step;

        public Vector3 velocity
        {
            get { return m_velocity; }
            set
            {
                m_velocity = value;
                m_sleeping = false;
            }
        }

        /// <summary>Radians per second.</summary>
        public Vector3 angularVelocity
        {
            get { return m_angularVelocity; }
            set
            {
                m_angularVelocity = value;
                m_sleeping = false;
            }
        }

        public float mass
        {
            get { return m_mass; }
            set { m_mass = Math.Max(value, 1e-7f); }
        }

        public float drag
        {
            get { return m_drag; }
            set { m_drag = value; }
        }

        public bool useGravity
        {
            get { return m_useGravity; }
            set { m_useGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_isKinematic; }
            set { m_isKinematic = value; }
        }

        /// <summary>Setting it moves the transform at once and cancels a pending MovePosition.</summary>
        public Vector3 position
        {
            get { return transform.position; }
            set
            {
                transform.position = value;
                m_hasMovePosition = false;
            }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set
            {
                transform.rotation = value;
                m_hasMoveRotation = false;
            }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        /// <summary>Accumulated and applied at the next step.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    m_force += force;
                    break;
                case ForceMode.Acceleration:
                    m_acceleration += force;
                    break;
                case ForceMode.Impulse:
                    m_impulse += force;
                    break;
                default:
                    m_velocityChange += force;
                    break;
            }
            m_sleeping = false;
        }

        /// <summary>Applied at the start of the next step.</summary>
        public void MovePosition(Vector3 position)
        {
            m_movePosition = position;
            m_hasMovePosition = true;
        }

        public void MoveRotation(Quaternion rot)
        {
            m_moveRotation = rot;
            m_hasMoveRotation = true;
        }

        public void Sleep()
        {
            m_velocity = Vector3.zero;
            m_angularVelocity = Vector3.zero;
            m_force = m_acceleration = m_impulse = m_velocityChange = Vector3.zero;
            // This is the only place a body is put to sleep. Unlike Unity, which lets a body fall
            // asleep on its own once it has stayed slow, the stub keeps a body awake until Sleep
            // is called.
            m_sleeping = true;
        }

        public void WakeUp()
        {
            m_sleeping = false;
        }

        /// <summary>A dynamic body that the step moves and pushes out of colliders.</summary>
        internal bool Simulated
        {
            get { return !m_isKinematic && !m_sleeping; }
        }

        /// <summary>Kinematic bodies count as awake; sleep is for dynamic ones.</summary>
        internal bool Awake
        {
            get { return m_isKinematic || !m_sleeping; }
        }

        /// <summary>How far the body has gone since the step began (a teleport does not count).</summary>
        internal Vector3 Moved
        {
            get { return transform.position - m_start; }
        }

        /// <summary>Step part 2: pending moves, then gravity, forces, drag and motion.</summary>
        internal void Begin(float dt, int step)
        {
            m_step = step;
            Transform t = transform;
            Vector3 before = t.position;
            if (m_hasMovePosition)
            {
                t.position = m_movePosition;
                m_hasMovePosition = false;
            }
            if (m_hasMoveRotation)
            {
                t.rotation = m_moveRotation;
                m_hasMoveRotation = false;
            }
            Vector3 jump = t.position - before;
            m_start = jump.sqrMagnitude > Physics.TeleportDistance * Physics.TeleportDistance ? t.position : before;
            m_stepVelocity = Vector3.zero;
            if (m_isKinematic)
            {
                m_stepVelocity = dt > 0f ? Moved / dt : Vector3.zero;
            }
            else if (!m_sleeping)
            {
                Vector3 v = m_velocity + (m_force / m_mass + m_acceleration) * dt + m_impulse / m_mass + m_velocityChange;
                if (m_useGravity)
                {
                    v += Physics.gravity * dt;
                }
                m_velocity = v * (1f / (1f + m_drag * dt));
                m_angularVelocity = m_angularVelocity * (1f / (1f + m_angularDrag * dt));
                t.position = t.position + m_velocity * dt;
                float turn = m_angularVelocity.magnitude * dt;
                if (turn > 0f)
                {
                    // Rotation comes only from angularVelocity set by the caller. Contacts never
                    // change it, whereas in Unity collisions and friction make bodies spin.
                    t.rotation = Quaternion.AngleAxis(turn * Mathf.Rad2Deg, m_angularVelocity.normalized) * t.rotation;
                }
                m_stepVelocity = m_velocity;
            }
            m_force = m_acceleration = m_impulse = m_velocityChange = Vector3.zero;
        }

        /// <summary>Drops the part of the velocity going into a surface whose normal is given.</summary>
        internal void Stop(int axis, float sign)
        {
            // Only the velocity component going into the surface is dropped. Tangential velocity
            // and the other axes are kept, so there is no friction and no bounce. Unity applies
            // the physic material's friction and bounciness at contacts.
            if (m_velocity[axis] * sign < 0f)
            {
                m_velocity[axis] = 0f;
            }
        }
    }

    public struct ContactPoint
    {
        internal Vector3 m_point;
        internal Vector3 m_normal;

        public Vector3 point
        {
            get { return m_point; }
        }

        /// <summary>Points from the other collider toward this one.</summary>
        public Vector3 normal
        {
            get { return m_normal; }
        }

    }

    /// <summary>What a collision message tells the receiver about the other side.</summary>
    public class Collision
    {
        internal Collider m_collider;
        internal ContactPoint[] m_contacts;
        internal Vector3 m_relativeVelocity;

        public Collider collider
        {
            get { return m_collider; }
        }

        public Rigidbody rigidbody
        {
            get { return m_collider.attachedRigidbody; }
        }

        /// <summary>The other body's object, or the other collider's when it has no body.</summary>
        public GameObject gameObject
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.gameObject : m_collider.gameObject;
            }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public ContactPoint[] contacts
        {
            get { return m_contacts; }
        }

        /// <summary>The other's velocity minus the receiver's, as they met.</summary>
        public Vector3 relativeVelocity
        {
            get { return m_relativeVelocity; }
        }
    }

    public struct RaycastHit
    {
        internal Vector3 m_point;
        internal Vector3 m_normal;
        internal float m_distance;
        internal Collider m_collider;

        public Vector3 point
        {
            get { return m_point; }
            set { m_point = value; }
        }

        public Vector3 normal
        {
            get { return m_normal; }
            set { m_normal = value; }
        }

        public float distance
        {
            get { return m_distance; }
            set { m_distance = value; }
        }

        public Collider collider
        {
            get { return m_collider; }
        }

        public Transform transform
        {
            get { return m_collider != null ? m_collider.transform : null; }
        }

        public Rigidbody rigidbody
        {
            get { return m_collider != null ? m_collider.attachedRigidbody : null; }
        }
    }

    public static class Physics
    {
        /// <summary>Boxes this close count as touching (a resting ball keeps its contact).</summary>
        internal const float ContactMargin = 0.01f;
        /// <summary>A vertical overlap this small is resolved upward (seams between blocks, small steps).</summary>
        private const float StepHeight = 0.05f;
        /// <summary>A displacement longer than this in one step is a teleport, not a motion that carries.</summary>
        internal const float TeleportDistance = 1f;
        private const int IgnoreRaycastLayer = 2;

        private static Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);
        private static int s_step;
        private static List<Pair> s_triggers = new List<Pair>();
        private static List<Pair> s_collisions = new List<Pair>();

        public static Vector3 gravity
        {
            get { return s_gravity; }
            set { s_gravity = value; }
        }

        private sealed class Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Box box;
            public int index;
        }

        /// <summary>A touching pair, a before b in creation order; normal points from b toward a.</summary>
        private sealed class Pair
        {
            public Entry a;
            public Entry b;
            public Vector3 point;
            public Vector3 normal;
            public Vector3 velocityA;
            public Vector3 velocityB;
            public bool quiet;

            public (Collider, Collider) Key
            {
                get { return (a.collider, b.collider); }
            }
        }

        /// <summary>Nearest hit of the ray on the boxes of enabled colliders (triggers too; not layer 2).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity)
        {
            hitInfo = new RaycastHit();
            float length = direction.magnitude;
            if (length < 1e-12f)
            {
                return false;
            }
            Vector3 dir = direction / length;
            bool found = false;
            foreach (GameObject go in Engine.ActiveObjects())
            {
                if (go.layer == IgnoreRaycastLayer)
                {
                    continue;
                }
                foreach (Component c in go.m_components)
                {
                    Collider collider = c as Collider;
                    if (collider == null || !collider.enabled)
                    {
                        continue;
                    }
                    Box box = collider.WorldBox();
                    float t;
                    int axis;
                    if (RayBox(origin, dir, box, out t, out axis) && t <= distance && (!found || t < hitInfo.m_distance))
                    {
                        found = true;
                        Vector3 point = origin + dir * t;
                        Vector3 normal = Vector3.zero;
                        normal[axis] = dir[axis] > 0f ? -1f : 1f;
                        point[axis] = dir[axis] > 0f ? box.min[axis] : box.max[axis];
                        hitInfo.m_point = point;
                        hitInfo.m_normal = normal;
                        hitInfo.m_distance = t;
                        hitInfo.m_collider = collider;
                    }
                }
            }
            return found;
        }

        /// <summary>Slab test; a ray starting inside a box does not hit it (as in the engine).</summary>
        private static bool RayBox(Vector3 origin, Vector3 dir, Box box, out float tEnter, out int axis)
        {
            tEnter = float.NegativeInfinity;
            axis = 0;
            float tExit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-12f)
                {
                    if (origin[i] < box.min[i] || origin[i] > box.max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (box.min[i] - origin[i]) / dir[i];
                float t2 = (box.max[i] - origin[i]) / dir[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    axis = i;
                }
                tExit = Math.Min(tExit, t2);
            }
            return tEnter <= tExit && tEnter >= 0f;
        }

        /// <summary>
        /// Whether box a (moved by aMoved this step) touches box b (moved by bMoved): the axis to push
        /// a out along, the side (sign: +1 pushes a toward +axis) and how deep they overlap (0 when
        /// they only touch, within ContactMargin). For an overlap the axis
        /// is one along which they were apart when the step began, the least deep of those; a small
        /// vertical overlap goes up, so a ball rolls over the seams between blocks.
        /// </summary>
        private static bool Touch(Box a, Vector3 aMoved, Box b, Vector3 bMoved, out int axis, out float sign, out float depth)
        {
            axis = -1;
            sign = 1f;
            depth = 0f;
            Vector3 overlap = Box.Overlap(a, b);
            int flat = 0;
            for (int i = 0; i < 3; i++)
            {
                if (overlap[i] < -ContactMargin)
                {
                    return false;
                }
                if (overlap[i] <= 0f)
                {
                    flat++;
                    axis = i;
                }
            }
            if (flat > 1)
            {
                return false;
            }
            if (flat == 1)
            {
                // Just touching, face to face: a contact without depth.
                sign = a.center[axis] >= b.center[axis] ? 1f : -1f;
                return true;
            }
            Box aBefore = a.Shift(-aMoved);
            Box bBefore = b.Shift(-bMoved);
            Vector3 before = Box.Overlap(aBefore, bBefore);
            bool anyApart = before.x <= ContactMargin || before.y <= ContactMargin || before.z <= ContactMargin;
            for (int i = 0; i < 3; i++)
            {
                bool candidate = !anyApart || before[i] <= ContactMargin;
                if (candidate && (axis < 0 || overlap[i] < overlap[axis]))
                {
                    axis = i;
                }
            }
            if ((!anyApart || before.y <= ContactMargin) && overlap.y <= StepHeight)
            {
                axis = 1;
            }
            float side = anyApart ? aBefore.center[axis] - bBefore.center[axis] : a.center[axis] - b.center[axis];
            sign = side >= 0f ? 1f : -1f;
            depth = Math.Max(overlap[axis], 0f);
            return true;
        }

        private static Vector3 MovedOf(Rigidbody body)
        {
            return body != null ? body.Moved : Vector3.zero;
        }

        /// <summary>One fixed step: moves, integration, contacts, then the messages.</summary>
        internal static void Simulate(float dt)
        {
            s_step++;
            List<GameObject> objects = Engine.ActiveObjects();
            List<Rigidbody> bodies = new List<Rigidbody>();
            Dictionary<GameObject, Rigidbody> bodyOf = new Dictionary<GameObject, Rigidbody>();
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.m_components)
                {
                    Rigidbody body = c as Rigidbody;
                    if (body != null && !body.m_destroyed)
                    {
                        body.Begin(dt, s_step);
                        bodies.Add(body);
                        if (!bodyOf.ContainsKey(go))
                        {
                            bodyOf[go] = body;
                        }
                    }
                }
            }

            // The colliders, with their boxes after this step's motion.
            List<Entry> entries = new List<Entry>();
            Dictionary<Rigidbody, List<Entry>> ofBody = new Dictionary<Rigidbody, List<Entry>>();
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.m_components)
                {
                    Collider collider = c as Collider;
                    if (collider == null || collider.m_destroyed || !collider.enabled)
                    {
                        continue;
                    }
                    // As attachedRigidbody, among the bodies of this step.
                    Rigidbody body = null;
                    for (Transform t = go.transform; t != null && body == null; t = t.m_parent)
                    {
                        bodyOf.TryGetValue(t.gameObject, out body);
                    }
                    Entry e = new Entry { collider = collider, body = body, box = collider.WorldBox(), index = entries.Count };
                    entries.Add(e);
                    if (body != null)
                    {
                        List<Entry> list;
                        if (!ofBody.TryGetValue(body, out list))
                        {
                            list = ofBody[body] = new List<Entry>();
                        }
                        list.Add(e);
                    }
                }
            }
            List<Entry> solids = entries.FindAll(e => !e.collider.isTrigger);

            // Solid contacts of the dynamic bodies, lowest first, so a body is carried by the one
            // under it after that one has settled.
            List<Rigidbody> dynamic = bodies.FindAll(b => b.Simulated && ofBody.ContainsKey(b));
            List<Rigidbody> sorted = new List<Rigidbody>(dynamic);
            sorted.Sort((p, q) =>
            {
                int byHeight = Bottom(ofBody[p]).CompareTo(Bottom(ofBody[q]));
                return byHeight != 0 ? byHeight : dynamic.IndexOf(p).CompareTo(dynamic.IndexOf(q));
            });
            Dictionary<(Collider, Collider), Pair> contacts = new Dictionary<(Collider, Collider), Pair>();
            List<Pair> collisions = new List<Pair>();
            HashSet<Rigidbody> pending = new HashSet<Rigidbody>(sorted);
            foreach (Rigidbody body in sorted)
            {
                // A body yields to what has settled (colliders, kinematic, sleeping or already
                // handled bodies); those still to come resolve against it in their turn.
                pending.Remove(body);
                List<Entry> own = ofBody[body].FindAll(e => !e.collider.isTrigger);
                List<Entry> near = Near(body, own, solids);
                Carry(body, own, ofBody[body], near);
                for (int pass = 0; pass < 4; pass++)
                {
                    bool pushed = false;
                    foreach (Entry mine in own)
                    {
                        foreach (Entry other in near)
                        {
                            int axis;
                            float sign;
                            float depth;
                            if ((other.body != null && pending.Contains(other.body)) || !Touch(mine.box, body.Moved, other.box, MovedOf(other.body), out axis, out sign, out depth))
                            {
                                continue;
                            }
                            if (depth > 0f)
                            {
                                Vector3 push = Vector3.zero;
                                push[axis] = sign * depth;
                                Shift(body, ofBody[body], push);
                                body.Stop(axis, sign);
                                pushed = true;
                            }
                            Record(contacts, collisions, mine, other, axis, sign);
                            if (other.body != null && !other.body.Awake && body.Moved.magnitude > 1e-4f)
                            {
                                other.body.WakeUp();
                            }
                        }
                    }
                    if (!pushed)
                    {
                        break;
                    }
                }
            }

            // A kinematic body that moved wakes the sleeping bodies it meets.
            foreach (Rigidbody mover in bodies)
            {
                if (!mover.isKinematic || mover.Moved.magnitude <= 1e-4f || !ofBody.ContainsKey(mover))
                {
                    continue;
                }
                foreach (Entry mine in ofBody[mover])
                {
                    foreach (Entry other in solids)
                    {
                        int axis;
                        float sign;
                        float depth;
                        if (other.body != null && other.body != mover && !other.body.Awake && !mine.collider.isTrigger
                            && Touch(other.box, Vector3.zero, mine.box, mover.Moved, out axis, out sign, out depth))
                        {
                            other.body.WakeUp();
                        }
                    }
                }
            }

            // Trigger pairs: one side a trigger, boxes overlapping, at least one side with a body.
            HashSet<(Collider, Collider)> before = new HashSet<(Collider, Collider)>();
            foreach (Pair p in s_triggers)
            {
                before.Add(p.Key);
            }
            List<Pair> triggers = new List<Pair>();
            HashSet<(Collider, Collider)> seen = new HashSet<(Collider, Collider)>();
            foreach (Entry a in entries)
            {
                if (a.body == null)
                {
                    continue;
                }
                foreach (Entry b in entries)
                {
                    if (b == a || b.body == a.body || !(a.collider.isTrigger || b.collider.isTrigger))
                    {
                        continue;
                    }
                    Vector3 o = Box.Overlap(a.box, b.box);
                    if (o.x <= 0f || o.y <= 0f || o.z <= 0f)
                    {
                        continue;
                    }
                    Pair p = a.index < b.index ? new Pair { a = a, b = b } : new Pair { a = b, b = a };
                    if (!seen.Add(p.Key))
                    {
                        continue;
                    }
                    // Bodies asleep on both sides: the pair stays as it was, without messages.
                    bool asleep = (a.body == null || !a.body.Awake) && (b.body == null || !b.body.Awake);
                    if (!asleep || before.Contains(p.Key))
                    {
                        p.quiet = asleep;
                        triggers.Add(p);
                    }
                }
            }

            HashSet<Collider> present = new HashSet<Collider>();
            foreach (Entry e in entries)
            {
                present.Add(e.collider);
            }
            List<Pair> lastTriggers = s_triggers;
            List<Pair> lastCollisions = s_collisions;
            s_triggers = triggers;
            s_collisions = collisions;
            Dispatch(triggers, lastTriggers, present, "OnTrigger", false);
            Dispatch(collisions, lastCollisions, present, "OnCollision", true);
        }

        /// <summary>
        /// The solids of other bodies or none that the body can reach this step: within its own
        /// size plus a teleport's reach of its boxes (a broad phase, so the passes stay short).
        /// </summary>
        private static List<Entry> Near(Rigidbody body, List<Entry> own, List<Entry> solids)
        {
            List<Entry> near = new List<Entry>();
            if (own.Count == 0)
            {
                return near;
            }
            Box reach = own[0].box;
            foreach (Entry e in own)
            {
                reach = Box.Union(reach, e.box);
            }
            Vector3 extent = reach.max - reach.min;
            float grow = Math.Max(extent.x, Math.Max(extent.y, extent.z)) + body.Moved.magnitude + TeleportDistance + ContactMargin;
            Vector3 g = new Vector3(grow, grow, grow);
            reach = new Box(reach.min - g, reach.max + g);
            foreach (Entry other in solids)
            {
                Vector3 o = Box.Overlap(reach, other.box);
                if (other.body != body && o.x >= 0f && o.y >= 0f && o.z >= 0f)
                {
                    near.Add(other);
                }
            }
            return near;
        }

        private static float Bottom(List<Entry> list)
        {
            float bottom = float.MaxValue;
            foreach (Entry e in list)
            {
                bottom = Math.Min(bottom, e.box.min.y);
            }
            return bottom;
        }

        private static void Shift(Rigidbody body, List<Entry> list, Vector3 delta)
        {
            body.transform.position = body.transform.position + delta;
            foreach (Entry e in list)
            {
                e.box = e.box.Shift(delta);
            }
        }

        /// <summary>
        /// A body that stood on a moving body when the step began goes along with it: the mover with
        /// the widest footing under it (a teleport of the mover does not carry).
        /// </summary>
        private static void Carry(Rigidbody body, List<Entry> own, List<Entry> all, List<Entry> solids)
        {
            Vector3 carry = Vector3.zero;
            float widest = 0f;
            foreach (Entry mine in own)
            {
                Box mineBefore = mine.box.Shift(-body.Moved);
                foreach (Entry other in solids)
                {
                    if (other.body == null || other.body == body)
                    {
                        continue;
                    }
                    Vector3 moved = other.body.Moved;
                    if (moved.sqrMagnitude < 1e-12f || moved.sqrMagnitude > TeleportDistance * TeleportDistance)
                    {
                        continue;
                    }
                    Box otherBefore = other.box.Shift(-moved);
                    Vector3 o = Box.Overlap(mineBefore, otherBefore);
                    bool resting = o.x > 0f && o.z > 0f && Math.Abs(o.y) <= ContactMargin && mineBefore.center.y > otherBefore.center.y;
                    if (resting && o.x * o.z > widest)
                    {
                        widest = o.x * o.z;
                        carry = moved;
                    }
                }
            }
            if (widest > 0f)
            {
                Shift(body, all, carry);
            }
        }

        private static void Record(Dictionary<(Collider, Collider), Pair> contacts, List<Pair> collisions, Entry mine, Entry other, int axis, float sign)
        {
            bool mineFirst = mine.index < other.index;
            Pair p = mineFirst ? new Pair { a = mine, b = other } : new Pair { a = other, b = mine };
            if (contacts.ContainsKey(p.Key))
            {
                return;
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = mineFirst ? sign : -sign;
            Vector3 o = Box.Overlap(mine.box, other.box);
            Vector3 point = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float low = Math.Max(mine.box.min[i], other.box.min[i]);
                point[i] = low + Math.Max(o[i], 0f) * 0.5f;
            }
            point[axis] = sign > 0f ? other.box.max[axis] : other.box.min[axis];
            p.point = point;
            p.normal = normal;
            p.velocityA = p.a.body != null ? p.a.body.m_stepVelocity : Vector3.zero;
            p.velocityB = p.b.body != null ? p.b.body.m_stepVelocity : Vector3.zero;
            contacts[p.Key] = p;
            collisions.Add(p);
        }

        /// <summary>Enter for new pairs, Stay for kept ones, Exit for pairs that parted (not for gone objects).</summary>
        private static void Dispatch(List<Pair> now, List<Pair> last, HashSet<Collider> present, string prefix, bool collision)
        {
            HashSet<(Collider, Collider)> lastKeys = new HashSet<(Collider, Collider)>();
            foreach (Pair p in last)
            {
                lastKeys.Add(p.Key);
            }
            HashSet<(Collider, Collider)> nowKeys = new HashSet<(Collider, Collider)>();
            foreach (Pair p in now)
            {
                nowKeys.Add(p.Key);
                if (p.quiet)
                {
                    continue;
                }
                Send(p, prefix + (lastKeys.Contains(p.Key) ? "Stay" : "Enter"), collision, true);
            }
            foreach (Pair p in last)
            {
                if (!nowKeys.Contains(p.Key) && present.Contains(p.a.collider) && present.Contains(p.b.collider))
                {
                    Send(p, prefix + "Exit", collision, false);
                }
            }
        }

        private static void Send(Pair p, string message, bool collision, bool touching)
        {
            object toA = p.b.collider;
            object toB = p.a.collider;
            if (collision)
            {
                toA = Describe(p.a.collider, p.b.collider, p.point, p.normal, p.velocityB - p.velocityA, touching);
                toB = Describe(p.b.collider, p.a.collider, p.point, -p.normal, p.velocityA - p.velocityB, touching);
            }
            SendTo(p.a.collider, message, toA);
            SendTo(p.b.collider, message, toB);
        }

        private static Collision Describe(Collider receiver, Collider other, Vector3 point, Vector3 normal, Vector3 relative, bool touching)
        {
            Collision c = new Collision();
            c.m_collider = other;
            c.m_relativeVelocity = relative;
            c.m_contacts = touching
                ? new[] { new ContactPoint { m_point = point, m_normal = normal } }
                : new ContactPoint[0];
            return c;
        }

        /// <summary>To the enabled scripts of the collider's object and of its body's object.</summary>
        private static void SendTo(Collider receiver, string message, object argument)
        {
            if (receiver.m_destroyed)
            {
                return;
            }
            GameObject own = receiver.gameObject;
            Rigidbody body = receiver.attachedRigidbody;
            SendToObject(own, message, argument);
            if (body != null && body.gameObject != own)
            {
                SendToObject(body.gameObject, message, argument);
            }
        }

        private static void SendToObject(GameObject go, string message, object argument)
        {
            if (go.m_destroyed || !go.active)
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                // Scripts that are disabled are skipped here. Unity still sends collision and
                // trigger messages to disabled MonoBehaviours.
                if (mb != null && !mb.m_destroyed && mb.m_awoken && mb.enabled && go.active)
                {
                    Engine.Message(mb, message, argument);
                }
            }
        }
    }
}
