/*
 * String constants for DataDog alert types; being const, their values are copied into calling
 * assemblies at compile time, so changing one means rebuilding those callers.
 */
using BradeLia.Logging.Analytics.DataDog;

namespace BradeLia.Logging.Analytics.DataDog
{
    public static class AlertType
    {
        public const string Error = "error";
        public const string Warning = "warning";
        public const string Info = "info";
        public const string Success = "success";
        public const string UserUpdate = "user_update";
        public const string Recommendation = "recommendation";
        public const string SnapShot = "snapshot";
    }
}
