using System.Collections.Generic;

namespace Branevia.Logging
{
	public class LoggerFactory
	{
		private static Dictionary<string, ILogger> m_unityLoggers = new Dictionary<string, ILogger>();

		/// <summary>
		/// One logger per prefix, built on the first call with that prefix.
		/// </summary>
		public static ILogger GetLogger(string p_prefix)
		{
			ILogger logger;
			if (!m_unityLoggers.TryGetValue(p_prefix, out logger))
			{
				logger = new UnityLogger(p_prefix);
				m_unityLoggers[p_prefix] = logger;
			}
			return logger;
		}

		public static ILogger GetLogger<T>()
		{
			return GetLogger(typeof(T).Name);
		}
	}
}
