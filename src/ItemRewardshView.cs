/*
 * Builds the reward text from a FreeGiftResource, with one localized line per positive currency
 * and one per item. It also wires the close button and an optional help button.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "ItemRewards" panel listing a reward; callback runs when it closes.
/// </summary>
public class ItemRewardshView : MonoBehaviour
{
    [SerializeField]
    private Text m_text_rewards;
    [SerializeField]
    private GameObject m_button_close;
    [SerializeField]
    private GameObject m_button_question;

    private Action m_callback;

    public void Init(FreeGiftResource awards, Action callback, UIEventListener.VoidDelegate questionClicked)
    {
        m_callback = callback;
        StringBuilder s = new StringBuilder();
        // A currency line appears only when its amount is above zero. For example, coin 500 adds
        // the localized coin name followed by " x500".
        if (awards.coin > 0) s.AppendFormat("{0} x{1}\n", TextLocalization.Localize("coin"), awards.coin);
        if (awards.diamond > 0) s.AppendFormat("{0} x{1}\n", TextLocalization.Localize("diamond"), awards.diamond);
        if (awards.power > 0) s.AppendFormat("{0} x{1}\n", TextLocalization.Localize("strength"), awards.power);
        if (awards.exp > 0) s.AppendFormat("{0} x{1}\n", TextLocalization.Localize("exp"), awards.exp);
        if (awards.honor > 0) s.AppendFormat("{0} x{1}\n", TextLocalization.Localize("honor"), awards.honor);
        if (awards.items != null)
            for (int i = 0; i < awards.items.Length; i++)
            {
                // When an item has no config, its numeric id is shown in place of a name.
                ItemConfig config = ItemManager.Instance.GetItemConfig(awards.items[i].id);
                s.AppendFormat("{0} x{1}\n", config != null ? config.Name : awards.items[i].id.ToString(), awards.items[i].num);
            }
        // TrimEnd drops the newline after the last line. When nothing was awarded, the text is
        // empty.
        m_text_rewards.text = s.ToString().TrimEnd('\n');
        UIEventListener.Get(m_button_close).onClick = OnCloseClick;
        // The question button is hidden when no handler is given, but the handler is assigned
        // either way.
        m_button_question.SetActive(questionClicked != null);
        UIEventListener.Get(m_button_question).onClick = questionClicked;
    }

    private void OnCloseClick(GameObject go)
    {
        // Unity delays Destroy until the end of the frame, so the callback still runs while this
        // view exists.
        Destroy(gameObject);
        m_callback.SafeCall();
    }
}
