// Stand-in for the Bugly crash-report SDK's BuglyAgent: nothing is reported anywhere, each call is logged to the console.
using System;

public static class BuglyAgent
{
    public static void ConfigDebugMode(bool enable) { Console.WriteLine("[Bugly stand-in] ConfigDebugMode(" + enable + ")"); }

    public static void EnableExceptionHandler() { Console.WriteLine("[Bugly stand-in] EnableExceptionHandler()"); }
}
