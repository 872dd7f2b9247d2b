/*
 * Abstract hanger manager for structure attachment that sets its Order to 0 and adds no members of
 * its own.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using DirectShapeControl.Extensions;
using static DirectShapeControl.Static.Constants.Geometry;
using BradeLia.Revit.Utilities;

namespace DirectShapeControl.Utils.Updaters.Managers
{
    internal abstract class StructureAttachmentManager : HangerManager
    {
        public override int Order { get { return 0; } }

        protected StructureAttachmentManager() : base()
        {
        }
    }
}
