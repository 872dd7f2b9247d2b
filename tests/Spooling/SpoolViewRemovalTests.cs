/*
 * Checks that SpoolBreakingService.RemoveSpoolViews deletes only the views belonging to the given
 * spools. It builds one assembly named "SP-1" and four isometric views, then calls the service
 * with that assembly. It then checks which views still exist.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Spooling_Revit;
using Xunit;

namespace BIMPro.Tests.Spooling
{
    // Breaking or merging a spool deletes the views named after it ("<spool> - <title>").
    public class SpoolViewRemovalTests
    {
        [Fact]
        public void OnlyTheBrokenSpoolsViewsAreDeleted()
        {
            var document = new Document(Path.Combine(Path.GetTempPath(), "Spool view removal test model.rvt"));
            var pipe = document.AddElement(new FamilyInstance());
            var spool = AssemblyInstance.Create(document, new List<ElementId> { pipe.Id }, ElementId.InvalidElementId);
            // The spool's name is taken from AssemblyTypeName, which the view names below are
            // matched against.
            spool.AssemblyTypeName = "SP-1";
            View3D view(string name)
            {
                var view3D = View3D.CreateIsometric(document, ElementId.InvalidElementId);
                view3D.Name = name;
                return view3D;
            }
            var ownView = view("SP-1 - Iso");
            // "SP-10" comes after "SP-9"; "SP-1(1)" is the name conflict resolution gives a spool
            // whose name was taken.
            var tenthSpoolView = view("SP-10 - Iso");
            var renamedSpoolView = view("SP-1(1) - Iso");
            var workingView = view("Working 3D");
            // The active view is one not named after the spool, and it is set on both the document
            // and the UIDocument.
            document.ActiveView = workingView;

            SpoolBreakingService.RemoveSpoolViews(new UIDocument(document) { ActiveView = workingView }, new List<AssemblyInstance> { spool });

            // IsValidObject is false only for the deleted view. "SP-10 - Iso" and "SP-1(1) - Iso"
            // both begin with "SP-1" and are still expected to survive, so a bare prefix match is
            // not enough for deletion.
            Assert.False(ownView.IsValidObject);
            Assert.True(tenthSpoolView.IsValidObject);
            Assert.True(renamedSpoolView.IsValidObject);
            Assert.True(workingView.IsValidObject);
        }
    }
}
