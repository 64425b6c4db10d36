/*
 * Writes each accepted line through HDebug, choosing Log, LogWarning or LogError by LogType; a
 * LogType outside those three prints nothing.
 */
namespace Branevia.Logging
{
	internal class UnityLogger : BaseLogger
	{
		public UnityLogger(string p_prefix)
			: base(p_prefix)
		{
		}

		protected override void LogString(LogType p_type, string p_message)
		{
			switch (p_type)
			{
				case LogType.INFO:
					HDebug.Log(p_message);
					break;
				case LogType.WARNING:
					HDebug.LogWarning(p_message);
					break;
				case LogType.ERROR:
					HDebug.LogError(p_message);
					break;
			}
		}
	}
}
