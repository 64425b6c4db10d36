// Part of the Unity engine stand-in: the base of every drawn UI element.
namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        private static Material s_DefaultUI;

        protected Material m_Material;

        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material defaultMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                    s_DefaultUI = new Material(Shader.Find("UI/Default"));
                return s_DefaultUI;
            }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
        }

        // Rebuilding the mesh and layout is the renderer's work; nothing is rendered in the stand-in.
        public virtual void SetAllDirty() { }

        public virtual void SetNativeSize() { }

        // Unity's default mesh: one quad over the rect in the graphic's color.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            Color32 color32 = color;
            UIVertex[] quad = new UIVertex[4];
            quad[0].position = new Vector3(r.x, r.y, 0f);
            quad[0].uv0 = new Vector2(0f, 0f);
            quad[1].position = new Vector3(r.x, r.y + r.height, 0f);
            quad[1].uv0 = new Vector2(0f, 1f);
            quad[2].position = new Vector3(r.x + r.width, r.y + r.height, 0f);
            quad[2].uv0 = new Vector2(1f, 1f);
            quad[3].position = new Vector3(r.x + r.width, r.y, 0f);
            quad[3].uv0 = new Vector2(1f, 0f);
            for (int i = 0; i < 4; i++)
                quad[i].color = color32;
            vh.Clear();
            vh.AddUIVertexQuad(quad);
        }
    }
}
