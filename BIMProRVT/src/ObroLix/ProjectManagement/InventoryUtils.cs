using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace ObroLix.ProjectManagement
{
    /// <summary>
    /// Sorts model elements into the inventory's item types.
    /// </summary>
    internal static class InventoryUtils
    {
        /// <summary>
        /// Fabrication parts, pipes, ducts, family instances and assemblies (spools) have their
        /// own type; anything else is OTHER.
        /// </summary>
        internal static ITEM_TYPE GetType(Element element)
        {
            switch (element)
            {
                case FabricationPart _:
                    return ITEM_TYPE.FAB_PART;
                case Pipe _:
                    return ITEM_TYPE.PIPE;
                case Duct _:
                    return ITEM_TYPE.DUCTWORK;
                case FamilyInstance _:
                    return ITEM_TYPE.FAMILY_INSTANCE;
                case AssemblyInstance _:
                    return ITEM_TYPE.SPOOL;
                default:
                    return ITEM_TYPE.OTHER;
            }
        }

        /// <summary>
        /// The element joined to <paramref name="element"/> at <paramref name="connector"/>, or null
        /// when the connector leads nowhere new: elements in <paramref name="visited"/>, the element
        /// itself and logical connections (systems) are skipped. From a turning element
        /// (<paramref name="isTurningElement"/>) only a run's end is followed; from a straight-through
        /// element a part sitting on a run's side (a tap or O-let) is found too. With
        /// <paramref name="addToVisited"/> the element found is added to <paramref name="visited"/>.
        /// </summary>
        internal static Element GetNextConnectedElement(Connector connector, Element element, ref List<ElementId> visited,
            bool addToVisited, bool isTurningElement = false)
        {
            foreach (Connector connectedTo in connector.AllRefs)
            {
                if (connectedTo.ConnectorType != ConnectorType.End
                    && (isTurningElement || connectedTo.ConnectorType != ConnectorType.Curve))
                {
                    continue;
                }

                var owner = connectedTo.Owner;
                if (owner == null || owner.Id == element.Id || visited.Contains(owner.Id))
                {
                    continue;
                }

                if (addToVisited)
                {
                    visited.Add(owner.Id);
                }
                return owner;
            }

            return null;
        }
    }
}
