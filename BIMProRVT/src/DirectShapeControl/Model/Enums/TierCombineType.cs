/*
 * Where tiers combine: bottom, center or top, set explicitly to 0 to 2.
 */
namespace DirectShapeControl.Model.Enums
{
    public enum TierCombineType
    {
        BOTTOM = 0,
        CENTER = 1,
        TOP = 2
    }
}
