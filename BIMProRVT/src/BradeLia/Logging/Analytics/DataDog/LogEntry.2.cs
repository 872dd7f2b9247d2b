/*
 * Pairs a status and a message with the local time of creation, because DateTime is initialised
 * from DateTime.Now.
 */
using System;

namespace BradeLia.Logging.Analytics.DataDog
{
    public class LogEntry
    {
        public LogEntry(string status, string message)
        {
            Status = status;
            Message = message;
        }

        public string Status { get; set; }
        public string Message { get; set; }
        public DateTime DateTime { get; set; } = DateTime.Now;
    }
}
