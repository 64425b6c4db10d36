/*
 * Super nitro pickup with two modes. With _isNitroGroup set and groups present, it picks a random
 * EndlessPropGroup, starts super nitro, registers the group and initializes a NitroGroupBuff from
 * the group's spline percentages. Otherwise it gives a plain NitroBuff for _superNitroDuration.
 */
using UnityEngine;

public class RaceSuperNitro : RaceCollectible {

    #region inspector
    [SerializeField]
    EndlessPropGroup[] _groups;

    [SerializeField]float _superNitroDuration = 5;

    [SerializeField]
    bool _isNitroGroup = true;
    #endregion

    protected override void Awake()
    {
        base.Awake();
        m_collectOnce = !_IsEndless();
    }

    protected override void OnCollect()
    {
        if(_isNitroGroup && _groups.Length > 0)
        {
            var randomGroup = _groups[Random.Range(0, _groups.Length)];
            // A null entry in _groups falls back to the plain nitro path.
            if (randomGroup != null)
            {
                RRApplication.Instance.Game.PlayerCar.DoSuperNitro();
                HRaceDataManager.instance.SetTriggerGroup(randomGroup);
                var buff = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponent<NitroGroupBuff>();
                if (buff == null)
                {
                    buff = RRApplication.Instance.Game.PlayerCar.PlayerView.gameObject.AddComponent<NitroGroupBuff>();
                }
                // The chosen group must hold at least one prop, since the last one is indexed with
                // Count - 1.
                buff.Init(HRaceDataManager.instance.triggerGroupMaintainer.percentage + randomGroup.props[randomGroup.props.Count - 1].SplinePercentage);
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
}
