/*
 * Fetches or commits a race's PVE rank through RaceManager and rebuilds the row list from the
 * reply. Both requests answer into ShowRanks, which destroys the old rows and then adds one shown
 * clone of the hidden row template for each rank entry.
 */
using UnityEngine;

/// <summary>
/// A race's leaderboard rows, as the game server keeps them: read for a race card, or after storing
/// the time of the race just run.
/// </summary>
public class FacebookScoreHolder : MonoBehaviour
{
    [SerializeField]
    private FacebookScoreComponent m_rowTemplate;
    [SerializeField]
    private Transform m_rows;

    public void SetupFacebookLeaderboard(string p_raceId)
    {
        RaceManager.instance.SendGetPVERank(RaceManager.instance.GetIDByName(p_raceId), HDelegateReference.Build<System.Action<RankInfo, bool>>(ShowRanks, this));
    }

    public void StoreFacebookScore(double p_seconds)
    {
        // Seconds are sent as whole milliseconds, truncated: 83.4567 s sends 83456.
        RaceManager.instance.SendCommitPVEData(RaceManager.instance.GetIDByName(StaticData.Race.ItemId), (int)(p_seconds * 1000), HDelegateReference.Build<System.Action<RankInfo, bool>>(ShowRanks, this));
    }

    private void ShowRanks(RankInfo p_rankInfo, bool p_success)
    {
        for (int i = m_rows.childCount - 1; i >= 0; i--)
        {
            // Old rows are removed before the reply is checked, so a failed reply or a missing
            // rank list leaves no rows shown.
            Destroy(m_rows.GetChild(i).gameObject);
        }
        // The template itself stays hidden; only its clones are made visible.
        m_rowTemplate.gameObject.SetActive(false);
        if (!p_success || p_rankInfo.rankList == null)
        {
            return;
        }
        for (int i = 0; i < p_rankInfo.rankList.Count; i++)
        {
            RankItem item = p_rankInfo.rankList[i];
            FacebookScoreComponent row = Instantiate(m_rowTemplate);
            TransformUtils.SetParent(row.transform, m_rows);
            // totalTime comes in milliseconds and is shown in seconds: 83456 gives 83.456.
            row.SetScoreComponent(new FacebookScoreTransport(item.userId, item.nickname, item.rank, item.totalTime / 1000d, item.avatar, item.IsVip), true);
            row.gameObject.SetActive(true);
        }
    }
}
