// Part of the Unity engine stand-in: screen point tests against RectTransforms.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // Canvases are taken as screen space overlay whatever the camera: world units are screen
        // pixels, and the rect's rotation and scale are not applied.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 position = rect.position;
            localPoint = new Vector2(screenPoint.x - position.x, screenPoint.y - position.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local))
                return false;
            Rect r = rect.rect;
            return local.x >= r.x && local.x < r.x + r.width && local.y >= r.y && local.y < r.y + r.height;
        }
    }
}
