/*
 * Lets a response carry an ignore flag and test whether an ErrorResponse can be ignored.
 */
namespace IxviDex.Entities.Responses
{
    public interface IIgnorableErrorResponse
    {
        bool IgnoreErrorResponse { get; set; }

        bool IsIgnorableError(ErrorResponse errorResponse);
    }
}
