/*
 * Holds a hit point and the element hit; either stays null when a search does not set it.
 */
using Autodesk.Revit.DB;

namespace DirectShapeControl.Intersector.Model
{
    internal class IntersectorResult
    {
        internal XYZ NearestPoint { get; set; } = null;
        internal Element NearestElement { get; set; } = null;

        internal IntersectorResult()
        {

        }
    }
}
