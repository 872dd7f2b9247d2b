/*
 * Two clash category kinds, assemblies and direct-shape hangers, with fixed numeric values.
 */
namespace ClashDetection.UI.Utils
{
    public enum ClashCategoryType
    {
        Assembly = 0,
        DirectShapeHanger = 1
    }
}
