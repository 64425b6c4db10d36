using UnityEngine;

/// <summary>
/// Coin package popup: the diamond package popup on the CoinPackage activity and its picture.
/// </summary>
public class CoinPackageView : DiamondPackageView
{
    protected override int ActivityId { get { return (int)ActivityID.CoinPackage; } }

    protected override Texture PackageTexture { get { return ActivityManager.instance.CoinPackageTexture; } }
}
