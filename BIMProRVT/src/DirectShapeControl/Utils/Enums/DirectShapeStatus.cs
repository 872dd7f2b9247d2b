/*
 * Internal status result: success, warning or error, numbered 0 to 2.
 */
namespace DirectShapeControl.Utils.Enums
{
    enum DirectShapeStatus
    {
        Success,
        Warning,
        Error
    }
}
