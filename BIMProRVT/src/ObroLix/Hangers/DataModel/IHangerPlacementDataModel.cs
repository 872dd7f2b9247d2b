/*
 * Holds the shared state for hanger placement: lists of model and selection values that subclasses
 * supply, the collection of placement rules, and option dictionaries built from enums. Setting
 * HangerPlacementRules subscribes to changes on each rule, so renaming a rule re-flags duplicate
 * names and recomputes every rule's validity. PostProcessDataModel reads the subclass lists, so
 * they need to be filled before it is called. It merges element-selection values with values that
 * rules reference but the model lacks, sorts them, and hands lists to every rule before
 * recomputing its validity. Changes are raised through INotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ObroLix.Hangers.Views;
using FieldPoints;
using BradeLia.Common;
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using MelleVik.Commands;

namespace ObroLix.Hangers.DataModel
{
    public abstract class IHangerPlacementDataModel  : INotifyPropertyChanged
    {
        /// <summary>
        /// These two keywords are the default entries of HangerNamePropertyOptions.
        /// </summary>
        public const string MaterialPropertyKeyword = "Material";
        public const string ServicePropertyKeyword = "Service";

        #pragma warning disable 8618
        public abstract void SerializeRulesToSettings();

        /// <summary>
        /// The Unfound properties and PostProcessDataModel read these lists. A null model list
        /// makes the matching Unfound list empty instead of throwing.
        /// </summary>
        public abstract List<string> ModelServices { get; set; }
        public abstract List<string> ServicesFromElementSelection { get; set; }
        public abstract List<string> ModelMaterials { get; set; }
        public abstract List<string> MaterialsFromElementSelection { get; set; }
        public abstract List<string> ModelHangerRods { get; set; }
        /// <summary>
        /// Keys are hanger names; UnfoundHangers checks each rule's hanger name against these keys,
        /// with no null check on the map itself.
        /// </summary>
        public abstract Dictionary<string, HashSet<string>> HangerToServicesMap { get; set; }
        public abstract List<HangerServicesView> ValidHangersForElementSelection { get; set; }
        internal SettingsXML<HangerPlacementSettings> Settings { get; set; }
        /// <summary>
        /// This initial collection gets no change subscription, because only the
        /// HangerPlacementRules setter attaches one.
        /// </summary>
        private BIMProSettingsCollection<HangerPlacementRule> _hangerPlacementRules = new BIMProSettingsCollection<HangerPlacementRule>();
        

        /// <summary>
        /// This is for creating and editing hangers, rods and callouts.
        /// </summary>
        public List<string> HangerNamePropertyOptions { get; set; } = new() { MaterialPropertyKeyword, ServicePropertyKeyword };
        
        public BIMProSettingsCollection<HangerPlacementRule> HangerPlacementRules
        {
            get => _hangerPlacementRules;
            set
            {
                _hangerPlacementRules = value;
                // Every property change on a rule in the new collection is routed to
                // checkForDuplicateNames, which acts only on RuleName changes.
                value.AddPropertyChangedEvent((@event) => { checkForDuplicateNames(@event); });
                // Duplicate flags are evaluated right away, so the new rules are flagged correctly
                // before listeners are notified.
                checkForDupeNames();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read builds a new dictionary that maps every enum value to its description text.
        /// </summary>
        public Dictionary<HangerOffsetOptions, string> HangerOffsetOptions =>
            BradeLia.Net.Extensions.Primitives.EnumExtensions.GetEnumValues<HangerOffsetOptions>().ToDictionary(x => x,
                x => x.GetDescription());

        public Dictionary<HangerSpacingOptions, string> HangerSpacingOptions =>
            BradeLia.Net.Extensions.Primitives.EnumExtensions.GetEnumValues<HangerSpacingOptions>().ToDictionary(x => x,
                x => x.GetDescription());

        public Dictionary<FieldPointStatus, string> FieldPointStatuses =>
            BradeLia.Net.Extensions.Primitives.EnumExtensions.GetEnumValues<FieldPointStatus>().ToDictionary(x => x,
                x => x.GetDescription());

        /// <summary>
        /// None is filtered out so it is never offered as a choice; the bracing and insulation
        /// dictionaries below do the same.
        /// </summary>
        public Dictionary<ParallelRunGrouping_SplitType, string> ParallelRunGrouping_SplitTypes =>
            BradeLia.Net.Extensions.Primitives.EnumExtensions.GetEnumValues<ParallelRunGrouping_SplitType>()
                .Where(x => x != ParallelRunGrouping_SplitType.None)
                .ToDictionary(x => x, x => x.GetDescription());
        
        public bool PlaceHangers { get; set; }

        public Dictionary<BraceType, string?> AvailableBracingTypes =>
            BradeLia.Net.Extensions.Primitives.EnumExtensions.GetEnumValues<BraceType>()
                .Where(x=> x != BraceType.None)
                .ToDictionary(x => x, x => x.GetDescription());

        public Dictionary<InsulationOptions, string?> Insulations => Enum.GetValues(typeof(InsulationOptions)).Cast<InsulationOptions>().Where(x => x != InsulationOptions.None).ToDictionary(x => x, y => y.GetDescription());

        /// <summary>
        /// This is lazy, so each enumeration re-reads IsSelected on the current rules.
        /// </summary>
        public IEnumerable<HangerPlacementRule> SelectedRules => HangerPlacementRules.Where(x => x.IsSelected);

        /// <summary>
        /// These are the hanger Rods that are specified in the placement rules, but that are not actually found in the model.
        /// These need to be properly deserialized after the settings have been deserialized.
        /// </summary>
        public List<string> UnfoundHangerRods => HangerPlacementRules.Where(x => ModelHangerRods != null && ModelHangerRods.Contains(x.HangerRod) is false ).Select(x=> x.HangerRod).ToList() ?? new List<string>();
        /// <summary>
        /// These are the hangers that are specified in the placement rules, but that are not actually found in the model.
        /// These need to be properly deserialized after the settings have been deserialized.
        /// </summary>
        public List<string> UnfoundHangers => HangerPlacementRules.Where(x => x.Hanger?.HangerName != null && HangerToServicesMap.ContainsKey(x.Hanger.HangerName) is false ).Select(x=> x.Hanger.HangerName!).ToList() ?? new List<string> ();
        /// <summary>
        /// These are the services that are specified in the placement rules, but that are not actually found in the model.
        /// These need to be properly deserialized after the settings have been deserialized.
        /// </summary>
        public List<string> UnfoundServices => HangerPlacementRules.Where(x => x.Services != null).SelectMany(x=> x.Services).Where(x => ModelServices != null && ModelServices.Contains(x) is false ).Select(x=> x).Distinct().ToList() ?? new List<string>();
        /// <summary>
        /// These are the materials that are specified in the placement rules, but that are not actually found in the model.
        /// These need to be properly deserialized after the settings have been deserialized.
        /// </summary>
        public List<string> UnfoundMaterials => HangerPlacementRules.Where(x => x.Materials != null).SelectMany(x=> x.Materials).Where(x => ModelMaterials != null && ModelMaterials.Contains(x) is false ).Select(x=> x).Distinct().ToList() ?? new List<string>();

        /// <summary>
        /// A null argument, or a change to any property other than RuleName, leaves the flags
        /// untouched.
        /// </summary>
        private void checkForDuplicateNames(PropertyChangedEventArgs? e)
        {
            if(e is null) { return; }
            if (e.PropertyName == nameof(HangerPlacementRule.RuleName))
            {
                checkForDupeNames();
            }
        }
        
        private void checkForDupeNames()
        {
            // Rules are grouped by RuleName, and every member of a group with more than one rule
            // counts as a duplicate. For example, names A, A, B flag both A rules and clear B.
            // Names are compared with default string equality, so "a" and "A" are not duplicates,
            // and two null names do group together.
            var dupes = HangerPlacementRules.GroupBy(x => x.RuleName)
                .Where(x => x.Count() > 1)
                .SelectMany(x => x)
                .ToList();
            var notDupes = HangerPlacementRules.Except(dupes).ToList();

            dupes.ForEach(x => x.HasDuplicateName = true);
            notDupes.ForEach(x => x.HasDuplicateName = false);
            // Validity is recomputed only after all the flags have been written.
            foreach (var rule in HangerPlacementRules)
            {
                rule.ComputeIsValidRule();
            }
        }

        public virtual void PostProcessDataModel()
        {
            // These ToList copies let the later AddRange, Remove and Sort calls change only the
            // Available lists, leaving the source lists as they were.
            AvailableServices_ElementSelectionAndRules = ServicesFromElementSelection.ToList();
            AvailableMaterials_ElementSelectionAndRules = MaterialsFromElementSelection.ToList();
            AvailableHangerRods_ElementSelectionAndRules = ModelHangerRods.ToList();
            AvailableHangers_ElementSelectionAndRules = ValidHangersForElementSelection.ToList();
            
            // Rods that rules name but the model lacks stay among the options.
            AvailableHangerRods_ElementSelectionAndRules.AddRange(UnfoundHangerRods);
            
            //Deal with image paths
            foreach (var rule in HangerPlacementRules.Where(x => x?.Hanger != null))
            {
                // A missing image is filled only when exactly one valid hanger has the same name
                // and an image. With zero or several matches the image stays null.
                if (rule.Hanger.ImageBase64 == null)
                {
                    var temp = ValidHangersForElementSelection.Where(x =>
                        x.HangerName == rule.Hanger.HangerName && x.ImageBase64 != null).ToList();
                    if (temp.Count == 1)
                    {
                        rule.Hanger.ImageBase64 = temp.First().ImageBase64;
                    }
                }
                
                // Contains relies on whatever equality HangerServicesView defines.
                rule.Hanger.IsInCurrentModel = ValidHangersForElementSelection.Contains(rule.Hanger) ? true : false;
            }

            // Rule hangers that are not in the current model are appended, each at most once, so a
            // rule's hanger stays selectable.
            foreach (var hangerServicesView in HangerPlacementRules.Where(x => x?.Hanger != null && x.Hanger.IsInCurrentModel is false)
                         .Select(x => x.Hanger).ToList())
            {
                if (AvailableHangers_ElementSelectionAndRules.Contains(hangerServicesView) is false)
                {
                    AvailableHangers_ElementSelectionAndRules.Add(hangerServicesView);
                }
            }
            
            //sort these and make it where they are all unique
            AvailableServices_ElementSelectionAndRules.AddRange(HangerPlacementRules.Where(x => x.Services != null).SelectMany(x=> x.Services)
                .Where(x=> ServicesFromElementSelection.Contains(x) is false)
                .Select(x=> x).Distinct().ToList() ?? new List<string>());
            // Rules with a null Materials, and likewise a null Services above, are skipped, as the
            // Unfound lists do.
            AvailableMaterials_ElementSelectionAndRules.AddRange(HangerPlacementRules.Where(x => x.Materials != null).SelectMany(x=> x.Materials)
                .Where(x=> MaterialsFromElementSelection.Contains(x) is false)
                .Select(x=> x).Distinct().ToList() ?? new List<string>());;

            // List.Remove drops only the first "All" entry, if there is one.
            AvailableServices_ElementSelectionAndRules.Remove("All");
            AvailableMaterials_ElementSelectionAndRules.Remove("All");
            
            AvailableServices_ElementSelectionAndRules.Sort();
            AvailableMaterials_ElementSelectionAndRules.Sort();
            // Sorting hangers uses the default comparer of HangerServicesView.
            AvailableHangers_ElementSelectionAndRules.Sort();

            // Each Unfound getter builds a new list on every read, so each rule gets its own
            // Unfound lists. The selection lists, however, are the same instances shared by every
            // rule.
            foreach (var hangerPlacementRule in HangerPlacementRules)
            {
                //Connect the rules
                hangerPlacementRule.UnfoundHangerRods = UnfoundHangerRods;
                hangerPlacementRule.UnfoundHangers = UnfoundHangers;
                hangerPlacementRule.UnfoundServices = UnfoundServices;
                hangerPlacementRule.UnfoundMaterials = UnfoundMaterials;
                
                hangerPlacementRule.ValidHangersForElementSelection = ValidHangersForElementSelection;
                hangerPlacementRule.ServicesFromElementSelection = ServicesFromElementSelection;
                hangerPlacementRule.MaterialsFromElementSelection = MaterialsFromElementSelection;

                // Validity is recomputed only after all the lists are attached.
                hangerPlacementRule.ComputeIsValidRule();
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling member's name; called from the
        /// HangerPlacementRules setter, it raises "HangerPlacementRules".
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These four lists are assigned only in PostProcessDataModel and stay null until it runs.
        /// </summary>
        public List<string> AvailableServices_ElementSelectionAndRules { get; set; }
        public List<string> AvailableMaterials_ElementSelectionAndRules { get; set; }
        public List<string> AvailableHangerRods_ElementSelectionAndRules { get; set; }
        public List<HangerServicesView> AvailableHangers_ElementSelectionAndRules { get; set; }
        
        #pragma warning restore 8618
    }
}
