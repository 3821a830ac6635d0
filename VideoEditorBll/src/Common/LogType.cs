/*
 * Log entry kinds; DEBUG and System go to the debug log.
 */
namespace VideoEditor.Bll.Common
{
    public enum LogType
    {
        System,
        DEBUG,
        Error,
        UserOperation,
        Fatal,
        Exception
    }
}
