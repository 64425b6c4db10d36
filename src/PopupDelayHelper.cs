using System;
using UnityEngine;

/// <summary>
/// Kept across scene loads by ActivityManager: shows a package popup (by gift type) a moment
/// later, then hands the close callback on.
/// </summary>
public class PopupDelayHelper : MonoBehaviour
{
    public void ShowPopup(string giftType, Action closeCallback)
    {
        throw new NotImplementedException();
    }
}
