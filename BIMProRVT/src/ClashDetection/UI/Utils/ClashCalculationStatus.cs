/*
 * Outcome states of a clash calculation, with None as the zero default.
 */
namespace ClashDetection.UI.Utils
{
    public enum ClashCalculationStatus
    {
        None,
        Completed,
        Canceled,
        Failed
    }
}
