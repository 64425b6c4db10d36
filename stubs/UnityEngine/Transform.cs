// Part of the Unity engine stand-in: Transform (hierarchy, local and world placement) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return m_Children.Count; } }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, whereas Unity
        /// throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return m_Children[index]; }

        /// <summary>
        /// Enumeration runs over a copy of the children, so reparenting inside a foreach visits
        /// every child, unlike Unity, whose enumerator reads the live children by index and skips
        /// the ones that move out during the loop.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            for (Transform t = p; (object)t != null; t = t.m_Parent)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot set the parent of " + name + ": it would create a cycle."); return; }
            bool before = m_GameObject.IsActiveLive;
            AttachTo(p, worldPositionStays);
            EngineHost.HierarchyChanged(m_GameObject, before);
        }

        internal void AttachTo(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = LossyScale();
            Quaternion wr = rotation;
            if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
            else EngineHost.RemoveRoot(m_GameObject);
            m_Parent = p;
            if ((object)p != null) p.m_Children.Add(this);
            else EngineHost.AddRoot(m_GameObject);
            if (!worldPositionStays) return;
            rotation = wr;
            Vector3 ps = (object)p == null ? Vector3.one : p.LossyScale();
            m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            position = wp;
        }

        public void DetachChildren()
        {
            foreach (Transform child in m_Children.ToArray()) child.SetParent(null, true);
        }

        public void SetAsLastSibling()
        {
            if ((object)m_Parent != null) { m_Parent.m_Children.Remove(this); m_Parent.m_Children.Add(this); }
            else EngineHost.MoveRootLast(m_GameObject);
        }

        // "a/b/c" from this transform's children; inactive children count; ".." is the parent.
        public Transform Find(string n)
        {
            return FindPath(this, n.Split('/'), 0);
        }

        private static Transform FindPath(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            if (parts[i].Length == 0) return FindPath(t, parts, i + 1);
            if (parts[i] == "..") return (object)t.m_Parent == null ? null : FindPath(t.m_Parent, parts, i + 1);
            foreach (Transform child in t.m_Children)
            {
                if (child.m_Destroyed || child.m_GameObject.m_Name != parts[i]) continue;
                Transform found = FindPath(child, parts, i + 1);
                if ((object)found != null) return found;
            }
            return null;
        }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        internal virtual Vector3 GetLocalPosition() { return m_LocalPosition; }

        internal virtual void SetLocalPosition(Vector3 v) { m_LocalPosition = v; }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return (object)m_Parent == null ? localPosition : m_Parent.LocalToWorld(localPosition); }
            set { localPosition = (object)m_Parent == null ? value : m_Parent.WorldToLocal(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        // A point in this transform's space, in world space.
        private Vector3 LocalToWorld(Vector3 v)
        {
            Vector3 p = localPosition + m_LocalRotation * new Vector3(m_LocalScale.x * v.x, m_LocalScale.y * v.y, m_LocalScale.z * v.z);
            return (object)m_Parent == null ? p : m_Parent.LocalToWorld(p);
        }

        private Vector3 WorldToLocal(Vector3 w)
        {
            Vector3 p = ((object)m_Parent == null ? w : m_Parent.WorldToLocal(w)) - localPosition;
            p = Quaternion.Inverse(m_LocalRotation) * p;
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        /// <summary>
        /// World scale here is the plain product of the local scales up the chain, ignoring
        /// rotation, while Unity's lossyScale comes from the full world matrix, so a rotated parent
        /// with uneven scale gives a different result; AttachTo uses this value to keep world scale
        /// when worldPositionStays is set.
        /// </summary>
        private Vector3 LossyScale()
        {
            Vector3 s = m_LocalScale;
            for (Transform t = m_Parent; (object)t != null; t = t.m_Parent)
                s = new Vector3(s.x * t.m_LocalScale.x, s.y * t.m_LocalScale.y, s.z * t.m_LocalScale.z);
            return s;
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        internal virtual void CopyValuesFrom(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition;
            m_LocalRotation = src.m_LocalRotation;
            m_LocalScale = src.m_LocalScale;
        }
    }

    // Every GameObject's transform is one (its default centered anchors keep 3D positions as a plain Transform's).
    // Unity's model: anchoredPosition is kept, localPosition follows from it and the parent's rect.
    public sealed class RectTransform : Transform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_AnchoredPosition;

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }

        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }

        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

        public Vector2 offsetMin
        {
            get { return new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += new Vector2(offset.x * (1f - m_Pivot.x), offset.y * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += new Vector2(offset.x * m_Pivot.x, offset.y * m_Pivot.y);
            }
        }

        // Size: sizeDelta plus the parent's size times the anchors' spread; origin at the pivot.
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta;
                if (m_Parent is RectTransform p && (m_AnchorMax.x != m_AnchorMin.x || m_AnchorMax.y != m_AnchorMin.y))
                {
                    Rect pr = p.rect;
                    size += new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x), pr.height * (m_AnchorMax.y - m_AnchorMin.y));
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        // The anchor reference point in the parent's space, which anchoredPosition is measured from.
        private Vector2 AnchorReference()
        {
            if (!(m_Parent is RectTransform p)) return Vector2.zero;
            Rect pr = p.rect;
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 r = AnchorReference();
            return new Vector3(m_AnchoredPosition.x + r.x, m_AnchoredPosition.y + r.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 v)
        {
            Vector2 r = AnchorReference();
            m_AnchoredPosition = new Vector2(v.x - r.x, v.y - r.y);
            m_LocalPosition = v;
        }

        internal override void CopyValuesFrom(Transform src)
        {
            base.CopyValuesFrom(src);
            if (!(src is RectTransform r)) return;
            m_AnchorMin = r.m_AnchorMin;
            m_AnchorMax = r.m_AnchorMax;
            m_Pivot = r.m_Pivot;
            m_SizeDelta = r.m_SizeDelta;
            m_AnchoredPosition = r.m_AnchoredPosition;
        }
    }
}
