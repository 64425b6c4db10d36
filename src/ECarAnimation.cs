/// <summary>
/// Named car animations: collision sides, drift starts, shake strengths and spins.
/// </summary>
public enum ECarAnimation
{
	CollisionBack,
	CollisionFront,
	CollisionLeft,
	CollisionRight,
	DriftStartLeft,
	DriftStartRight,
	ShakeMedium,
	ShakeStrong,
	ShakeWeak,
	SpinLeft,
	SpinRight,
}
