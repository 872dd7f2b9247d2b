/*
 * Gives each assembly added to the document a newly generated spool unique id. Execute keeps only
 * the AssemblyInstance elements among the added ids. Inside a single transaction, it takes the
 * first member of each assembly whose runtime type name is FamilyInstance and writes a fresh GUID
 * string to that member's spool unique id parameter. Unlike the DirectShapeFeatureUpdater
 * subclasses, it is not gated by the feature switch.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using BradeLia.Revit.Utilities;
using System;
using System.Linq;
using KeyDefs = BradeLia.Data.KeyDefs;

namespace ObroLix.HELPERS.Updaters
{
    internal class SpoolUniqueIdUpdater : IUpdater
    {
        public UpdaterId Id;
        public string Name => "Copy-Paste updater";

        public SpoolUniqueIdUpdater(AddInId appId)
        {
            // The UpdaterId pairs the add-in id with this fixed GUID, which Revit uses to identify
            // the updater.
            Id = new UpdaterId(appId, new Guid("65d1399a-a5e8-4f79-a849-cbda006633c2"));
        }

        public void Execute(UpdaterData data)
        {
            var Document = data.GetDocument();
            var _assemblies = ElementSelections.GetElements(Document,
                                            data.GetAddedElementIds())
                                            .OfType<AssemblyInstance>();

            // All assemblies are updated under one transaction named "Update spool unique id".
            TransactionUtils.WrapInTransaction(Document, () =>
            {
                foreach (var assembly in _assemblies)
                {
                    // Comparing type names matches only objects whose runtime type is exactly
                    // FamilyInstance, so derived types are skipped.
                    var pipe = ElementSelections.GetMembers(assembly, Document)
                            .FirstOrDefault(a => a.GetType().Name == typeof(FamilyInstance).Name) as FamilyInstance;

                    // Assemblies with no FamilyInstance member are left unchanged.
                    if (pipe != null)
                    {
                        pipe.get_Parameter(KeyDefs.BIMPro.FpSpoolUniqueId.GUID)
                            .SetParameterValue(Guid.NewGuid().ToString());
                    }
                }
            }, "Update spool unique id");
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
