/*
 * Draws a tinted overlay over its rect with a rectangular hole the size of the arrow
 * RectTransform, and lets pointer events through only inside the arrow. Each frame DoUpdate copies
 * the arrow's size and triggers a mesh rebuild when the stored values differ. OnPopulateMesh then
 * emits four quads around the hole.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI {
    public class TutorialHighlightMask : MaskableGraphic, ICanvasRaycastFilter {
        public RectTransform arrow;
        public Vector2 center = Vector2.zero;
        public Vector2 size = new Vector2(100, 100);

        void Start() {
            DoUpdate();
        }

        /// <summary>
        /// Returning false inside the arrow makes the raycast miss this graphic there, so clicks
        /// reach what lies beneath; everywhere else the overlay catches them.
        /// </summary>
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
            return !RectTransformUtility.RectangleContainsScreenPoint(arrow, sp, eventCamera);
        }

        [ExecuteInEditMode]
        private void Update() {
            DoUpdate();
        }

        public void DoUpdate() {
            // SetAllDirty marks vertices and material for rebuild, which is what makes
            // OnPopulateMesh run again with the new size.
            if (arrow != null && arrow && (center != arrow.anchoredPosition || size != arrow.sizeDelta)) {
                center = Vector2.zero;
                size = arrow.sizeDelta;
                SetAllDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh) {
            // These are the rect edges relative to the pivot as left, bottom, right, top; a 200 by
            // 100 rect with pivot 0.5, 0.5 gives (-100, -50, 100, 50).
            var pivot = new Vector4(-rectTransform.pivot.x * rectTransform.rect.width, -rectTransform.pivot.y * rectTransform.rect.height, (1 - rectTransform.pivot.x) * rectTransform.rect.width, (1 - rectTransform.pivot.y) * rectTransform.rect.height);
            // The hole edges use the same order, so a 100 by 100 size at the origin gives (-50,
            // -50, 50, 50).
            var m_center = new Vector4(center.x - size.x / 2, center.y - size.y / 2, center.x + size.x * 0.5f, center.y + size.y * 0.5f);

            vh.Clear();
            UIVertex[] vs = new UIVertex[4] {
                default(UIVertex), default(UIVertex), default(UIVertex), default(UIVertex)
            };

            //left
            vs[0].position = new Vector2(pivot.x, pivot.y);
            vs[0].color = color;
            vs[1].position = new Vector2(pivot.x, pivot.w);
            vs[1].color = color;
            // The left and right strips span the full height while the top and bottom strips span
            // only the hole's width, so the four quads tile the area without overlap.
            vs[2].position = new Vector2(m_center.x, pivot.w);
            vs[2].color = color;
            vs[3].position = new Vector2(m_center.x, pivot.y);
            vs[3].color = color;
            vh.AddUIVertexQuad(vs);

            //top
            vs[0].position = new Vector2(m_center.x, m_center.w);
            vs[0].color = color;
            vs[1].position = new Vector2(m_center.x, pivot.w);
            vs[1].color = color;
            vs[2].position = new Vector2(m_center.z, pivot.w);
            vs[2].color = color;
            vs[3].position = new Vector2(m_center.z, m_center.w);
            vs[3].color = color;
            vh.AddUIVertexQuad(vs);

            //right
            vs[0].position = new Vector2(m_center.z, pivot.y);
            vs[0].color = color;
            vs[1].position = new Vector2(m_center.z, pivot.w);
            vs[1].color = color;
            vs[2].position = new Vector2(pivot.z, pivot.w);
            vs[2].color = color;
            vs[3].position = new Vector2(pivot.z, pivot.y);
            vs[3].color = color;
            vh.AddUIVertexQuad(vs);

            //bottom
            vs[0].position = new Vector2(m_center.x, pivot.y);
            vs[0].color = color;
            vs[1].position = new Vector2(m_center.x, m_center.y);
            vs[1].color = color;
            vs[2].position = new Vector2(m_center.z, m_center.y);
            vs[2].color = color;
            vs[3].position = new Vector2(m_center.z, pivot.y);
            vs[3].color = color;
            vh.AddUIVertexQuad(vs);
        }
    }
}
