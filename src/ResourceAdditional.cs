using System;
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

    /// <summary>The additional texture named p_name, or null when there is none.</summary>
    public Texture GetTuxture(string p_name)
    {
        throw new NotImplementedException();
    }
}
