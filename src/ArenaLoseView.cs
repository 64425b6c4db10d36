/*
 * Shows a loss screen after an arena or ladder race, either the player's total race time or an
 * out-of-fuel message. After 2.5 seconds it destroys itself and opens the result panel matching
 * StaticData.RaceType, calling Init(false) on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Branevia.HorizonChase;

public class ArenaLoseView : MonoBehaviour
{
    [System.Serializable]
    public struct TimeFields
    {
        public Text txtMinutes;
        public Text txtSeconds;
        public Text txtMillis;
    }
    
    [SerializeField]
    private TimeFields m_txtTime;

    [SerializeField]
    private GameObject m_TimeParent;

    [SerializeField]
    private GameObject m_outofFuelParent;

    private void Start()
    {
      
    }

    public void Init(bool outOfFuel = false)
    {
        if(true == outOfFuel)
        {
            m_TimeParent.SetActive(false);
            m_outofFuelParent.SetActive(true);
        }
        else
        {
            m_TimeParent.SetActive(true);
            m_outofFuelParent.SetActive(false);
            PlayerCar player = RRApplication.Instance.Game.PlayerCar;
            // A StartTime of zero or less shows all zeros. Example: TotalTime 83.456 gives 01',
            // 23'' and 45, since 456 ms / 10 is 45; hours are not shown.
            if (player.LapTimes.StartTime > 0)
            {
                TimeSpan ts = TimeSpan.FromSeconds(player.LapTimes.TotalTime);
                m_txtTime.txtMinutes.text = string.Format("{0:00}'", ts.Minutes);
                m_txtTime.txtSeconds.text = string.Format("{0:00}''", ts.Seconds);
                m_txtTime.txtMillis.text = string.Format("{0:00}", ts.Milliseconds / 10);
            }
            else
            {
                m_txtTime.txtMinutes.text = "00'";
                m_txtTime.txtSeconds.text = "00''";
                m_txtTime.txtMillis.text = "00";
            }
        }
        StartCoroutine(DelayShowResult());
       
    }

    private System.Collections.IEnumerator DelayShowResult()
    {
        yield return new WaitForSeconds(2.5f);

        // Destroy takes effect at the end of the frame, so the lines after it still run; a race
        // type other than Arena or Ladder opens no panel.
        Destroy(this.gameObject);

        if (StaticData.RaceType == RaceType.Arena)
        {
            HUIManager.Instance.ShowPanel<ArenaResultView>("ArenaResultPanel", true).Init(false);
        }
        else if (StaticData.RaceType == RaceType.Ladder)
        {
            HUIManager.Instance.ShowPanel<LadderResultView>("LadderResultPanel", true).Init(false);
        }
    }
}
