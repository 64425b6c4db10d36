using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One race row of the rally award detail panel: the race, its place and the coins and experience it
/// earned, bonuses included as the award adds them up.
/// </summary>
public class RallyAwardRaceItemComponent : MonoBehaviour
{
    [SerializeField] private Text m_txtRaceName;
    [SerializeField] private Text m_txtPos;
    [SerializeField] private Text m_txtCoin;
    [SerializeField] private Text m_txtExp;

    /// <summary>
    /// Coins are the race coins plus their level and wish bonuses, each rounded up; experience likewise with
    /// its wish bonus.
    /// </summary>
    public void Init(RallyRaceInfo raceInfo)
    {
        com.branevia.retroracers.model.item.game.race.Race race = RaceManager.instance.GetRaceByID(raceInfo.raceId);
        m_txtRaceName.text = race == null ? string.Empty : TextLocalization.Localize(race.ItemName);
        m_txtPos.text = string.Format(TextLocalization.Localize("rally_award_position_ward"), raceInfo.position);
        int coin = raceInfo.gameCoin + Mathf.CeilToInt(raceInfo.gameCoin * raceInfo.coinLevel) + Mathf.CeilToInt(raceInfo.gameCoin * raceInfo.coinWish);
        m_txtCoin.text = coin.ToString();
        m_txtExp.text = (raceInfo.exp + Mathf.CeilToInt(raceInfo.exp * raceInfo.expWish)).ToString();
    }
}
