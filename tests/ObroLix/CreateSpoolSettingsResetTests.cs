using DirectShapeManagement.Models.SettingsConfiguration;
using ObroLix.Spools;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // Create spool settings, Reset: the token editor on screen (SpoolDraggableSettings, a WPF view
    // model made over SpoolNamingSettings.SpoolSettings) and the saved settings stay one list, so
    // tokens added after a reset are saved.
    public class CreateSpoolSettingsResetTests
    {
        [Fact]
        public void TokensAddedAfterAResetAreSaved()
        {
            var settings = new CreateSpoolSettings { SpoolNameGenerationOption = SpoolNameGenerationOption.UserDefinedNaming };
            var editorTokens = settings.SpoolNamingSettings.SpoolSettings;
            editorTokens.Add(DraggableSettings.GetTextSetting("L1"));

            settings.ResetSpoolSettings();
            Assert.True(settings.SpoolNamingSettings.IsEmpty());

            editorTokens.Add(DraggableSettings.GetTextSetting("SP"));
            var token = Assert.Single(settings.SpoolNamingSettings.SpoolSettings);
            Assert.Equal("SP", token.VisualName);
        }
    }
}
