/*
 * Writes colour settings in an old XML format into a temporary folder and loads them through
 * SettingsXML of the new settings type. The tests check that each old field turns up in the new
 * form, both in the services dialog's rows and in the spool settings list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BradeLia.XMLSettings;
using EvteRex.DataModels.Colors;
using ObroLix.DrawingAndProductivity;
using Xunit;

namespace BIMPro.Tests.Commands
{
    // Colour settings saved in the older per-service and per-spool formats are upgraded when the
    // colour dialogs load them.
    public class ColorSettingsTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a folder with a new random name, so tests never read each
        /// other's files. Dispose deletes it with everything in it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "bimpro-color-" + Guid.NewGuid().ToString("N"));

        public ColorSettingsTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Serializes the old type T with XmlSerializer into the given file name inside the test
        /// folder.
        /// </summary>
        private void writeOld<T>(T oldSettings, string fileName)
        {
            using (var writer = new StreamWriter(Path.Combine(folder, fileName)))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, oldSettings);
            }
        }

        [Fact]
        public void OldServiceColorsLoadIntoTheColorServicesDialog()
        {
            var old = new ServiceColorSettings
            {
                Settings = new List<ServiceColorSetting>
                {
                    new ServiceColorSetting { ServiceName = "Hot Water", R = 255, G = 0, B = 128, ColorLines = true, SurfaceTransparencyPercent = 40, IsChecked = false }
                }
            };
            writeOld(old, "ColorServicesSettings.xml");

            var viewModel = new ColorServices_ViewModel(new SettingsXML<ColorServicesSettings>(folder));

            var row = Assert.Single(viewModel.ColorSelections);
            Assert.Equal("Hot Water", row.Identifier);
            // 255, 0 and 128 become the hex pairs FF, 00 and 80.
            Assert.Equal("#FF0080", row.ColorDisplay);
            Assert.True(row.ColorLines);
            Assert.Equal("40 %", row.TransparencyDisplay);
            // A service that was not ticked stays unticked.
            Assert.False(row.IsSelected);
        }

        [Fact]
        public void OldSpoolColorsLoadKeyedBySpoolId()
        {
            var old = new SpoolColorSettings
            {
                Settings = new List<SpoolColorSetting>
                {
                    new SpoolColorSetting { SpoolId = 3, R = 10, G = 20, B = 30, ColorSurfaces = true }
                }
            };
            writeOld(old, "ColorSpoolsSettings.xml");

            var loaded = new SettingsXML<ColorSpoolsSettings>(folder).XMLSettings.Settings;

            var setting = Assert.Single(loaded);
            // The old numeric SpoolId becomes the text Identifier "3".
            Assert.Equal("3", setting.Identifier);
            Assert.Equal((10, 20, 30), (setting.R, setting.G, setting.B));
            Assert.True(setting.ColorSurfaces);
            // The upgraded spool setting comes back selected.
            Assert.True(setting.IsSelected);
        }
    }
}
