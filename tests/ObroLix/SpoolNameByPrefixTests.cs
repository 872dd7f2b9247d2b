/*
 * Checks the "by prefix" spool naming, where the next name continues the highest number found
 * after the prefix and keeps its zero padding.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.Spools;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // Create Spool with "by prefix" naming: the next number after the highest one the model's spools carry
    // with that prefix.
    public class SpoolNameByPrefixTests
    {
        private static List<AssemblyInstance> spools(params string[] names) =>
            names.Select(name => new AssemblyInstance { AssemblyTypeName = name }).ToList();

        [Fact]
        public void TheNextNumberKeepsTheWidthOfTheHighest()
        {
            var settings = new CreateSpoolSettings { SpoolNameGenerationOption = SpoolNameGenerationOption.ByPrefix, Prefix = "SP-" };
            // Only names that start with "SP-" count. "L2-SP-044" begins differently, and "SP-A"
            // and "Assembly 1" carry no usable number, so the highest is 9. The next number is 10,
            // padded to the three digits of "009".
            var model = spools("SP-003", "SP-009", "L2-SP-044", "SP-A", "Assembly 1");

            var name = SpoolHelpers_Revit.CreateSpoolNameByPrefix(settings.Prefix, model, settings, out bool addSuffix);

            Assert.Equal("SP-010", name);
            // addSuffix stays false when the generated name is complete as is.
            Assert.False(addSuffix);
        }

        [Fact]
        public void APrefixNoSpoolCarriesYetStartsAtOne()
        {
            var settings = new CreateSpoolSettings { SpoolNameGenerationOption = SpoolNameGenerationOption.ByPrefix, Prefix = "L3-" };

            // "L3-" matches the prefix but has no number, so numbering starts at 1 with no padding
            // to copy.
            Assert.Equal("L3-1", SpoolHelpers_Revit.CreateSpoolNameByPrefix(settings.Prefix, spools("SP-009", "L3-"), settings, out _));
        }
    }
}
