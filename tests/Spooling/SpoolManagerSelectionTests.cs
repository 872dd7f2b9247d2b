using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.ViewModels;
using ObroLix.Spools.Views;
using Xunit;

namespace BIMPro.Tests.Spooling
{
    // The spool manager pane: while its view graphics are isolated, the spools chosen in its list are the ones
    // the active view isolates, and a spool read again after a change keeps its members and its choice.
    public class SpoolManagerSelectionTests
    {
        [Fact]
        public void ChoosingASpoolWhileIsolatedIsolatesItInTheActiveView()
        {
            var document = new Document(Path.Combine(Path.GetTempPath(), "Spool manager test model.rvt"));
            var view = View3D.CreateIsometric(document, ElementId.InvalidElementId);
            var pipe = document.AddElement(new FamilyInstance());
            var spool = AssemblyInstance.Create(document, new List<ElementId> { pipe.Id }, ElementId.InvalidElementId);
            var eventHandler = global::ObroLix.HELPERS.ExternalEventUtils.CreateExternalEventHandler();
            var spoolManager = newSpoolManager(document, new UIDocument(document) { ActiveView = view }, eventHandler);
            spoolManager.Spools.Add(new AssemblyDataModel_Revit(spool, eventHandler, string.Empty, string.Empty, false, true, true));

            spoolManager.IsIsolated = true;
            spoolManager.Spools[0].Selected = true;
            spoolManager.SelectionChanged();
            // The host runs the raised external events on its next idle tick.
            ExternalEvent.RunPending(new UIApplication(document.Application));

            Assert.True(view.TemporaryViewModes.IsModeActive(TemporaryViewMode.TemporaryHideIsolate));
        }

        // With auto refresh on, a spool whose member the host reports as changed is read again from its
        // assembly, so the listed spool keeps all of the assembly's members and its row's selection.
        [Fact]
        public void AChangedMemberStaysInTheListedSpool()
        {
            var document = new Document(Path.Combine(Path.GetTempPath(), "Spool manager refresh test model.rvt"));
            var pipe = document.AddElement(new FamilyInstance());
            var elbow = document.AddElement(new FamilyInstance());
            var spool = AssemblyInstance.Create(document, new List<ElementId> { pipe.Id, elbow.Id }, ElementId.InvalidElementId);
            var eventHandler = global::ObroLix.HELPERS.ExternalEventUtils.CreateExternalEventHandler();
            var spoolManager = newSpoolManager(document, new UIDocument(document), eventHandler);
            spoolManager.Spools.Add(new AssemblyDataModel_Revit(spool, eventHandler, string.Empty, string.Empty, false, true, true));

            spoolManager.UpdateModifiedSpool(pipe.Id);

            var listed = Assert.IsType<AssemblyDataModel_Revit>(Assert.Single(spoolManager.Spools));
            Assert.Equal(spool.Id, listed.AssemblyId);
            Assert.Equal(new[] { pipe.Id, elbow.Id }, listed.MemberIds);
            Assert.False(listed.Selected);
        }

        // The pane's model for the document. Its constructor also makes the list's WPF collection view and takes the
        // WPF dispatcher, which need the Windows desktop runtime; so the test gives the model the fields that
        // constructor sets and these tests use: the document, the spool list and the external event handler.
        private static SpoolManagerDataModel_Revit newSpoolManager(Document document, UIDocument uiDocument, global::ObroLix.HELPERS.ActionableEventHandler eventHandler)
        {
            var model = (SpoolManagerDataModel_Revit)RuntimeHelpers.GetUninitializedObject(typeof(SpoolsManagement.BIMProSpoolManagerDataModel));
            void set(System.Type type, string field, object value) =>
                type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(model, value);
            set(typeof(IViewModel), "fields", new Dictionary<string, object>());
            set(typeof(SpoolManagerDataModel), "<Spools>k__BackingField", new ObservableCollection<AssemblyDataModel>());
            set(typeof(SpoolManagerDataModel_Revit), "<Document>k__BackingField", document);
            set(typeof(SpoolManagerDataModel_Revit), "_uiDoc", uiDocument);
            set(typeof(SpoolManagerDataModel_Revit), "_externalEventHandler", eventHandler);
            return model;
        }
    }
}
