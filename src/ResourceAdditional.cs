using System.IO;
using UnityEngine;

/// <summary>
/// Store of the additional (downloaded) resources, looked up before the bundled ones.
/// </summary>
public class ResourceAdditional
{
    private static ResourceAdditional m_instance;

    public static ResourceAdditional Instance
    {
        get
        {
            if (m_instance == null)
                m_instance = new ResourceAdditional();
            return m_instance;
        }
    }

    /// <summary>
    /// The additional texture named p_name, or null when there is none: a downloaded image
    /// "&lt;p_name&gt;.png" under the download folder (HFileUtil.DataCachingPath).
    /// </summary>
    public Texture GetTuxture(string p_name)
    {
        string path = Path.Combine(HFileUtil.DataCachingPath, p_name + ".png");
        if (!File.Exists(path))
        {
            return null;
        }
        Texture2D texture = new Texture2D(0, 0);
        return texture.LoadImage(File.ReadAllBytes(path)) ? texture : null;
    }
}
