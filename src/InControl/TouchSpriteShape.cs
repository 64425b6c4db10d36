namespace InControl
{
	/// <summary>
	/// The type of sprite to build a touch control piece with.
	/// </summary>
	public enum TouchSpriteShape
	{
		/// <summary>
		/// An oval.
		/// </summary>
		Oval,

		/// <summary>
		/// A rectangle.
		/// </summary>
		Rectangle
	}
}
