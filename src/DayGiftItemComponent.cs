using System;
using UnityEngine;

/// <summary>
/// One day slot of the sign-in gift panel.
/// </summary>
public class DayGiftItemComponent : MonoBehaviour
{
    public void SetData(ActivityDetailData data)
    {
        throw new NotImplementedException();
    }
}
