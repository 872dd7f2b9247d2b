/*
 * Covers the hanger rule model and its view models. Rod coupler conditions pick a coupler by rod
 * size and length. JSON loading maps old hanger and tier type names to the current ones. Rules and
 * conditions clone deeply, and the placement rules view model's cards write straight through to
 * the rule models. Helpers parse fractional feet-inch text into Length values and into decimal
 * feet, the unit the coupler lookups take. FabSettings are built by hand so the categories,
 * services, part materials and parameters on offer are exactly known.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BradeLia.Maths.Units;
using BradeLia.Revit.FabricationServices;
using CydeVio.UserControls.MultiSearchComboBoxItems;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.UI.ViewModel.Rules;
using DirectShapeControl.Utils;
using Newtonsoft.Json;
using Rules;
using Rules.Model;
using Xunit;
using RodTopHardware = DirectShapeModel.Enums.RodTopHardware;
using WireRodTypes = Rules.Enums.WireRodTypes;

namespace BIMPro.Tests.DirectShapeControl
{
    // Placement and coupler rules: which sizes a rule covers, and how stored rules load.
    public class HangerRulesTests
    {
        /// <summary>
        /// Parses text such as 3/8" or 6' written in fractional feet and inches.
        /// </summary>
        private static Length Inches(string text) => new Length(text, LengthUnits.FractionalFootInches);

        /// <summary>
        /// Gives the same length in decimal feet; 1/2" becomes 0.5 / 12, about 0.0417.
        /// </summary>
        private static double Feet(string text) => Inches(text)[LengthUnits.DecimalFeet];

        // A rod longer than a condition's maximum length gets that condition's coupler.
        [Fact]
        public void LongRodGetsTheCouplerOfTheConditionCoveringItsSize()
        {
            var settings = new RodCouplerSettings();
            // TO makes a range from 3/8" to 1/2"; a coupler is needed past 6'.
            settings.RodCouplerConditions.Add(new RodCouplerCondition(Inches("3/8\""), new Condition(ConditionOperators.TO, Inches("1/2\""))) { Coupler = "Small", MaxLength = Inches("6'") });
            // ONLY with no end size covers exactly 5/8".
            settings.RodCouplerConditions.Add(new RodCouplerCondition(Inches("5/8\""), new Condition(ConditionOperators.ONLY, null)) { Coupler = "Large", MaxLength = Inches("6'") });

            // The length 8 is past the 6' maximum, so the condition covering 1/2" applies.
            Assert.Equal("Small", settings.GetConditionByRodSizeAndLength(Feet("1/2\""), 8)?.Coupler);
            Assert.Equal("Large", settings.GetConditionByRodSizeAndLength(Feet("5/8\""), 8)?.Coupler);
            // Not longer than the maximum, or a size no condition covers: no coupler.
            Assert.Null(settings.GetConditionByRodSizeAndLength(Feet("1/2\""), 6));
            // 3/4" lies above the first range and is not 5/8".
            Assert.Null(settings.GetConditionByRodSizeAndLength(Feet("3/4\""), 8));
        }

        [Fact]
        public void ConditionWithoutASizeOrAnEndNeverCoversARod()
        {
            var noStart = new RodCouplerCondition(null, new Condition(ConditionOperators.TO, Inches("1/2\"")));
            var noEnd = new RodCouplerCondition(Inches("3/8\""), new Condition(ConditionOperators.TO, null));

            // Without a start size the range has no lower end, so even 3/8" falls outside it.
            Assert.False(noStart.InRange(Feet("3/8\"")));
            // A TO with no end size matches nothing, even at its own start size.
            Assert.False(noEnd.InRange(Feet("3/8\"")));
        }

        // Rules saved with the old hanger type names load under the current names.
        [Fact]
        public void StoredRulesWithOldHangerTypeNamesLoadUnderCurrentNames()
        {
            // The keys under Conditions are written as the HangerRuleAssignment member names,
            // MUlTIPLE spelling included. J and P1000 are old type names.
            const string stored = "[{\"Name\":\"Pipe\",\"HangerPlacementRules\":[{\"Conditions\":{"
                + "\"SINGLE\":[{\"HangerType\":\"J\"}],\"MUlTIPLE\":[{\"HangerType\":\"P1000\"},{\"HangerType\":\"Clevis\"}]}}]}]";

            // The names are mapped only through PlacementRuleConverter, which has to be passed in
            // the settings.
            var loaded = JsonConvert.DeserializeObject<List<HangerPlacementRulesModel>>(stored,
                new JsonSerializerSettings { Converters = new List<JsonConverter> { new PlacementRuleConverter() } });

            var conditions = loaded.Single().HangerPlacementRules.Single().Conditions;
            Assert.Equal("J-Hanger", conditions[HangerRuleAssignment.SINGLE].Single().HangerType);
            // P1000 becomes Strut, Clevis is already current and stays, and the list order is
            // kept.
            Assert.Equal(new[] { "Strut", "Clevis" }, conditions[HangerRuleAssignment.MUlTIPLE].Select(c => c.HangerType));
        }

        [Fact]
        public void OldTierTypeNamesReadAsTheCurrentTierTypes()
        {
            // No converter is passed, so these old names are read through the enum type's own
            // serialization. A current name such as StrongBack still reads as itself.
            Assert.Equal(TrapezeHangerTierTypes.Strut, JsonConvert.DeserializeObject<TrapezeHangerTierTypes>("\"P1000\""));
            Assert.Equal(TrapezeHangerTierTypes.LAngle, JsonConvert.DeserializeObject<TrapezeHangerTierTypes>("\"L\""));
            Assert.Equal(TrapezeHangerTierTypes.DoubleStrut, JsonConvert.DeserializeObject<TrapezeHangerTierTypes>("\"1-5/8\\\" Double Strut\""));
            Assert.Equal(TrapezeHangerTierTypes.StrongBack, JsonConvert.DeserializeObject<TrapezeHangerTierTypes>("\"StrongBack\""));
        }

        [Fact]
        public void ClonedRuleIsIndependentOfTheOriginal()
        {
            // A new rule already holds an empty list for each assignment, so the indexer finds
            // one.
            var rule = new HangerPlacementRule();
            rule.Conditions[HangerRuleAssignment.SINGLE].Add(new HangerPlacementRulesCondition { HangerType = "Clevis", Size = Inches("1\"") });

            // Clone returns object, so a cast is needed. The conditions and their lists must come
            // back as copies, not shared references.
            var copy = (HangerPlacementRule)rule.Clone();
            copy.Conditions[HangerRuleAssignment.SINGLE].Single().HangerType = "J-Hanger";
            copy.Conditions[HangerRuleAssignment.MUlTIPLE].Add(new HangerPlacementRulesCondition());

            Assert.Equal("Clevis", rule.Conditions[HangerRuleAssignment.SINGLE].Single().HangerType);
            Assert.Empty(rule.Conditions[HangerRuleAssignment.MUlTIPLE]);
        }

        // A cloned condition keeps the rod and top hardware that were set up in it.
        [Fact]
        public void ClonedConditionKeepsItsRodAndTopHardware()
        {
            // Every rod field is set away from its default, so a clone that dropped one would
            // fail.
            var condition = new HangerPlacementRulesCondition { HangerType = "Clevis", Size = Inches("1\""), WireRod = WireRodTypes.ROD, RodAbbreviation = "AR", RodTopHardware = RodTopHardware.Clamp, CenterBeamClamp = RodTopHardware.Clamp };

            var copy = (HangerPlacementRulesCondition)condition.Clone();

            Assert.Equal(WireRodTypes.ROD, copy.WireRod);
            Assert.Equal("AR", copy.RodAbbreviation);
            Assert.Equal(RodTopHardware.Clamp, copy.RodTopHardware);
            Assert.Equal(RodTopHardware.Clamp, copy.CenterBeamClamp);
        }

        // A rule set up in the rules window holds the category, services and part materials that
        // placement matches a fabrication part by; another category drops the services.
        [Fact]
        public void RuleSetUpInTheRulesWindowHoldsItsCategoryServicesAndPartMaterials()
        {
            var pipework = new FabCategory(1, "MEP Fabrication Pipework");
            var pipes = new FabCategory(2, "Pipes");
            var water = new FabService(5, "Water", "W");
            var steel = new PartMaterial(10, "Steel");
            // Pipework offers the Water service with Steel and Copper. Pipework is matched by
            // services and Pipes by parameters, and the remaining lists are empty.
            var fabSettings = new FabSettings(
                new[] { new FabCategoryServicePartMaterials(pipework, new[] { new FabServicePartMaterials(water, new[] { steel, new PartMaterial(11, "Copper") }) }) },
                new[] { new FabConditionCategories(ConditionsTypes.Services, new[] { pipework }), new FabConditionCategories(ConditionsTypes.Parameters, new[] { pipes }) },
                new FabCategoryParametersValues[0], new FabCategory[0], new FabCategory[0], new FabCategory[0]);
            var rules = new PlacementRulesCollection_ViewModel(fabSettings, new List<InchesPerFeetSlope>());
            // The command adds one empty rule card.
            rules.AddRuleCommand.Execute(null);
            var rule = rules.PlacementRules.Single();

            // Setting the category picks the conditions type from the condition categories and
            // fills the possible services.
            rule.Category = pipework;
            rule.Services = new ObservableCollection<MultiSearchComboBoxItem>(rule.PossibleServices);
            // Choosing services creates one service rule per service.
            var serviceRule = rule.ServiceRules.Single();
            // Only Steel is kept of the two materials that Water offers.
            serviceRule.PartMaterials = new ObservableCollection<MultiSearchComboBoxItem>(serviceRule.PossiblePartMaterials.Where(pm => pm.Name == "Steel"));

            // The model is read after the edits, which shows the card writes into it directly.
            var model = rules.Model.Single();
            Assert.Equal(ConditionsTypes.Services, rule.ConditionsTypes);
            Assert.Equal(pipework, model.Category);
            Assert.Equal(new[] { water }, model.Services);
            Assert.Equal(new[] { steel }, model.Rules.Single().PartMaterials);

            // Pipes is matched by parameters, so the services chosen before are cleared from the
            // model.
            rule.Category = pipes;
            Assert.Equal(ConditionsTypes.Parameters, rule.ConditionsTypes);
            Assert.Empty(model.Services);
        }

        // A duct rule's card shows its conditions and parameter groups before a duct shape tab is
        // clicked: the rule starts on a shape that its conditions are kept for.
        [Fact]
        public void DuctRuleShowsItsConditionsBeforeAShapeIsChosen()
        {
            var ductwork = new FabCategory(3, "MEP Fabrication Ductwork");
            // Ductwork is matched by services and is also listed in the fourth array.
            var fabSettings = new FabSettings(new FabCategoryServicePartMaterials[0],
                new[] { new FabConditionCategories(ConditionsTypes.Services, new[] { ductwork }) },
                new FabCategoryParametersValues[0], new[] { ductwork }, new FabCategory[0], new FabCategory[0]);
            var rules = new PlacementRulesCollection_ViewModel(fabSettings, new List<InchesPerFeetSlope>());
            rules.AddRuleCommand.Execute(null);
            var rule = rules.PlacementRules.Single();

            rule.Category = ductwork;

            Assert.True(rule.IsDuctRule);
            // The service rule starts with no conditions, and one parameters group is ready.
            Assert.Empty(rule.ServiceRules.Single().Conditions);
            Assert.Single(rule.ParametersRules);
        }

        // Clearing the parameter of a parameter rule clears the values chosen for it.
        [Fact]
        public void ClearingARulesParameterClearsItsValues()
        {
            var pipes = new FabCategory(2, "Pipes");
            var serviceTag = new FabParameter(4242, "Service Tag", string.Empty);
            var tags = new[] { new FabParameterValue("A", "A"), new FabParameterValue("B", "B") };
            // Pipes has one parameter whose values, A and B, are supplied through a Lazy.
            var fabSettings = new FabSettings(new FabCategoryServicePartMaterials[0],
                new[] { new FabConditionCategories(ConditionsTypes.Parameters, new[] { pipes }) },
                new[] { new FabCategoryParametersValues(pipes, new[] { new FabParameterValues(serviceTag, new System.Lazy<IEnumerable<FabParameterValue>>(() => tags)) }) },
                new FabCategory[0], new FabCategory[0], new FabCategory[0]);
            var rules = new PlacementRulesCollection_ViewModel(fabSettings, new List<InchesPerFeetSlope>());
            rules.AddRuleCommand.Execute(null);
            var rule = rules.PlacementRules.Single();
            rule.Category = pipes;
            var group = rule.ParametersRules.Single();
            // The group starts empty; the command adds one parameter rule.
            group.AddParametersRuleCommand.Execute(null);
            var parameterRule = group.ParametersRules.Single();
            parameterRule.Parameter = serviceTag;
            parameterRule.Values = new ObservableCollection<MultiSearchComboBoxItem>(parameterRule.PossibleValues.Where(v => v.Name == "A"));
            // The chosen items reach the rule as values with display text.
            Assert.Equal(new[] { "A" }, parameterRule.Rule.Values.Select(v => v.DisplayValue));

            // Clearing the parameter empties both the parameter and its values on the rule, so no
            // values linger for a parameter that is no longer chosen.
            parameterRule.Parameter = null;

            Assert.Null(parameterRule.Rule.Parameter);
            Assert.Empty(parameterRule.Rule.Values);
        }

        // A parameter rule naming a project parameter that the model does not hold does not
        // match; rule matching goes on.
        [Fact]
        public void ParameterRuleOnAParameterTheModelDoesNotHoldDoesNotMatch()
        {
            // A bare element in a new document holds no parameters at all.
            var pipe = new Autodesk.Revit.DB.Document("Model.rvt").AddElement(new Autodesk.Revit.DB.Element());
            var rule = new ParametersRule { Parameter = new FabParameter(4242, "Service Tag", string.Empty) };

            // The check returns false rather than throwing on the missing parameter.
            Assert.False(PlacementRulesUtils.ParametersAreVaildForSysMep(new List<ParametersRule> { rule }, pipe));
        }

        // A new rule set takes the first free number after its name.
        [Fact]
        public void NewRuleSetNameSkipsNamesAlreadyTaken()
        {
            var model = new HangerPlacementRulesModel { Name = "Pipe" };
            // "Pipe" and "Pipe 1" are taken, so counting goes 1, then 2, and stops at the first
            // free name.
            model.IncrementNameByExistenceRules(new List<string> { "Pipe", "Pipe 1" });
            Assert.Equal("Pipe 2", model.Name);
        }
    }
}
