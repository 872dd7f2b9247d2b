/*
 * Reports a shared parameter load outcome as a failure flag plus message.
 */
namespace BradeLia.Revit.SharedParameters
{
    internal class SharedParameterLoadResult
    {
        internal bool LoadFailed { get; private set; }

        internal string Message { get; private set; }

        internal static SharedParameterLoadResult Succeeded => new SharedParameterLoadResult() 
            { LoadFailed = false, Message = nameof(Succeeded) };

        /// <summary>
        /// Any string converts to a failed result, so callers can return plain error messages.
        /// </summary>
        public static implicit operator SharedParameterLoadResult(string failMessage)
        {
            return new SharedParameterLoadResult() { LoadFailed = true, Message = failMessage };
        }
    }
}
