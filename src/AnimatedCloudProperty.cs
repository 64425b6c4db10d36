/*
 * Pushes two colour fields and four named float fields onto the first material of a renderer, in
 * play mode and in the editor. RefreshFloatParameters, run from Awake, finds the renderer if none
 * is set, caches the shader property IDs and copies the colours' current values from the material
 * into their fields. Update writes a value only when its field differs from the value last seen.
 * The material is fetched from sharedMaterials on every access, so it follows changes to the
 * renderer's material list, and writes reach every renderer sharing that material.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class AnimatedCloudProperty : MonoBehaviour {

    public Renderer TargetRenderer;
    /// <summary>
    /// Read from TargetRenderer on each access rather than cached, so it fails whenever
    /// TargetRenderer is null.
    /// </summary>
    private Material m_material
    {
        get
        {
            return TargetRenderer.sharedMaterials[MaterialIndex];
        }
    }
    private string BrightParameterName = "_BrightColor";
    private string DarkParameterName = "_DarkColor";
    public Color Bright_Color;
    public Color Dark_Color;
    /// <summary>
    /// m_lastHorizon_Color tracks Bright_Color and m_lastSky_Color tracks Dark_Color.
    /// </summary>
    private Color m_lastHorizon_Color;
    private Color m_lastSky_Color;
    private Color m_lastSun_Color;
    private int m_colorId1;
    private int m_colorId2;
    private int m_colorId3;
    private int MaterialIndex;
    /// <summary>
    /// The bright check sets this and the dark check then overwrites it, so it ends up reflecting
    /// only whether _DarkColor exists. Update gates both colour writes on it.
    /// </summary>
    private bool m_animateColor;
    private bool m_hasMainTex;


    public string FloatParameterName1;
    public float FloatValue1;
    /// <summary>
    /// Starts at 0 and is not read from the material, so a nonzero FloatValue1 is written on the
    /// first Update.
    /// </summary>
    private float m_lastFloatValue1;
    private int m_floatId1;

    public string FloatParameterName2;
    public float FloatValue2;
    private float m_lastFloatValue2;
    private int m_floatId2;

    public string FloatParameterName3;
    public float FloatValue3;
    private float m_lastFloatValue3;
    private int m_floatId3;

    public string FloatParameterName4;
    public float FloatValue4;
    private float m_lastFloatValue4;
    private int m_floatId4;

    void Awake()
    {
        RefreshFloatParameters();
    }

    public void RefreshFloatParameters()
    {
        if (TargetRenderer == null)
            TargetRenderer = GetComponent<Renderer>();
        m_colorId1 = Shader.PropertyToID(BrightParameterName);
        if (m_material.HasProperty(m_colorId1))
        {
            // Copying the material's value into both fields means the first Update sees no change
            // and leaves the material as it was.
            m_lastHorizon_Color = Bright_Color = m_material.GetColor(m_colorId1);
            m_animateColor = true;
        }
        else
        {
            m_animateColor = false;
        }

        m_colorId2 = Shader.PropertyToID(DarkParameterName);
        if (m_material.HasProperty(m_colorId2))
        {
            m_lastSky_Color = Dark_Color = m_material.GetColor(m_colorId2);
            m_animateColor = true;
        }
        else
        {
            m_animateColor = false;
        }

        m_floatId1 = Shader.PropertyToID(FloatParameterName1);
        m_floatId2 = Shader.PropertyToID(FloatParameterName2);
        m_floatId3 = Shader.PropertyToID(FloatParameterName3);
        m_floatId4 = Shader.PropertyToID(FloatParameterName4);
    }

	void Update () {
        // The last value is updated before the gated write, so a skipped write is not retried
        // until the colour changes again.
        if (m_lastHorizon_Color != Bright_Color)
        {
            m_lastHorizon_Color = Bright_Color;
            if (m_animateColor)
            {
                m_material.SetColor(m_colorId1, Bright_Color);
            }
        }
        if (m_lastSky_Color != Dark_Color)
        {
            m_lastSky_Color = Dark_Color;
            if (m_animateColor)
            {
                m_material.SetColor(m_colorId2, Dark_Color);
            }
        }

        if (m_lastFloatValue1 != FloatValue1)
        {
            m_lastFloatValue1 = FloatValue1;
            if (m_material.HasProperty(m_floatId1))
            {
                m_material.SetFloat(m_floatId1, FloatValue1);
            }
        }
        if (m_lastFloatValue2 != FloatValue2)
        {
            m_lastFloatValue2 = FloatValue2;
            if (m_material.HasProperty(m_floatId2))
            {
                m_material.SetFloat(m_floatId2, FloatValue2);
            }
        }
        if (m_lastFloatValue3 != FloatValue3)
        {
            m_lastFloatValue3 = FloatValue3;
            if (m_material.HasProperty(m_floatId3))
            {
                m_material.SetFloat(m_floatId3, FloatValue3);
            }
        }
        if (m_lastFloatValue4 != FloatValue4)
        {
            m_lastFloatValue4 = FloatValue4;
            if (m_material.HasProperty(m_floatId4))
            {
                m_material.SetFloat(m_floatId4, FloatValue4);
            }
        }
	}
}
