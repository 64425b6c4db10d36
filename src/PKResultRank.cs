/*
 * Builds the end-of-race PK result screen. Start wires the buttons and fills either the gamble
 * panel (win time or lose banner, plus the level's point amount) or the ladder panel (the current
 * user's star level or rank from HPKManager.pkLadderResult). It then sets the shared header and
 * tips and adds one PKResultPlayerItem row per player, ordered by race result. Both next buttons
 * reload the Map scene with the room flag set; the back button reloads it without setting the
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using JsonFx.Json;

public class PKResultRank : MonoBehaviour
{
    [SerializeField] private GameObject m_gambleWin;
    [SerializeField] private GameObject m_gambleLose;
    /// <summary>
    /// Minute, second and hundredth texts for the winner's time.
    /// </summary>
    [SerializeField] private TimeFields m_winTime;
    [SerializeField] private GameObject m_gambleNextBtn;
    [SerializeField] private Text m_gamblePointCount;

    /// <summary>
    /// Ladder panel widgets; stars or rank are shown depending on the result type.
    /// </summary>
    [SerializeField] private LadderResult m_ladderResult;
    [SerializeField] private GameObject m_ladderInfo;
    [SerializeField] private GameObject m_ladderNextBtn;

    [SerializeField] private Text m_raceName;
    [SerializeField] private Text m_awardHeader;
    [SerializeField] private Text m_awardTip;
    [SerializeField] private GameObject m_shareBtn;
    [SerializeField] private GameObject m_loseTip;
    [SerializeField] private GameObject m_playerGroup;
    [SerializeField] private GameObject m_playerItem;

    [SerializeField] private GameObject m_backBtn;

    void Start()
    {
        // An overriding canvas uses its own sort order rather than its parent's.
        GetComponent<Canvas>().overrideSorting = true;
        UIEventListener.Get(m_gambleNextBtn).onClick = GotoRoomHandler;
        UIEventListener.Get(m_ladderNextBtn).onClick = GotoRoomHandler;
        UIEventListener.Get(m_shareBtn).onClick = ShareHandler;
        UIEventListener.Get(m_backBtn).onClick = GotoMapHandler;
        
        if (StaticData.PKType == PKType.Gamble)
        {
            m_gambleNextBtn.SetActive(true);
            m_awardHeader.text = TextLocalization.Localize("pk_get_award");
            if (HNetGameManager.Instance.IsWin)
            {
                m_gambleWin.SetActive(true);
                PlayerCar selfPlayer = RRApplication.Instance.Game.PlayerCar;
                // TotalTime is in seconds; 83.456 gives Minutes 1, Seconds 23 and Milliseconds
                // 456, shown as 01', 23'' and 45.
                System.TimeSpan time = System.TimeSpan.FromSeconds(selfPlayer.LapTimes.TotalTime);
                m_winTime.txtMinutes.text = string.Format("{0:00}'", time.Minutes);
                m_winTime.txtSeconds.text = string.Format("{0:00}''", time.Seconds);
                // Integer division by 10 turns milliseconds into hundredths, dropping the last
                // digit.
                m_winTime.txtMillis.text = string.Format("{0:00}", time.Milliseconds / 10);
            }
            else
            {
                m_gambleLose.SetActive(true);
            }

            // Uses the type and level stored in StaticData when the mode was picked; the config's
            // condition is shown as the point amount.
            PKConfigItem pkLevelConfig = HPKManager.instance.GetPKConfigItem(StaticData.PKType, StaticData.PKLevel);
            if (pkLevelConfig != null)
            {
                m_gamblePointCount.text = pkLevelConfig.condition.ToString();
            }
        }
        else
        {
            
            m_ladderInfo.SetActive(true);
            m_ladderNextBtn.SetActive(true);
            PKLadderResultInfo resultInfo = HPKManager.instance.pkLadderResult;
            if (resultInfo != null && resultInfo.data != null)
            {
                PKPlayerResultData playerInfo = null;
                // Finds the current user's entry by id; if it is missing, the ladder panel keeps
                // its defaults.
                for (int i = 0; i < resultInfo.data.Length; i++)
                {
                    if (resultInfo.data[i].userId == HAccountManager.Instance.UserId)
                    {
                        playerInfo = resultInfo.data[i];
                        break;
                    }
                }
                if (playerInfo != null)
                {
                    // Type 1 is a star-level result with the award header; any other type shows
                    // the rank with the rank header.
                    if (resultInfo.type == 1)
                    {
                        m_awardHeader.text = TextLocalization.Localize("pk_get_award");
                        m_ladderResult.starGroup.SetActive(true);
                        m_ladderResult.rankText.gameObject.SetActive(false);
                        PKConfigItem pkConfig = HPKManager.instance.GetPKConfigItem(PKType.Ladder, playerInfo.level);
                        if (pkConfig != null)
                        {
                            m_ladderResult.rankDesc.text = string.Format(TextLocalization.Localize("ladder_star_level"), pkConfig.level, pkConfig.name);
                            // Star slots come from the level config's condition, lit up to
                            // newStar; newStar 2 with condition 3 gives two white stars and one
                            // gray.
                            for (int j = 0; j < pkConfig.condition; j++)
                            {
                                GameObject starItem = GameObject.Instantiate(m_ladderResult.starItem);
                                starItem.SetActive(true);
                                TransformUtils.SetParent(starItem.transform, m_ladderResult.starGroup.transform);
                                Image starImage = starItem.transform.Find("star").GetComponent<Image>();
                                starImage.color = playerInfo.newStar > j ? Color.white : Color.gray;
                            }
                        }
                    }
                    else
                    {
                        m_awardHeader.text = TextLocalization.Localize("pk_get_rank");
                        m_ladderResult.rankText.gameObject.SetActive(true);
                        m_ladderResult.starGroup.SetActive(false);
                        m_ladderResult.rankDesc.text = TextLocalization.Localize("ladder_rank");
                        m_ladderResult.rankText.text = playerInfo.rank.ToString();
                        // This arrow follows the user's win or loss, while the row arrows in
                        // PKResultPlayerItem follow row position.
                        m_ladderResult.rankChange.text = HNetGameManager.Instance.IsWin ? "↑" : "↓";
                        m_ladderResult.rankChange.color = HNetGameManager.Instance.IsWin ? Color.green : Color.red;
                    }

                }
            }
        }

        m_raceName.text = TextLocalization.Localize(StaticData.Race.ItemName);
        m_awardTip.gameObject.SetActive(HNetGameManager.Instance.IsWin);
        m_shareBtn.SetActive(HNetGameManager.Instance.IsWin);
        m_loseTip.SetActive(!HNetGameManager.Instance.IsWin);
        // Rows come from the gamble result or the ladder result, matching the mode.
        PKPlayerResultData[] resultData = null;
        if (StaticData.PKType == PKType.Gamble)
        {
            resultData = HPKManager.instance.pkGambleResult.data;
        }
        else 
        {
            resultData = HPKManager.instance.pkLadderResult.data;
        }
        List<PKPlayerResultData> datalist = new List<PKPlayerResultData>(resultData);

        //Sort by ranks
        datalist.Sort((PKPlayerResultData a, PKPlayerResultData b) =>
        {
            // A result of 0 sorts after every nonzero one, and nonzero results sort ascending;
            // results a=2, b=0, c=1 order as c, a, b. List.Sort is not stable, so the order among
            // several zero results is not fixed.
            int resultA = HNetGameManager.Instance.GetPlayerResult(a.userId);
            int resultB = HNetGameManager.Instance.GetPlayerResult(b.userId);
            if (resultA == 0 && resultB == 0)
            {
                return 0;
            }
            if (resultA == 0 || resultB == 0)
            {
                return resultA == 0 ? 1 : -1;
            }
            else
            {
                return resultA - resultB;
            }
        });
        // The row index is passed on and drives each row's gold cup, rank number and ladder arrow.
        for (int i = 0; i < datalist.Count; i++)
        {
            GameObject playerItem = GameObject.Instantiate(m_playerItem);
            playerItem.SetActive(true);
            TransformUtils.SetParent(playerItem.transform, m_playerGroup.transform);
            playerItem.GetComponent<PKResultPlayerItem>().UpdatePlayerInfo(datalist[i], i);
        }
    }

    private void GotoRoomHandler(GameObject go)
    {
        HPKManager.instance.MapShowRoom = true;
        LoadingManager.LoadScene(EProjectScene.Map, 0f, true);
    }

    private void ShareHandler(GameObject go)
    {
    }

    private void GotoMapHandler(GameObject go)
    {
        // Returns to the map without setting the room flag.
        LoadingManager.LoadScene(EProjectScene.Map, 0f, false);
    }

    /// <summary>
    /// Groups the time texts so they can be assigned as one inspector field.
    /// </summary>
    [System.Serializable]
    public struct TimeFields
    {
        public Text txtMinutes;
        public Text txtSeconds;
        public Text txtMillis;
    }

    /// <summary>
    /// Unlike the row struct of the same name, this one carries a rank description and no change
    /// text.
    /// </summary>
    [System.Serializable]
    public struct LadderResult
    {
        public Text rankText;
        public Text rankChange;
        public Text rankDesc;
        public GameObject starGroup;
        public GameObject starItem;
    }
}
