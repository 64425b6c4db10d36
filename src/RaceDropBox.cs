/*
 * Drop box that picks an award index by weight. For a valid index it plays a sound, records the
 * award with EndlessProcess and fires the car's box event.
 */
using UnityEngine;

public class RaceDropBox : RaceCollectible 
{
    public int[] m_awardIds;
    public int[] m_awardWeights;
    
    #region MonoBehaviour methods

    protected override void Awake()
    {
        base.Awake();
        m_collectOnce = !_IsEndless();
    }

    #endregion

    protected override void OnCollect()
    {
        int index = ListUtils.GetRamdomIndex(m_awardWeights);
        // Weights and ids are parallel arrays; an index past the ids gives no award.
        if (index < m_awardIds.Length)
        {
            int awardId = m_awardIds[index];

            Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_getnitro", false);
            EndlessProcess.instance.AddDropedBox(awardId);

            RRApplication.Instance.Game.PlayerCar.OnBoxCollect.SafeCall();
        }
    }
}
