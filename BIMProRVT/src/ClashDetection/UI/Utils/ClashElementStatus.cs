/*
 * Whether a clash element is unchanged, modified or deleted, with fixed values.
 */
namespace ClashDetection.UI.Utils
{
    public enum ClashElementStatus
    {
        Normal = 0,
        Modified = 1,
        Deleted = 2
    }
}
