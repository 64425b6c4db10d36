/*
 * Lets the player pick one of up to three channel payment methods for a commodity, then hands that
 * choice on. Init stores the purchase arguments and clones a hidden slot template once for each
 * usable method; Start hooks up the No button and plays the opening clip. Choosing a method or
 * pressing No plays the clip in reverse. The coroutine then destroys the view and either reports
 * false to the callback or calls CommodityManager.SelectChannelPay with the stored arguments and
 * the chosen method.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectChannelPayView : MonoBehaviour
{
    const string ANIM_IN = "panel_in_2";

    [SerializeField]
    Animation m_animation;

    [SerializeField]
    GameObject m_button_no;

    [SerializeField]
    GameObject m_channelPaySlot;

    
    System.Action<bool> m_callback;
    ChannelPayConfig m_channelPayConfig;
    CommodityConfig m_commodityConfig;

    bool m_isShowPanel;
    bool m_isSave;
    int m_commodityCount;

    bool m_isCancel;
    int m_selectMethodId;
    /// <summary>
    /// Set once hiding starts; it blocks any further choice or cancel while the closing clip runs.
    /// </summary>
    bool m_isHiding;

    List<SelectChannelPaySlotComponent> m_listComponents = new List<SelectChannelPaySlotComponent>();

    // Use this for initialization
    void Start()
    {
        AddTrigger();
        ShowPanel();
    }

    public void OnChannelButtonClick(ChannelPayConfig_Method method)
    {
        if (m_isHiding)
        {
            return;
        }
        m_isCancel = false;
        m_selectMethodId = method.Method;
        HidePanel();
    }

    public void Init(ChannelPayConfig channelPayConfig, CommodityConfig commodityConfig, bool isShowPanel, bool isSave, System.Action<bool> callback, int commodityCount)
    {
        m_channelPayConfig = channelPayConfig;
        m_commodityConfig = commodityConfig;
        m_isShowPanel = isShowPanel;
        m_isSave = isSave;
        m_callback = callback;
        m_commodityCount = commodityCount;

        InitSlot();
    }

    /// <summary>
    /// Methods are tried in the order 1, 2, 3. A method gets a slot only if its id is above 0 and
    /// the short-term loan check passes for the commodity price. The index counts only created
    /// slots: with method 1 off and methods 2 and 3 usable, they become payslot0 and payslot1. A
    /// null config leaves no slots.
    /// </summary>
    void InitSlot()
    {
        m_channelPaySlot.SetActive(false);
        ChannelPayConfig config = CommodityManager.Instance.GetAvailableChannelPayConfig(m_commodityConfig.CommodityID);
        m_listComponents.Clear();

        if (config == null)
        {
            return;
        }

        int index = 0;
        if (config.Method1 > 0 && CommodityManager.Instance.CheckShortTermLoanCommodity(m_commodityConfig.Price, config.Method1))
        {
            CreateChannelPaySlot(index++, config.GetMethod(1));
        }

        if (config.Method2 > 0 && CommodityManager.Instance.CheckShortTermLoanCommodity(m_commodityConfig.Price, config.Method2))
        {
            CreateChannelPaySlot(index++, config.GetMethod(2));
        }

        if (config.Method3 > 0 && CommodityManager.Instance.CheckShortTermLoanCommodity(m_commodityConfig.Price, config.Method3))
        {
            CreateChannelPaySlot(index++, config.GetMethod(3));
        }
    }

    void CreateChannelPaySlot(int index, ChannelPayConfig_Method method)
    {
        // The clone copies the template's inactive state, so it is activated after being placed
        // beside the template with a reset transform.
        GameObject go = (GameObject)Instantiate(m_channelPaySlot);
        go.name = string.Format("payslot{0}", index);
        go.transform.SetParent(m_channelPaySlot.transform.parent);
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = Vector3.zero;

        go.SetActive(true);

        SelectChannelPaySlotComponent component = go.GetComponent<SelectChannelPaySlotComponent>();
        component.Init(this, method);

        m_listComponents.Add(component);
    }

    #region trigger handle

    void ClearTriggers()
    {
        UIEventListener.Get(m_button_no).onClick -= OnNoClick;
    }

    void AddTrigger()
    {
        UIEventListener.Get(m_button_no.gameObject).onClick += OnNoClick;
    }

    /// <summary>
    /// The listener is removed before the hiding check, so No can act at most once.
    /// </summary>
    private void OnNoClick(GameObject go)
    {
        ClearTriggers();
        if (m_isHiding)
        {
            return;
        }
        m_isCancel = true;
        HidePanel();
    }

    #endregion

    void ShowPanel()
    {
        m_animation[ANIM_IN].speed = 1;
        m_animation.Rewind(ANIM_IN);
        m_animation.Play(ANIM_IN);
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades");
    }

    /// <summary>
    /// Closes the panel by playing the opening clip backward from its end.
    /// </summary>
    void HidePanel()
    {
        m_isHiding = true;
        m_animation[ANIM_IN].normalizedTime = 1;
        m_animation[ANIM_IN].speed = -1;
        m_animation.Play(ANIM_IN);

        StartCoroutine(HideModalCR());
    }

    IEnumerator HideModalCR()
    {
        while (m_animation.IsPlaying(ANIM_IN))
        {
            yield return null;
        }

        // Unity destroys the object at the end of the frame, so the callback or purchase call
        // below still runs.
        DestroyView();

        if (m_isCancel)
        {
            m_callback.SafeCall(false);
        }
        else
        {
            CommodityManager.Instance.SelectChannelPay(m_commodityConfig, m_isShowPanel, m_isSave, m_callback, m_commodityCount, m_selectMethodId);
        }
    }

    void DestroyView()
    {
        Destroy(this.gameObject);
    }
}
