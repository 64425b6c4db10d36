// Part of the Unity engine stand-in: a layout group that lines its children up in a row or a column.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected float m_Spacing = 0f;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }
}
