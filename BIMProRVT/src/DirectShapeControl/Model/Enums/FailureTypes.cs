/*
 * Failure categories, internal because no access modifier is given, with NONE at zero.
 */
namespace DirectShapeControl.Model.Enums
{
    enum FailureTypes
    {
        NONE,
        INSTALLED_FIELD_POINTS,
        MEP_SIZE_CHANGED,
        HANGER_TYPE_CHANGED
    }
}
