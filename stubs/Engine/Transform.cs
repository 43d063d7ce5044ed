// Stand-in for the Unity engine: the Transform, 2D (position, rotation about z, scale) with its
// parent and children. Plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
        internal float m_LocalRotZ;
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        protected internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        /// <summary>World position: the parent's world transform applied to the local position.</summary>
        public Vector3 position
        {
            get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 lossyScale
        {
            // Multiplies parent and local scales axis by axis and ignores rotation, whereas Unity
            // derives lossyScale from the world matrix, so the two differ when a rotated parent
            // has unequal x and y scales.
            get
            {
                if (m_Parent is null) return m_LocalScale;
                Vector3 p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        internal float WorldRotZ { get { return m_Parent is null ? m_LocalRotZ : m_LocalRotZ + m_Parent.WorldRotZ; } }

        static float Wrap(float degrees)
        {
            float d = degrees % 360f;
            return d < 0f ? d + 360f : d;
        }

        public Vector3 localEulerAngles
        {
            get { return new Vector3(0f, 0f, Wrap(m_LocalRotZ)); }
            // Only the z angle is kept; x and y are dropped, whereas Unity also rotates about the
            // x and y axes.
            set { m_LocalRotZ = value.z; }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            GameObject go = m_GameObject;
            bool was = go.activeInHierarchy;
            if (!SetParentInternal(p, worldPositionStays)) return;
            World.ActivityChanged(go, was);
        }

        internal bool SetParentInternal(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return false;
            for (Transform t = p; !(t is null); t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Console.Error.WriteLine("SetParent: a transform cannot be parented under itself or its children.");
                    return false;
                }
            }
            Vector3 worldPos = position, worldScale = lossyScale;
            float worldRot = WorldRotZ;

            if (m_Parent is null) World.RemoveRef(World.Roots, m_GameObject); else World.RemoveRef(m_Parent.m_Children, this);
            m_Parent = p;
            if (p is null) World.Roots.Add(m_GameObject); else p.m_Children.Add(this);

            if (worldPositionStays)
            {
                if (p is null)
                {
                    m_LocalPosition = worldPos;
                    m_LocalRotZ = worldRot;
                    m_LocalScale = worldScale;
                }
                else
                {
                    Vector3 ps = p.lossyScale;
                    m_LocalRotZ = worldRot - p.WorldRotZ;
                    m_LocalScale = new Vector3(Div(worldScale.x, ps.x, m_LocalScale.x), Div(worldScale.y, ps.y, m_LocalScale.y), Div(worldScale.z, ps.z, m_LocalScale.z));
                    m_LocalPosition = p.InverseTransformPoint(worldPos);
                }
            }
            return true;
        }

        static float Div(float a, float b, float fallback) { return b == 0f ? fallback : a / b; }

        /// <summary>Local point to world: scaled by lossyScale, rotated by the world z rotation,
        /// moved by the world position.</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, o = position;
            double a = WorldRotZ * Math.PI / 180.0;
            float c = (float)Math.Cos(a), sn = (float)Math.Sin(a);
            float x = p.x * s.x, y = p.y * s.y;
            return new Vector3(o.x + c * x - sn * y, o.y + sn * x + c * y, o.z + p.z * s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, o = position;
            double a = -WorldRotZ * Math.PI / 180.0;
            float c = (float)Math.Cos(a), sn = (float)Math.Sin(a);
            float dx = p.x - o.x, dy = p.y - o.y;
            float x = c * dx - sn * dy, y = sn * dx + c * dy;
            return new Vector3(Div(x, s.x, 0f), Div(y, s.y, 0f), Div(p.z - o.z, s.z, 0f));
        }

        /// <summary>Enumerates the children (a snapshot, so the loop may reparent them).</summary>
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
    }
}
