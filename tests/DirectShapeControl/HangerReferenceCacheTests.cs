using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Init;
using DirectShapeControl.Utils.Cache;
using Xunit;

namespace BIMPro.Tests.DirectShapeControl
{
    // The hanger reference cache, which the delete updater reads, follows the model's changes.
    public class HangerReferenceCacheTests
    {
        [Fact]
        public void ALevelAddedToTheModelIsCachedForTheHangersThatHangFromIt()
        {
            var application = new Autodesk.Revit.ApplicationServices.Application();
            var document = new Document(Path.Combine(Path.GetTempPath(), "Hanger reference model.rvt"));
            // The model is open before the hanger handlers join: their open handler hides the panes, which needs WPF.
            application.RaiseDocumentOpened(document);
            DirectShapeHangersInitialization.Initialize(new UIControlledApplication(new ControlledApplication(application)));

            Level level;
            using (var transaction = new Transaction(document, "Add level"))
            {
                transaction.Start();
                level = Level.Create(document, 10);
                transaction.Commit();
            }

            Assert.True(HangerReferenceCache.Instance(document).ContainsKey(level.Id));
        }
    }
}
