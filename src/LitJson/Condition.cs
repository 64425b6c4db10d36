namespace LitJson
{
	/// <summary>
	/// Internal class that represents where processing is currently occuring
	/// </summary>
	internal enum Condition
	{
		/// <summary>
		/// Values are pinned 0 to 4, so InArray is the default.
		/// </summary>
		InArray =    0,
		InObject =   1,
		NotAProperty =   2,
		Property =   3,
		Value =      4
	}
}
