using Autodesk.Revit.DB;
using FieldPoints;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using System;

namespace ObroLix.FieldPoints
{
    /// <summary>
    /// One field point of the legacy point report and point conversion, with its coordinates in
    /// report terms: translated into the chosen coordinate system, scaled into the report units and
    /// rounded to the report precision. The coordinate system, units and precision are static, so
    /// they must be set before the points are created.
    /// </summary>
    public class FieldPoint
    {
        #region Report settings

        private static Func<XYZ, string, bool, XYZ> _coordGetter = null;
        private static int _precision = 8;

        /// <summary>
        /// The coordinate system handed to the coordinate getter for every point created.
        /// </summary>
        public static string CoordinateSystem { get; set; } = PointReportCoordinateSystem.ProjectBasePoint;

        /// <summary>
        /// Report units per internal unit (feet): 1 for decimal feet, 12 for decimal inches.
        /// </summary>
        public static double ConversionFactor { get; private set; } = 1;

        public static void SetCoordGetter(Func<XYZ, string, bool, XYZ> coordGetter)
        {
            _coordGetter = coordGetter;
        }

        public static void SetPrecision(int precision)
        {
            _precision = precision;
        }

        /// <summary>
        /// None keeps internal units (factor 1).
        /// </summary>
        public static void SetConversionFactor(PointReportUnits units)
        {
            switch (units)
            {
                case PointReportUnits.DecimalFeet:
                    ConversionFactor = new Length().Conversions[LengthUnits.DecimalFeet];
                    break;
                case PointReportUnits.DecimalInches:
                    ConversionFactor = new Length().Conversions[LengthUnits.DecimalInches];
                    break;
                case PointReportUnits.DecimalMeters:
                    ConversionFactor = new Length().Conversions[LengthUnits.Meters];
                    break;
                case PointReportUnits.SurveyFeet:
                    ConversionFactor = new Length().Conversions[LengthUnits.SurveyFeet];
                    break;
                default:
                    ConversionFactor = 1;
                    break;
            }
        }

        /// <summary>
        /// Translates a point into (or, inverted, out of) the named coordinate system; without a
        /// getter set the point is returned unchanged.
        /// </summary>
        public static XYZ CoordGetter(XYZ input, string coordinateSystemName, bool inverted)
        {
            if (_coordGetter == null) return input;

            return _coordGetter(input, coordinateSystemName, inverted);
        }

        #endregion

        private FamilyInstance _familyInstance = null;

        /// <summary>
        /// Where the point stands in the model, in internal units; null for a point read from a
        /// file.
        /// </summary>
        private XYZ _modelLocation = null;

        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public FieldPointType PointType { get; set; }

        /// <summary>
        /// The text of the point's id parameter (not the element id).
        /// </summary>
        public string ID { get; set; } = string.Empty;

        /// <summary>
        /// The status text as stored on the point, e.g. "Stake Out"; empty when it has none.
        /// </summary>
        public string Status { get; set; } = string.Empty;

        public string OwnerId { get; set; } = string.Empty;

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public bool Nested { get; private set; }
        public string Host { get; private set; } = string.Empty;

        /// <summary>
        /// Whether the point is picked in the dialogs.
        /// </summary>
        public bool Selection { get; set; }

        internal FieldPoint() { }

        public FamilyInstance GetFamilyInstance()
        {
            return _familyInstance;
        }

        /// <summary>
        /// Works X, Y and Z out again from the model location with the current coordinate system,
        /// units and precision; a point read from a file keeps its values.
        /// </summary>
        internal void UpdateCoordinates()
        {
            if (_modelLocation == null) return;

            // The location is moved into the report's coordinate system first, then scaled into
            // the report units and rounded, e.g. 10.123456789 ft at precision 3 gives 10.123.
            XYZ location = CoordGetter(_modelLocation, CoordinateSystem, false);
            X = Math.Round(location.X * ConversionFactor, _precision);
            Y = Math.Round(location.Y * ConversionFactor, _precision);
            Z = Math.Round(location.Z * ConversionFactor, _precision);
        }

        /// <summary>
        /// A point read from a placed instance; null when the instance has no point location.
        /// </summary>
        public static FieldPoint Create(FamilyInstance fieldPointInstance)
        {
            if (fieldPointInstance?.Location is not LocationPoint)
                return null;

            return create(new global::FieldPoints.Revit.FieldPoint(fieldPointInstance, fieldPointInstance.Document), fieldPointInstance);
        }

        /// <summary>
        /// A point nested in a family, placed where the parent instance puts it; its values come
        /// from the parent's parameters.
        /// </summary>
        public static FieldPoint Create(FamilyInstance parentInstance, FamilyInstance nestedFieldPointInstance)
        {
            if (parentInstance == null || nestedFieldPointInstance == null)
                return null;

            return create(new global::FieldPoints.Revit.FieldPoint(parentInstance, nestedFieldPointInstance), nestedFieldPointInstance);
        }

        private static FieldPoint create(global::FieldPoints.Revit.FieldPoint source, FamilyInstance instance)
        {
            var fieldPoint = new FieldPoint()
            {
                _familyInstance = instance,
                _modelLocation = new XYZ(source.X.Value, source.Y.Value, source.Z.Value),
                Name = source.NameDisplay ?? string.Empty,
                Description = source.Description ?? string.Empty,
                PointType = source.PointType,
                ID = source.IDParameter ?? string.Empty,
                Status = source.Status == FieldPointStatus.None ? string.Empty : source.Status.GetDescription(),
                OwnerId = source.OwnerId ?? string.Empty,
                Nested = source.Nested,
                Host = source.Host ?? string.Empty
            };
            fieldPoint.UpdateCoordinates();

            return fieldPoint;
        }
    }
}
