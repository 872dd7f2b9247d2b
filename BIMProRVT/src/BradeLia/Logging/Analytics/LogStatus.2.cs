/*
 * Lowercase status strings, such as the one passed with tracker error logs.
 */
namespace BradeLia.Logging.Analytics
{
    public class LogStatus
    {
        public const string Error = "error";
        public const string Info = "info";
        public const string Warn = "warn";
        public const string Okay = "okay";
    }
}
