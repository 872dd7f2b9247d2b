/*
 * Outcome codes for a response, with None = 0 as the unset default.
 */
namespace IxviDex.Entities.Messages.ResponseMessages
{
    public enum ResponseStatus
    {
        None = 0,
        Successed = 1,
        Failed = 2,
        Canceled = 3,
        Warning = 4,
        DataRetrieveFailed = 5
    }
}
