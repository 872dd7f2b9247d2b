/*
 * Groups what anchor placement produced: rod connectors still needing an anchor, anchor instances
 * to update, and legacy attachment instances to delete.
 */
using Autodesk.Revit.DB;
using HangerWorksPro_Revit.FabPartHangerUpdating;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.AnchorPlacement
{
    internal class AnchorPlacementEngineResult
    {
        internal List<FabPartRod> ConnectorsRequiringNewAnchors { get; set; } = new List<FabPartRod>();
        internal List<FamilyInstance> AnchorsToUpdate { get; set; } = new List<FamilyInstance>();
        internal List<FamilyInstance> LegacyAttachmentsToDelete { get; set; } = new List<FamilyInstance>();
    }
}
