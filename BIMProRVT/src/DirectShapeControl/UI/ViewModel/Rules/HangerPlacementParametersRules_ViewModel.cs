/*
 * Edits hanger placement conditions and their shared offset settings for whichever rule set the
 * parent view model has selected: the current hanger type for non-duct rules, or the duct shape
 * for duct rules. Per-condition flags (insulation and each Enabled_ switch) are written to every
 * selected condition and read back as one combined nullable value. Fitting types, the offset
 * selection and the minimum run count are stored once in the selected OffsetsOptions, and each
 * read of Conditions copies them into every selected condition. Setters therefore raise a
 * Conditions change, so bound views re-read the list and that copy runs.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.UI.ViewModel.SelectLists;
using BradeLia.Net.Extensions.Primitives;
using Rules;
using Rules.Model;
using System.Collections.Generic;
using System.Linq;
using System;
using HangerWorksPro.Settings;
using BradeLia.ViewModels;
using System.Windows;
using DirectShapeControl.UI.ViewModel.Utils;
using BradeLia.Revit.FabricationServices;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    public class HangerPlacementParametersRules_ViewModel : ParametersRules_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>
    {
        #region members and properties

        #region ViewModel

        public override List<RulesCondition_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>, ParametersRules<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>> Conditions
        {
            get
            {
                // Each read builds new condition view models around the model's own condition
                // objects, so edits made through them land in the model.
                var newValue = CurrentConditions
                    .Select(c => (RulesCondition_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>, ParametersRules<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>)new HangerPlacementRulesCondition_ViewModel<ParametersRules<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>>(c, this))
                    .ToList();
                // Every condition view model gets the whole new list as its Neighbors, so each one
                // can see its siblings from the same read.
                newValue.ForEach(nv => nv.Neighbors = newValue);

                // This sync is why setters raise a Conditions change: the re-read pushes the
                // shared OffsetsOptions values into every condition before the list is handed to
                // the view.
                updateOffsetOptions();

                return newValue;
            }
        }

        public bool AreInsulationInsertsAvailable
        {
            get
            {
                var availableCategories = Parent.FabSettings.InsulationInsertableCategories;
                // Both tests must pass: the parent's category must be in the fabrication settings'
                // insertable list, and IncludeInsulation must be true or null. A null combined
                // value counts as true through GetValueOrDefault(true), so with category listed
                // and IncludeInsulation null the result is true.
                return availableCategories.Contains(Parent.Category) && IncludeInsulation.GetValueOrDefault(true);
            }
        }

        public bool? IncludeInsulation
        {
            get
            {
                // Folds the insulation flag of every selected condition into one nullable value
                // through GetNullableBoolValue.
                return CurrentConditions.Select(condition => condition.IncludeInsulation).ToList().GetNullableBoolValue();
            }
            set
            {
                // A null value writes nothing to the conditions, but both change notices are still
                // raised.
                if (value.HasValue)
                    CurrentConditions.ForEach(condition => condition.IncludeInsulation = value.Value);

                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(IncludeInsulation));
            }
        }

        public bool? Enabled_CrossJunctionTap
        {
            get
            {
                // Enabled flags live on each condition's Custom_Settings rather than in the shared
                // OffsetsOptions, so the getter has to combine them across all selected
                // conditions.
                return CurrentConditions.Select(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_CrossJunctionTap).ToList().GetNullableBoolValue();
            }
            set
            {
                if (value != null)
                    CurrentConditions.ForEach(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_CrossJunctionTap = value.Value);

                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(Enabled_CrossJunctionTap));
            }
        }

        public FittingTypes FittingType_CrossJunctionTap
        {
            get
            {
                // Fitting types are kept once in the shared OffsetsOptions; conditions receive
                // this value only when updateOffsetOptions runs on the next read of Conditions.
                return CurrentOffsets.FittingType_CrossJunctionTap;
            }
            set
            {
                CurrentOffsets.FittingType_CrossJunctionTap = value;
                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(FittingType_CrossJunctionTap));
            }
        }

        public bool? Enabled_Tap
        {
            get
            {
                return CurrentConditions.Select(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Tap).ToList().GetNullableBoolValue();
            }
            set
            {
                if (value != null)
                    CurrentConditions.ForEach(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Tap = value.Value);

                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(Enabled_Tap));
            }
        }

        public FittingTypes FittingType_Tap
        {
            get
            {
                return CurrentOffsets.FittingType_Tap;
            }
            set
            {
                CurrentOffsets.FittingType_Tap = value;
                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(FittingType_Tap));
            }
        }

        public bool? Enabled_ElbowCap
        {
            get
            {
                return CurrentConditions.Select(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_ElbowCap).ToList().GetNullableBoolValue();
            }
            set
            {
                if (value != null)
                    CurrentConditions.ForEach(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_ElbowCap = value.Value);

                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(Enabled_ElbowCap));
            }
        }

        public ElbowCapGroupTypes ElbowCap_GroupType
        {
            get
            {
                return CurrentOffsets.ElbowCap_GroupType;
            }
            set
            {
                CurrentOffsets.ElbowCap_GroupType = value;
                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(ElbowCap_GroupType));
            }
        }

        public bool? Enabled_Cap
        {
            get
            {
                return CurrentConditions.Select(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Cap).ToList().GetNullableBoolValue();
            }
            set
            {
                if (value != null)
                    CurrentConditions.ForEach(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Cap = value.Value);

                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(Enabled_Cap));
            }
        }

        public bool? Enabled_TransitionUnion
        {
            get
            {
                return CurrentConditions.Select(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_TransitionUnion).ToList().GetNullableBoolValue();
            }
            set
            {
                if (value != null)
                    CurrentConditions.ForEach(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_TransitionUnion = value.Value);

                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(Enabled_TransitionUnion));
            }
        }

        public FittingTypes FittingType_TransitionUnion
        {
            get
            {
                return CurrentOffsets.FittingType_TransitionUnion;
            }
            set
            {
                CurrentOffsets.FittingType_TransitionUnion = value;
                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(FittingType_TransitionUnion));
            }
        }

        public bool? Enabled_UnionWeldCoupling
        {
            get
            {
                return CurrentConditions.Select(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_UnionWeldCoupling).ToList().GetNullableBoolValue();
            }
            set
            {
                if (value != null)
                    CurrentConditions.ForEach(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_UnionWeldCoupling = value.Value);

                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(Enabled_UnionWeldCoupling));
            }
        }

        public FittingTypes FittingType_UnionWeldCoupling
        {
            get
            {
                return CurrentOffsets.FittingType_UnionWeldCoupling;
            }
            set
            {
                CurrentOffsets.FittingType_UnionWeldCoupling = value;
                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(FittingType_UnionWeldCoupling));
            }
        }

        public bool? Enabled_Equipment
        {
            get
            {
                return CurrentConditions.Select(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Equipment).ToList().GetNullableBoolValue();
            }
            set
            {
                if (value != null)
                    CurrentConditions.ForEach(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Equipment = value.Value);

                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(Enabled_Equipment));
            }
        }

        public FittingTypes FittingType_Equipment
        {
            get
            {
                return CurrentOffsets.FittingType_Equipment;
            }
            set
            {
                CurrentOffsets.FittingType_Equipment = value;
                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(FittingType_Equipment));
            }
        }

        public bool? Enabled_Other
        {
            get
            {
                return CurrentConditions.Select(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Other).ToList().GetNullableBoolValue();
            }
            set
            {
                if (value != null)
                    CurrentConditions.ForEach(condition => condition.SpacingAndOffsets.Offsets.Custom_Settings.Enabled_Other = value.Value);

                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(Enabled_Other));
            }
        }

        public FittingTypes FittingType_Other
        {
            get
            {
                return CurrentOffsets.FittingType_Other;
            }
            set
            {
                CurrentOffsets.FittingType_Other = value;
                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(FittingType_Other));
            }
        }

        public FittingTypes FittingType_Joints
        {
            get
            {
                return CurrentOffsets.FittingType_Joints;
            }
            set
            {
                CurrentOffsets.FittingType_Joints = value;
                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(FittingType_Joints));
            }
        }

         public OffsetSelectionType OffsetOptions
        {
            get
            {
                return CurrentOffsets.OffsetSelectionType;
            }
            set
            {
                CurrentOffsets.OffsetSelectionType = value;

                // PossibleOffsetOptions offers only Joints and Custom, so any other value is
                // replaced. For example, setting StartEndOfRun stores it and then overwrites it
                // with Joints.
                if (!PossibleOffsetOptions.Select(pos => (OffsetSelectionType)pos.Value).Contains(CurrentOffsets.OffsetSelectionType) )
                    CurrentOffsets.OffsetSelectionType = OffsetSelectionType.Joints;

                NotifyPropertyChanged(nameof(OffsetOptions));
                NotifyPropertyChanged(nameof(Conditions));
                // IsStartEndOfRun, IsJoints and IsCustom are computed from OffsetOptions, so each
                // needs its own notice to refresh.
                NotifyPropertyChanged(nameof(IsStartEndOfRun));
                NotifyPropertyChanged(nameof(IsJoints));
                NotifyPropertyChanged(nameof(IsCustom));
            }
        }

        public int MinNumberOfRun
        {
            get
            {
                return CurrentOffsets.MinNumberOfRun;
            }
            set
            {
                // The stored count reaches conditions only through updateOffsetOptions, and only
                // while the hanger type is MUlTIPLE.
                CurrentOffsets.MinNumberOfRun = value;
                NotifyPropertyChanged(nameof(Conditions));
                NotifyPropertyChanged(nameof(MinNumberOfRun));
            }
        }

        /// <summary>
        /// A new list is built on each read; the labels come from GetDescription on each enum
        /// value, and Value holds the enum itself, which the offset checks cast back.
        /// </summary>
        public List<DefaultItem> PossibleOffsetOptions => new List<DefaultItem>()
        {
            new DefaultItem(OffsetSelectionType.Joints.GetDescription(), OffsetSelectionType.Joints),
            new DefaultItem(OffsetSelectionType.Custom.GetDescription(), OffsetSelectionType.Custom)
        };

        public bool IsStartEndOfRun
        {
            get
            {
                return this.OffsetOptions == OffsetSelectionType.StartEndOfRun;
            }
        }

        public bool IsJoints
        {
            get
            {
                return this.OffsetOptions == OffsetSelectionType.Joints;
            }
        }

        public bool IsCustom
        {
            get
            {
                return this.OffsetOptions == OffsetSelectionType.Custom;
            }
        }

        public bool IsFlexDuct
        {
            get
            {
                // HangerViewModelUtils derives the flag from the parent's duct-rule flag and duct
                // shape.
                return HangerViewModelUtils.GetsIsFlexDuctFlag(Parent.IsDuctRule, Parent.DuctShapeType);
            }
        }

        public string RodTypeContent
        {
            get
            {
                // The rod type label depends only on IsFlexDuct.
                return HangerViewModelUtils.GetRodTypeContent(IsFlexDuct);
            }
        }

        private List<HangerPlacementRulesCondition> CurrentConditions
        {
            get
            {
                // Non-duct rules are keyed by the parent's current hanger type, duct rules by its
                // duct shape. The parent must be a HangerPlacementRules_ViewModel, and a key
                // missing from the dictionary makes the indexer throw KeyNotFoundException.
                if (!Parent.IsDuctRule)
                {
                    // The dictionary hands back the model's own list, so Add and Remove on the
                    // result change the rules directly.
                    return Rules.Conditions[((HangerPlacementRules_ViewModel)Parent).CurrentHangerType];
                }

                // Duct conditions come from the model's DuctConditions, while the non-duct branch
                // reads Rules.Conditions.
                return ((HangerPlacementParametersRules)Model).DuctConditions[((HangerPlacementRules_ViewModel)Parent).DuctShapeType];
            }
        }

        private OffsetsOptions CurrentOffsets
        {
            get
            {
                // Chosen by the same keys as CurrentConditions, so the shared options always match
                // the condition list currently being edited.
                if (!Parent.IsDuctRule)
                {
                    return ((HangerPlacementParametersRules)Model).OffsetOptions[((HangerPlacementRules_ViewModel)Parent).CurrentHangerType];
                }

                return ((HangerPlacementParametersRules)Model).DuctOffsetOptions[((HangerPlacementRules_ViewModel)Parent).DuctShapeType];
            }
        }

        #endregion
        #endregion

        #region constructor

        public HangerPlacementParametersRules_ViewModel(HangerPlacementParametersRules rules, HangerPlacementRules_ViewModel parent) : base(rules, parent)
        {
            // Applies the same fallback as the OffsetOptions setter, so the selection a view first
            // shows is one that PossibleOffsetOptions lists. It runs after the base constructor
            // has been given the rules and the parent, which both CurrentOffsets and the cast
            // depend on.
            if (!PossibleOffsetOptions.Select(pos => (OffsetSelectionType)pos.Value).Contains(CurrentOffsets.OffsetSelectionType) )
                    CurrentOffsets.OffsetSelectionType = OffsetSelectionType.Joints;
        }

        #endregion

        #region methods

        #region ViewModel

        public override void RemoveCondition(RulesCondition_ViewModel<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>, ParametersRules<Dictionary<HangerRuleAssignment, List<HangerPlacementRulesCondition>>>> condition)
        {
            // Removes the model behind the condition view model from the selected list. If that
            // model is not a HangerPlacementRulesCondition, the `as` cast yields null and
            // List.Remove finds nothing to remove.
            CurrentConditions.Remove(condition.Model as HangerPlacementRulesCondition);
            NotifyPropertyChanged(nameof(Conditions));
        }

        #endregion

        protected override void addCondition(object sender)
        {
            // The new condition starts with default values; the Conditions re-read triggered by
            // the notice below copies the shared fitting types and offset selection into it.
            CurrentConditions.Add(new HangerPlacementRulesCondition());
            NotifyPropertyChanged(nameof(Conditions));
        }

        private void updateOffsetOptions()
        {
            // The parent is cast with `as`, so a parent of another type would make the hanger-type
            // test below throw a NullReferenceException.
            var parent = Parent as HangerPlacementRules_ViewModel;

            CurrentConditions.ForEach(condition =>
            {
                // Every selected condition gets the same offset selection and fitting types,
                // replacing whatever values those conditions held before.
                condition.SpacingAndOffsets.Offsets.OffsetSelectionType = OffsetOptions;

                condition.SpacingAndOffsets.Offsets.Custom_Settings.FittingType_CrossJunctionTap = FittingType_CrossJunctionTap;
                condition.SpacingAndOffsets.Offsets.Custom_Settings.FittingType_Tap = FittingType_Tap;
                condition.SpacingAndOffsets.Offsets.Custom_Settings.ElbowCap_GroupType = ElbowCap_GroupType;
                condition.SpacingAndOffsets.Offsets.Custom_Settings.FittingType_TransitionUnion = FittingType_TransitionUnion;
                condition.SpacingAndOffsets.Offsets.Custom_Settings.FittingType_UnionWeldCoupling = FittingType_UnionWeldCoupling;
                condition.SpacingAndOffsets.Offsets.Custom_Settings.FittingType_Equipment = FittingType_Equipment;
                condition.SpacingAndOffsets.Offsets.Custom_Settings.FittingType_Other = FittingType_Other;

                condition.SpacingAndOffsets.Offsets.Joints_Settings.FittingType = FittingType_Joints;

                // Only multiple-hanger rules receive the shared minimum run count; for other
                // hanger types each condition keeps its own value.
                if (parent.CurrentHangerType == HangerRuleAssignment.MUlTIPLE)
                {
                    condition.MultiHangersRules.MinNumberOfRun = MinNumberOfRun;
                }

                if (parent.IsDuctRule)
                {
                    // Duct rules always have the insulation insert reset to None on every read of
                    // Conditions, regardless of the value set before.
                    condition.InsulationInsert = InsulationInsertsTypes.None;
                }
            });
        }
        #endregion
    }
}
