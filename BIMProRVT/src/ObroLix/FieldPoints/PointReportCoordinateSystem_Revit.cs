/*
 * Converts Revit points between model coordinates and a report coordinate system chosen by name.
 * GetCoordinateSystems lists the three fixed names and then one key for each project location, and
 * CoordGetter accepts any of those keys. Each CoordGetter call reads the project base point and
 * survey point from the document and rebuilds the location map. It stores them in static fields
 * that the private helpers read, so the helpers use whatever the latest call stored. A name that
 * matches nothing gives back the input unchanged.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.FieldPoints
{
    public class PointReportCoordinateSystem_Revit : PointReportCoordinateSystem
    {
        private Document _doc = null;

        /// <summary>
        /// Static and overwritten on every CoordGetter call, so they are shared by all instances
        /// and hold values from the last document processed.
        /// </summary>
        private static XYZ _projectBasePointPosition = null;
        private static XYZ _projectBasePointCoord = null;
        private static XYZ _surveyPointCoord = null;

        private static Dictionary<string, ProjectLocation> _locationMappings = null;

        public PointReportCoordinateSystem_Revit(Document doc)
        {
            _doc = doc;
        }

        internal override List<string> GetCoordinateSystems()
        {
            List<string> coordinateSystems = new List<string>()
            {
                ProjectBasePoint, //ProjectBase
                SurveyPoint, //SurveyPoint
                ModelOriginPoint // Model Origin
            };

            foreach (ProjectLocation projectLocation in _doc.ProjectLocations)
            {
                coordinateSystems.Add(GetProjectLocationKey(projectLocation));
            }

            return coordinateSystems;
        }

        /// <summary>
        /// Anything that is not a Revit ProjectLocation yields an empty string, which never matches
        /// a location key because every key starts with the prefix.
        /// </summary>
        internal override string GetProjectLocationKey(object projectLocation)
        {
            ProjectLocation revitLocation = projectLocation as ProjectLocation;

            if (revitLocation == null) return string.Empty;

            return GetProjectLocationKey(revitLocation);
        }

        internal static string GetProjectLocationKey(ProjectLocation projectLocation)
        {
            return ProjectLocationPrefix + projectLocation.Name;
        }

        internal XYZ CoordGetter(XYZ input, string coordinateSystemName, bool inverted)
        {
            BasePoint projectBasePoint = new FilteredElementCollector(_doc).OfCategory(BuiltInCategory.OST_ProjectBasePoint).OfType<BasePoint>().FirstOrDefault();
            _projectBasePointPosition = projectBasePoint.Position;
            // The base point's east-west, north-south and elevation parameters become the X, Y and
            // Z of the offset for the ProjectBasePoint system.
            _projectBasePointCoord = new XYZ(projectBasePoint.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM).AsDouble(), projectBasePoint.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM).AsDouble(), projectBasePoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble());

            BasePoint surveyPoint = new FilteredElementCollector(_doc).OfCategory(BuiltInCategory.OST_SharedBasePoint).OfType<BasePoint>().FirstOrDefault();
            _surveyPointCoord = new XYZ(surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM).AsDouble(), surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM).AsDouble(), surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble());


            // The name map is rebuilt on every call, so it always reflects this document and its
            // current locations. Duplicate location names make ToDictionary throw.
            _locationMappings = _doc.ProjectLocations.OfType<ProjectLocation>().ToDictionary(p => GetProjectLocationKey(p), p => p);

            // The checks run in the order below, so the fixed names are tried before any location
            // key.
            bool _isValidProjectBasePointSelected() =>                 (_projectBasePointCoord != null && coordinateSystemName == ProjectBasePoint);
            bool _isValidSurveyPointSelected() =>                      (_surveyPointCoord != null && coordinateSystemName == SurveyPoint);
            bool _isValidModelOriginPointSelected() =>                 (coordinateSystemName == ModelOriginPoint);
            bool _isValidLocationByNameSelected() =>                   (_locationMappings.ContainsKey(coordinateSystemName));


            if (_isValidProjectBasePointSelected())
            {
                return getTranslatedCoord_ProjectBasePoint(input, inverted);
            }
            else if (_isValidSurveyPointSelected())
            {
                return getTranslatedCoord_SurveyPoint(input, inverted);
            }
            else if (_isValidModelOriginPointSelected())
            {
                return getCoord_ModelOriginPoint(_doc, input, inverted);
            }
            else if (_isValidLocationByNameSelected())
            {
                return getTranslatedCoord_NamedLocation(input, coordinateSystemName, inverted);
            }

            return input;
        }

        private static XYZ getTranslatedCoord_ProjectBasePoint(XYZ input, bool inverted)
        {
            // Not inverted adds the offset and inverted subtracts it. Example: input (10, 0, 0)
            // with east-west 100, north-south 200 and elevation 5 gives (110, 200, 5); inverted,
            // it gives (-90, -200, -5).
            if (!inverted) return input.Add(_projectBasePointCoord);

            return input.Subtract(_projectBasePointCoord);
        }

        private static XYZ getTranslatedCoord_SurveyPoint(XYZ input, bool inverted)
        {
            // Same rule as the project base point case, using the survey point's east-west,
            // north-south and elevation values.
            if (!inverted) return input.Add(_surveyPointCoord);

            return input.Subtract(_surveyPointCoord);
        }

        /// <summary>
        /// Not inverted subtracts the project base point position and inverted adds it.
        /// </summary>
        private static XYZ getCoord_ModelOriginPoint(Document doc, XYZ input, bool inverted)
        {
            if (inverted) return input.Add(_projectBasePointPosition);

            return input.Subtract(_projectBasePointPosition);
        }

        private XYZ getTranslatedCoord_NamedLocation(XYZ input, string coordinateSystemName, bool inverted)
        {
            // Inverted applies the location's total transform to the point, and not inverted
            // applies that transform's inverse, so the two directions undo each other.
            if (inverted) return _locationMappings[coordinateSystemName].GetTotalTransform().OfPoint(input);

            return _locationMappings[coordinateSystemName].GetTotalTransform().Inverse.OfPoint(input);
        }
    }
}
