/*
 * Runs a treasure-hunt board. Show builds one item per entry of the first activity data block, and
 * UpdateCost prices the next hunt by how many entries are already obtained (status 3), listing the
 * rest as candidate places. A hunt asks the server for the won place, marks it obtained and
 * deducts points. A light then hops between candidates with growing delays, lands on that place
 * and grants its resources. A mask blocks input and UI navigation during the hops, while a
 * localized line scrolls left, cycling through two messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Branevia.HorizonChase;
using System.Linq;
using UnityEngine.UI;
using JsonFx.Json;
using Branevia.DoctorAudio;
using Branevia.HorizonChase.UINavigation.Context;

public class TreasureHuntPanel : ActivityPanelBase
{
    [SerializeField]
    private GameObject m_itemPrefab;

    [SerializeField]
    private GameObject m_huntBtn;

    [SerializeField]
    private GameObject m_endBtn;

    [SerializeField]
    private GameObject m_freeBtn;

    [SerializeField]
    private GameObject m_ruleBtn;

    [SerializeField]
    private Text m_pointCost;

    [SerializeField]
    private Text m_pointCount;

    [SerializeField]
    private GameObject m_mask;

    [SerializeField]
    private RectTransform m_contentMask;


    [SerializeField]
    private Text m_content;

    private int m_cost;
    private int m_maxCost;

    private TreasureHuntItemComponent m_selectedItem;

    private int m_selectPos;
    private int m_huntPos;

    private List<TreasureHuntItemComponent> m_itemList = new List<TreasureHuntItemComponent>();
    /// <summary>
    /// A place lit by the hop animation is taken out of this list and put back when the light moves
    /// on, so the lit place is never picked again on the next step.
    /// </summary>
    private List<int> m_randomList = new List<int>();
    private int m_randomRemainTimes;
    private float m_randomInterval;
    /// <summary>
    /// Step budget indexed by candidate count minus one: 2 candidates give 10 steps, 3 give 20, 4
    /// or more give 30; one candidate skips the animation.
    /// </summary>
    private List<int> m_randomTimes = new List<int>() { 1, 10, 20, 30, 30, 30, 30, 30, 30 };

    /// <summary>
    /// Messages cycle through keys treasure_hunt_roll_content1 and treasure_hunt_roll_content2.
    /// </summary>
    private const int ROLL_COUNT = 2;
    private int m_rollIndex = 0;

    private void Start()
    {
        UIEventListener.Get(m_huntBtn).onClick = TreasureHuntHandler;

        UIEventListener.Get(m_ruleBtn).onClick = ShowRuleHandler;

        UIEventListener.Get(m_freeBtn).onClick = FreeHandler;
    }

    private void Update()
    {
        Vector3 pos = m_content.transform.localPosition;
        pos.x -= Time.deltaTime * 80;

        // The text is off screen once it has moved half the mask width plus half its own width to
        // the left; it restarts that far to the right with the next message. Example: mask 400 and
        // text 600 give 500 each way.
        float maxWidth = m_contentMask.rect.width / 2 + m_content.preferredWidth / 2;
        if (pos.x <= -maxWidth)
        {
            m_rollIndex++;
            if (m_rollIndex >= ROLL_COUNT)
            {
                m_rollIndex = 0;
            }
            m_content.text = TextLocalization.Localize("treasure_hunt_roll_content" + (m_rollIndex + 1));

            maxWidth = m_contentMask.rect.width / 2 + m_content.preferredWidth / 2;
            pos.x = maxWidth;
        }
        m_content.transform.localPosition = pos;
    }

    /// <summary>
    /// Each enable restarts the scrolling text from the centre.
    /// </summary>
    private void OnEnable()
    {
        m_content.transform.localPosition = Vector3.zero;
    }

    public override void Show(bool fromGarage = false)
    {
        // Only data[0] is used, and item i comes from entry i; UpdateSelected and EndHuntHandler
        // index the list by place minus one, which lines up only when entry i has place i+1.
        if (m_activityInfo.data != null && m_activityInfo.data.Length > 0)
        {
            for (int i = 0; i < m_activityInfo.data[0].content.Length; i++)
            {
                GameObject obj = GameObject.Instantiate(m_itemPrefab) as GameObject;
                obj.SetActive(true);
                TransformUtils.SetParent(obj.transform, m_itemPrefab.transform.parent);

                TreasureHuntItemComponent item = obj.GetComponent<TreasureHuntItemComponent>();
                item.UpdateData(m_activityInfo.data[0].content[i]);
                m_itemList.Add(item);
            }
        }

        UpdateCost();
        UpdatePoint();
    }

    private void UpdateCost()
    {
        m_randomList.Clear();
        if (m_activityInfo.data != null && m_activityInfo.data.Length > 0)
        {
            int obtainCount = 0;
            for (int i = 0; i < m_activityInfo.data[0].content.Length; i++)
            {
                // Status 3 means obtained; every other entry's place stays a candidate.
                if (m_activityInfo.data[0].content[i].status == 3)
                {
                    obtainCount++;
                }
                else
                {
                    m_randomList.Add(m_activityInfo.data[0].content[i].place);
                }
            }

            if (obtainCount < m_activityInfo.data[0].content.Length)
            {
                m_pointCost.gameObject.SetActive(true);
                // The next cost depends on the obtained count, and m_maxCost sums the costs of all
                // remaining hunts. Example: 8 entries with 5 obtained sums the costs for counts 5,
                // 6 and 7.
                m_cost = ActivityManager.instance.GetNeedTreasureHuntPointCount(obtainCount);
                m_pointCost.text = "x" + m_cost;

                m_huntBtn.SetActive(true);
                m_endBtn.SetActive(false);

                m_maxCost = 0;
                for (int i = obtainCount; i < m_activityInfo.data[0].content.Length; i++)
                {
                    m_maxCost += ActivityManager.instance.GetNeedTreasureHuntPointCount(i);
                }
            }
            else
            {
                // Once every entry is obtained the price is hidden and the end button replaces the
                // hunt button.
                m_pointCost.gameObject.SetActive(false);

                m_huntBtn.SetActive(false);
                m_endBtn.SetActive(true);
            }
        }
        
    }

    private void UpdatePoint()
    {
        int point = ActivityManager.instance.GetTreasureHuntPointCount();
        m_pointCount.text = point.ToString();
    }

    /// <summary>
    /// Showing the mask also switches UI navigation off; hiding it switches navigation back on.
    /// </summary>
    private void ShowMask(bool show)
    {
        if (m_mask != null)
        {
            m_mask.SetActive(show);
        }

        if (UINavContextManager.Instance != null)
        {
            UINavContextManager.Instance.SetActive(!show);
        }
    }

    private void UpdateSelected()
    {
        if (m_selectedItem != null)
        {
            m_selectedItem.SetLight(false);
        }
        m_selectedItem = m_itemList[m_selectPos - 1];
        m_selectedItem.SetLight(true);
        DoctorAudio.Play("sfx_ui_positionpoints");
    }

    /// <summary>
    /// Once the budget is spent the light jumps to the won place and ends; if it is already there,
    /// one more random step runs first, so the hunt ends with a jump.
    /// </summary>
    private void RandomHandler()
    {
        if (m_randomRemainTimes <= 0 && m_selectPos != m_huntPos)
        {
            CancelInvoke();
            m_selectPos = m_huntPos;
            UpdateSelected();
            Invoke("EndHuntHandler", 0.4f);
            return;
        }

        m_randomRemainTimes = Mathf.Max(m_randomRemainTimes - 1, 0);
        int index = Mathf.Max(UnityEngine.Random.Range(0, m_randomList.Count - 1), 0);
        int value = m_randomList[index];
        // The first step (selectPos 0) has nothing lit to put back; later steps return the
        // previous place before removing the new one.
        if (m_selectPos > 0)
        {
            m_randomList.Add(m_selectPos);
        }
        m_randomList.Remove(value);

        m_selectPos = value;
        UpdateSelected();
        // The slowdown starts at half the budget, adding 0.4/half per step and 0.1 per step over
        // the last three. Example: 3 candidates give 20 steps and half 10; the delay grows 0.04
        // per step from 10 down to 4, then 0.1 per step.
        int halfTimes = m_randomTimes[Mathf.Min(m_randomList.Count, m_randomTimes.Count - 1)] / 2;
        if (m_randomRemainTimes <= halfTimes)
        {
            if (m_randomRemainTimes <= 3)
            {
                m_randomInterval += 0.1f;
            }
            else
            {
                m_randomInterval += 0.4f / halfTimes;
            }
        }

        Invoke("RandomHandler", m_randomInterval);
    }

    private void EndHuntHandler()
    {
        ShowMask(false);
        // Grants the matching entry's resources. When share-get-car applies and the reward holds
        // cars, the first car is shown and broadcast instead of opening the reward panel.
        m_itemList[m_huntPos - 1].SetDraw();
        for (int i = 0; i < m_activityInfo.data[0].content.Length; i++)
        {
            if (m_activityInfo.data[0].content[i].place == m_huntPos)
            {
                ItemManager.Instance.AddItems(m_activityInfo.data[0].content[i].resources, DlogMoneyFlowReason.TreasureHunt, DlogItemFlowReason.TreasureHunt, true);
                FreeGiftResource reward = m_activityInfo.data[0].content[i].resources;

                if (ShareManager.I.IsShareGetCar() && m_activityInfo.data[0].content[i].resources.cars != null && m_activityInfo.data[0].content[i].resources.cars.Length > 0)
                {
                    HUIManager.Instance.ShowShareGetCarPanel(reward.cars[0].id);
                    CarUpgradeConfig upgradeConfig = CarUpgradeManager.Instance.GetUpgradeConfig(reward.cars[0].id);
                    CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(reward.cars[0].id);
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
                    parameters.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.TreasureHunt));
                    parameters.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), upgradeConfig.Star.ToString());
                    parameters.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(string.Format("{0}_name", carConfig.StringID)));
                    BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, parameters);
                }
                else
                {
                    HUIManager.Instance.ShowItemRewardsPanel(reward);
                }
                break;
            }
        }

        // Rebuilds candidates and cost only now, after the status change made when the hunt was
        // sent.
        UpdateCost();
        UpdatePoint();
    }

    private void TreasureHuntHandler(GameObject go)
    {
        HSDKManager.DlogCustomEventFlow("treasure_hunt_onetime_btn", string.Empty, string.Empty, string.Empty);
        // Points are checked before asking the server; if short, the buy view gets the shortfall
        // and the total for every remaining hunt.
        int point = ActivityManager.instance.GetTreasureHuntPointCount();
        if (point >= m_cost)
        {
            ActivityManager.instance.SendTreasureHunt(delegate (int place) {
                HSDKManager.DlogCustomEventFlow("treasure_hunt_success", string.Empty, string.Empty, string.Empty);
                for (int i = 0; i < m_activityInfo.data[0].content.Length; i++)
                {
                    if (m_activityInfo.data[0].content[i].place == place)
                    {
                        // Marks the won entry obtained and deducts the cost; candidates are
                        // rebuilt only in EndHuntHandler, so the animation still includes the won
                        // place.
                        m_activityInfo.data[0].content[i].status = 3;
                        break;
                    }
                }
                int pointID = ActivityManager.instance.GetTreasureHuntPointID();
                ItemManager.Instance.ChangeItemCount(pointID, m_cost * -1, true);
                m_huntPos = place;
                ShowMask(true);
                // With one candidate left there is nothing to animate, so the won place is lit and
                // the hunt ends after 0.5 seconds.
                if (m_randomList.Count > 1)
                {
                    m_selectPos = 0;
                    m_randomRemainTimes = m_randomTimes[m_randomList.Count - 1];
                    m_randomInterval = 0.1f;
                    Invoke("RandomHandler", m_randomInterval);
                }
                else
                {
                    m_selectPos = m_huntPos;
                    UpdateSelected();
                    Invoke("EndHuntHandler", 0.5f);
                }
            }, m_activityInfo.templateId);
        }
        else
        {
            HUIManager.Instance.ShowBuyTreasureHuntPointView(m_cost - point, m_maxCost, BuyPointSucceed);
        }
    }

    /// <summary>
    /// Only the point count is refreshed; the cost is unchanged.
    /// </summary>
    private void BuyPointSucceed()
    {
        UpdatePoint();
    }

    private void ShowRuleHandler(GameObject go)
    {
        HUIManager.Instance.ShowHelpPanel(TextLocalization.Localize("treasureHunt_rule_title"), TextLocalization.Localize("treasureHunt_rule_content"));
    }

    private void FreeHandler(GameObject go)
    {
        HUIManager.Instance.ShowTaskPanel();
    }
}
