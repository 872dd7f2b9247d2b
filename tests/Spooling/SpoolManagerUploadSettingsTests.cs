using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.Spools.Views;
using Xunit;

namespace BIMPro.Tests.Spooling
{
    // The spool manager pane's upload settings: the options ticked in its popup are saved with the model's upload
    // settings, which the pane reads back when it uploads.
    public class SpoolManagerUploadSettingsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "bimpro-upload-" + Guid.NewGuid().ToString("N"));

        public SpoolManagerUploadSettingsTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void UploadOptionsTickedInThePaneAreReadBackForTheUpload()
        {
            // The stand-in host gives the plug-in no settings folder, so the model's settings file is named after the
            // model's path; without the .rvt extension that path keeps its folder.
            var document = new Document(Path.Combine(folder, "Spool manager model"));
            var pane = newSpoolManager(document);

            pane.UploadFamilyInstanceSubComponents = true;
            pane.UploadHangerCuts = true;

            var later = newSpoolManager(document);
            Assert.True(later.UploadFamilyInstanceSubComponents);
            Assert.False(later.UploadFabricationAncillaries);
            Assert.True(later.UploadHangerCuts);
        }

        // The pane's model for the document. Its constructor makes WPF objects (see SpoolManagerSelectionTests), so
        // the test gives the model the one field its upload settings use: the document.
        private static SpoolManagerDataModel_Revit newSpoolManager(Document document)
        {
            var model = (SpoolManagerDataModel_Revit)RuntimeHelpers.GetUninitializedObject(typeof(SpoolsManagement.BIMProSpoolManagerDataModel));
            typeof(SpoolManagerDataModel_Revit).GetField("_uiDoc", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(model, new UIDocument(document));
            return model;
        }
    }
}
