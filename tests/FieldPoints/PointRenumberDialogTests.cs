using System.Collections.Generic;
using Autodesk.Revit.DB;
using FieldPoints.PointManager;
using FieldPoints.PointManager.Revit;
using ObroLix.FieldPoints.PointManager.ViewModels;
using Xunit;

namespace BIMPro.Tests.FieldPoints
{
    // The Point Manager's renumber dialog starts from the saved choices, lets Apply go on only with
    // whole start numbers, and on Apply saves the choices the renumbering then reads.
    public class PointRenumberDialogTests
    {
        [Fact]
        public void ApplyNeedsWholeStartNumbersAndSavesTheChoices()
        {
            var settings = new PointManagerSettings { TraditionalPointPrefix = "FP", TraditionalPointStartNumber = "001", HangerPointStartNumber = "1" };
            var dialog = new RenumberFieldPointsViewModel_Revit(settings, new Document("Points.rvt"), new List<FieldPointViewModel>());

            Assert.Equal("FP", dialog.TraditionalPointPrefix);
            Assert.True(dialog.IsDataValid);
            dialog.TraditionalPointStartNumber = "1a";
            Assert.False(dialog.IsDataValid);
            dialog.TraditionalPointStartNumber = "10";
            dialog.HangerPointStartNumber = string.Empty;
            Assert.False(dialog.IsDataValid);
            // The rod number replaces the hanger start number.
            dialog.UseHangerRodNumberAsStartNumber = true;
            Assert.True(dialog.IsDataValid);
            // A model without tags for the points offers only the placeholder, and no tag.
            Assert.Equal("<None>", Assert.Single(dialog.AnnotationTags).TagName);
            Assert.False(dialog.IsPlaceTagAvailable);

            dialog.NumberingOption = FieldPointRenumberOption.Sequence;
            dialog.NumberingDirection = FieldPointRenumberDirection.TopToBottom;
            dialog.ApplySettings();

            Assert.Equal("10", settings.TraditionalPointStartNumber);
            Assert.True(settings.UseHangerRodNumberAsStartNumber);
            Assert.Equal(FieldPointRenumberOption.Sequence, settings.RenumberOption);
            Assert.Equal(FieldPointRenumberDirection.TopToBottom, settings.RenumberDirection);
        }
    }
}
