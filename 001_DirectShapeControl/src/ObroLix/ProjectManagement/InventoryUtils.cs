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
    }
}
