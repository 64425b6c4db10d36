/*
 * Pickup that builds a randomized boss car description and passes it to HRaceDataManager. This
 * happens only once the player has travelled past the end percentage of the last boss car. Outside
 * endless races the mover is also flagged as collected after pickup.
 */
using UnityEngine;

public class RaceBossCarTrigger : RaceCollectible {

    [SerializeField]
    GameObject[] m_carModals;

    [SerializeField]
    Vector2 m_baseBoxNumRange;

    [SerializeField]
    Vector2 m_addBoxNumRange;

    [SerializeField]
    int m_initialDistance;

    [SerializeField]
    float m_initialTime;

    [SerializeField]
    public int m_variableDistanceMax;

    [SerializeField]
    public int m_variableDistanceStep;

    [SerializeField]
    public int m_variableDistanceMin;

    [SerializeField]
    public string[] m_collision_word;

    [SerializeField]
    public string[] m_overtake_word;
    
    protected override void Awake()
    {
        base.Awake();
        m_collectOnce = !_IsEndless();   
    }

    protected override void OnCollect()
    {
        // Configured distances are multiplied by this before being stored; m_initialDistance 500
        // becomes 50.
        const float SEG_TO_DISTANCE = 0.1f;
        if(RRApplication.Instance.Game.PlayerCar.Evaluator.TravelledPercentage >= HRaceDataManager.instance.lastBossCarEndPercentage)
        {
            OtherPropData bossOtherData = new OtherPropData();
            bossOtherData.Prefab = m_carModals[Random.Range(0, m_carModals.Length)];
            bossOtherData.ints = new System.Collections.Generic.List<IntPair>();
            bossOtherData.floats = new System.Collections.Generic.List<FloatPair>();
            bossOtherData.strings = new System.Collections.Generic.List<StringPair>();
            bossOtherData.ints.Add(new IntPair() { key = "isBoss", value = 1 });
            // Integer Random.Range excludes its upper bound, hence the +1; range (2, 4) yields 2,
            // 3 or 4.
            bossOtherData.ints.Add(new IntPair() { key = "baseBoxNum", value = Random.Range((int)m_baseBoxNumRange.x, (int)m_baseBoxNumRange.y + 1) });
            bossOtherData.ints.Add(new IntPair() { key = "addBoxNum", value = Random.Range((int)m_addBoxNumRange.x, (int)m_addBoxNumRange.y + 1) });
            // The gap shrinks by one step per boss car already created and is clamped. With max
            // 300, step 50 and min 100 it goes 300, 250, 200, 150, then 100 once four or more
            // exist.
            int variableDistance = Mathf.Clamp(m_variableDistanceMax - m_variableDistanceStep * HRaceDataManager.instance. bossCarCreatedNum, m_variableDistanceMin, m_variableDistanceMax);
            bossOtherData.floats.Add(new FloatPair() { key = "variableDistance", value = variableDistance * SEG_TO_DISTANCE });
            bossOtherData.floats.Add(new FloatPair() { key = "firstDistance", value = m_initialDistance * SEG_TO_DISTANCE});
            bossOtherData.floats.Add(new FloatPair() { key = "firstTime", value = m_initialTime });
            // Word lists are optional; with an empty array the key is simply left out.
            if (m_collision_word.Length > 0)
            {
                bossOtherData.strings.Add(new StringPair() { key = "collisionWord", value = m_collision_word[Random.Range(0, m_collision_word.Length)] });
            }
            if (m_overtake_word.Length > 0)
            {
                bossOtherData.strings.Add(new StringPair() { key = "overtakeWord", value = m_overtake_word[Random.Range(0, m_overtake_word.Length)] });
            }
            HRaceDataManager.instance.SetBossCar(bossOtherData);
        }
    }

}
