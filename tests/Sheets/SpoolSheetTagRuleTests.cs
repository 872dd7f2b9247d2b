using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Enumerations;
using Tags.Model;
using Tags.UI.ViewModel;
using Xunit;
using ZalraVel.Data;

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

        private class Joint : ITagNumberComputable
        {
            public string Description => null;
            public string EndPrep1 => null;
            public string EndPrep2 => null;
            public string EndPrep3 => null;
            public string EndPrep4 => null;
            public double? HangerRodSize => null;
            public double? HangerRodLength1 => null;
            public double? HangerRodLength2 => null;
            public string MaterialName => null;
            public ObjectType ObjectType => ObjectType.Joint;
            public string Size => null;
            public double? Weight => null;
            public string TagNumber { get; set; }
        }

        [Fact]
        public void AlphabeticalJointTagsPastZReadBackAsTheNumbersTheyWereGiven()
        {
            var joints = Enumerable.Range(0, 4).Select(_ => new Joint()).ToList();

            joints.SetTagNumbers(true, 52);

            Assert.Equal(new[] { "AZ", "BA", "BB", "BC" }, joints.Select(j => j.TagNumber));
            // The next spool sheet continues from the tags it reads back.
            Assert.Equal(new[] { 52, 53, 54, 55 }, joints.Select(j => j.TagNumber.ConvertAlphaTagToNumber()));
        }
    }
}
