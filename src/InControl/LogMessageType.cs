/*
 * Ranks log messages as info, warning or error.
 */
namespace InControl
{
	public enum LogMessageType
	{
		Info,
		Warning,
		Error
	}
}
