/*
 * Binds one search criterion's settings object to a WPF editor row, reading and writing the shared
 * Settings instance and raising change notifications for the display properties that depend on it.
 * Picking a filter type rebuilds the property list from the form data. Picking a property, or
 * setting the editing flag for the first time, reloads the candidate values and re-marks those
 * already stored in Settings. Checkbox changes on values go through an IsSelected handler that
 * rebuilds SelectedValues. Collection views filter properties and values by the typed text and
 * hide evaluations the filter type cannot use, while static helpers format a criterion as text
 * without needing an instance.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SelectAllLike.ViewModel
{
    public class SearchCriteria_ViewModel : IViewModel, ViewModel<SearchCriteria>, IEquatable<SearchCriteria_ViewModel>
    {
        /// <summary>
        /// Re-entrancy guard, set while IsSelected_PropertyChanged is itself changing IsSelected
        /// flags so that its own writes do not start nested rebuilds of SelectedValues.
        /// </summary>
        bool updatingCollection = false;
        /// <summary>
        /// Numeric value of the text entry, set only when a comparison evaluation is active and the
        /// text parses as a measurement; NaN when the parsed item is not an ISequenceItem.
        /// </summary>
        double textEntryMeasurement;

        public SearchCriteria Settings { get; }
        public ISelectAllLike_FormData FormViewModel { get; }
        public ObservableCollection<ItemProperty_ViewModel> Properties { get; set; } = new ObservableCollection<ItemProperty_ViewModel>();
        public ObservableCollection<SearchCriteriaValue> AllValues { get; set; } = new ObservableCollection<SearchCriteriaValue>();
        /// <summary>
        /// Comparison evaluations for which the value list allows just one selection, used by
        /// ValueSelectionMode.
        /// </summary>
        HashSet<EvaluationType> _singleSelectEvaluations = new HashSet<EvaluationType>()
        {
            EvaluationType.IsGreaterThan,
            EvaluationType.IsGreaterThanOrEqualTo,
            EvaluationType.IsLessThan,
            EvaluationType.IsLessThanOrEqualTo
        };
        /// <summary>
        /// Filter types that work on a named property and so accept typed text; any other type
        /// forces EqualTo in the FilterType setter and hides text-entry evaluations in
        /// ValidEvaluationTypes.
        /// </summary>
        HashSet<SelectionFilterType> _validForTextEntryFilterTypes = new HashSet<SelectionFilterType>()
        {
            SelectionFilterType.ByCustomData,
            SelectionFilterType.ByFabPartProperties,
            SelectionFilterType.ByParameter,
            SelectionFilterType.ByHangerProperties,
        };
        /// <summary>
        /// Evaluations that switch the criterion into text-entry mode when chosen in the
        /// EvaluationType setter.
        /// </summary>
        HashSet<EvaluationType> _validForTextEntryEvaluations = new HashSet<EvaluationType>()
        {
            EvaluationType.BeginsWith,
            EvaluationType.Contains,
            EvaluationType.DoesNotBeginWith,
            EvaluationType.DoesNotContain,
            EvaluationType.DoesNotEndWith,
            EvaluationType.EndsWith,
            EvaluationType.IsGreaterThan,
            EvaluationType.IsGreaterThanOrEqualTo,
            EvaluationType.IsLessThan,
            EvaluationType.IsLessThanOrEqualTo
        };

        /// <summary>
        /// Evaluations for which TextEntryValue is also parsed as a measurement; same members as
        /// _singleSelectEvaluations.
        /// </summary>
        HashSet<EvaluationType> _numericalTypes = new HashSet<EvaluationType>()
        {
            EvaluationType.IsGreaterThan,
            EvaluationType.IsGreaterThanOrEqualTo,
            EvaluationType.IsLessThan,
            EvaluationType.IsLessThanOrEqualTo,
        };

        public List<EnumViewModel> AllFilterTypes { get; } = EnumViewModel.GetValues<SelectionFilterType>();

        /// <summary>
        /// Held as an ObservableCollection so that ValidEvaluationTypes can put a filtered default
        /// view over it.
        /// </summary>
        public ObservableCollection<EnumViewModel> AllEvaluationTypes { get; } = new ObservableCollection<EnumViewModel>(EnumViewModel.GetValues<EvaluationType>());

        public SearchCriteria_ViewModel(ISelectAllLike_FormData formViewModel, SearchCriteria settingsDataModel)
        {
            // Settings and FormViewModel must be assigned first, because the FilterType setter and
            // rePopulateProperties both read them.
            Settings = settingsDataModel;
            FormViewModel = formViewModel;

            // Assigning the stored value back runs the setter's side effects: it may reset the
            // evaluation to EqualTo, rebuilds properties and refreshes the views.
            FilterType = Settings.FilterType;

            rePopulateProperties();

            // Re-Notify - Fixes issue where UI doesn't reflect actual visibility when new search criteria is added
            NotifyPropertyChanged("PropertyVisibility");
            NotifyPropertyChanged("ValuesVisibility");

            // Refresh the search box.
            SearchableProperties.Refresh();

            // SelectedValues starts from the values stored in Settings, not from AllValues, and
            // SyncWith links it to Settings.BindableValues.
            SelectedValues = Settings.Values.AsViewModelCollection();
            SelectedValues.SyncWith(Settings.BindableValues, x => x);

            foreach (var val in AllValues)
            {
                val.PropertyChanged += IsSelected_PropertyChanged;
            }
            // Values added later by rePopulateValues are subscribed through this handler, so their
            // IsSelected changes reach IsSelected_PropertyChanged.
            AllValues.CollectionChanged += SelectedValues_CollectionChanged;
        }

        private void SetValueIsSelectedFromSettings()
        {

            // Tricky oneliner to set all selected entries to IsSelected
            // Uses LINQ join with Value being whatever the same.
            var settingsValues = Settings.Values;
            // Matches loaded values to stored ones by DisplayValue only; for example, a stored "50
            // mm" marks every loaded entry shown as "50 mm", whatever its underlying value.
            var joined = AllValues.Join(settingsValues, x => x.DisplayValue, x => x.DisplayValue, (x,y) =>
            {
                return x;
            })
            .ToList();

            joined
                .ForEach(val => val.IsSelected = true);
        }
        /// <summary>
        /// Rebuilds SelectedValues from AllValues whenever a value's IsSelected flag changes, then
        /// notifies the list and its formatted form.
        /// </summary>
        void IsSelected_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sanity Check, ignore if not what we're looking for or if this function is what's making the change.
            if (updatingCollection)
                return;

            if (e.PropertyName != "IsSelected")
                return;

            updatingCollection = true;

            // The point of this function:
            // Bindings:
            // Check a box: AllValues.IsSelected = true, SelectedValues.IsSelected = true
            // Uncheck a box: AllValues.IsSelected = false, SelectedValues.IsSelected = false
            // Change Selection (Click): All items = false except selected item

            SelectedValues.Clear();

            // In text-entry mode no value may stay checked, so the change is undone and
            // SelectedValues is left empty; the guard stops these resets from re-entering.
            if (IsTextEntry)
            {
                // Clear IsSelected from all AllValues and return.
                AllValues
                    .Where(x => x.IsSelected)
                    .ToList()
                    .ForEach(x => x.IsSelected = false);

                updatingCollection = false;
                return;
            }

            // On a plain click with neither Ctrl nor Shift held, any selected value now hidden by
            // the search filter loses its selection, while visible selected values are kept.
            if (!Keyboard.IsKeyDown(Key.LeftCtrl)
                && !Keyboard.IsKeyDown(Key.RightCtrl)
                && !Keyboard.IsKeyDown(Key.LeftShift)
                && !Keyboard.IsKeyDown(Key.RightShift))
            {
                // If neither the control key, nor the shift key have been pressed, clear all other IsSelected=true entries in AllValues, if the search value doesn't contain the value string.
                foreach (var searchCrieria in AllValues)
                {
                    searchCrieria.IsSelected = searchCrieria.IsSelected && valuePassesSearch(searchCrieria);
                }
            }


            updatingCollection = false;

            // Rebind the Selected values.
            SelectedValues.AddRange(AllValues.Where(x => x.IsSelected));

            NotifyPropertyChanged("SelectedValues");
            NotifyPropertyChanged("FormattedSearches");
        }

        void SelectedValues_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // When items are added to AllValues, event subscribe to track IsSelected
            var newItems = (e.NewItems?.OfType<SearchCriteriaValue>())?.ToList();
            // Clear raises a Reset with no NewItems, so only actual additions go on to
            // subscription.
            if (newItems == null || (newItems?.Any() ?? false) == false)
                return;

            foreach (var val in newItems)
            {
                // Unsubscribing first means that a value added again is not handled twice per
                // change.
                val.PropertyChanged -= IsSelected_PropertyChanged;
                val.PropertyChanged += IsSelected_PropertyChanged;
            }
        }

        /// <summary>
        /// The copy shares the form data but owns a cloned settings object and builds its own
        /// lists.
        /// </summary>
        public SearchCriteria_ViewModel Clone() => new SearchCriteria_ViewModel(FormViewModel, Settings.Clone());

        internal Guid ID => Settings.ID;

        public SelectionFilterType FilterType
        {
            get => Settings.FilterType;
            set
            {
                Settings.FilterType = value;
                NotifyPropertyChanged("FilterType");
                NotifyPropertyChanged("FormattedSearchedItem");

                // For example, switching to a non-property filter type while the evaluation is
                // Contains resets it to EqualTo, and through the EvaluationType setter this also
                // turns IsTextEntry off.
                if (!_validForTextEntryFilterTypes.Contains(value) && _validForTextEntryEvaluations.Contains(EvaluationType))
                    EvaluationType = EvaluationType.EqualTo;

                // Property and value lists come from the form data, so without it only the stored
                // setting and notifications change.
                if (FormViewModel == null)
                    return;

                rePopulateProperties();
                // Values are reloaded here only while editing; otherwise the first IsBeingEdited
                // assignment loads them.
                if (IsBeingEdited)
                    rePopulateValues();

                SearchableProperties.Refresh();
                SearchableValues.Refresh();

                ValidEvaluationTypes.Refresh();
            }
        }

        public ItemProperty_ViewModel FilterTypeProperty
        {
            // Creates a new wrapper around Settings.ItemProperty on every read.
            get => new ItemProperty_ViewModel(Settings.ItemProperty);
            set
            {
                // A null assignment clears the stored property; values are reloaded in either
                // case.
                Settings.ItemProperty = value?.Settings;
                NotifyPropertyChanged("FilterTypeProperty");
                NotifyPropertyChanged("FormattedSearchedItem");
                rePopulateValues();
            }
        }

        public EvaluationType EvaluationType
        {
            get => Settings.EvaluationType;
            set
            {
                Settings.EvaluationType = value;
                NotifyPropertyChanged("EvaluationType");
                NotifyPropertyChanged("ValueButtonsEnabled");
                NotifyPropertyChanged("FormattedEvaluation");
                NotifyPropertyChanged("ValueSelectionMode");

                NotifyPropertyChanged("FormattedSearches");
                SearchableValues.Refresh();
                // Text-entry mode follows the evaluation: Contains or IsGreaterThan turn it on,
                // while EqualTo turns it off.
                IsTextEntry = _validForTextEntryEvaluations.Contains(value);
            }
        }

        public ViewModelCollection<SearchCriteriaValue> SelectedValues { get; }

        public string TextEntryValue
        {
            get => Settings.TextEntryValue;
            set
            {
                // A failed parse leaves textEntryMeasurement at its previous value.
                if (_numericalTypes.Contains(EvaluationType) && Evaluations.TryParseAsMeasurement(value, out var _value))
                    textEntryMeasurement = (_value as ISequenceItem)?.Value ?? double.NaN;

                // The stored text is changed inside the notification call so that the change and
                // its "TextEntryValue" notification happen together.
                NotifyPropertyChanged(() =>
                {
                    Settings.TextEntryValue = value;
                }, "TextEntryValue");

                NotifyPropertyChanged("FormattedSearches");
                SearchableProperties.Refresh();
                // The value filter reads TextEntryValue, so the value view must be re-filtered
                // after each edit.
                SearchableValues.Refresh();
            }
        }

        
        public bool IsTextEntry
        {
            get => Settings.IsTextEntry;
            set
            {
                Settings.IsTextEntry = value;
                // Entering text-entry mode clears every value's checkbox, so that typed text and
                // picked values are not both active.
                if (Settings.IsTextEntry)
                    foreach (var val in AllValues)
                        val.IsSelected = false;

                NotifyPropertyChanged("IsTextEntry");
                NotifyPropertyChanged("IsValidForTextEntry");
                NotifyPropertyChanged("ValueSelectionEnabled");
                NotifyPropertyChanged("FormattedSearches");
                SearchableValues.Refresh();
            }
        }

        private void rePopulateProperties()
        {
            Properties.Clear();
            Properties.AddRange(getProperties(FormViewModel));
            NotifyPropertyChanged("PropertyVisibility");
        }

        /// <summary>
        /// Builds the sorted property list for the current filter type by merging the form's
        /// property names with the properties referenced by saved criteria of the same kind.
        /// </summary>
        private IOrderedEnumerable<ItemProperty_ViewModel> getProperties(ISelectAllLike_FormData _selectionManager)
        {
            var getSettingsProperties = new Func<IEnumerable<ItemProperty_Settings>, IEnumerable<SearchCriteria>, IOrderedEnumerable<ItemProperty_ViewModel>>((model, settings) =>
            {
                if (model == null)
                {
                    // Returns an empty ordered sequence when the form supplies no names.
                    return new List<ItemProperty_ViewModel>().OrderBy(x => x);
                }

                // Saved properties carrying the "#NoKeyProperty#" key are left out here and
                // handled in the loop below.
                var settingsProperties = settings?.Select(x => x?.ItemProperty).Where(x => x != null && x.Key != "#NoKeyProperty#").ToList();

                // Distinct relies on ItemProperty_Settings equality to merge a saved property with
                // the matching form name.
                var props = model
                .UnionNullSafe(settingsProperties)
                .Distinct()
                .Select(x => new ItemProperty_ViewModel(x))
                .ToList();

                var withoutKeyProps = settings?.Select(x => x?.ItemProperty).Where(x => x != null && x.Key == "#NoKeyProperty#").ToList();
                withoutKeyProps = withoutKeyProps ?? new List<ItemProperty_Settings>();
                foreach (var unKeyedProp in withoutKeyProps)
                {
                    // Each unkeyed saved property takes the key of the first same-named entry,
                    // which changes the saved settings object itself, and is then added as its own
                    // entry even when a match was found.
                    var keyedProp = props.FirstOrDefault(x => x.PropertyName == unKeyedProp.PropertyName);

                    if (keyedProp != null)
                    {
                        unKeyedProp.Key = keyedProp.Key;
                    }

                    props.Add(new ItemProperty_ViewModel(unKeyedProp));
                }

                return props.OrderBy(x => x.PropertyName);
            });

            switch (FilterType)
            {
                // Properties
                case SelectionFilterType.ByParameter:
                    return getSettingsProperties(_selectionManager.ParameterNames, _selectionManager.SettingsData_Parameters);
                case SelectionFilterType.ByCustomData:
                    return getSettingsProperties(_selectionManager.CustomDataNames, _selectionManager.SettingsData_CustomData);
                case SelectionFilterType.ByFabPartProperties:
                    return getSettingsProperties(_selectionManager.FabricationPropertyNames, _selectionManager.SettingsData_FabProperties);
                case SelectionFilterType.ByHangerProperties:
                    return getSettingsProperties(_selectionManager.HangerPropertyNames, _selectionManager.SettingsData_HangerData);
                default:
                    // Filter types without properties yield null.
                    return null;
            }
        }

        public Visibility PropertyVisibility => Properties?.Any() ?? false
                ? Visibility.Visible : Visibility.Collapsed;

        public string PropertySearch
        {
            get => Get<string>();
            set
            {
                SetNotify(value);
                SearchableProperties.Refresh();
            }
        }
        /// <summary>
        /// The default view is shared for the collection, and each read replaces its Filter; for
        /// example, a search "len" keeps "Length" whatever the case.
        /// </summary>
        public ICollectionView SearchableProperties
        {
            get
            {
                var view = CollectionViewSource.GetDefaultView(Properties);
                view.Filter = p => string.IsNullOrWhiteSpace(PropertySearch)
                    || (p is ItemProperty_ViewModel analyticalMember && analyticalMember.PropertyName.Contains(PropertySearch, StringComparison.InvariantCultureIgnoreCase));
                return view;
            }
        }

        /// <summary>
        /// Marks that AllValues has been loaded at least once, so that later edits rely on the
        /// FilterType and FilterTypeProperty setters instead.
        /// </summary>
        bool valuesInitialized = false;
        public bool IsBeingEdited
        {
            get => Get<bool>();
            set
            {
                SetNotify(value);
                // Any assignment, true or false, loads values if they have never been loaded.
                if (!valuesInitialized)
                    rePopulateValues();
            }
        }

        void rePopulateValues()
        {
            AllValues.Clear();
            AllValues.AddRange(getValues(FormViewModel));
            // Stored selections are marked again after every reload, because the reload replaces
            // all value objects.
            SetValueIsSelectedFromSettings();

            NotifyPropertyChanged("ValuesVisibility");
            valuesInitialized = true;
        }

        /// <summary>
        /// Gets the value options for the current filter type and property, drops entries whose
        /// Value is null, and orders the rest.
        /// </summary>
        private IOrderedEnumerable<SearchCriteriaValue> getValues(ISelectAllLike_FormData _selectionManager)
        {
            var values = new List<SearchCriteriaValue>();
            switch (FilterType)
            {
                // Properties
                case SelectionFilterType.ByParameter:
                    // The property-based types need a chosen property to ask for values.
                    if (FilterTypeProperty == null) return null;
                    values = _selectionManager.GetParameterValueOptions(FilterTypeProperty.Settings);
                    break;

                case SelectionFilterType.ByCustomData:
                    if (FilterTypeProperty == null) return null;
                    values = _selectionManager.GetCustomDataValueOptions(FilterTypeProperty.Settings);
                    break;

                case SelectionFilterType.ByFabPartProperties:
                    if (FilterTypeProperty == null) return null;
                    values = _selectionManager.GetFabricationPartPropertiesValueOptions(FilterTypeProperty.Settings);
                    break;

                case SelectionFilterType.ByHangerProperties:
                    if (FilterTypeProperty == null) return null;
                    values = _selectionManager.GetHangerDataValueOptions(FilterTypeProperty.Settings);
                    break;

                default:
                    values = _selectionManager.GetGenericValueOptions(FilterType);
                    break;
            }

            var _nonNullEntries = values?.Where(x => x.Value != null);
            if (_nonNullEntries?.Any() == true)
            {
                // Ordering by Value is used only when every remaining Value has the same runtime
                // type and every entry is IComparable.
                if (!_nonNullEntries.Any(x => x.Value.GetType() != _nonNullEntries.First().Value.GetType()))
                {
                    if (!_nonNullEntries.Any(x => !(x is IComparable)))
                    {
                        return _nonNullEntries.OrderBy(x => x.Value);
                    }
                }

                // Otherwise values are sorted by NumericValue with DisplayValue breaking ties, for
                // example when integers and strings are mixed.
                return _nonNullEntries.OrderBy(x => x.NumericValue).ThenBy(x => x.DisplayValue);
            }

            // Null when there are no options or all of them have a null Value.
            return null;
        }

        public Visibility ValuesVisibility => AllValues?.Any() ?? false
                ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Filter predicate for the value view and the plain-click pruning; with empty text, or an
        /// item of another type, everything passes.
        /// </summary>
        private bool valuePassesSearch(object p)
        {
            // No Text Search? Don't bother with custom type checks.
            if (string.IsNullOrWhiteSpace(TextEntryValue) || !(p is SearchCriteriaValue searchCriteriaValue))
                return true;

            // Parse as Measurement if NumberEntry.
            if (IsTextEntry)
                return Evaluations.EvaluateAsMeasurement(EvaluationType, searchCriteriaValue.DisplayValue, TextEntryValue, 1e-9, true);
            else
            {
                // Plain substring match ignoring case; for example, "mm" matches "50 MM".
                return searchCriteriaValue.DisplayValue.Contains(TextEntryValue, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public ICollectionView SearchableValues
        {
            get
            {
                var view = CollectionViewSource.GetDefaultView(AllValues);
                view.Filter = new Predicate<object>(valuePassesSearch);
                return view;
            }
        }

        /// <summary>
        /// Value buttons are enabled only for EqualTo.
        /// </summary>
        public bool ValueButtonsEnabled => EvaluationType == EvaluationType.EqualTo;

        /// <summary>
        /// Comparison evaluations allow one value; all others allow extended multi-select.
        /// </summary>
        public SelectionMode ValueSelectionMode => _singleSelectEvaluations.Contains(EvaluationType)
               ? SelectionMode.Single : SelectionMode.Extended;

        /// <summary>
        /// Value picking is disabled whenever typed text is valid for the current type and
        /// evaluation.
        /// </summary>
        public bool ValueSelectionEnabled => !IsValidForTextEntry;

        public bool IsValidForTextEntry => _validForTextEntryFilterTypes.Contains(FilterType)
            && _validForTextEntryEvaluations.Contains(EvaluationType);

        public override bool Equals(object obj)
        {
            var other = obj as SearchCriteria_ViewModel;
            if (other == null)
                return false;

            return Equals(other);
        }

        /// <summary>
        /// Equality is decided only by the wrapped settings objects.
        /// </summary>
        public bool Equals(SearchCriteria_ViewModel other) => Settings.Equals(other.Settings);

        public bool Equals(SearchCriteria other) => Settings.Equals(other);

        SearchCriteria ViewModel<SearchCriteria>.Model => Settings;

        /// <summary>
        /// Wraps another settings object with this row's form data.
        /// </summary>
        public ViewModel<SearchCriteria> GetViewModel(SearchCriteria model) => new SearchCriteria_ViewModel(FormViewModel, model);

        #region Formatted Variants
        private const string noValueString = "<No Value>";
        private const string selectProperty = "<Select Property>";
        /// <summary>
        /// Treats null or whitespace as empty, substituting "&lt;No Value&gt;" unless another
        /// placeholder is given.
        /// </summary>
        private static string replaceIfEmpty(string text, string emptyText = noValueString)
                                                                    => string.IsNullOrWhiteSpace(text)
                                                                        ? emptyText
                                                                        : text;

        /// <summary>
        /// ByHangerProperties is not counted here, so hanger criteria display the filter type
        /// description instead of the property name.
        /// </summary>
        private static bool getIsPropertyFilterType(SelectionFilterType filterType)
        {
            return filterType == SelectionFilterType.ByParameter
                                       || filterType == SelectionFilterType.ByCustomData
                                       || filterType == SelectionFilterType.ByFabPartProperties;
        }

        public string FormattedSearchedItem => getFormattedSearchedItem(FilterType, FilterTypeProperty?.PropertyName);

        /// <summary>
        /// For example, ByParameter with no property chosen shows "&lt;Select Property&gt;", as
        /// does a non-property type whose description is blank.
        /// </summary>
        private static string getFormattedSearchedItem(SelectionFilterType filterType, string filterTypeProperty) => getIsPropertyFilterType(filterType)
            ? replaceIfEmpty(filterTypeProperty, selectProperty)
            : replaceIfEmpty(filterType.GetDescription(), selectProperty);

        public string FormattedEvaluation => getFormattedEvaluation(EvaluationType);

        private static string getFormattedEvaluation(EvaluationType evaluationType) => evaluationType.GetDescription() ?? string.Empty;

        private bool searchHasValue => getSearchHasValue(IsTextEntry, TextEntryValue, SelectedValues);
        

        /// <summary>
        /// Text entry counts only with non-empty text; otherwise, and also in text-entry mode, any
        /// selected value counts.
        /// </summary>
        private static bool getSearchHasValue(bool isTextEntry, string textEntryValue, IEnumerable<SearchCriteriaValue> searchCriteriaValues)
            => (isTextEntry && !string.IsNullOrEmpty(textEntryValue)) || searchCriteriaValues.Any();


        public string FormattedSearchText => getFormattedSearchText(IsTextEntry, TextEntryValue, SelectedValues);

        /// <summary>
        /// Selected values are joined in collection order inside parentheses, for example "(A,B)";
        /// when there is nothing to show it returns "&lt;No Value&gt;".
        /// </summary>
        private static string getFormattedSearchText(bool isTextEntry, string textEntryValue, IEnumerable<SearchCriteriaValue> searchCriteriaValues)
        {
            if (getSearchHasValue(isTextEntry, textEntryValue, searchCriteriaValues))
            {
                return isTextEntry
                    ? textEntryValue
                    : $"({string.Join(",", searchCriteriaValues.Select(y => y.DisplayValue))})";
            }

            return noValueString;
        }

        public string FormattedCriteria => FormattedSearchedItem + " " + FormattedEvaluation + " " + FormattedSearchText;
        
        /// <summary>
        /// Same text as FormattedCriteria but built straight from a settings object, using its
        /// stored Values in place of SelectedValues.
        /// </summary>
        public static string GetFormattedCriteria(SearchCriteria searchCriteria)
        {
            var filteredType = getFormattedSearchedItem(searchCriteria.FilterType, searchCriteria.ItemProperty?.PropertyName);
            var evaluation = getFormattedEvaluation(searchCriteria.EvaluationType);
            var searchText = getFormattedSearchText(searchCriteria.IsTextEntry, searchCriteria.TextEntryValue, searchCriteria.Values);

            return filteredType + " " + evaluation + " " + searchText;
        }

        /// <summary>
        /// Gives one line per selected value, sorted, when values were picked; otherwise a single
        /// line holding the formatted search text, such as "&lt;No Value&gt;".
        /// </summary>
        public List<string> FormattedSearches => !IsTextEntry && searchHasValue
            ? SelectedValues.Select(y => y.DisplayValue).OrderBy(y => y).ToList()
            : new List<string>() { FormattedSearchText };
        #endregion
        /// <summary>
        /// Hides text-entry evaluations for filter types without properties; for example, for a
        /// generic type Contains is hidden while EqualTo stays.
        /// </summary>
        public ICollectionView ValidEvaluationTypes
        {
            get
            {
                var view = CollectionViewSource.GetDefaultView(AllEvaluationTypes);
                view.Filter = x =>
                {
                    if (!(x is EnumViewModel enumModel))
                        return false;

                    return _validForTextEntryFilterTypes.Contains(FilterType)
                        || !_validForTextEntryEvaluations.Contains((EvaluationType)enumModel.EnumValue);
                };

                return view;
            }
        }
    }
}
