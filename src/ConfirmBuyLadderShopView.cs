using System;
using UnityEngine;

/// <summary>
/// Confirmation box of the ladder honor shop; confirmCallback runs when the buy is confirmed.
/// </summary>
public class ConfirmBuyLadderShopView : MonoBehaviour
{
    public void Open(string title, string description, Action confirmCallback)
    {
        throw new NotImplementedException();
    }
}
