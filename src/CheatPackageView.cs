using UnityEngine;

/// <summary>
/// Cheat package popup: the third-pay package popup on the CheatPackage activity and its picture.
/// </summary>
public class CheatPackageView : ThirdPayPackageView
{
	protected override int ActivityId { get { return (int)ActivityID.CheatPackage; } }

	protected override Texture PackageTexture { get { return ActivityManager.instance.CheatPackageTexture; } }
}
