/// <summary>
/// The track's reference point on the spline, as a percentage of the whole spline.
/// </summary>
public class CurveSampler
{
	public float ReferenceNodePercentage { get; set; }
}
