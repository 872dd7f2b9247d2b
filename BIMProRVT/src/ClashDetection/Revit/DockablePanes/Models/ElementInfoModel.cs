using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;

namespace ClashDetection.Revit.DockablePanes.Models
{
    /// <summary>
    /// An element together with its id and unique id, read once so the clash calculation can use
    /// them off the API thread. A missing element (such as the link of a host element) gets id -1
    /// and unique id "-1".
    /// </summary>
    public class ElementInfoModel
    {
        internal const int InvalidId = -1;
        internal const string InvalidUniqueId = "-1";

        public Element Element { get; }
        public int Id { get; }
        public string UniqueId { get; }

        public ElementInfoModel(Element element)
        {
            Element = element;
            Id = element?.Id.GetValue_Integer() ?? InvalidId;
            UniqueId = element?.UniqueId ?? InvalidUniqueId;
        }
    }
}
