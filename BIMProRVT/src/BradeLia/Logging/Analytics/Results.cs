/*
 * A plain result record for a command run, holding the message, counts, status and duration, with
 * the duration also exposed in nanoseconds.
 */
using System;
using System.ComponentModel;

namespace BradeLia.Logging.Analytics
{
    public class Results
    {
        public string Message { get; set; }
        public int SuccessCount { get; set; }
        public int FailCount { get; set; }
        public Status ResultStatus { get; set; }
        public TimeSpan Duration { get; set; }

        public long Duration_NanoSeconds
        {
            get
            {
                long elapsed = 0;
                try
                {
                    // Multiplies milliseconds by one million and rounds up, so 1.5 ms gives
                    // 1,500,000. A value too large for a long throws here, and 0 is returned
                    // instead.
                    elapsed = Convert.ToInt64(Math.Ceiling(Duration.TotalMilliseconds * 1000000));
                }
                catch (Exception)
                {

                }

                return elapsed;
            }
        }

        public Results()
        {
        }

        public Results(Status result, string message, int successCount, int failCount)
        {
            Message = message;
            SuccessCount = successCount;
            FailCount = failCount;
            ResultStatus = result;
        }

        public enum Status
        {
            /// <summary>
            /// None is the default until a result is set; ResultTracker turns it into Succeeded
            /// when it has a result list.
            /// </summary>
            [Description("None")]
            None = 0,
            [Description("Succeeded")]
            Succeeded,
            [Description("Cancelled")]
            Cancelled,
            [Description("Failed")]
            Failed,
        };
    }
}
