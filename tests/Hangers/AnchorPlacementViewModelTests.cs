using System.Runtime.CompilerServices;
using HangerWorksPro.AnchorPlacement;
using Xunit;

namespace BIMPro.Tests.Hangers
{
    // The anchor rules editor opened on settings with no rules starts from the built-in rules.
    public class AnchorPlacementViewModelTests
    {
        [Fact]
        public void EditingTheBuiltInRulesOfOneEditorLeavesTheNextEditorsDefaultsAsTheyWere()
        {
            // The form data's choice lists need the desktop runtime; the rules read none of them.
            var formData = (AnchorRule_FormData)RuntimeHelpers.GetUninitializedObject(typeof(AnchorRule_FormData));
            var first = new AnchorPlacementViewModel(new AnchorPlacementSettings(), formData);

            first.Rules[0].Description = "Edited";
            first.Rules.Add(new AnchorRule { Description = "Added" });

            var second = new AnchorPlacementViewModel(null, formData);

            Assert.Equal(3, second.Rules.Count);
            Assert.Equal("Anvil", second.Rules[0].Description);
        }
    }
}
