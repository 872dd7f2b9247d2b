/*
 * Tests how a plug-in element is classed for fabrication lists. A small subclass fixes everything
 * but the form type and the bought-out flag, so each case depends only on those two and the
 * arguments passed. The other tests call static helpers directly: the MEP type from a form type
 * and a category name, the form type of union-type fittings, and a string extension for material
 * abbreviations.
 */
using BradeLia.Common.Enumerations;
using Elements;
using ZalraVel.Data;
using Xunit;

namespace BIMPro.Tests.Commands
{
    // How an element is classed for cut lists and material lists, and its material abbreviation.
    public class FabProClassificationTests
    {
        private class TestElement : BIMProElement
        {
            /// <summary>
            /// The three base strings are fixed test values, so no case depends on them.
            /// </summary>
            public TestElement(FormType formType, bool isBoughtOut = false) : base("1", "u1", "-1")
            {
                FormType = formType;
                IsBoughtOut = isBoughtOut;
            }
        }

        [Fact]
        public void StraightsAreCutsAndOtherPartsOnlyWhenNotBoughtOutAndTreatedAsCuts()
        {
            // A straight is a cut even when bought out and with all three flags false.
            Assert.True(new TestElement(FormType.Straight, isBoughtOut: true).IsFabProCut(false, false, false));

            var cap = new TestElement(FormType.Cap);
            // A cap is a cut with only the first flag set, but not with only the second and third.
            // Bought out, it is not a cut even with all three set.
            Assert.True(cap.IsFabProCut(true, false, false));
            Assert.False(cap.IsFabProCut(false, true, true));
            Assert.False(new TestElement(FormType.Cap, isBoughtOut: true).IsFabProCut(true, true, true));

            // Unlike a cap, a nipple is a cut with only the second flag set.
            Assert.True(new TestElement(FormType.Nipple).IsFabProCut(false, true, false));
        }

        [Fact]
        public void JointsHangersAndIgnorablePartsAreNotMaterial()
        {
            Assert.True(new TestElement(FormType.Elbow).IsFabProMaterial);
            Assert.False(new TestElement(FormType.Hanger).IsFabProMaterial);
            Assert.False(new TestElement(FormType.Ignore).IsFabProMaterial);
        }

        // The category decides the MEP type; a hanger outside the MEP categories is a hanger.
        [Fact]
        public void MepTypeComesFromTheCategoryThenFromAHangerFormType()
        {
            Assert.Equal(MepType.Pipe, BIMProElement.GetMepType(FormType.Elbow, "OST_FabricationPipework"));
            Assert.Equal(MepType.Duct, BIMProElement.GetMepType(FormType.Hanger, "OST_DuctFitting"));
            Assert.Equal(MepType.Hanger, BIMProElement.GetMepType(FormType.Hanger, "OST_FabricationHangers"));
            // An elbow in a category outside the MEP ones gets None.
            Assert.Equal(MepType.None, BIMProElement.GetMepType(FormType.Elbow, "OST_Walls"));
        }

        // A union-type part named as a cross or a double tee is a cross; other union parts are
        // unions.
        [Fact]
        public void UnionPartNamedAsACrossIsACross()
        {
            // In each pair both the second argument (4 against 2) and the last name change, so
            // these cases do not show which one decides.
            Assert.Equal(FormType.Cross, FormTypes.GetFormType("OST_PipeFitting", 4, 1, 0, "Cast Iron", "QuaretixFamily", "TubeNote", "Double Sanitary Tee"));
            Assert.Equal(FormType.Union, FormTypes.GetFormType("OST_PipeFitting", 2, 1, 0, "Cast Iron", "QuaretixFamily", "TubeNote", "Standard"));
            Assert.Equal(FormType.Cross, FormTypes.GetFormType("OST_PipeFitting", 4, 1, 0, "Copper", "SysQueFamily", "Union", "Cross"));
            Assert.Equal(FormType.Union, FormTypes.GetFormType("OST_PipeFitting", 2, 1, 0, "Copper", "SysQueFamily", "Union", "Standard"));
        }

        [Fact]
        public void MaterialAbbreviationTakesWordInitialsThenDigits()
        {
            Assert.Equal("CI40", "Cast Iron 40".GetAbbreviationFromMaterial());
            Assert.Null(((string)null).GetAbbreviationFromMaterial());
        }
    }
}
