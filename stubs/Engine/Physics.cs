// Stand-in for the Unity engine: 2D physics, plain. Bodies fall and move, circles and boxes
// overlap, get pushed apart and bounce; no friction, no spin. No rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RigidbodyType2D also has Kinematic = 1; this stub has only Dynamic and Static.
    /// </summary>
    public enum RigidbodyType2D { Dynamic = 0, Static = 2 }

    public sealed class Rigidbody2D : Component
    {
        RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        bool m_Simulated = true;
        Vector2 m_Velocity = new Vector2(0f, 0f);
        float m_GravityScale = 1f;

        /// <summary>Static stops the body.</summary>
        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set { m_BodyType = value; if (value == RigidbodyType2D.Static) m_Velocity = new Vector2(0f, 0f); }
        }
        /// <summary>A body that is not simulated neither moves nor touches anything.</summary>
        public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
    }

    public abstract class Collider2D : Behaviour
    {
        bool m_IsTrigger;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        /// <summary>The Rigidbody2D on this object, else on the nearest ancestor; null: static.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.m_Parent)
                {
                    Rigidbody2D rb = t.m_GameObject.GetComponent<Rigidbody2D>();
                    if (!(rb is null)) return rb;
                }
                return null;
            }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;
        /// <summary>Local radius; the world radius is scaled by the larger |lossyScale| of x and y.</summary>
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = new Vector2(1f, 1f);
        /// <summary>Local size; scaled by lossyScale and turned by the world z rotation.</summary>
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }

    /// <summary>A contact seen from one side: gameObject is the OTHER side.</summary>
    public class Collision2D
    {
        /// <summary>
        /// Only gameObject is set here, whereas Unity's Collision2D also carries the collider,
        /// rigidbody, contact points and relativeVelocity.
        /// </summary>
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        /// <summary>Separation below which a contact that exists is still touching.</summary>
        const float Skin = 0.01f;

        sealed class Contact
        {
            public Collider2D a, b;
            public bool trigger, seen;
        }

        static readonly Dictionary<(int, int), Contact> s_Contacts = new Dictionary<(int, int), Contact>();

        internal static void Reset()
        {
            gravity = new Vector2(0f, -9.81f);
            s_Contacts.Clear();
        }

        struct Shape
        {
            public Collider2D col;
            public Rigidbody2D body; // null: static
            public bool dynamic, circle;
            public float cx, cy, r, hx, hy, cos, sin, bound;
        }

        static bool Alive(Collider2D c)
        {
            if (c.m_Destroyed || !c.m_Enabled || c.m_GameObject is null || !c.m_GameObject.activeInHierarchy) return false;
            Rigidbody2D rb = c.attachedRigidbody;
            return rb is null || (!rb.m_Destroyed && rb.simulated);
        }

        static void Measure(ref Shape s)
        {
            Transform t = s.col.transform;
            // The shape is centred on the transform's own origin; the offset property of Unity's
            // Collider2D does not exist here and is not taken into account.
            Vector3 center = t.TransformPoint(new Vector3(0f, 0f, 0f));
            Vector3 ls = t.lossyScale;
            s.cx = center.x;
            s.cy = center.y;
            if (s.col is CircleCollider2D cc)
            {
                s.circle = true;
                s.r = cc.radius * Math.Max(Math.Abs(ls.x), Math.Abs(ls.y));
                s.bound = s.r;
            }
            else
            {
                var bc = (BoxCollider2D)s.col;
                s.circle = false;
                s.hx = bc.size.x * 0.5f * Math.Abs(ls.x);
                s.hy = bc.size.y * 0.5f * Math.Abs(ls.y);
                double a = t.WorldRotZ * Math.PI / 180.0;
                s.cos = (float)Math.Cos(a);
                s.sin = (float)Math.Sin(a);
                s.bound = (float)Math.Sqrt(s.hx * s.hx + s.hy * s.hy);
            }
        }

        /// <summary>Signed penetration depth (negative: apart) and the normal from a to b.</summary>
        static float Test(ref Shape a, ref Shape b, out float nx, out float ny)
        {
            if (a.circle && b.circle)
            {
                float dx = b.cx - a.cx, dy = b.cy - a.cy;
                float d = (float)Math.Sqrt(dx * dx + dy * dy);
                if (d > 1e-6f) { nx = dx / d; ny = dy / d; } else { nx = 0f; ny = 1f; }
                return a.r + b.r - d;
            }
            if (a.circle) return CircleBox(ref a, ref b, out nx, out ny);
            if (b.circle)
            {
                float depth = CircleBox(ref b, ref a, out nx, out ny);
                nx = -nx; ny = -ny;
                return depth;
            }
            return BoxBox(ref a, ref b, out nx, out ny);
        }

        static float CircleBox(ref Shape c, ref Shape b, out float nx, out float ny)
        {
            // circle centre in the box's frame
            float dx = c.cx - b.cx, dy = c.cy - b.cy;
            float lx = b.cos * dx + b.sin * dy, ly = -b.sin * dx + b.cos * dy;
            float qx = Math.Clamp(lx, -b.hx, b.hx), qy = Math.Clamp(ly, -b.hy, b.hy);
            float ox, oy, depth; // outward normal of the box towards the circle, box frame
            if (lx != qx || ly != qy)
            {
                float ex = lx - qx, ey = ly - qy;
                float d = (float)Math.Sqrt(ex * ex + ey * ey);
                ox = ex / d; oy = ey / d;
                depth = c.r - d;
            }
            else
            {
                float px = b.hx - Math.Abs(lx), py = b.hy - Math.Abs(ly);
                if (px < py) { ox = lx < 0f ? -1f : 1f; oy = 0f; depth = c.r + px; }
                else { ox = 0f; oy = ly < 0f ? -1f : 1f; depth = c.r + py; }
            }
            // normal from the circle to the box, world frame
            nx = -(b.cos * ox - b.sin * oy);
            ny = -(b.sin * ox + b.cos * oy);
            return depth;
        }

        static float BoxBox(ref Shape a, ref Shape b, out float nx, out float ny)
        {
            float dx = b.cx - a.cx, dy = b.cy - a.cy;
            float best = float.MaxValue;
            nx = 0f; ny = 1f;
            float[] axes = { a.cos, a.sin, -a.sin, a.cos, b.cos, b.sin, -b.sin, b.cos };
            for (int i = 0; i < 8; i += 2)
            {
                float ax = axes[i], ay = axes[i + 1];
                float ra = a.hx * Math.Abs(a.cos * ax + a.sin * ay) + a.hy * Math.Abs(-a.sin * ax + a.cos * ay);
                float rb = b.hx * Math.Abs(b.cos * ax + b.sin * ay) + b.hy * Math.Abs(-b.sin * ax + b.cos * ay);
                float dist = dx * ax + dy * ay;
                float overlap = ra + rb - Math.Abs(dist);
                if (overlap < best)
                {
                    best = overlap;
                    float sign = dist < 0f ? -1f : 1f;
                    nx = ax * sign; ny = ay * sign;
                }
            }
            return best;
        }

        static void Move(Rigidbody2D body, float x, float y)
        {
            Transform t = body.transform;
            Vector3 p = t.position;
            t.position = new Vector3(p.x + x, p.y + y, p.z);
        }

        /// <summary>
        /// The bounce is always fully elastic, whereas in Unity a collider with no
        /// PhysicsMaterial2D has bounciness 0, so the body just stops moving along the normal.
        /// </summary>
        static void Reflect(Rigidbody2D body, float nx, float ny)
        {
            Vector2 v = body.velocity;
            float dot = v.x * nx + v.y * ny;
            if (dot > 0f) body.velocity = new Vector2(v.x - 2f * dot * nx, v.y - 2f * dot * ny);
        }

        static Collision2D Describe(Collider2D other)
        {
            return new Collision2D
            {
                gameObject = other.gameObject,
            };
        }

        /// <summary>One fixed step: move, find and resolve contacts, then send the messages.</summary>
        internal static void Step(float dt)
        {
            var colliders = new List<Collider2D>();
            var bodies = new List<Rigidbody2D>();
            foreach (GameObject root in World.Roots) Gather(root, colliders, bodies);

            Vector2 g = gravity;
            foreach (Rigidbody2D rb in bodies)
            {
                if (!rb.simulated || rb.bodyType == RigidbodyType2D.Static) continue;
                Vector2 v = rb.velocity;
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    v = new Vector2(v.x + g.x * rb.gravityScale * dt, v.y + g.y * rb.gravityScale * dt);
                    rb.velocity = v;
                }
                Move(rb, v.x * dt, v.y * dt);
            }

            var shapes = new List<Shape>();
            foreach (Collider2D c in colliders)
            {
                if (!Alive(c) || !(c is CircleCollider2D || c is BoxCollider2D)) continue;
                var s = new Shape { col = c, body = c.attachedRigidbody };
                s.dynamic = !(s.body is null) && s.body.bodyType == RigidbodyType2D.Dynamic;
                Measure(ref s);
                shapes.Add(s);
            }

            // contacts of destroyed, deactivated or disabled colliders go without a message
            var dropped = new List<(int, int)>();
            // Unity instead sends the exit callbacks when a collider is disabled or destroyed, as
            // long as Physics2D.callbacksOnDisable is on, which it is by default.
            foreach (var kv in s_Contacts)
            {
                kv.Value.seen = false;
                if (!Alive(kv.Value.a) || !Alive(kv.Value.b)) dropped.Add(kv.Key);
            }
            foreach (var k in dropped) s_Contacts.Remove(k);

            var messages = new List<(GameObject target, string method, object arg)>();
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    if (!a.dynamic && !b.dynamic) continue;
                    if (!(a.body is null) && ReferenceEquals(a.body, b.body)) continue;
                    float ddx = a.cx - b.cx, ddy = a.cy - b.cy, reach = a.bound + b.bound + Skin;
                    var key = a.col.m_InstanceId < b.col.m_InstanceId ? (a.col.m_InstanceId, b.col.m_InstanceId) : (b.col.m_InstanceId, a.col.m_InstanceId);
                    Contact contact;
                    s_Contacts.TryGetValue(key, out contact);
                    if (ddx * ddx + ddy * ddy > reach * reach) continue;

                    float nx, ny;
                    float depth = Test(ref a, ref b, out nx, out ny);
                    if (contact != null)
                    {
                        if (depth <= -Skin) continue;
                        // A contact that lasts gets no further message in this stub; Unity sends
                        // OnCollisionStay2D or OnTriggerStay2D on each step it lasts.
                        contact.seen = true;
                    }
                    else
                    {
                        if (depth <= 0f) continue;
                        bool trigger = a.col.isTrigger || b.col.isTrigger;
                        contact = new Contact { a = a.col, b = b.col, trigger = trigger, seen = true };
                        s_Contacts[key] = contact;
                        if (trigger)
                        {
                            messages.Add((a.col.gameObject, "OnTriggerEnter2D", b.col));
                            messages.Add((b.col.gameObject, "OnTriggerEnter2D", a.col));
                        }
                        else
                        {
                            messages.Add((a.col.gameObject, "OnCollisionEnter2D", Describe(b.col)));
                            messages.Add((b.col.gameObject, "OnCollisionEnter2D", Describe(a.col)));
                        }
                    }
                    if (contact.trigger || depth <= 0f) continue;

                    // push the dynamic side(s) out along the normal and bounce
                    if (a.dynamic && b.dynamic)
                    {
                        Move(a.body, -nx * depth * 0.5f, -ny * depth * 0.5f);
                        Move(b.body, nx * depth * 0.5f, ny * depth * 0.5f);
                    }
                    else if (a.dynamic) Move(a.body, -nx * depth, -ny * depth);
                    else Move(b.body, nx * depth, ny * depth);
                    if (a.dynamic) Reflect(a.body, nx, ny);
                    if (b.dynamic) Reflect(b.body, -nx, -ny);
                    for (int k = 0; k < shapes.Count; k++)
                    {
                        Shape s = shapes[k];
                        if (!(s.body is null) && (ReferenceEquals(s.body, a.body) || ReferenceEquals(s.body, b.body)))
                        {
                            Measure(ref s);
                            shapes[k] = s;
                        }
                    }
                }
            }

            var ended = new List<(int, int)>();
            foreach (var kv in s_Contacts) if (!kv.Value.seen) ended.Add(kv.Key);
            foreach (var k in ended)
            {
                Contact c = s_Contacts[k];
                s_Contacts.Remove(k);
                if (c.trigger)
                {
                    messages.Add((c.a.gameObject, "OnTriggerExit2D", c.b));
                    messages.Add((c.b.gameObject, "OnTriggerExit2D", c.a));
                }
                else
                {
                    messages.Add((c.a.gameObject, "OnCollisionExit2D", Describe(c.b)));
                    messages.Add((c.b.gameObject, "OnCollisionExit2D", Describe(c.a)));
                }
            }

            foreach (var m in messages)
            {
                if (m.target.m_Destroyed || !m.target.activeInHierarchy) continue;
                foreach (Component comp in m.target.m_Components.ToArray())
                    if (comp is MonoBehaviour mb && World.Runnable(mb)) Messages.Call(mb, m.method, m.arg);
            }
        }

        static void Gather(GameObject go, List<Collider2D> colliders, List<Rigidbody2D> bodies)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf) return;
            foreach (Component c in go.m_Components)
            {
                if (c.m_Destroyed) continue;
                if (c is Collider2D col) colliders.Add(col);
                else if (c is Rigidbody2D rb) bodies.Add(rb);
            }
            foreach (Transform child in go.transform.m_Children) Gather(child.m_GameObject, colliders, bodies);
        }
    }
}
