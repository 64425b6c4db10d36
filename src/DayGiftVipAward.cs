/*
 * Shows one daily gift reward twice, in a normal slot and a VIP slot, with the same icon and
 * count. Open fills both slots, Start wires the close button, and closing plays the pop-up
 * animation backwards, then a coroutine waits for it to finish before destroying the whole object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DayGiftVipAward : MonoBehaviour
{
    #region 常量
    private const string MODAL_ANIM = "pop_up_in";
    #endregion

    #region 序列化字段
    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private Image m_normalItemIcon;
    [SerializeField]
    private Text m_normalItemCount;
    [SerializeField]
    private Image m_vipItemIcon;
    [SerializeField]
    private Text m_vipItemCount;
    [SerializeField]
    private GameObject m_closeBtn;
    #endregion

    #region Unity回调
    private void Start()
    {
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
    }
    #endregion

    #region public


    /// <summary>
    /// Only one reward is shown, because each later check overwrites icon and num: honor beats the
    /// first item, which beats diamond, which beats coin. With coin 100 and diamond 5, the view
    /// shows the diamond sprite and 5. If nothing is positive and items is null or empty, icon
    /// stays null and both slots keep their prefab contents.
    /// </summary>
    public void Open(FreeGiftResource awardInfo)
    {
        Sprite icon = null;
        int num = 0;
        if (awardInfo.coin > 0)
        {
            icon = SpriteHelper.GetCoinSprite();
            num = awardInfo.coin;
        }
        if(awardInfo.diamond > 0)
        {
            icon = SpriteHelper.GetDiamondSprite();
            num = awardInfo.diamond;
        }
        if (awardInfo.items != null && awardInfo.items.Length > 0)
        {
            icon = SpriteHelper.GetItemSprite(ItemManager.Instance.GetItemConfig(awardInfo.items[0].id));
            num = awardInfo.items[0].num;
        }
        if(awardInfo.honor > 0)
        {
            icon = SpriteHelper.GetHonorSprite();
            num = awardInfo.honor;
        }
        if(icon != null)
        {
            // Both slots are sized from the normal icon's rect, so the VIP icon assumes the same
            // layout size.
            var rawSize = m_normalItemIcon.rectTransform.rect.size;
            SpriteHelper.SetImageRawRate(rawSize, m_normalItemIcon, icon);
            m_normalItemCount.text = num.ToString();
            SpriteHelper.SetImageRawRate(rawSize, m_vipItemIcon, icon);
            m_vipItemCount.text = num.ToString();
        }
    }
    #endregion

    #region private

    private void CloseHandler(GameObject go)
    {
        HideModal();
    }

    private void HideModal()
    {
        // Starting at the clip's end with speed -1 plays the entry animation in reverse as the
        // closing effect.
        m_animation[MODAL_ANIM].normalizedTime = 1.0f;
        m_animation[MODAL_ANIM].speed = -1.0f;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        // Polls once per frame, so the object is destroyed only after the reverse clip stops.
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        DestroyView();
    }

    private void DestroyView()
    {
        Destroy(this.gameObject);
    }
    #endregion
}
