/*
 * Builds the PK mode picker: on start it asks HPKManager for the player's PK status and, once that
 * arrives, fills a ladder panel and one toggle per gamble config. The toggle list and config list
 * are kept index-aligned, with slot 0 for the ladder and slots 1..n for the gamble configs in
 * config order. The Next button stores the chosen config's type and level in StaticData, hides
 * this dialog and opens the car selection view. The Back button destroys the dialog and restores
 * the world map.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PKDialogView : MonoBehaviour
{
    [SerializeField] private Toggle m_ladderToggle;
    [SerializeField] private Text m_rankDesc;
    [SerializeField] private Text m_rankText;
    [SerializeField] private GameObject m_starGroup;
    [SerializeField] private GameObject m_starItem;
    [SerializeField] private Text m_pointCount;
    [SerializeField] private GameObject m_pointGroup;
    [SerializeField] private GameObject m_pointItem;

    /// <summary>
    /// Filled by Setup: index 0 is the ladder config for the player's current ladder level,
    /// followed by the gamble configs; index i matches m_itemList[i].
    /// </summary>
    private List<PKConfigItem> m_configList;
    /// <summary>
    /// Toggles in the same order as m_configList; empty until Setup runs, so Next finds no
    /// selection before the status arrives.
    /// </summary>
    private List<Toggle> m_itemList = new List<Toggle>();

    void Start()
    {
        // Setup runs on success and OnClickBtnBack on failure, so the lists are only built after
        // the status is known.
        HPKManager.instance.GetPKStatus(Setup, OnClickBtnBack);
    }

    /// <summary>
    /// Runs once the player's PK status has arrived (a failed read closes the dialog).
    /// </summary>
    void Setup()
    {
        // The ladder toggle goes first so it lines up with the ladder config inserted at index 0
        // below.
        m_itemList.Add(m_ladderToggle);
        PKConfigItem[] gamblePKConfigs = HPKManager.instance.GetPKConfigItemsByType(PKType.Gamble);
        PKConfigItem ladderConfig = HPKManager.instance.GetPKConfigItem(PKType.Ladder, HPKManager.instance.pkStatus.ladderLevel);
        m_configList = new List<PKConfigItem>(gamblePKConfigs);
        m_configList.Insert(0, ladderConfig);

        // A positive ladder level shows the star row; level 0 or below shows the numeric rank
        // instead.
        if (HPKManager.instance.pkStatus.ladderLevel > 0)
        {
            m_starGroup.SetActive(true);
            m_rankText.gameObject.SetActive(false);    
            m_rankDesc.text = string.Format(TextLocalization.Localize("ladder_star_level"), ladderConfig.level, ladderConfig.name);
            // The level config's condition is used as the number of star slots; with condition 3
            // and ladderStar 2, two stars are white and one is gray.
            for (int i = 0; i < ladderConfig.condition; i++)
            {
                GameObject starItem = GameObject.Instantiate(m_starItem);
                starItem.SetActive(true);
                TransformUtils.SetParent(starItem.transform, m_starGroup.transform);
                Image starImage = starItem.transform.Find("star").GetComponent<Image>();
                starImage.color = HPKManager.instance.pkStatus.ladderStar > i ? Color.white : Color.gray;
            }
        }
        else
        {
            m_rankText.gameObject.SetActive(true);
            m_starGroup.SetActive(false);
            m_rankDesc.text = TextLocalization.Localize("ladder_rank");
            m_rankText.text = HPKManager.instance.pkStatus.rank.ToString();
        }

        m_pointCount.text = string.Format(TextLocalization.Localize("pk_point_count"), HPKManager.instance.pkStatus.pkPoint);
        // Each gamble config gets a toggle labelled with its condition; the toggle for config j is
        // appended at index j+1, matching m_configList[j+1].
        for (int j = 0; j < gamblePKConfigs.Length; j++)
        {
            GameObject pointItem = GameObject.Instantiate(m_pointItem);
            pointItem.SetActive(true);
            TransformUtils.SetParent(pointItem.transform, m_pointGroup.transform);
            m_itemList.Add(pointItem.GetComponent<Toggle>());
            Text pointText = pointItem.transform.Find("txtPoint").GetComponent<Text>();
            pointText.text = gamblePKConfigs[j].condition.ToString();
        }
    }

    private void OnEnable()
    {
        // Set on every enable, not only the first, so reopening the dialog resets the race type to
        // PVP.
        StaticData.RaceType = RaceType.PVP;
    }

    public void OnClickBtnNext()
    {
        PKConfigItem pkConfig = null;
        // The first toggle that is on wins, and its index selects the config directly.
        for (int i = 0; i < m_itemList.Count; i++)
        {
            if (m_itemList[i].isOn)
            {
                pkConfig = m_configList[i];
                break;
            }
        }

        if (pkConfig != null)
        {
            StaticData.PKType = (PKType)pkConfig.type;
            StaticData.PKLevel = pkConfig.level;
            gameObject.SetActive(false);
            Transform uiTransform = RRMap.Instance.WorldMap.transform.Find("select_car");
            if (uiTransform != null)
            {
                CarSelectionView carSelectView = uiTransform.GetComponent<CarSelectionView>();
                if (carSelectView != null)
                {
                    carSelectView.gameObject.SetActive(true);
                    carSelectView.SetupCars(string.Empty);
                    UIAnimationComponent uiAnim = carSelectView.GetComponent<UIAnimationComponent>();
                    uiAnim.PlayForward1x("select_car_in");
                }
            }
        }
        // This runs even when no toggle is on, so the map's main objects are hidden in both cases.
        RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);
    }

    public void OnClickBtnBack()
    {
        // Destroy is deferred to the end of the frame, so the map calls below still run.
        Destroy(gameObject);
        RRMap.Instance.WorldMap.SetMapMainObjectsActive(true);
        RRMap.Instance.WorldMap.CheckCupLock();
    }
}
