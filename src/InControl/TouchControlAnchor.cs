namespace InControl
{
	/// <summary>
	/// The location of a touch control relative to its containing canvas.
	/// This forms a 3x3 box, with TopLeft at index 0, BottomRight at index 8, and Center in the middle.
	/// </summary>
	public enum TouchControlAnchor
	{
		/// <summary>
		/// The top left of the canvas.
		/// </summary>
		TopLeft,

		/// <summary>
		/// The center left of the canvas.
		/// </summary>
		CenterLeft,

		/// <summary>
		/// The bottom left of the canvas.
		/// </summary>
		BottomLeft,

		/// <summary>
		/// The top center of the canvas.
		/// </summary>
		TopCenter,

		/// <summary>
		/// The center of the canvas.
		/// </summary>
		Center,

		/// <summary>
		/// The bottom center of the canvas.
		/// </summary>
		BottomCenter,

		/// <summary>
		/// The top right of the canvas.
		/// </summary>
		TopRight,

		/// <summary>
		/// The center right of the canvas.
		/// </summary>
		CenterRight,

		/// <summary>
		/// The bottom right of the canvas.
		/// </summary>
		BottomRight
	}
}
