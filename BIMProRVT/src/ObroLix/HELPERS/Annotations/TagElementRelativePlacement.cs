using System.Linq;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Annotations
{
    /// <summary>
    /// Holds an element together with the position manager it is placed relative to; both are kept
    /// as given, with no null check.
    /// </summary>
    internal class TagElementRelativePlacement
    {
        Element _element;
        public ElementPositionManager ElementPositionManager { get; set; }

        /// <summary>
        /// The revit element placed relative to an element position manager
        /// </summary>
        public Element Element { get { return _element; } }

        /// <summary>
        /// Create from element and ElementPositionManager
        /// </summary>
        /// <param name="elementPositionManager">the ElementPositionManager to place the Element relative to</param>
        /// <param name="element">the Element</param>
        public TagElementRelativePlacement(ElementPositionManager elementPositionManager, Element element)
        {
            ElementPositionManager = elementPositionManager;
            _element = element;
        }

    }
}
