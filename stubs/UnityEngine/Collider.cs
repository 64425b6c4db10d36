// Part of the Unity engine stand-in: a collider is a box in its object's space (no meshes here); no physics runs.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // The world-space box around the collider: its local box scaled, rotated and moved by the transform.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 scale = t.localScale;
                for (Transform p = t.parent; p != null; p = p.parent)
                {
                    Vector3 s = p.localScale;
                    scale = new Vector3(scale.x * s.x, scale.y * s.y, scale.z * s.z);
                }
                Vector3 size = new Vector3(m_Size.x * scale.x, m_Size.y * scale.y, m_Size.z * scale.z);
                Vector3 offset = new Vector3(m_Center.x * scale.x, m_Center.y * scale.y, m_Center.z * scale.z);
                Quaternion r = t.rotation;
                Vector3 ax = Camera.Rotate(r, new Vector3(size.x, 0f, 0f));
                Vector3 ay = Camera.Rotate(r, new Vector3(0f, size.y, 0f));
                Vector3 az = Camera.Rotate(r, new Vector3(0f, 0f, size.z));
                Vector3 world = new Vector3(
                    Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(t.position + Camera.Rotate(r, offset), world);
            }
        }
    }
}
