/*
 * Filters log messages by type and level, formats them, and hands each accepted line to the
 * subclass's LogString. Every LogType keeps its own threshold in an array indexed by the enum
 * value. Log formats the message with its params and adds the bracketed prefix when one was given.
 * The shorter overloads route to INFO, WARNING or ERROR at level 0.
 */
using System;

namespace Branevia.Logging
{
	internal abstract class BaseLogger : ILogger
	{
		private int[] m_currentLogLevel;

		private string m_prefix;

		protected BaseLogger(string p_prefix = null)
		{
			// The array is sized by the largest LogType value, not by the number of values, so
			// every enum value can index it directly; all thresholds start at 0.
			int num = 0;
			LogType[] values = (LogType[])Enum.GetValues(typeof(LogType));
			foreach (LogType logType in values)
			{
				int num2 = (int)logType;
				if (num2 > num)
				{
					num = num2;
				}
			}
			m_currentLogLevel = new int[num + 1];
			for (int j = 0; j <= num; j++)
			{
				m_currentLogLevel[j] = 0;
			}
			m_prefix = p_prefix;
		}

		public void SetLogLevel(LogType p_type, int p_level)
		{
			m_currentLogLevel[(int)p_type] = p_level;
		}

		public void SetLogLevel(int p_level)
		{
			LogType[] values = (LogType[])Enum.GetValues(typeof(LogType));
			foreach (LogType logType in values)
			{
				SetLogLevel(logType, p_level);
			}
		}

		public int GetLogLevel(LogType p_type)
		{
			return m_currentLogLevel[(int)p_type];
		}

		public void Log(LogType p_type, int p_level, string p_message, params object[] p_params)
		{
			// A message passes when its level is at least the type's threshold. With the WARNING
			// threshold set to 2, LogWarning(1, ...) is dropped and LogWarning(3, ...) is written.
			// The level-0 overloads pass only while the threshold is 0 or below.
			if (p_level >= m_currentLogLevel[(int)p_type])
			{
				// string.Format runs even with no params, so a message containing single literal
				// braces throws FormatException; write them as {{ and }}.
				string text = string.Format(p_message, p_params);
				if (m_prefix != null)
				{
					// A prefix of "Net" turns "ready" into "[Net] ready".
					string p_message2 = string.Format("[{0}] ", m_prefix) + text;
					LogString(p_type, p_message2);
				}
				else
				{
					LogString(p_type, text);
				}
			}
		}

		public void Log(int p_level, string p_message, params object[] p_params)
		{
			Log(LogType.INFO, p_level, p_message, p_params);
		}

		public void Log(string p_message, params object[] p_params)
		{
			Log(0, p_message, p_params);
		}

		public void LogWarning(int p_level, string p_message, params object[] p_params)
		{
			Log(LogType.WARNING, p_level, p_message, p_params);
		}

		public void LogWarning(string p_message, params object[] p_params)
		{
			LogWarning(0, p_message, p_params);
		}

		public void LogError(int p_level, string p_message, params object[] p_params)
		{
			Log(LogType.ERROR, p_level, p_message, p_params);
		}

		public void LogError(string p_message, params object[] p_params)
		{
			LogError(0, p_message, p_params);
		}

		protected abstract void LogString(LogType p_type, string p_message);
	}
}
