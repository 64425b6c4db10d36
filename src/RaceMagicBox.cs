/*
 * Random power-up box that draws one effect by weight from _randomList when collected. It applies
 * that effect as a buff on the player car, then plays a sound and fires the box event. The super
 * nitro group option is eligible only well before the tunnel or after it. That check uses a spline
 * percentage computed once in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceMagicBox : RaceCollectible 
{
    #region Inspector
    [SerializeField]private WeightType[] _randomList;
    #endregion

    public enum Type {
        Magnet,
        Invincible,
        MaxSpeed,
        SuperNitroGroup,
        SuperNitroNormal,
    }

    [System.Serializable]
    public class WeightType {
        public Type type;
        public float weight;
    }

    #region MonoBehaviour methods

    protected override void Awake()
    {
        base.Awake();
        m_collectOnce = !_IsEndless();

        // Converts the lead distance into a fraction of the baked spline length; 950 * 0.1 = 95
        // over a 9500-long spline gives 0.01.
        _superNitroGroupPercentToTunnel = _superNitroGroupDistanceToTunnel * 0.1f / RRApplication.Instance.Spline.LastBakedCurve.CalculateLinearLength();
    }

    #endregion

	protected override void OnCollect()
	{
		var percent = RRApplication.Instance.Game.PlayerCar.Evaluator.TravelledPercentage;
		var tunnelStart = HRaceDataManager.instance.baker.tunnelStart;
		var tunnelEnd = HRaceDataManager.instance.baker.tunnelEnd;
		bool groupNotReachTunnel = false;
		// Group nitro is allowed if the player plus the lead is still before the tunnel start, or
		// the player is past its end. With a 0.01 lead and a tunnel from 0.5 to 0.6, percent 0.3
		// allows it but 0.495 does not.
		if(percent + _superNitroGroupPercentToTunnel < tunnelStart || percent > tunnelEnd)
		{
			groupNotReachTunnel = true;
		}

		// The total counts only eligible entries, so an excluded group entry does not skew the
		// odds.
		var allWeight = 0f;
		for (int i = 0; i < _randomList.Length; i++) {
			if(groupNotReachTunnel || _randomList[i].type != Type.SuperNitroGroup)
				allWeight += _randomList[i].weight;
		}


        Type randomType = Type.Magnet;
        // Roulette pick: draw between 0 and the total, then subtract eligible weights until the
        // draw falls inside one. Weights 2, 1, 1 with draw 2.5 skip the first (leaving 0.5) and
        // pick the second. With no match, Magnet stays.
        allWeight = Random.Range(0f, allWeight);
        for (int i = 0; i < _randomList.Length; i++)
        {
			if(groupNotReachTunnel || _randomList[i].type != Type.SuperNitroGroup)
			{
	            if (allWeight < _randomList[i].weight)
	            {
	                randomType = _randomList[i].type;
	                break;
	            }
	            else
	            {
	                allWeight -= _randomList[i].weight;
	            }
			}
        }

        switch (randomType)
        {
            case Type.Magnet:
                _OnCollectMagnet();
                break;
            case Type.Invincible:
                _OnCollectInvincible();
                break;
            case Type.MaxSpeed:
                _OnCollectModifyMaxSpeed();
                break;
            case Type.SuperNitroGroup:
                _OnCollectSuperNitroGroup();
                break;
            case Type.SuperNitroNormal:
                _OnCollectSuperNitroNormal();
                break;
            default:
                break;
        }

        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_getnitro", false);
        RRApplication.Instance.Game.PlayerCar.OnBoxCollect.SafeCall();
    }

    #region special nitro
    [SerializeField]private EndlessPropGroup[] _superNitroGroups;
    [SerializeField]private float _superNitroGroupDistanceToTunnel = 950;
    [SerializeField]private float _superNitroDuration = 5;

    private System.Collections.Generic.List<WeightType> _includeNitroGroup;
    private System.Collections.Generic.List<WeightType> _excludeNitroGroup;
    private float _superNitroGroupPercentToTunnel;

    /// <summary>
    /// Like the other effect helpers, this reuses the buff component already on the player view or
    /// adds one, then calls Init with this box's settings.
    /// </summary>
    void _OnCollectSuperNitroNormal()
    {
        RRApplication.Instance.Game.PlayerCar.DoSuperNitro();
        var buff = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponent<NitroBuff>();
        if (buff == null)
        {
            buff = RRApplication.Instance.Game.PlayerCar.PlayerView.gameObject.AddComponent<NitroBuff>();
        }
        buff.Init(_superNitroDuration);
    }

    void _OnCollectSuperNitroGroup()
    {
        // Falls back to plain super nitro when no groups are configured or the chosen entry is
        // null.
        if(_superNitroGroups.Length > 0)
        {
            var randomGroup = _superNitroGroups[Random.Range(0, _superNitroGroups.Length)];
            if (randomGroup != null )
            {
                RRApplication.Instance.Game.PlayerCar.DoSuperNitro();
                HRaceDataManager.instance.SetTriggerGroup(randomGroup);
                var buff = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponent<NitroGroupBuff>();
                if (buff == null)
                {
                    buff = RRApplication.Instance.Game.PlayerCar.PlayerView.gameObject.AddComponent<NitroGroupBuff>();
                }
                // Passes the maintainer's percentage, read after SetTriggerGroup, plus the last
                // prop's spline percentage; the group needs at least one prop.
                buff.Init(HRaceDataManager.instance.triggerGroupMaintainer.percentage + randomGroup.props[randomGroup.props.Count-1].SplinePercentage);
            }
            else
            {
                _OnCollectSuperNitroNormal();
            }
        }
        else
        {
            _OnCollectSuperNitroNormal();
        }
    }

    #endregion

    #region modify max speed
    [SerializeField]
    float _modifySpeedDuration = 5;

    [SerializeField]
    float _modifySpeed = 30;

    void _OnCollectModifyMaxSpeed()
    {
        var buff = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponent<ModifyMaxSppedBuff>();
        if (buff == null)
        {
            buff = RRApplication.Instance.Game.PlayerCar.PlayerView.gameObject.AddComponent<ModifyMaxSppedBuff>();
        }
        buff.Init(_modifySpeedDuration, _modifySpeed);
        RRApplication.Instance.Game.PlayerCar.DoModifyMaxSpeed();
    }
    #endregion

    #region invincible
    [SerializeField]
    float _invincibleDuration = 5;
    
    void _OnCollectInvincible()
    {
        var buff = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponent<InvincibleBuff>();
        if (buff == null)
        {
            buff = RRApplication.Instance.Game.PlayerCar.PlayerView.gameObject.AddComponent<InvincibleBuff>();
        }
        buff.Init(_invincibleDuration);
        RRApplication.Instance.Game.PlayerCar.DoInvincible();
    }
    #endregion

    #region magnet
    [SerializeField]
    float _magnetDuration = 5;

    [SerializeField]
    float _magnetDistance = 50;

    void _OnCollectMagnet()
    {
        var magnet = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponent<MagnetBuff>();
        if(magnet == null)
        {
            magnet = RRApplication.Instance.Game.PlayerCar.PlayerView.gameObject.AddComponent<MagnetBuff>();
        }
        // The magnet effect gets a duration and an attraction distance; unlike the other effects,
        // no car method is called.
        magnet.Init(_magnetDuration, _magnetDistance);
    }
    #endregion
}
