// Stand-in for the SmartFoxServer 2X C# client API: the levels of the client's log messages.
namespace Sfs2X.Logging
{
    public enum LogLevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR
    }
}
