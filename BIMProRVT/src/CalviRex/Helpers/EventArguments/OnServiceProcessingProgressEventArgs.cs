/*
 * Reports a pipe's running success and failure counts after each processed message; unlike the
 * started and finished data, these properties are settable.
 */
using System;

namespace CalviRex.Helpers.EventArguments
{
    public class OnServiceProcessingProgressEventArgs : EventArgs
    {
        public OnServiceProcessingProgressEventArgs(string pipeName, int successes, int fails)
        {
            PipeName = pipeName;
            Successes = successes;
            Fails = fails;
        }

        public string PipeName { get; set; }

        public int Successes { get; set; }

        public int Fails { get; set; }
    }
}
