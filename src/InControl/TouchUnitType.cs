namespace InControl
{
	/// <summary>
	/// Measure type for touch controls.
	/// </summary>
	public enum TouchUnitType
	{
		/// <summary>
		/// Values are a percentage of the screen's smallest dimension.
		/// </summary>
		Percent,

		/// <summary>
		/// Values are in screen pixels.
		/// </summary>
		Pixels
	}
}
