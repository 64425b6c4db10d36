/*
 * Score pickup whose tier sets the points in endless races: Low 50, Middle 80, High 150. It also
 * fires the car's score coin event with the tier.
 */
using UnityEngine;

public class RaceScore : RaceCollectible
{
    public enum Type
    {
        Low,
        Middle,
        High,
    }
    #region inspector
    [SerializeField]
    Type _type;

    #endregion

    #region MonoBehaviour methods

    protected override void Awake()
    {
        base.Awake();
        m_collectOnce = !_IsEndless();
    }

    #endregion

    protected override void OnCollect()
    {
        // The sound plays in every race type, while points are added only in endless races.
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_getcoin", false);
        if (StaticData.RaceType == RaceType.Endless)
        {
            switch (_type)
            {
                case Type.Low:
                    EndlessProcess.instance.AddScore(50);
                    RRApplication.Instance.Game.PlayerCar.OnScoreCoinCollect.SafeCall(Type.Low);
                    break;
                case Type.Middle:
                    EndlessProcess.instance.AddScore(80);
                    RRApplication.Instance.Game.PlayerCar.OnScoreCoinCollect.SafeCall(Type.Middle);
                    break;
                case Type.High:
                    EndlessProcess.instance.AddScore(150);
                    RRApplication.Instance.Game.PlayerCar.OnScoreCoinCollect.SafeCall(Type.High);
                    break;
                default:
                    break;
            }
        }
    }
}
