/*
 * Tagged logging calls whose bodies are empty, so calling them produces no output.
 */
using UnityEngine;

public static class IOSDebug
{
    public static void Log(string p_tag, string p_message)
    {

    }

    public static void LogFormat(string p_tag, string p_message, params object[] args)
    {

    }
}
