namespace LitJson
{
	/// <summary>
	/// Specifies the basic built-in JSON data types
	/// </summary>
	public enum JsonType
	{
		/// <summary>
		/// Null
		/// </summary>
		None = 0,

		/// <summary>
		/// JSON Object
		/// </summary>
		Object,

		/// <summary>
		/// JSON Array
		/// </summary>
		Array,

		/// <summary>
		/// String (enclosed in quotation marks)
		/// </summary>
		String,

		/// <summary>
		/// Number without decimals
		/// </summary>
		Natural,

		/// <summary>
		/// Number with decimals
		/// </summary>
		Real,

		/// <summary>
		/// True/False
		/// </summary>
		Boolean
	}
}
