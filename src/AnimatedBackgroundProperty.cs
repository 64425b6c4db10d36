/*
 * Mirrors three colour fields and four named float fields onto one material of a renderer, both in
 * play mode and, through ExecuteInEditMode, in the editor. RefreshFloatParameters, called from
 * Awake, finds the material, caches the shader property IDs and copies each colour's current value
 * from the material into its field. Update then compares each field with the value it last saw and
 * writes only the ones that changed. Because sharedMaterials is used, writes go to the shared
 * material, so every renderer using that material sees them.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class AnimatedBackgroundProperty : MonoBehaviour
{
    public Renderer TargetRenderer;
    /// <summary>
    /// Cached by RefreshFloatParameters; Update uses it without a null check, so a refresh must
    /// come first.
    /// </summary>
    private Material m_material;
    private string HorizonParameterName = "_HorColor";
    private string SkyParameterName = "_SkyColor";
    private string SunParameterName = "_SunColor";
    public Color Horizon_Color;
    public Color Sky_Color;
    public Color Sun_Color;     
    /// <summary>
    /// Last values pushed or read. A colour is written only when its public field differs from
    /// this, so an unchanged value costs nothing per frame.
    /// </summary>
    private Color m_lastHorizon_Color;
    private Color m_lastSky_Color;
    private Color m_lastSun_Color;      
    private int m_colorId1;
    private int m_colorId2;
    private int m_colorId3;
    /// <summary>
    /// Nothing here assigns this, so it stays 0 and the first material slot is used.
    /// </summary>
    private int MaterialIndex;
    /// <summary>
    /// Each of the three HasProperty checks overwrites this in turn, so after a refresh it reflects
    /// only whether the sun colour property exists.
    /// </summary>
    private bool m_animateColor;
    private bool m_hasMainTex;


    public string FloatParameterName1;
    public float FloatValue1;
    /// <summary>
    /// Starts at 0 and is not read from the material. A FloatValue1 of 0.5 therefore differs on the
    /// first Update and is written then, while a value of 0 is not written until it changes.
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

    /// <summary>
    /// Public so it can be run again after TargetRenderer or the float parameter names change. IDs
    /// are looked up once here rather than every frame.
    /// </summary>
    public void RefreshFloatParameters()
    {
        if (TargetRenderer == null)
            TargetRenderer = GetComponent<Renderer>();
        m_material = TargetRenderer.sharedMaterials[MaterialIndex];
        m_colorId1 = Shader.PropertyToID(HorizonParameterName);
        if (m_material.HasProperty(m_colorId1))
        {
            // Copying the material's value into both fields keeps the first Update from treating
            // the colour as changed and overwriting the material.
            m_lastHorizon_Color = Horizon_Color = m_material.GetColor(m_colorId1);
            m_animateColor = true;
        }
        else
        {
            m_animateColor = false;
        }

        m_colorId2 = Shader.PropertyToID(SkyParameterName);
        if (m_material.HasProperty(m_colorId2))
        {
            m_lastSky_Color = Sky_Color = m_material.GetColor(m_colorId2);
            m_animateColor = true;
        }
        else
        {
            m_animateColor = false;
        }

        m_colorId3 = Shader.PropertyToID(SunParameterName);
        if (m_material.HasProperty(m_colorId3))
        {
            m_lastSun_Color = Sun_Color = m_material.GetColor(m_colorId3);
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

    void Update()
    {
        if (m_lastHorizon_Color != Horizon_Color)
        {
            m_lastHorizon_Color = Horizon_Color;
            if (m_material.HasProperty(m_colorId1))
            {
                m_material.SetColor(m_colorId1, Horizon_Color);
            }
        }
        if (m_lastSky_Color != Sky_Color)
        {
            m_lastSky_Color = Sky_Color;
            if (m_material.HasProperty(m_colorId2))
            {
                m_material.SetColor(m_colorId2, Sky_Color);
            }
        }
        if (m_lastSun_Color != Sun_Color)
        {
            m_lastSun_Color = Sun_Color;
            // Unlike the other two colours, this write is gated by m_animateColor rather than by a
            // fresh HasProperty call.
            if (m_animateColor)
            {
                m_material.SetColor(m_colorId3, Sun_Color);
            }
        }

        // The last-seen value advances even when the material lacks the property, so the write is
        // not tried again until the value changes.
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
