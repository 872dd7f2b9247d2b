using System.Collections.Generic;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.Spools;
using ViewFrames_Revit.Views;
using Xunit;

namespace BIMPro.Tests.Sheets
{
    // A spool's section view is turned to face a direction by rotating its viewer element.
    public class SectionRotationTests
    {
        // With no viewer element of the section's name and type there is nothing to rotate, and the
        // crop box shown to look for it is hidden again.
        [Fact]
        public void ASectionWithNoViewerIsLeftAsItIsAndItsCropBoxHidden()
        {
            var doc = new Document("Section rotation.rvt");
            var pipe = doc.AddElement(new FamilyInstance());
            var assembly = AssemblyInstance.Create(doc, new List<ElementId> { pipe.Id }, ElementId.InvalidElementId);
            var spool = new SpoolAssembly(new List<BIMProElement_Revit>(), assembly);
            var section = doc.AddElement(new ViewSection { Name = "SP-1 - Section", ViewDirection = XYZ.BasisX });

            ViewUtils.RotateSectionToViewDirection(section, spool, XYZ.BasisY);

            Assert.False(section.CropBoxVisible);
        }
    }
}
