/*
 * Drives the scene backdrop by writing textures into the background, sky, cloud and snow materials
 * and by swapping the clip on this object's Animation component when an endless lap changes. The
 * getters read the same shader slots back, and the default getters hand out inspector-assigned
 * fallback assets to callers. As the weather handler it counts overlapping rain and snow starts,
 * shifting WeatherCurveFactor and WeatherInputFilter by configured amounts on each start and
 * subtracting them on each matched stop. Light fading during a lap is handed to a controller
 * component that is added on first use.
 */
using UnityEngine;

/// <summary>
/// Behaviour that handles the managment of background environment
/// gfx and weather FX.
/// </summary>
public class EnvironmentManager : MonoBehaviour, IWeatherEventHandler
{

	/// <summary>
	/// Its shared material carries the _DayTex, _NightTex and _AlphaTex slots that SetBackground
	/// writes and the day, night and alpha getters read.
	/// </summary>
	[SerializeField]
	private MeshRenderer m_backgroundMesh;
	[SerializeField]
	private MeshRenderer m_SkyMesh;
	[SerializeField]
	private MeshRenderer m_CloudMesh;

	/// <summary>
	/// SetSnow gives every renderer in this array the same texture.
	/// </summary>
	[SerializeField]
	private MeshRenderer[] m_snowMeshs;

	[SerializeField]
	private GameObject m_defaultSign;

	[SerializeField]
	private GameObject m_defaultFinishLine;

	[SerializeField]
	private Texture m_defaultDayTexture;
	[SerializeField]
	private Texture m_defaultNightTexture;
	[SerializeField]
	private Texture m_defaultAlphaTexture;
    /// <summary>
    /// Smaller counterparts of the default background textures; this class only returns them
    /// through the Small getters and never applies them itself.
    /// </summary>
    [SerializeField]
    private Texture m_defaultDayTextureSmall;
    [SerializeField]
    private Texture m_defaultNightTextureSmall;
    [SerializeField]
    private Texture m_defaultAlphaTextureSmall;
    [SerializeField]
	private AnimationClip m_defaultEnvironmentAnimation;

	private Animation _animation;
	private WeatherEventDispatcher _weatherEventDispatcher;

	private GameObject _rain;
	private GameObject _snow;
	private Animation m_animation;
	private EndlessLapLightFadeController _lightFadeController;

	/// <summary>
	/// Number of starts not yet matched by a stop; the Stop methods ignore calls while the count is
	/// zero, so the factors are never reduced for a stop without a start.
	/// </summary>
	private int _rainCount = 0;
	private int _snowCount = 0;

	public float WeatherCurveFactor { get; private set; }
	public float WeatherInputFilter { get; private set; }

	void Awake()
	{
		// Base values that the weather Start and Stop methods add to and subtract from.
		this.WeatherCurveFactor = 1;
		this.WeatherInputFilter = 0;
	}

	void Start()
	{
		// Playback waits until the application reports that initialization is complete; without an
		// application instance no subscription is made and Initialize is never called from here.
		if (RRApplication.Instance != null)
		{
			RRApplication.Instance.onInitializationComplete += Initialize;
		}
	}

	private void Initialize()
	{
		GetComponent<Animation>().Play();
	}

    internal void Clear()
    {
        // SetAnimation(null) returns at once, so the current clip keeps playing and only the
        // textures are cleared.
        SetBackground(null, null, null);
        SetSun(null);
		SetClouds(null);
		SetAnimation(null);
    }

    internal void SetBackground(Texture p_mainTex, Texture p_secondaryTex, Texture p_alphaTex)
	{
		// sharedMaterial edits the material asset itself, so every renderer using that material
		// changes as well.
		m_backgroundMesh.sharedMaterial.SetTexture("_DayTex", p_mainTex);
		m_backgroundMesh.sharedMaterial.SetTexture("_AlphaTex", p_alphaTex);
		// A missing night texture falls back to the main texture, so the night slot is filled
		// whenever a day texture is given.
		m_backgroundMesh.sharedMaterial.SetTexture("_NightTex", p_secondaryTex != null ? p_secondaryTex : p_mainTex);
	}

	public void SetSun(Texture p_texture)
	{
		m_SkyMesh.sharedMaterial.SetTexture("_SunTex", p_texture);
	}

	public void SetClouds(Texture p_texture)
	{
		m_CloudMesh.sharedMaterial.SetTexture("_CloudTex", p_texture);
	}

	public void SetSnow(Texture p_texture)
	{
		for (int i = 0; i < m_snowMeshs.Length; i++)
		{
			var snowMesh = m_snowMeshs[i];
			// Using material rather than sharedMaterial gives each snow renderer its own material
			// instance.
			snowMesh.material.SetTexture("_MainTex", p_texture);
		}
	}

	internal Texture GetDayTexture()
	{
		return GetTexture("_DayTex");
	}

	internal Texture GetNightTexture()
	{
		var texture = GetTexture("_NightTex");
		// Mirrors the fallback in SetBackground: an empty night slot reads as the day texture.
		return texture != null ? texture : GetDayTexture();
	}

	internal Texture GetAlphaTexture()
	{
		return GetTexture("_AlphaTex");
	}

	internal Texture GetSunTexture()
	{
		return m_SkyMesh.sharedMaterial.GetTexture("_SunTex");
	}

	internal Texture GetCloudTexture()
	{
		return m_CloudMesh.sharedMaterial.GetTexture("_CloudTex");
	}

	private Texture GetTexture(string p_id)
	{
		return m_backgroundMesh.sharedMaterial.GetTexture(p_id);
	}

	internal void SetAnimation(AnimationClip p_animation)
	{
        // A null clip leaves the current Animation component untouched.
        if (p_animation == null)
        {
            return;
        }

		Animation animation = GetComponent<Animation>();
		// With no Animation component on this object nothing happens, even for a valid clip.
		if (GetComponent<Animation>() != null)
		{
			AnimationCullingType cullingType = animation.cullingType;
			WrapMode wrapMode = animation.wrapMode;
			bool playAutomatically = animation.playAutomatically;
			bool animatePhysics = animation.animatePhysics;

			// The component is rebuilt rather than reused, carrying over the culling, wrap,
			// autoplay and physics settings captured just above.
			DestroyAnimationComponent();
			animation = CreateAnimationComponent(cullingType, wrapMode, playAutomatically, animatePhysics);

			if (p_animation != null)
			{
				animation.AddClip(p_animation, p_animation.name);
                animation.clip = p_animation;
                animation.Play();
			}
		}
	}

    public void ChangeBackground(EndlessLap lap)
    {
        SetBackground(lap.DayTexture, lap.NightTexture, lap.AlphaTexture);
    }

    public void ChangeEnvironment(EndlessLap lap)
    {
        var animation = this.GetComponent<Animation>();
        animation.Stop();

        // The weather reset below runs only when the component still holds a clip.
        if (animation.clip != null)
        {
            animation.RemoveClip(animation.clip);
            animation.clip = null;

            if (this._weatherEventDispatcher == null)
            {
                this._weatherEventDispatcher = this.GetComponent<WeatherEventDispatcher>();
            }

            if (this._rain == null)
            {
                // The rain and snow children are looked up by name once and then cached.
                this._rain = this.transform.Find("rain").gameObject;
            }

            if (this._snow == null)
            {
                this._snow = this.transform.Find("snow").gameObject;
            }
            _rain.gameObject.SetActive(false);
            _snow.gameObject.SetActive(false);
            // Both effects are hidden at once and the dispatcher is told to fade them out over
            // half a second.
            _weatherEventDispatcher.FadeOutRain(0.5f);
            _weatherEventDispatcher.FadeOutSnow(0.5f);
        }

        if (lap.Animation != null)
        {
            SetAnimation(lap.Animation);
        }
    }

    public void StartFadeLight(EndlessLap lap, float travelledPercentage)
    {
        if (_lightFadeController == null)
        {
            // The controller is added on first use and reused for later laps.
            _lightFadeController = this.gameObject.AddComponent<EndlessLapLightFadeController>();
        }
        _lightFadeController.StartFade(lap, travelledPercentage);
    }

    public void DoFadeLight(float travelledPercentage)
    {
        // Before the first StartFadeLight call this does nothing.
        if (_lightFadeController != null)
        {
            _lightFadeController.DoFadeLight(travelledPercentage);
        }
    }

	private void DestroyAnimationComponent()
	{
		if (GetComponent<Animation>() == null)
		{
			return;
		}
		// DestroyImmediate removes the component at once, so the AddComponent and GetComponent
		// calls that follow see only the replacement.
		GameObject.DestroyImmediate(GetComponent<Animation>());
	}

	private Animation CreateAnimationComponent(AnimationCullingType p_type, WrapMode p_wrap, bool p_playAutomatically, bool p_animatePhysics)
	{
		Animation animationComponent = gameObject.AddComponent<Animation>();
		animationComponent.cullingType = p_type;
		animationComponent.wrapMode = p_wrap;
		animationComponent.playAutomatically = p_playAutomatically;
		animationComponent.animatePhysics = p_animatePhysics;

		return animationComponent;
	}

	internal AnimationClip GetAnimation()
	{
		// The component lookup is cached on the first call.
		if (m_animation == null)
			m_animation = GetComponent<Animation>();
		return m_animation.clip;
	}

	public GameObject GetDefaultSign()
	{
		return m_defaultSign;
	}

	internal GameObject GetDefaultFinishLine()
	{
		return m_defaultFinishLine;
	}

	public Texture GetDefaultDayTexture()
	{
		return m_defaultDayTexture;
	}

	public Texture GetDefaultNightTexture()
	{
		return m_defaultNightTexture;
	}

	public Texture GetDefaultAlphaTexture()
	{
		return m_defaultAlphaTexture;
	}

	public AnimationClip GetDefaultEnvironmentAnimation()
	{
		return m_defaultEnvironmentAnimation;
	}

    public Texture GetDefaultDayTextureSmall()
    {
        return m_defaultDayTextureSmall;
    }

    public Texture GetDefaultNightTextureSmall()
    {
        return m_defaultNightTextureSmall;
    }

    public Texture GetDefaultAlphaTextureSmall()
    {
        return m_defaultAlphaTextureSmall;
    }

    public void StartRain(float p_transitionDuration)
	{
		// Each start adds the configured extras: with RainAdditionalCurveFactor at 0.2, two
		// overlapping StartRain calls take WeatherCurveFactor from 1 to 1.4, and two StopRain
		// calls bring it back to 1.
		_rainCount++;
		this.WeatherCurveFactor += RRApplication.Instance.Configuration.RainAdditionalCurveFactor;
		this.WeatherInputFilter += RRApplication.Instance.Configuration.InputFilterRainAdditionalDuration;
	}

	public void StopRain(float p_transitionDuration)
	{
		if (_rainCount <= 0) { return; }
		_rainCount--;
		this.WeatherCurveFactor -= RRApplication.Instance.Configuration.RainAdditionalCurveFactor;
		this.WeatherInputFilter -= RRApplication.Instance.Configuration.InputFilterRainAdditionalDuration;
	}

	public void StartSnow(float p_transitionDuration)
	{
		_snowCount++;
		this.WeatherCurveFactor += RRApplication.Instance.Configuration.SnowAdditionalCurveFactor;
		this.WeatherInputFilter += RRApplication.Instance.Configuration.InputFilterSnowAdditionalDuration;
	}

	public void StopSnow(float p_transitionDuration)
	{
		// Same guard as StopRain, so unmatched stops leave the factors unchanged.
		if (_snowCount <= 0) { return; }
		_snowCount--;
		this.WeatherCurveFactor -= RRApplication.Instance.Configuration.SnowAdditionalCurveFactor;
		this.WeatherInputFilter -= RRApplication.Instance.Configuration.InputFilterSnowAdditionalDuration;
	}

}
