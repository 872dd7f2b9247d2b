using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Updaters;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // The plug-in's updater actions: each runs its update in a transaction of its own when the
    // document is not already being changed.
    public class UpdaterActionTests
    {
        // An update that renames the project.
        private class RenameProject : IBIMProUpdaterCommand
        {
            public override string Name => "Rename project";

            public override bool isUpdateNeeded() => true;

            public override void performUpdate(Document doc) => doc.ProjectInformation.Name = "Renamed";

            // The action takes the document (here the sign-in check stops it), then runs its update.
            internal Result Run(Document document)
            {
                ExecuteUpdaterAction(document);
                return RunMethod();
            }
        }

        [Fact]
        public void ASucceededUpdateIsCommitted()
        {
            var document = new Document("Model.rvt");
            var committed = new List<string>();
            document.Application.DocumentChanged += (sender, e) => committed.AddRange(e.GetTransactionNames());

            Assert.Equal(Result.Succeeded, new RenameProject().Run(document));

            Assert.Equal(new[] { "Rename project" }, committed);
        }

        // Attachments whose owner id is blank or unset both go under -1; deleting a hanger still
        // finds the attachments it owns.
        [Fact]
        public void DeletingAHangerFindsItsAttachmentsBesideOnesWithNoOwner()
        {
            var document = new Document("Model.rvt");
            var family = document.AddElement(new Family { Name = "FabPro_Attachment" });
            var symbol = document.AddElement(new FamilySymbol { Family = family });
            var ownerId = new ExternalDefinition { Name = "m_owner_id", GUID = global::BradeLia.Data.KeyDefs.BIMPro.FpOwnerId.GUID };
            FamilyInstance attachment(string owner)
            {
                var instance = document.AddElement(new FamilyInstance());
                instance.Symbol = symbol;
                instance.Category = document.GetCategory(new ElementId(BuiltInCategory.OST_GenericModel));
                var parameter = instance.AddParameter(new Parameter(ownerId, StorageType.String));
                if (owner != null)
                    parameter.Set(owner);
                return instance;
            }
            attachment(null);
            attachment(string.Empty);
            attachment("7");

            var action = HangerAttachment_UpdaterAction.Create(new List<ElementId>(), new List<ElementId> { new ElementId(7) }, new List<ElementId>());
            action.ExecuteUpdaterAction(document);

            Assert.True(action.isUpdateNeeded());
        }

        // A duct part whose shown material thickness does not read as a length keeps the
        // thickness stored on it.
        [Fact]
        public void AThicknessThatDoesNotReadAsALengthLeavesTheStoredThickness()
        {
            var document = new Document("Model.rvt");
            var duct = document.AddElement(new FabricationPart());
            duct.Category = document.GetCategory(new ElementId(BuiltInCategory.OST_FabricationDuctwork));
            duct.AddParameter(new Parameter(new InternalDefinition { Name = "Part Material Thickness", BuiltInParameter = (BuiltInParameter)(-1140978) }, StorageType.String)).Set("22 ga");
            var stored = duct.AddParameter(new Parameter(new ExternalDefinition { Name = "m_part_material_thickness", GUID = new System.Guid("609ed1e3-5344-4329-8718-1559fc9b9b69") }, StorageType.Double));
            stored.Set(0.0025);

            SharedParametersUpdater.UpdateGaugeAndPartThickness(document, new[] { duct });

            Assert.Equal(0.0025, stored.AsDouble());
        }
    }
}
