/*
 * Null-aware bool helpers, where null counts as neither true nor false. Also holds a runner that
 * logs any exception from an action to the shared logger and swallows it.
 */
using BradeLia.Logging;

namespace DirectShapeManagement.Utils
{
    public static class DirectShapeManagementUtils
    {
        public static bool IsFalse(this bool? boolValue)
        {
            return boolValue != null && !boolValue.Value;
        }

        public static bool IsTrue(this bool? boolValue)
        {
            return boolValue != null && boolValue.Value;
        }

        public static void LogAndHandle(System.Action action)
        {
            try
            {
                action();
            }
            catch(System.Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }
    }
}
