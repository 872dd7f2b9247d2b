using System;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;

namespace BradeLia.Common
{
    /// <summary>
    /// Handles the known Polly AsyncTimeoutEngine NullReferenceException bug.
    /// See: https://github.com/App-vNext/Polly/issues/1043
    /// </summary>
    public static class PollyTimeoutBugHandler
    {
        /// <summary>
        /// Keeps the handlers subscribed at most once; a second subscription would run each handler
        /// twice per event.
        /// </summary>
        private static bool _isRegistered = false;

        /// <summary>
        /// Registers global exception handling for the Polly timeout bug.
        /// Should be called once during application startup, before any Polly operations.
        /// </summary>
        public static void Register()
        {
            // Repeat calls are no-ops, so the single removal in Unregister detaches fully.
            if (_isRegistered)
                return;

            // Handle unobserved task exceptions (most common case)
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

            // Handle first chance exceptions for comprehensive coverage
            AppDomain.CurrentDomain.FirstChanceException += OnFirstChanceException;

            _isRegistered = true;
            // Handler registered - silent operation
        }

        /// <summary>
        /// Unregisters the global exception handling.
        /// </summary>
        public static void Unregister()
        {
            if (!_isRegistered)
                return;

            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
            AppDomain.CurrentDomain.FirstChanceException -= OnFirstChanceException;

            _isRegistered = false;
            // Handler unregistered - silent operation
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Only matching exceptions are marked observed; all others keep the runtime's default
            // unobserved handling.
            if (IsPollyTimeoutBug(e.Exception))
            {
                // Suppress the unobserved exception
                e.SetObserved();
                // Suppressed Polly timeout bug - silent operation
            }
        }

        /// <summary>
        /// First-chance handlers see every thrown exception before any catch runs and cannot
        /// suppress it, so this handler only inspects.
        /// </summary>
        private static void OnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            // Only inspect first chance exceptions that are from Polly AsyncTimeoutEngine
            if (e.Exception is NullReferenceException nre && IsPollyOptimisticTimeoutBug(nre))
            {
                var stackInfo = nre.StackTrace?.Length > 0 ? nre.StackTrace.Substring(0, Math.Min(200, nre.StackTrace?.Length ?? 0)) : "No stack trace";
                // Polly AsyncTimeoutEngine NRE detected - silent operation
            }
        }

        /// <summary>
        /// Safely executes an async operation with timeout protection.
        /// Use this as an alternative to direct Timeout policy usage.
        /// </summary>
        /// <typeparam name="T">Return type</typeparam>
        /// <param name="action">The async operation to execute</param>
        /// <returns>The result of the operation</returns>
        public static async Task<T> SafeExecuteAsync<T>(Func<Task<T>> action)
        {
            // Matching exceptions become a TimeoutException with the original kept as the inner
            // exception; all other exceptions propagate unchanged.
            try
            {
                // The catch and rethrow run off the caller's context; the caller's own await still
                // resumes on its context.
                return await action().ConfigureAwait(false);
            }
            catch (NullReferenceException nre) when (IsPollyOptimisticTimeoutBug(nre))
            {
                // Suppressed Polly timeout bug - converting to TimeoutException
                throw new TimeoutException("The operation timed out (Polly Optimistic timeout bug detected in external library)", nre);
            }
        }

        /// <summary>
        /// Safely executes an async operation with timeout protection.
        /// </summary>
        /// <param name="action">The async operation to execute</param>
        public static async Task SafeExecuteAsync(Func<Task> action)
        {
            try
            {
                await action().ConfigureAwait(false);
            }
            catch (NullReferenceException nre) when (IsPollyOptimisticTimeoutBug(nre))
            {
                // Suppressed Polly timeout bug - converting to TimeoutException
                throw new TimeoutException("The operation timed out (Polly Optimistic timeout bug detected in external library)", nre);
            }
        }

        private static bool IsPollyTimeoutBug(Exception exception)
        {
            // One matching inner exception is enough, even alongside others. Nested
            // AggregateExceptions are not searched.
            if (exception is AggregateException aggregateEx)
            {
                foreach (var innerEx in aggregateEx.InnerExceptions)
                {
                    if (innerEx is NullReferenceException nre && IsPollyOptimisticTimeoutBug(nre))
                    {
                        return true;
                    }
                }
            }
            else if (exception is NullReferenceException nre)
            {
                return IsPollyOptimisticTimeoutBug(nre);
            }
            return false;
        }

        private static bool IsPollyOptimisticTimeoutBug(NullReferenceException nre)
        {
            if (nre == null || nre.StackTrace == null)
                return false;

            // Detection rests only on the stack-trace text. Both markers must appear, matching is
            // case-sensitive, and a null trace never matches.
            return nre.StackTrace.Contains("AsyncTimeoutEngine") &&
                   nre.StackTrace.Contains("onTimeoutAsync");
        }
    }
}
