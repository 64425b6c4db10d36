// Part of the Unity engine stand-in: a camera renders nothing; it holds its settings and projects points for real.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        private float PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private float PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // Half the view's extent at distance 1 (perspective) or at any distance (orthographic), per axis.
        private void HalfExtents(float depth, out float hx, out float hy)
        {
            hy = orthographic ? orthographicSize : depth * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float h = PixelHeight;
            hx = hy * (h > 0f ? PixelWidth / h : 1f);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Rotate(Conjugate(transform.rotation), position - transform.position);
            HalfExtents(p.z, out float hx, out float hy);
            return new Vector3((p.x / hx + 1f) * 0.5f, (p.y / hy + 1f) * 0.5f, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float w = PixelWidth, h = PixelHeight;
            HalfExtents(position.z, out float hx, out float hy);
            Vector3 local = new Vector3((position.x / w * 2f - 1f) * hx, (position.y / h * 2f - 1f) * hy, position.z);
            return transform.position + Rotate(transform.rotation, local);
        }

        private static Quaternion Conjugate(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        // q * v for a unit quaternion, written out so it does not depend on the operator's shape.
        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }
    }
}
