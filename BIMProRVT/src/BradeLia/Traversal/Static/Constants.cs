/*
 * Holds the small epsilon added to traversal bounding-box offsets.
 */
namespace BradeLia.Traversal.Static
{
    internal static class Constants
    {
        internal static readonly double TRAVERSE_E = 1.0e-6;
    }
}
