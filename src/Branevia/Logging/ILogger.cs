/*
 * Declares a logging contract whose levels are kept per LogType and whose messages carry a params
 * argument array. Each of Log, LogWarning and LogError has one overload with an explicit int level
 * and one without.
 */
namespace Branevia.Logging
{
    public interface ILogger
    {
        void SetLogLevel(LogType p_type, int p_level);

        void SetLogLevel(int p_level);

        int GetLogLevel(LogType p_type);

        void Log(LogType p_type, int p_level, string p_message, params object[] p_params);

        void Log(string p_message, params object[] p_params);

        void Log(int p_level, string p_message, params object[] p_params);

        void LogWarning(string p_message, params object[] p_params);

        void LogWarning(int p_level, string p_message, params object[] p_params);

        void LogError(string p_message, params object[] p_params);

        void LogError(int p_level, string p_message, params object[] p_params);
    }

    public enum LogType
    {
        INFO,
        WARNING,
        ERROR
    }
}
