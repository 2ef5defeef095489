// Stand-in for the Bugly crash-report plug-in's BuglyAgent, written here from the calls the app
// makes; not the plug-in's code. There is no report server: it keeps the user id and whether its
// exception handler is on, and sends nothing.
public static class BuglyAgent
{
    private static string sUserId;
    private static bool sHandling;

    public static void SetUserId(string userId) { sUserId = userId; }
    public static void EnableExceptionHandler() { sHandling = true; }
}
