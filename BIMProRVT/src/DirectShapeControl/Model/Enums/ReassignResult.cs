/*
 * Outcome of a reassignment, internal by default: success, error or cancel.
 */
namespace DirectShapeControl.Model.Enums
{
    enum ReassignResult
    {
        Success,
        Error,
        Cancel
    }
}
