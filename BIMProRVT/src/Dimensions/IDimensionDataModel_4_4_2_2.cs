/*
 * Base view model for editing dimension settings. It wraps the settings object, makes sure the
 * rule list exists and holds a rule for every kind in
 * DimensionExtensions_4_4_2_2.DimensionRuleMap, and orders the list by the kind's enum value. It
 * also offers dimension-type lists for combo boxes, built lazily from the subclass's
 * _modelDimensionTypes: the full list adds a <None> entry and entries for types that rules name
 * but the model lacks, and the linear and angular lists filter that full list. Each list is built
 * once on first read and then cached.
 */
using ObroLix.BRADELIA.WPF;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions.DimensionRules;
using Dimensions.UI.DataModels;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Dimensions
{
    public abstract class IDimensionDataModel_4_4_2_2 : IViewModel
    {
        internal IDimesnionSettings_4_4_2_2 Settings { get; set; }

        private protected IDimensionDataModel_4_4_2_2(IDimesnionSettings_4_4_2_2 settings)
        {
            // The lazies are created before Settings is assigned, but their delegates run only on
            // first access. By then Settings is set, and the subclass must have
            // _modelDimensionTypes ready.
            _allDimensionTypes = new Lazy<List<ComboBoxViewItem>>(getAllDimensionTypes);
            _linearDimensionTypes = new Lazy<List<ComboBoxViewItem>>(() => getFilteredDimensionTypes(BradeliaDimensionStyleType.Linear));
            _angularDimensionTypes = new Lazy<List<ComboBoxViewItem>>(() => getFilteredDimensionTypes(BradeliaDimensionStyleType.Angular));

            // A null argument gets a fresh, empty settings object.
            Settings = settings ?? new DimensionSettings_4_4_2_2();

            if (Settings.DimensionRules == null)
            {
                Settings.DimensionRules = new ObservableCollection<IDimensionRule_4_4_2_2>();
            }

            // For each map key with no matching rule, the factory creates a default rule, so
            // missing kinds are filled in. Rules that already exist, duplicates included, are kept
            // as they are.
            foreach (var rule in DimensionExtensions_4_4_2_2.DimensionRuleMap.Keys.Where(x => !Rules.Any(y => x == y.BradeLiaDimension)).Select(x => DimensionExtensions_4_4_2_2.DimensionRuleMap[x]()))
            {
                Rules.Add(rule);
            }

            // Replaces the list with a new collection sorted by the enum value; this goes through
            // the Rules setter into Settings.DimensionRules. The handler is attached after this,
            // so it is on the sorted collection.
            Rules = new ObservableCollection<IDimensionRule_4_4_2_2>(Rules.OrderBy(x => (int)x.BradeLiaDimension));

            Rules.CollectionChanged += Rules_CollectionChanged;
        }

        private protected abstract Lazy<List<ModelDimensionType>> _modelDimensionTypes { get; set; }
        private Lazy<List<ComboBoxViewItem>> _allDimensionTypes;
        private Lazy<List<ComboBoxViewItem>> _linearDimensionTypes;
        private Lazy<List<ComboBoxViewItem>> _angularDimensionTypes;

        #region -- Properties

        public List<ModelDimensionType> ModelDimensionTypes => _modelDimensionTypes.Value;
        public List<ComboBoxViewItem> AllDimensionTypes => _allDimensionTypes.Value;
        public List<ComboBoxViewItem> LinearDimensionTypes => _linearDimensionTypes.Value;
        public List<ComboBoxViewItem> AngularDimensionTypes => _angularDimensionTypes.Value;

        internal abstract IMSUITE_DimensionType AngularDimensionType { get; }
        internal abstract IMSUITE_DimensionType LinearDimensionType { get; }

        #endregion -- Properties

        #region -- Methods

        public ObservableCollection<IDimensionRule_4_4_2_2> Rules
        {
            get => Settings.DimensionRules;
            set => Settings.DimensionRules = value;
        }

        #region -- IEnumerable Extension Properties

        /// <summary>
        /// Filters on each enumeration, so it always reflects the current IsSelected values.
        /// </summary>
        public IEnumerable<IDimensionRule_4_4_2_2> SelectedRules => Rules.Where(x => x.IsSelected);

        #endregion -- IEnumerable Extension Properties

        #region -- Private Methods

        private List<ComboBoxViewItem> getAllDimensionTypes()
        {
            var noneValue = "<None>";
            ComboBoxViewItem defaultItem = new ComboBoxViewItem()
            {
                DisplayValue = noneValue,
                SelectedValue = noneValue,
                ToolTip = "The default Dimension Type will be used.",
            };

            // Model types and missing types are sorted together by DisplayValue, and the <None>
            // item is placed first, outside the sort.
            var orderedList = ModelDimensionTypes.Concat(getMissingDimensionTypes()).OrderBy(x => x.DisplayValue);
            var result = new List<ComboBoxViewItem>() { defaultItem };
            result.AddRange(orderedList);
            return result;
        }

        private List<ComboBoxViewItem> getFilteredDimensionTypes(BradeliaDimensionStyleType type)
        {
            // Keeps every item that is not a ModelDimensionType and has non-empty display text,
            // which covers <None> and the missing-type items, plus model types of the requested
            // style. Both the linear and angular lists therefore start with <None>.
            return AllDimensionTypes.Where(x => IsExistingDimensionType(x) || IsDimensionType(x, type)).ToList();
        }

        private IEnumerable<ComboBoxViewItem> getMissingDimensionTypes()
        {
            // A rule's type counts as missing when it is not "<None>" and no model type has that
            // Name. Grouping by name gives one item per missing name, even if several rules use
            // it.
            return Settings.DimensionRules.Where(x => x.DimensionType != "<None>" && 
                                                      !ModelDimensionTypes.Any(type => type.Name == x.DimensionType))
                                          .GroupBy(x => x.DimensionType)
                                          .Select(x => createMissingTypeView(x.Key));
        }

        private ComboBoxViewItem createMissingTypeView(string type)
        {
            // Missing types stay selectable, are drawn in dark goldenrod, and carry a tooltip
            // saying the default type will be used.
            return new ComboBoxViewItem()
            {
                DisplayValue = type,
                SelectedValue = type,
                Enabled = true,
                Foreground = Brushes.DarkGoldenrod,
                ToolTip = $"\"{type}\" does not exist in this model. The default Dimension Type will be used",
            };
        }

        private bool IsExistingDimensionType(ComboBoxViewItem x) => !String.IsNullOrEmpty(x?.DisplayValue) && !(x is ModelDimensionType);

        private bool IsDimensionType(ComboBoxViewItem viewItem, BradeliaDimensionStyleType styleType) => viewItem is ModelDimensionType type && type.DimensionStyleType == styleType;

        #endregion -- Private Methods

        #endregion -- Methods

        /// <summary>
        /// Any add, remove or move in the rule list raises a property change for Rules, so bindings
        /// on Rules refresh.
        /// </summary>
        private void Rules_CollectionChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Rules));
        }
    }
}
