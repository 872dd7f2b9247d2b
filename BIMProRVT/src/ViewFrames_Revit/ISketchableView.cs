using Autodesk.Revit.DB;

namespace ViewFrames_Revit
{
    /// <summary>
    /// A Revit view with the plane and sketch plane that annotations are drawn on.
    /// </summary>
    interface ISketchableView
    {
        View View { get; }
        XYZ Origin { get; }
        Plane Plane { get; }
        SketchPlane SketchPlane { get; }
    }
}
