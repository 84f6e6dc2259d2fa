/*
 * Log severities in ascending order.
 */
namespace XLib
{
    public enum XLogLevel
    {
        Debug = 0,
        Info,
        Warning,
        Error,
        InternalError,
    }
}
