// Part of the Unity engine stand-in: renderers draw nothing; they hold their materials and settings.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_SortingOrder;

        // The copy this renderer made of its first material: the `material` getter copies once, as Unity does.
        [System.NonSerialized] private Material m_instance;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public Material[] sharedMaterials
        {
            get { return (Material[])(m_Materials ?? new Material[0]).Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared == null || shared == m_instance) return shared;
                m_instance = new Material(shared) { name = shared.name + " (Instance)" };
                m_Materials[0] = m_instance;
                return m_instance;
            }
            set { sharedMaterial = value; m_instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        internal readonly List<Vector3> positions = new List<Vector3>();
        internal float startWidth = 1f, endWidth = 1f;

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count)
        {
            if (count < 0) count = 0;
            if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
            while (positions.Count < count) positions.Add(Vector3.zero);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Count)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
    }
}
