/*
 * Holds the Revit-side state shared by field point view models: the owning document, the raw
 * origin in internal feet and the element's category. UpdateCoordinates converts that origin into
 * the chosen coordinate system and publishes X, Y and Z. GetPointStatus turns stored description
 * text back into a status through a map built once per process.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.FieldPoints.PointManager.ViewModels;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Extensions;
using XYZ = Autodesk.Revit.DB.XYZ;
using Point = BradeLia.Maths.Geometry.Point;

namespace FieldPoints.PointManager.Revit
{
    public abstract class FieldPointViewModel_Revit : FieldPointViewModel
    {
        /// <summary>
        /// Maps each status to its description text, as built from the enum once by the static
        /// constructor.
        /// </summary>
        protected static readonly Dictionary<FieldPointStatus, string> _statusMap;

        public Document Document { get; private set; }

        public XYZ InitialCoordinates { get; protected set; }

        public abstract Element RevitElement { get; }

        public BuiltInCategory RevitElementCategory { get; protected set; }

        static FieldPointViewModel_Revit()
        {
            _statusMap = EnumExtensions.GetDescriptionMap<FieldPointStatus>();
        }

        public FieldPointViewModel_Revit() { }

        public FieldPointViewModel_Revit(Document document) : this()
        {
            Document = document;
        }

        /// <summary>
        /// InitialCoordinates must be set first. The point is mapped out of the coordinate system,
        /// wrapped as decimal-feet lengths at the given precision, and then switched to _units for
        /// display.
        /// </summary>
        public override void UpdateCoordinates(PointManagerCoordinateSystem coordinateSystem, int precision)
        {
            Point p = new Point(InitialCoordinates.X, InitialCoordinates.Y, InitialCoordinates.Z);
            var point = coordinateSystem.GetUnTransformedPoint(p);

            X = new Length(point.X, LengthUnits.DecimalFeet, precision: precision);
            Y = new Length(point.Y, LengthUnits.DecimalFeet, precision: precision);
            Z = new Length(point.Z, LengthUnits.DecimalFeet, precision: precision);

            X.Units = _units;
            Y.Units = _units;
            Z.Units = _units;

            NotifyPropertyChanged("X");
            NotifyPropertyChanged("Y");
            NotifyPropertyChanged("Z");
        }

        /// <summary>
        /// Blank text gives None. Any other text is matched case-insensitively against the
        /// descriptions. Text with no match yields the default value of FieldPointStatus, because
        /// FirstOrDefault returns an empty pair.
        /// </summary>
        protected FieldPointStatus GetPointStatus(string pointStatusString)
        {
            if (string.IsNullOrWhiteSpace(pointStatusString))
            {
                return FieldPointStatus.None;
            }

            var found = _statusMap.FirstOrDefault(s => string.Equals(s.Value, pointStatusString, System.StringComparison.OrdinalIgnoreCase));

            return found.Key;
        }
    }
}
