using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Kept across scene loads by ActivityManager: shows a package popup (by gift type) a moment
/// later, then hands the close callback on.
/// </summary>
public class PopupDelayHelper : MonoBehaviour
{
    private const float POPUP_DELAY = 0.5f;

    public void ShowPopup(string giftType, Action closeCallback)
    {
        StartCoroutine(ShowPopupCR(giftType, closeCallback));
    }

    private IEnumerator ShowPopupCR(string giftType, Action closeCallback)
    {
        yield return new WaitForSeconds(POPUP_DELAY);
        ActivityManager.instance.ShowPackagePopupView(giftType, closeCallback);
    }
}
