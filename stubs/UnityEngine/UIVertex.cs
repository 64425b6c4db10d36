// Part of the Unity engine stand-in: one vertex of a UI mesh.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }
}
