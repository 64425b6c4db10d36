namespace Branevia.Logging
{
	public class LoggerFactory
	{
		private static ILogger m_unityLogger;

		/// <summary>
		/// Only the first call builds the logger, so its prefix is used for every caller; later
		/// prefixes are ignored.
		/// </summary>
		public static ILogger GetLogger(string p_prefix)
		{
			if (m_unityLogger == null)
			{
				m_unityLogger = new UnityLogger(p_prefix);
			}
			return m_unityLogger;
		}

		public static ILogger GetLogger<T>()
		{
			return GetLogger(typeof(T).Name);
		}
	}
}
