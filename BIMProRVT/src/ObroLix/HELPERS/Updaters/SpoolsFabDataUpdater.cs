/*
 * Resets the FAB tracking data on every assembly added to the document. Execute keeps only the
 * AssemblyInstance elements among the added ids. For each one it clears the eight spool-specific
 * FAB parameters that currently hold a value, sets the work-item count and spool id to 0, and sets
 * the spool name to the assembly's own name. It runs on every trigger and is not gated by the
 * feature switch.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using BradeLia.Revit.Utilities;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Linq;
using KeyDefs = BradeLia.Data.KeyDefs;

namespace ObroLix.HELPERS.Updaters
{
    internal class SpoolsFabDataUpdater : IUpdater
    {
        public UpdaterId Id;
        public string Name => "Spools FAB data updater";

        /// <summary>
        /// These are the eight FAB parameters that are cleared to an empty string when an assembly
        /// is added.
        /// </summary>
        private SharedParameterDefinition[] SpoolSpecificParameters = new[]
        {
            PropDefs.BIMPro.m_FAB_budget,
            PropDefs.BIMPro.m_FAB_completed_on,
            PropDefs.BIMPro.m_FAB_due_date,
            PropDefs.BIMPro.m_FAB_estimated_time_left,
            PropDefs.BIMPro.m_FAB_hours_left,
            PropDefs.BIMPro.m_FAB_percent_complete,
            PropDefs.BIMPro.m_FAB_status,
            PropDefs.BIMPro.m_FAB_workflow
        };

        public SpoolsFabDataUpdater(AddInId appId)
        {
            Id = new UpdaterId(appId, new Guid("ae4ce9ff-9c02-4c0d-b81e-7eaa94a11570"));
        }

        public void Execute(UpdaterData data)
        {
            var spools = ElementSelections.GetElements(data.GetDocument(),
                                            data.GetAddedElementIds())
                                            .OfType<AssemblyInstance>();
            foreach (var assembly in spools)
            {
                ResetSpoolSpecificParameters(assembly);

                // The null-conditionals skip any of these parameters that the assembly does not
                // have.
                assembly.get_Parameter(PropDefs.BIMPro.m_FAB_work_items_count.Guid)?.Set(0);
                assembly.get_Parameter(PropDefs.BIMPro.m_spool_id.Guid)?.Set(0);
                // The spool name is set to the assembly's own name rather than cleared.
                assembly.get_Parameter(PropDefs.BIMPro.m_spool_name.Guid)?.Set(assembly.Name);
            }
        }

        private void ResetSpoolSpecificParameters(AssemblyInstance assembly)
        {
            SpoolSpecificParameters.ForEach((p) =>
            {
                var property = assembly.get_Parameter(p.Guid);
                // Parameters with no value are left untouched, so only values that are set get
                // overwritten.
                if (property?.HasValue == true)
                {
                    property.Set("");
                }
            });
        }

        public string GetAdditionalInformation()
        {
            return "";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.MEPAccessoriesFittingsSegmentsWires;
        }

        public UpdaterId GetUpdaterId()
        {
            return Id;
        }

        public string GetUpdaterName()
        {
            return Name;
        }
    }
}
