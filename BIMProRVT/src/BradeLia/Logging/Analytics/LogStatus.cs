/*
 * Lowercase status strings; Info must match the literal that ResultTracker.DataDogStatus returns.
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
