using Autodesk.Revit.DB;
using ClashDetection.UI.Models;
using ClashDetection.UI.Utils;
using ClashDetection.UI.ViewModels;
using BradeLia.Maths.Units;

namespace ClashDetection.Revit.DockablePanes.ViewModels
{
    /// <summary>
    /// A clash between two model elements, whose sides are looked up again in the document (or
    /// in the link they come from) when a stored test is loaded.
    /// </summary>
    public class ClashViewModel_Revit : ClashViewModel
    {
        #region Constructors

        public ClashViewModel_Revit(Document document, ClashModel model) : base(model)
        {
            ItemDetails = getElementViewModel(document, model.ItemDetails);
            ClashInformation = getElementViewModel(document, model.ClashInformation);
        }

        /// <summary>
        /// <paramref name="distance"/> is in decimal feet; it is shown in feet and fractional inches.
        /// </summary>
        public ClashViewModel_Revit(ClashElementViewModel_Revit itemDetails, ClashElementViewModel_Revit clashInformation, string level, string location, double distance, ClashSeverity severity)
        {
            ItemDetails = itemDetails;
            ClashInformation = clashInformation;
            Level = level;
            Location = location;
            Distance = new Length(distance, LengthUnits.DecimalFeet) { Units = LengthUnits.FractionalFootInches };
            Severity = severity;
            Reviewed = false;
        }

        #endregion

        #region Element Descriptions

        /// <summary>
        /// The family name (or, without a family, the category name) and the type name of the
        /// element; the element's own name stands in for a missing part.
        /// </summary>
        public static (string, string) GetNameType(Element element)
        {
            if (element == null)
                return (string.Empty, string.Empty);

            var elementType = element.Document?.GetElement(element.GetTypeId()) as ElementType;
            var name = elementType?.FamilyName;
            if (string.IsNullOrEmpty(name))
                name = element.Category?.Name ?? element.Name;

            var type = elementType?.Name;
            if (string.IsNullOrEmpty(type))
                type = element.Name;

            return (name ?? string.Empty, type ?? string.Empty);
        }

        /// <summary>
        /// The name of the element's level, or an empty string for an element with none.
        /// </summary>
        public static string GetLevelName(Element element)
        {
            if (element?.Document == null || element.LevelId == null || element.LevelId == ElementId.InvalidElementId)
                return string.Empty;

            return (element.Document.GetElement(element.LevelId) as Level)?.Name ?? string.Empty;
        }

        /// <summary>
        /// The level name followed by the element's location (its point, the middle of its curve,
        /// or the center of its bounding box) in feet and fractional inches, e.g.
        /// "Level 1: X 10' 0", Y 2' 6", Z 9' 0"".
        /// </summary>
        public static string GetFullLocationString(Element element, string level)
        {
            var point = getLocationPoint(element);
            if (point == null)
                return level ?? string.Empty;

            string format(double value) => new Length(value, LengthUnits.DecimalFeet) { Units = LengthUnits.FractionalFootInches }.DisplayValue;
            var location = $"X {format(point.X)}, Y {format(point.Y)}, Z {format(point.Z)}";

            return string.IsNullOrEmpty(level) ? location : $"{level}: {location}";
        }

        private static XYZ getLocationPoint(Element element)
        {
            if (element == null)
                return null;

            if (element.Location is LocationPoint locationPoint)
                return locationPoint.Point;

            if (element.Location is LocationCurve locationCurve && locationCurve.Curve != null)
                return locationCurve.Curve.Evaluate(0.5, true);

            var box = element.get_BoundingBox(null);
            return box == null ? null : (box.Min + box.Max) / 2.0;
        }

        #endregion

        /// <summary>
        /// Finds the stored element again: in the link named by LinkUniqueId when that link is in
        /// the document, otherwise in the document itself. The stored ids and status are kept; an
        /// element no longer found is marked deleted.
        /// </summary>
        private static ClashElementViewModel_Revit getElementViewModel(Document document, ClashElementModel model)
        {
            if (model == null)
                return null;

            var linkInstance = string.IsNullOrEmpty(model.LinkUniqueId) ? null : document?.GetElement(model.LinkUniqueId) as RevitLinkInstance;
            var elementDocument = linkInstance != null ? linkInstance.GetLinkDocument() : document;
            var element = string.IsNullOrEmpty(model.UniqueId) ? null : elementDocument?.GetElement(model.UniqueId);

            var elementViewModel = new ClashElementViewModel_Revit(model.Name, model.Type, element, linkInstance)
            {
                UniqueId = model.UniqueId,
                LinkUniqueId = model.LinkUniqueId
            };

            if (elementViewModel.Status != ClashElementStatus.Deleted)
                elementViewModel.Status = model.Status;

            return elementViewModel;
        }
    }
}
