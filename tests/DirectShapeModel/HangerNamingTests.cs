using System.Collections.Generic;
using System.Collections.ObjectModel;
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.NamingConfigurations;
using DirectShapeManagement.Models.SettingsConfiguration;
using Xunit;

namespace BIMPro.Tests.DirectShapeModel
{
    // Hanger names are built token by token from the naming settings; a number increment token
    // takes the first number its prefix does not use yet.
    public class HangerNamingTests
    {
        [Fact]
        public void NameIsBuiltInTokenOrderAndEachTokenSeesTheNameSoFar()
        {
            var prefixes = new List<string>();
            var tokens = new[] { DraggableSettings.Level, DraggableSettings.Underscore, DraggableSettings.NumberIncrement };

            var name = UserDefinedNameBuilder.Build(tokens, (token, prefix) =>
            {
                prefixes.Add(prefix);
                return token == tokens[2] ? prefix.Length.ToString() : token.GetDefaultTokenValue();
            });

            Assert.Equal(new[] { "", "L01", "L01_" }, prefixes);
            Assert.Equal("L01_4", name);
            Assert.Equal(string.Empty, UserDefinedNameBuilder.Build(new DraggableSetting[0], (token, prefix) => "x"));
        }

        [Fact]
        public void NumberIncrementSkipsNumbersItsPrefixAlreadyUses()
        {
            var taken = new HashSet<string> { "L01_10000", "L01_10001", "L01_10003", "L02_10002" };

            Assert.Equal(10002, UserDefinedNameBuilder.FindNextAvailableIncrement("L01_", 10000, taken));
            Assert.Equal(10000, UserDefinedNameBuilder.FindNextAvailableIncrement("L03_", 10000, taken));
        }

        // The increment token is recognised by its kind, so one the user renamed still counts.
        [Fact]
        public void OnlyASchemeEndingInANumberIncrementEndsWithOne()
        {
            var renamedIncrement = DraggableSettings.NumberIncrement;
            renamedIncrement.VisualName = "#";

            Assert.True(UserDefinedNameBuilder.EndsWithNumberIncrement(new[] { DraggableSettings.Level, renamedIncrement }));
            Assert.False(UserDefinedNameBuilder.EndsWithNumberIncrement(new[] { renamedIncrement, DraggableSettings.Dash }));
            Assert.False(UserDefinedNameBuilder.EndsWithNumberIncrement(new DraggableSetting[0]));
            Assert.False(UserDefinedNameBuilder.EndsWithNumberIncrement(null));
        }

        // Saved naming settings without level abbreviations count as empty, so the defaults are
        // loaded in their place.
        [Fact]
        public void NamingSettingsWithoutLevelsAreEmpty()
        {
            var tokens = new ObservableCollection<DraggableSetting> { DraggableSettings.Level };
            var levels = new List<LevelsAbbreviation> { new LevelsAbbreviation("Level 01", "L01") };

            Assert.True(new HangerNamingConfiguration<DraggableSetting> { SingleRodHangerSettings = tokens }.IsEmpty());
            Assert.True(new HangerNamingConfiguration<DraggableSetting> { Levels = levels }.IsEmpty());
            Assert.False(new HangerNamingConfiguration<DraggableSetting> { StrapHangerSettings = tokens, Levels = levels }.IsEmpty());
        }

        // A token added to one default naming setup stays out of the next default setup.
        [Fact]
        public void EditingOneDefaultNamingSetupLeavesTheDefaultsAsTheyWere()
        {
            var edited = new DefaultHangerNamingConfigurations();
            var defaultCount = edited.StrapHangerSettings.Count;

            edited.StrapHangerSettings.Add(DraggableSettings.Area);

            Assert.Equal(defaultCount, new DefaultHangerNamingConfigurations().StrapHangerSettings.Count);
            Assert.Equal(defaultCount, DefaultHangerNamingConfigurations.DefaultStrapHangerSettings.Count);
        }
    }
}
