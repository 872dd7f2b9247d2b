/*
 * One timestamped line of a tracker's log. DateTime takes the local time when the entry is
 * constructed.
 */
using System;

namespace BradeLia.Logging.Analytics.DataDog
{
    public class LogEntry
    {
        public string Status { get; set; }
        public string Message { get; set; }

        public DateTime DateTime { get; set; } = DateTime.Now;

        public LogEntry(string status, string message)
        {
            this.Status = status;
            this.Message = message;
        }
    }
}
