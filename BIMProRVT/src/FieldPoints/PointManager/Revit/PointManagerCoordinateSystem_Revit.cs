using System;
using System.Linq;

using Autodesk.Revit.DB;

using BradeLia.Revit.VectorMath;

using Point = BradeLia.Maths.Geometry.Point;
using ValueTupleLTD = System.ValueTuple<BradeLia.Maths.Geometry.Point, double>;

namespace FieldPoints.PointManager.Revit
{
    /// <summary>
    /// Represents a coordinate system for the Revit implementation.
    /// </summary>
    /// <seealso cref="PointManagerCoordinateSystem" />
    public class PointManagerCoordinateSystem_Revit : PointManagerCoordinateSystem
    {
        /// <summary>
        /// Coordinate system names are built from these constants, so changing one changes the key
        /// under which an existing system is found or shown.
        /// </summary>
        internal const string SurveyPointPrefix = "Survey Point - ";
        internal const string ProjectBasePoint = "Project Base Point";
        internal const string ModelOriginPoint = "Model Origin Point";
        internal const string ActiveSurveyPoint = "Survey Point";

        /// <summary>
        /// Kept for derived or later use; the base class receives only the name and the location
        /// and rotation pair.
        /// </summary>
        private readonly Document _document;

        /// <summary>
        /// Initializes a new instance of the <see cref="PointManagerCoordinateSystem_Revit"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="projectLocation">The project location.</param>
        public PointManagerCoordinateSystem_Revit(Document document, ProjectLocation projectLocation) 
            : base(getProjectLocationKey(projectLocation), getLocationAndRotation(projectLocation)) 
        {
            _document = document;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PointManagerCoordinateSystem_Revit"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="name">The name.</param>
        /// <param name="basePoint">The base point.</param>
        /// <param name="angleToNorth">The angle to north.</param>
        public PointManagerCoordinateSystem_Revit(Document document, string name, Point basePoint, double angleToNorth) 
            : base(name, (basePoint, angleToNorth))
        { 
            _document = document; 
        }

        /// <summary>
        /// Creates the project base point coordinate system.
        /// </summary>
        /// <param name="Document">The document.</param>
        /// <returns></returns>
        public static PointManagerCoordinateSystem_Revit CreateProjectBasePointCoordinateSystem(Document Document)
        {
            // Only the first project base point found is used; a document without one yields null
            // instead of an exception.
            var projBasePt = new FilteredElementCollector(Document)
                .OfCategory(BuiltInCategory.OST_ProjectBasePoint)
                .OfType<BasePoint>()
                .FirstOrDefault();
            if (projBasePt != null)
            {
                // The rotation is passed as zero, so this system is only translated from the
                // internal coordinates, never rotated.
                return new PointManagerCoordinateSystem_Revit(Document, ProjectBasePoint, projBasePt.Position.AsPoint(), 0);
            }

            return null;
        }

        /// <summary>
        /// Creates the model origin point coordinate system.
        /// </summary>
        /// <param name="Document">The document.</param>
        /// <returns></returns>
        public static PointManagerCoordinateSystem_Revit CreateModelOriginPointCoordinateSystem(Document Document)
        {
            // The internal origin is collected by class instead of by category, unlike the project
            // base point lookup above.
            var projBasePt = new FilteredElementCollector(Document)
                .OfClass(typeof(InternalOrigin))
                .OfType<InternalOrigin>()
                .FirstOrDefault();
            if (projBasePt != null)
            {
                return new PointManagerCoordinateSystem_Revit(Document, ModelOriginPoint, projBasePt.Position.AsPoint(), 0);
            }

            return null;
        }

        /// <summary>
        /// Creates the active survey point coordinate system.
        /// </summary>
        /// <param name="Document">The document.</param>
        /// <returns></returns>
        public static PointManagerCoordinateSystem_Revit CreateActiveSurveyPointCoordinateSystem(Document Document)
        {
            // When no active project location is set, null is returned and callers must skip this
            // coordinate system.
            var projLoc = Document.ActiveProjectLocation;
            if (projLoc != null)
            {
                var trans = projLoc.GetTransform();
                var basePt = trans.Origin.AsPoint();
                // The angle is that of the transform's X basis in the XY plane, in radians. For
                // example, a BasisX of (0, 1) gives pi/2.
                var angle = Math.Atan2(trans.BasisX.Y, trans.BasisX.X);
                return new PointManagerCoordinateSystem_Revit(Document, ActiveSurveyPoint, basePt, angle);
            }

            return null;
        }

        /// <summary>
        /// A location named "North" gets the key "Survey Point - North", which keeps it apart from
        /// the fixed names above.
        /// </summary>
        private static string getProjectLocationKey(ProjectLocation projectLocation) => 
            SurveyPointPrefix + projectLocation.Name;

        private static ValueTupleLTD getLocationAndRotation(BasePoint basePoint)
        {
            var location = basePoint.Position.AsPoint();
            // A missing angle parameter falls back to a rotation of zero instead of failing.
            var rotation = basePoint.get_Parameter(BuiltInParameter.BASEPOINT_ANGLETON_PARAM)?.AsDouble() ?? 0;
            return (location, rotation);
        }

        /// <summary>
        /// This mirrors the active survey point calculation, so both kinds of system take their
        /// origin and rotation the same way.
        /// </summary>
        private static ValueTupleLTD getLocationAndRotation(ProjectLocation projectLocation)
        {
            var trans = projectLocation.GetTransform();
            var origin = trans.Origin.AsPoint();
            var angle = Math.Atan2(trans.BasisX.Y, trans.BasisX.X);
            return (origin, angle);
        }
    }
}
