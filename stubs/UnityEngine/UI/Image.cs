// Part of the Unity engine stand-in: a UI element showing a sprite.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        // Sprites are taken at 100 pixels per unit on a canvas of 100 reference pixels per unit: one pixel is one unit.
        public virtual float preferredWidth
        {
            get { return sprite == null ? 0f : sprite.rect.width; }
        }

        public override void SetNativeSize()
        {
            if (sprite == null)
                return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            SetAllDirty();
        }
    }
}
