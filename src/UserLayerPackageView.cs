/*
 * Shows a one-off package popup built from the first entry of activity 19. Open wires the buy and
 * close buttons, fills the picture and button label, and logs the show event. A successful
 * purchase and a confirmed close both end in CloseSelf. CloseSelf tells ActivityManager the popup
 * is closed, plays the entry clip backwards and, once it stops, runs the close callback and
 * destroys the view.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserLayerPackageView : MonoBehaviour {
    private const string MODAL_ANIM = "pop_up_in";
    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private GameObject m_buyBtn;
    [SerializeField]
    private Text m_buyText;
    [SerializeField]
    private GameObject m_closeBtn;
    [SerializeField]
    private RawImage m_image;

    private ActivityDetailData m_info;
    private System.Action m_closeCallback;

    public void Open(System.Action closeCallback) {
        m_closeCallback = closeCallback;
        UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        UpdateInfo();
        PopupDlogHelper.PopupShow();
    }

    /// <summary>
    /// m_info stays null when the activity has no data entries; then the label keeps its localized
    /// default and BuyHandler does nothing.
    /// </summary>
    private void UpdateInfo() {
        var data = ActivityManager.instance.GetActivityData(19);
        if (data != null && data.data != null && data.data.Length > 0) {
            m_info = data.data[0];
        }

        if (m_image != null) {
            m_image.gameObject.SetActive(true);
            m_image.texture = ActivityManager.instance.UserLayerPackageTexture;
            m_image.SetNativeSize();
        }

        m_buyText.text = TextLocalization.Localize("day_package_buy_btn");
        if (m_info != null) {
            string buyText = m_info.msg;
            if (!string.IsNullOrEmpty(buyText)) {
                m_buyText.text = buyText;
            }
        }
    }

    void BuyHandler(GameObject go) {
        if (m_info != null) {
            PopupDlogHelper.PopupBuy();
            // The entry's price field is what gets passed as the commodity to buy; only a
            // successful result leads to CloseSelf.
            CommodityManager.Instance.BuyUrgentCommodity(m_info.price, BuyCompleteHandler, true, 1);
        }
    }

    private void BuyCompleteHandler(bool success) {
        if (success) {
            PopupDlogHelper.PopupBuySuccess();
            ShowAwardComplete();
        }
    }

    private void ShowAwardComplete() {
        CloseSelf();
    }

    private void CloseHandler(GameObject go) {
        // Closing is not immediate: CloseSelf is handed to the confirm dialog as its final
        // callback, with null for the other one, so the view only closes through the dialog.
        var confirm = HUIManager.Instance.ShowPanel<ConfirmView>("ConfirmPanel", true);
        confirm.Init(TextLocalization.Localize("confirm_close_title"),
                     TextLocalization.Localize("confirm_close_contest"),
                     TextLocalization.Localize("cancel"),
                     TextLocalization.Localize("get_up_close"), null,
                     CloseSelf);
    }

    private void CloseSelf() {
        HideModal();
        ActivityManager.instance.PackagePopupClose();
    }

    private void HideModal() {
        // Starting at the clip's end with speed -1 plays the entry animation backwards as the
        // exit.
        m_animation[MODAL_ANIM].normalizedTime = 1f;
        m_animation[MODAL_ANIM].speed = -1f;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    private System.Collections.IEnumerator HideModalCR() {
        while (m_animation.IsPlaying(MODAL_ANIM)) {
            yield return null;
        }
        m_closeCallback.SafeCall();
        Destroy(gameObject);
    }
}
