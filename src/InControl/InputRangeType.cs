/*
 * Names the span of values an input can take, from none to everything.
 */
namespace InControl
{
	public enum InputRangeType
	{
		None,
		MinusOneToOne,
		ZeroToOne,
		ZeroToMinusOne,
		ZeroToNegativeInfinity,
		ZeroToPositiveInfinity,
		Everything
	}
}
