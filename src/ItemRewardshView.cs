using System;
using UnityEngine;

/// <summary>
/// The "ItemRewards" panel listing a reward; callback runs when it closes.
/// </summary>
public class ItemRewardshView : MonoBehaviour
{
    public void Init(FreeGiftResource awards, Action callback, UIEventListener.VoidDelegate questionClicked)
    {
        throw new NotImplementedException();
    }
}
