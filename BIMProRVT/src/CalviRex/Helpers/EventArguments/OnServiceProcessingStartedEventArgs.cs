/*
 * Announces that a pipe has started delivering data, giving its data type and the number of
 * messages, Max, that the service will read.
 */
using System;

namespace CalviRex.Helpers.EventArguments
{
    public class OnServiceProcessingStartedEventArgs : EventArgs
    {
        public OnServiceProcessingStartedEventArgs(string pipeName, string dataType, int max)
        {
            PipeName = pipeName;
            DataType = dataType;
            Max = max;
        }

        public string PipeName { get; }

        public string DataType { get; }

        public int Max { get; }
    }
}
