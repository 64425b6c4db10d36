/*
 * Collects a phone number for a product. InitProductId stores the product id and the callback.
 * OnClickBtnOK validates the number and posts it with the product's price, type and amount. A
 * successful post and the close button both end in _HideModal, which reverses the panel clip and
 * destroys the panel after the clip's length before calling back with true.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class HPhoneRecordView : MonoBehaviour
{
    [SerializeField]
    private Text _txtPhone;

    private const string MODAL_ANIM = "panel_in_2";

    /// <summary>
    /// Set while the request is in flight and cleared on failure; it blocks a second
    /// submit.
    /// </summary>
    private bool _isCommiting;
    private int _productId;
    private System.Action<bool> _callback;

    public void InitProductId(int productId, System.Action<bool> callback)
    {
        _productId = productId;
        _callback = callback;
    }

    public void OnClickBtnOK()
    {
        if (_isCommiting)
            return;
        if (_CheckPhone())
        {
            _isCommiting = true;
            var product = CommodityManager.Instance.GetCommodity(_productId);
            CmdUp info = new CmdUp(true);
            info.Add("phone", _txtPhone.text);
            info.Add("productId", _productId);
            info.Add("price", product.Price);
            info.Add("ptype", product.Type);
            info.Add("pcount", product.Amount);

            HClientManager.instance.SendByAuthenticate<object>(HClientManager.URL_RECORD_PHONE, info, (isSuccess, data) =>
            {
                if (isSuccess)
                {
                    HHintPanel.Show(TextLocalization.Localize("phone_record_success"), 3.0f);
                    // 记录本地
                    UserProfilePersistence.Instance.UserProfile.phone = _txtPhone.text;
                    // The accepted number is also written to the local profile before the panel
                    // closes. _isCommiting stays set, so the panel cannot be submitted again while
                    // it closes.
                    _HideModal();
                }
                else
                {
                    HHintPanel.Show(TextLocalization.Localize("phone_record_error"), 3.0f);
                    _isCommiting = false;
                }
            });
        }
        else
        {
            HHintPanel.Show(TextLocalization.Localize("phone_record_phone_error"), 3.0f);
        }
    }

    private bool _CheckPhone()
    {
        string phone = _txtPhone.text;
        if (string.IsNullOrEmpty(phone))
            return false;
        // The length check plus the pattern accept exactly eleven digits starting with 1. The
        // pattern has no end anchor, so the length check is what rules out extra characters.
        if (phone.Length != 11)
            return false;
        return Regex.IsMatch(phone, "^[1]+\\d{10}");
    }

    public void OnClickBtnClose()
    {
        // 次数+1
        UserProfilePersistence.Instance.UserProfile.cancelRecordTimes++;
        // Closing without submitting is counted in the profile before the panel hides.
        _HideModal();
    }

    private void _HideModal()
    {
        Animation modalAnimation = this.GetComponent<Animation>();
        if (modalAnimation != null)
        {
            // Starting from normalized time 1 at speed -1 plays the panel's in-clip backwards as
            // its exit.
            modalAnimation[MODAL_ANIM].normalizedTime = 1f;
        }

        modalAnimation[MODAL_ANIM].speed = -1f;
        modalAnimation.Play(MODAL_ANIM);
        // The wait uses the clip length, so the destroy lands when the reverse playback ends.
        StartCoroutine(_Dispose(modalAnimation[MODAL_ANIM].length));
    }

    private IEnumerator _Dispose(float duration)
    {
        yield return new WaitForSeconds(duration);
        // Destroy takes effect at the end of the frame, so the callback below still runs. It
        // receives true on both the submit and the close path.
        Destroy(this.gameObject);
        _callback.SafeCall(true);
    }
}
