using System.Collections.Generic;
using BradeLia.Common.Enumerations;
using Tags.Model;
using Tags.UI.ViewModel;
using Xunit;

namespace BIMPro.Tests.Sheets
{
    // Spool-sheet tag rules: the tag family and type are read from the rule's "Family: Type"
    // name, and the tag dialog edits the groups and joint numbering that are saved with the rule.
    public class SpoolSheetTagRuleTests
    {
        [Fact]
        public void TagNameSplitsIntoFamilyAndTypeAtTheFirstSeparator()
        {
            var rule = new SpoolSheetTagRule { TagName = SpoolSheetTagRule.BradeLiaSizeTagName };
            Assert.Equal(("FabPro_MepTag_Size", "FabPro_MepTag_Size"), rule.GetTagFamilyInfo());

            rule.TagName = "Pipe Tag: Size: Large";
            Assert.Equal(("Pipe Tag", "Size: Large"), rule.GetTagFamilyInfo());

            // A rule with no tag chosen names no family to load.
            rule.TagName = " ";
            Assert.Equal((string.Empty, string.Empty), rule.GetTagFamilyInfo());
        }

        [Fact]
        public void DialogEditsReachTheSavedRule()
        {
            var rule = new SpoolSheetTagRule { RuleName = SpoolSheetTagRule.JointRuleName, AlphabeticalJointTags = true };
            var viewModel = new SpoolSheetTagRule_ViewModel(rule, new List<string> { SpoolSheetTagRule.BradeLiaJointTagName });

            viewModel.AnnotationGroups.Add(new AnnotationGroup_ViewModel(AnnotationGroup.Joints));
            viewModel.AnnotationGroups.Add(new AnnotationGroup_ViewModel(AnnotationGroup.Materials));
            viewModel.AnnotationGroups.Remove(new AnnotationGroup_ViewModel(AnnotationGroup.Joints));
            Assert.Equal(new[] { AnnotationGroup.Materials }, rule.AnnotationGroups);

            // Numeric and alphabetical joint tags are one setting seen from both sides.
            viewModel.NumericJointTags = true;
            Assert.False(rule.AlphabeticalJointTags);
            Assert.False(viewModel.AlphabeticalJointTags);
        }
    }
}
