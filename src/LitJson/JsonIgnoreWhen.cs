using System;

namespace LitJson
{
	/// <summary>
	/// Tells the serializer and deserializer to ignore the field or property.
	/// </summary>
	[Flags]
	public enum JsonIgnoreWhen
	{
		/// <summary>
		/// Never ignore the field or property. Default option.
		/// </summary>
		Never = 0,

		/// <summary>
		/// Ignore the field or property during serialization.
		/// </summary>
		Serializing = 1,

		/// <summary>
		/// Ignore the field or property during deserialization.
		/// </summary>
		Deserializing = 2
	}
}
