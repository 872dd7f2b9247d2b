/*
 * Reports a pipe's final success and failure counts and elapsed time; FileMessageService raises it
 * after its read loop, with the milliseconds from its stopwatch.
 */
using System;

namespace CalviRex.Helpers.EventArguments
{
    public class OnServiceProcessingFinishedEventArgs : EventArgs
    {
        public OnServiceProcessingFinishedEventArgs(string pipeName, int successes, int fails, long elapsedTime)
        {
            PipeName = pipeName;
            Successes = successes;
            Fails = fails;
            ElapsedTime = elapsedTime;
        }

        public string PipeName { get; }

        public int Successes { get; }

        public int Fails { get; }

        public long ElapsedTime { get; }
    }
}
