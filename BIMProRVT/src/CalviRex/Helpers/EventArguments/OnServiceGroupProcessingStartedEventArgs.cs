/*
 * Extends the started-event data with the job and package ids of a grouped initial message,
 * passing its pipe name as a string, its data type and its Max count to the base constructor.
 */
using IxviDex.Entities.Messages;

namespace CalviRex.Helpers.EventArguments
{
    public class OnServiceGroupProcessingStartedEventArgs : OnServiceProcessingStartedEventArgs
    {
        public OnServiceGroupProcessingStartedEventArgs(GroupedInitialMessage initialMessage)
            : base(initialMessage.PipeName.ToString(), initialMessage.DataType, initialMessage.Max)
        {
            JobId = initialMessage.JobId;
            PackageId = initialMessage.PackageId;
        }

        public string JobId { get; set; }

        public string PackageId { get; set; }
    }
}
