/*
 * Outcome of a run: a status, a message, success and failure counts, and a duration, which is also
 * offered in nanoseconds.
 */
using System;
using System.ComponentModel;

namespace BradeLia.Logging.Analytics
{
    public class Results
    {
        public enum Status
        {
            [Description("None")]
            None,
            [Description("Succeeded")]
            Succeeded,
            [Description("Cancelled")]
            Cancelled,
            [Description("Failed")]
            Failed
        }
        public string Message { get; set; }
        public int SuccessCount { get; set; }
        public int FailCount { get; set; }
        /// <summary>
        /// Defaults to None, the zero value, when never set.
        /// </summary>
        public Status ResultStatus { get; set; }
        public TimeSpan Duration { get; set; }
        public long Duration_NanoSeconds
        {
            get
            {
                long num = 0L;
                try
                {
                    // One millisecond is a million nanoseconds, rounded up, so 1.5 ms gives
                    // 1,500,000. A duration too large for a long makes Convert.ToInt64 throw, and
                    // the getter then returns 0.
                    num = Convert.ToInt64(Math.Ceiling(Duration.TotalMilliseconds * 1000000.0));
                }
                catch (Exception) { }
                return num;
            }
        }

        public Results() { }

        public Results(Status result, string message, int successCount, int failCount)
        {
            Message = message;
            SuccessCount = successCount;
            FailCount = failCount;
            ResultStatus = result;
        }
    }
}
