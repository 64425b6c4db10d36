/*
 * Pairs a log text with its message type.
 */
namespace InControl
{
	public struct LogMessage
	{
		public string text;
		public LogMessageType type;
	}
}
