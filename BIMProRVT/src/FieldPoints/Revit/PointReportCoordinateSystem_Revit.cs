/*
 * Builds report coordinate systems from a Revit document's project location, project base point or
 * survey point by passing a string key and a (location, rotation) pair to the
 * PointReportCoordinateSystem base. Both constructors compute these in static helpers because base
 * constructor arguments are evaluated before the constructor body runs; the body only stores the
 * document.
 */
using System.Linq;
using System.Numerics;

namespace FieldPoints.Revit
{
    public class PointReportCoordinateSystem_Revit : PointReportCoordinateSystem
    {

        private Autodesk.Revit.DB.Document _doc;
        internal const string ProjectLocationPrefix = "Project Location - ";
        internal const string ProjectBasePoint = "ProjectBasePoint";
        internal const string SurveyPoint = "SurveyPoint";
        public PointReportCoordinateSystem_Revit( Autodesk.Revit.DB.Document doc ,Autodesk.Revit.DB.ProjectLocation projectLocation) : base(GetProjectLocationKey(projectLocation), getLocationAndRotation(projectLocation)) 
        {
            this._doc = doc;
        
        }
        public PointReportCoordinateSystem_Revit(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.BasePoint basePoint, string name) : base(name, getLocationAndRotation(basePoint)) 
        {
            this._doc = doc;
        }

        /// <summary>
        /// Project locations are keyed by name with a fixed prefix, so a location named "Internal"
        /// becomes "Project Location - Internal".
        /// </summary>
        internal static string GetProjectLocationKey( Autodesk.Revit.DB.ProjectLocation projectLocation)
        {
            return ProjectLocationPrefix + projectLocation.Name;
        }

        /// <summary>
        /// Takes the first project base point element found by category and names the system with
        /// the fixed ProjectBasePoint key.
        /// </summary>
        public static PointReportCoordinateSystem_Revit CreateBasePointCoordinateSystem(Autodesk.Revit.DB.Document Doc)
        {
            Autodesk.Revit.DB.BasePoint basePoint = new Autodesk.Revit.DB.FilteredElementCollector(Doc).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_ProjectBasePoint).OfType<Autodesk.Revit.DB.BasePoint>().FirstOrDefault();
            return new PointReportCoordinateSystem_Revit(Doc, basePoint, ProjectBasePoint);
        }

        /// <summary>
        /// Same as the base point factory, but uses the shared base point category and the
        /// SurveyPoint key.
        /// </summary>
        public static PointReportCoordinateSystem_Revit CreateSurveyPointCoordinateSystem(Autodesk.Revit.DB.Document Doc)
        {
            Autodesk.Revit.DB.BasePoint basePoint = new Autodesk.Revit.DB.FilteredElementCollector(Doc).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_SharedBasePoint).OfType<Autodesk.Revit.DB.BasePoint>().FirstOrDefault();
            return new PointReportCoordinateSystem_Revit(Doc, basePoint, SurveyPoint);
        }

        /// <summary>
        /// Reads east-west, north-south and elevation as the location and angle-to-true-north as
        /// the rotation, all in Revit's internal units. Any parameter the element lacks reads as 0.
        /// Coordinates are narrowed to float for Vector3, while rotation stays double.
        /// </summary>
        private static (Vector3 Location, double Rotation) getLocationAndRotation(Autodesk.Revit.DB.Element projectLocation)
        {
            float X = (float?)(projectLocation.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.BASEPOINT_EASTWEST_PARAM)?.AsDouble()) ?? 0;
            float Y = (float?)(projectLocation.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM)?.AsDouble()) ?? 0;
            float Z = (float?)(projectLocation.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.BASEPOINT_ELEVATION_PARAM)?.AsDouble()) ?? 0;
            Vector3 location = new Vector3(X, Y, Z);
            double rotation = projectLocation.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.BASEPOINT_ANGLETON_PARAM)?.AsDouble() ?? 0;
            return (location, rotation);
        }
    }
}
