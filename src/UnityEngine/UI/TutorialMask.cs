/*
 * Draws a tinted overlay over its rect with an elliptical hole sized to the arrow RectTransform,
 * while pointer events pass through only inside the arrow's rectangle. The ellipse is sampled as a
 * number of points per quarter. OnPopulateMesh fans each ellipse edge to the rect corner of its
 * quarter, then closes the gaps between corners with four more triangles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace UnityEngine.UI
{
    public class TutorialMask : MaskableGraphic, ICanvasRaycastFilter {
        public RectTransform arrow;
        public Vector2 center = Vector2.zero;
        public Vector2 size = new Vector2(100, 100);
        public int segments = 5;

        void Start() {
            DoUpdate();
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
            return !RectTransformUtility.RectangleContainsScreenPoint(arrow, sp, eventCamera);
        }

        [ExecuteInEditMode]
        private void Update() {
            DoUpdate();
        }

        public void DoUpdate() {
            if ((arrow != null && (center != arrow.anchoredPosition || size != arrow.sizeDelta))) {
                center = Vector2.zero;
                size = arrow.sizeDelta;
                SetAllDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh) {
            var pivot = new Vector4(-rectTransform.pivot.x * rectTransform.rect.width, -rectTransform.pivot.y * rectTransform.rect.height, (1 - rectTransform.pivot.x) * rectTransform.rect.width, (1 - rectTransform.pivot.y) * rectTransform.rect.height);

            vh.Clear();
            // With the default 5 segments there are 20 points 18 degrees apart, starting at angle
            // 0 on the right and going counterclockwise.
            int segMax = segments * 4;
            Vector2[] vtsEllipse = new Vector2[segMax];
            float incStep = 360f / segMax * Mathf.Deg2Rad;
            float thisAngle = 0;
            float incFromX = size.x / 2;
            float incFromY = size.y / 2;
            Vector2 p = center;
            for (int i = 0; i < segMax; ++i) {
                // Each point is also offset by half a unit in x and y from the stored center.
                vtsEllipse[i] = p + new Vector2(0.5f + Mathf.Cos(thisAngle) * incFromX, 0.5f + Mathf.Sin(thisAngle) * incFromY);
                thisAngle += incStep;
            }

            UIVertex[] vsRect = new UIVertex[4] {
                default(UIVertex), default(UIVertex), default(UIVertex), default(UIVertex)
            };

            // The corners go top-right, top-left, bottom-left, bottom-right, matching the quarters
            // the ellipse passes through from 0 to 360 degrees.
            vsRect [0].position = new Vector2 (pivot.z, pivot.w);
            vsRect[0].color = color;
            vsRect[1].position = new Vector2(pivot.x, pivot.w);
            vsRect[1].color = color;
            vsRect[2].position = new Vector2(pivot.x, pivot.y);
            vsRect[2].color = color;
            vsRect[3].position = new Vector2(pivot.z, pivot.y);
            vsRect[3].color = color;

            UIVertex vertex1 = new UIVertex();
            vertex1.position = vtsEllipse[0];
            vertex1.color = color;

            UIVertex vertex2;
            List<UIVertex> uiVertexStream = new List<UIVertex>();
            for (int i = 1; i < vtsEllipse.Length; ++i) {
                vertex2 = new UIVertex();
                vertex2.position = vtsEllipse[i];
                vertex2.color = color;

                uiVertexStream.Add(vertex1);
                uiVertexStream.Add(vertex2);
                // Edge i-1 to i belongs to quarter (i-1)/segments; with 5 segments, points 6 and 7
                // at 108 and 126 degrees fan to the top-left corner.
                uiVertexStream.Add(vsRect[(i - 1) / segments]);

                vertex1 = vertex2;
            }

            // The closing edge from the last point back to the first lies in the final quarter, so
            // it uses the bottom-right corner.
            vertex2 = new UIVertex();
            vertex2.position = vtsEllipse[0];
            vertex2.color = color;
            uiVertexStream.Add(vertex1);
            uiVertexStream.Add(vertex2);
            uiVertexStream.Add(vsRect[3]);

            for (int i = 0; i < 4; ++i) {
                vertex1 = new UIVertex();
                // The points at 0, 90, 180 and 270 degrees each join the two corners on either
                // side, filling the triangle between neighbouring fans; i = 0 pairs bottom-right
                // with top-right.
                vertex1.position = vtsEllipse[i * segments];
                vertex1.color = color;
                uiVertexStream.Add(vertex1);
                uiVertexStream.Add(vsRect[i - 1 < 0 ? 3 : i - 1]);
                uiVertexStream.Add(vsRect[i]);
            }

            vh.AddUIVertexTriangleStream(uiVertexStream);
        }
    }
}
