/*
 * Bounces an upgrade arrow: each frame it eases the arrow right toward a point 60 units past its
 * start and snaps it back every 0.6 seconds. While enabled during a Normal race, it registers the
 * "game_out_of_fuel_pause" key with DlogPauseCollectionHelper and deletes it again when disabled.
 */
using UnityEngine;
using Branevia;

public class RaceOverView : MonoBehaviour
{
    [SerializeField]
    private GameObject m_upgradeArrow;

    private float m_arrowX;
    private float m_arrowTargetX;
    private float m_interval;

    private const float MOVE_TIME = 0.6f;

    void Start()
    {
        m_arrowX = m_upgradeArrow.transform.localPosition.x;
        m_arrowTargetX = m_arrowX + 60;
    }

    void Update()
    {
        m_interval += Time.deltaTime;
        // Once 0.6 seconds have built up, the timer resets and the arrow jumps back to its start
        // x.
        if(m_interval >= MOVE_TIME)
        {
            m_interval = 0;
            Vector3 pos1 = m_upgradeArrow.transform.localPosition;
            pos1.x = m_arrowX;
            m_upgradeArrow.transform.localPosition = pos1; 
            return;
        }

        // Each frame covers only a fraction of the remaining distance (about 0.028 at 60 fps), so
        // the arrow slows as it goes and is reset before reaching the target.
        float x = Mathf.Lerp(m_upgradeArrow.transform.localPosition.x, m_arrowTargetX, Time.deltaTime / MOVE_TIME);
        Vector3 pos = m_upgradeArrow.transform.localPosition;
        pos.x = x;
        m_upgradeArrow.transform.localPosition = pos;
    }


    void OnEnable()
    {
        if (StaticData.RaceType == RaceType.Normal)
        {
            DlogPauseCollectionHelper.Register("game_out_of_fuel_pause");
        }
    }
    void OnDisable()
    {
        if (StaticData.RaceType == RaceType.Normal)
        {
            DlogPauseCollectionHelper.Delete("game_out_of_fuel_pause");
        }
    }

}
