using System;
using UnityEngine;

/// <summary>
/// Coin package popup, the coin twin of DiamondPackageView: the first entry of the CoinPackage
/// activity, bought at that entry's price; the close callback reports whether a purchase succeeded.
/// DiamondPackageView fixes its activity and image, so this waits for the packages job.
/// </summary>
public class CoinPackageView : MonoBehaviour
{
    public void Open(Action<bool> closeCallback)
    {
        throw new NotImplementedException();
    }
}
