// Part of the Unity engine stand-in: a material is its shader and a store of the properties set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int s_color = Shader.PropertyToID("_Color");
        private static readonly int s_mainTex = Shader.PropertyToID("_MainTex");

        private readonly Dictionary<int, object> m_props = new Dictionary<int, object>();

        public Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<int, object> p in source.m_props) m_props[p.Key] = p.Value;
        }

        public Shader shader { get; set; }

        public Texture mainTexture { get { return GetTexture(s_mainTex); } set { SetTexture(s_mainTex, value); } }

        // Without shader sources, a property exists once it was set; "_Color" and "_MainTex" always do.
        public bool HasProperty(int nameID) => nameID == s_color || nameID == s_mainTex || m_props.ContainsKey(nameID);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => m_props[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_props.TryGetValue(nameID, out object v) && v is Color c ? c : (nameID == s_color ? Color.white : default(Color));

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_props[nameID] = value;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => m_props[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => m_props.TryGetValue(nameID, out object v) ? v as Texture : null;
    }
}
