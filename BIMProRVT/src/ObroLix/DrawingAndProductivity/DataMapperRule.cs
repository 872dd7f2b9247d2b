/*
 * Holds one data-mapper rule as a bindable settings model: its map type, its source and target
 * components, the ordered source items joined by an operator, and the target property they feed.
 * Setters cascade, so the order of assignment matters. Changing MapType resets both components.
 * Changing SourceComponent sends the picked items back to the available list, and changing
 * TargetComponent clears Target. Changes to the source list and to its items raise notifications
 * for the preview strings, the delimiter visibility and the tool tips. Rules compare equal only by
 * ID, and a clone gets copied items and a fresh ID.
 */
using ObroLix.HELPERS.Views;
using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Serialization;

namespace ObroLix.DrawingAndProductivity
{
    public class DataMapperRule : IViewModel, IBIMProSettingsRuleExpandable, ICloneable<IBIMProSettingsRuleBase>, IEquatable<DataMapperRule>
    {
        /// <summary>
        /// A new Guid is made per instance, and Equals and GetHashCode read nothing else, so two
        /// rules with identical settings but different IDs are distinct.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();
        public string RuleName { get => Get<string>(); set => SetNotifyValidate(value); }
        public bool IsSelected { get => Get<bool>(); set => SetNotify(value); }
        [XmlIgnore]
        public bool IsBeingEdited { get => Get<bool>(); set => SetNotify(value); }
        /// <summary>
        /// The notifications for the component list and height go out first; then both components
        /// return to None, which in turn sends picked source items back to the available list and
        /// clears Target.
        /// </summary>
        public DataMapperMapTypes MapType
        {
            get => Get(DataMapperMapTypes.SelfUpdating);
            set
            {
                SetNotify(value, new[] { nameof(ComponentItemsSource), nameof(ComponentHeight) });
                SourceComponent = DataComponent.None;
                TargetComponent = DataComponent.None;
            }
        }
        public SelectAllLike.ExternalCommandIntegration.SelectAllLikeSearchView Search { get => Get<SelectAllLike.ExternalCommandIntegration.SelectAllLikeSearchView>(); set => SetNotifyValidate(value, nameof(SearchSelected), nameof(SelectAllLikeSearchVisibility)); }
        public DataComponent SourceComponent
        {
            get => Get(DataComponent.None);
            set
            {
                //All items that are preset should be selected again.
                var itemsToSelect = SourceItems.Where(x => !x.IsTextEntry).ToList();
                // The list is copied before Clear so the enumeration is not emptied underneath it;
                // text entries are left out and so are discarded, while property items go back to
                // AvailableSourceItems to be picked again.
                SourceItems.Clear();
                itemsToSelect.ForEach(x => AvailableSourceItems.Add(x));

                // SourceItems has just been cleared, so OperatorsApplyAcrossElements is false when
                // the check below runs and Delimiter ends up empty.
                SetNotify(value, new[] { nameof(ExampleSourceValue), nameof(DelimiterToolTip), nameof(DistinctValuesToolTip), nameof(DelimiterVisibility) });

                //Ensure that the delimitor does not get the original value from the previous selection when becoming invisible
                if (!OperatorsApplyAcrossElements)
                    Delimiter = string.Empty;
            }
        }
        public DataComponent TargetComponent
        {
            get => Get(DataComponent.None);
            set
            {
                // Target is reset to null on every assignment, even when the same component is
                // assigned again, so anything restoring a rule must set Target after
                // TargetComponent.
                Target = default;
                SetNotify(value, nameof(ExampleTargetValue));
            }
        }
        public ObservableCollection<PropertyOrTextView> SourceItems
        {
            // Created on first read with SourceItems_CollectionChanged attached, so adds and
            // removals are tracked from the start.
            get => Get(() => InitializeCollection<PropertyOrTextView>(SourceItems_CollectionChanged));
            set => SetNotifyValidate(value);
        }
        /// <summary>
        /// Moves the PropertyChanged subscription along with list membership: removed items are
        /// unsubscribed and added ones subscribed, so item_PropertyChanged can refresh the preview
        /// when an item is edited.
        /// </summary>
        private void SourceItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (INotifyPropertyChanged item in e.OldItems)
                    item.PropertyChanged -= item_PropertyChanged;
            if (e.NewItems != null)
                foreach (INotifyPropertyChanged item in e.NewItems)
                    item.PropertyChanged += item_PropertyChanged;

            NotifyPropertyChanged(nameof(SourceItems_CollectionChanged));
            NotifyPropertyChanged(nameof(ExampleSourceValue));
            NotifyPropertyChanged(nameof(DelimiterVisibility));
            NotifyPropertyChanged(nameof(DelimiterToolTip));
            NotifyPropertyChanged(nameof(DistinctValuesToolTip));

            // Validity is rechecked after every change to the source list, through the same method
            // Validate uses.
            ComputeIsValidRule();
        }
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // DisplayValue is the only item value the source preview reads, so other property
            // changes are ignored.
            if (e.PropertyName == nameof(PropertyOrTextView.DisplayValue))
                NotifyPropertyChanged(nameof(ExampleSourceValue));
        }
        public DataMapperOperator Operator { get => Get(DataMapperOperator.Concat); set => SetNotify(value, new[] { nameof(ExampleSourceValue), nameof(DelimiterVisibility), nameof(DelimiterToolTip), nameof(DistinctValuesToolTip) }); }
        /// <summary>
        /// True for Multiply and Sum; Concat and any other operator count as non-mathematical.
        /// </summary>
        public bool UsesMathmaticalOperator => Operator == DataMapperOperator.Multiply || Operator == DataMapperOperator.Sum;
        public string Delimiter { get => Get(string.Empty); set => SetNotify(value); }
        public bool UseDistinctValues { get => Get(false); set => SetNotify(value); }
        public PropertyView Target { get => Get<PropertyView>(); set => SetNotifyValidate(value, nameof(ExampleTargetValue)); }
        /// <summary>
        /// Routed to ComputeIsValidRule, so property validation and source-list changes share one
        /// entry point.
        /// </summary>
        protected override void Validate()
        {
            ComputeIsValidRule();
        }
        public void ComputeIsValidRule()
        {
        }
        /// <summary>
        /// These status values are excluded from both JSON and XML, so they are not kept in saved
        /// settings.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public bool IsValidRule { get => Get<bool>(); set => SetNotify(value); }
        [JsonIgnore, XmlIgnore]
        public string Status { get => Get<string>(); set => SetNotify(value); }
        [JsonIgnore, XmlIgnore]
        public double WarningBoxHeight { get => Get<double>(); set => SetNotify(value); }
        [JsonIgnore, XmlIgnore]
        public Brush StatusBrush { get => Get<Brush>(); set => SetNotify(value); }
        public IBIMProSettingsRuleBase Clone()
        {
            return CloneDataMapperRule();
        }
        /// <summary>
        /// ID is not copied, so the clone has its own Guid and never equals this rule;
        /// MapTypeToComponentMapping is assigned by reference and stays shared with this rule.
        /// </summary>
        public DataMapperRule CloneDataMapperRule()
        {
            // MapType is set before both components inside the initializer because its setter
            // resets them to None, and Target after TargetComponent, whose setter clears it.
            var clone = new DataMapperRule
            {
                RuleName = this.RuleName,
                Search = this.Search?.CloneSelectAllLikeSearchView(),
                MapType = this.MapType,
                SourceComponent = this.SourceComponent,
                TargetComponent = this.TargetComponent,
                Target = this.Target?.ClonePropertyView(),
                Operator = this.Operator,
                Delimiter = this.Delimiter,
                UseDistinctValues = this.UseDistinctValues,
                MapTypeToComponentMapping = this.MapTypeToComponentMapping
            };

            // AvailableSourceItems is still null while the initializer runs; the SourceComponent
            // setter touches it only once per existing source item, and the new rule has none yet,
            // so nothing is dereferenced. Each item is cloned so that edits to the copy stay off
            // the original list.
            clone.AvailableSourceItems = new ObservableCollection<PropertyOrTextView>();
            foreach (var item in this.AvailableSourceItems)
            {
                clone.AvailableSourceItems.Add(item.ClonePropertyOrTextView());
            }

            clone.AvailableTargetItems = new ObservableCollection<PropertyView>();
            foreach (var item in this.AvailableTargetItems)
            {
                clone.AvailableTargetItems.Add(item.ClonePropertyView());
            }

            // Source items are added only after the initializer, because its SourceComponent
            // assignment would have cleared them; null entries are skipped.
            this.SourceItems.Where(x => x != null).ToList().ForEach(x => clone.SourceItems.Add(x.ClonePropertyOrTextView()));
            

            return clone;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as DataMapperRule);
        }
        /// <summary>
        /// Equality rests on ID alone; every other setting is ignored.
        /// </summary>
        public bool Equals(DataMapperRule other)
        {
            return other != null &&
                   other != null &&
                   ID.Equals(other.ID);
        }
        /// <summary>
        /// Derived from ID only, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1213502048;
            hashCode = hashCode + ID.GetHashCode();
            return hashCode;
        }
        /// <summary>
        /// Each call builds a new control instance.
        /// </summary>
        public System.Windows.Controls.UserControl GetCollapsedCard()
        {
            return new UI.DataMapperCollapsedControl();
        }

        public bool HasExpandedCard => true;

        public System.Windows.Controls.UserControl GetExpandedCard()
        {
            return new UI.DataMapperExpandedControl();
        }

        [XmlIgnore]
        public ObservableCollection<string> SelectedSourceFilters
        {
            get => Get(() => InitializeCollection<string>(SelectedSourceFiltersChanged));
            set => SetNotify(value);
        }
        private void SelectedSourceFiltersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(SelectedSourceFiltersChanged));
        }

        [XmlIgnore]
        public ObservableCollection<string> SelectedTargetFilters
        {
            get => Get(() => InitializeCollection<string>(SelectedTargetFiltersChanged));
            set => SetNotify(value);
        }
        private void SelectedTargetFiltersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(SelectedTargetFiltersChanged));
        }

        [XmlIgnore]
        public ObservableCollection<PropertyOrTextView> AvailableSourceItems { get; set; }

        [XmlIgnore]
        public ListCollectionView SourceItemsCollectionView { get => Get<ListCollectionView>(() => new ListCollectionView(AvailableSourceItems)); set => SetNotify(value); }
        [XmlIgnore]
        public ObservableCollection<PropertyView> AvailableTargetItems { get; set; }
        [XmlIgnore]
        public ListCollectionView TargetItemsCollectionView { get => Get<ListCollectionView>(() => new ListCollectionView(AvailableTargetItems)); set => SetNotify(value); }

        /// <summary>
        /// Example: with SourceComponent None, Operator Sum and items showing A and B, this gives
        /// "A + B"; Concat gives "AB"; Multiply gives "A x B". With a component set, its
        /// description in parentheses comes first.
        /// </summary>
        [XmlIgnore]
        public string ExampleSourceValue => SourceItems.Count > 0 ? exampleSouceString : "<No Source Selection(s) Made>";
        private string exampleSouceString
        {
            get
            {
                switch (Operator)
                {
                    case DataMapperOperator.Sum:
                        return sourceComponent + string.Join(" + ", SourceItems.Select(x => x.DisplayValue));
                    case DataMapperOperator.Multiply:
                        return sourceComponent + string.Join(" x ", SourceItems.Select(x => x.DisplayValue));
                    case DataMapperOperator.Concat:
                    default:
                        return sourceComponent + string.Join(string.Empty, SourceItems.Select(x => x.DisplayValue));
                }
            }
        }
        /// <summary>
        /// The target component's description, if any, is put in front of the picked property name.
        /// </summary>
        public string ExampleTargetValue => Target != default ? targetComponent + Target?.PropertyName : "<No Target Selection Made>";

        /// <summary>
        /// Yields "(description) " with a trailing space so it can be put directly in front of the
        /// values, or an empty string for None.
        /// </summary>
        private string sourceComponent => SourceComponent != DataComponent.None && SourceComponent != DataComponent.None ? "(" + SourceComponent.GetDescription() + ") " : string.Empty;
        private string targetComponent => TargetComponent != DataComponent.None && TargetComponent != DataComponent.None ? "(" + TargetComponent.GetDescription() + ") " : string.Empty;

        [XmlIgnore]
        public bool SearchSelected
        {
            get => Search != null;
        }
        [XmlIgnore]
        public Visibility SelectAllLikeSearchVisibility
        {
            get => SearchSelected ? Visibility.Visible : Visibility.Collapsed;
        }
        [XmlIgnore]
        public List<DataMapper.DataComponentDefinition> ComponentItemsSource => DataMapperMapTypeExtensions.GetMapTypeComponents(this.MapType, this.MapTypeToComponentMapping);
        [XmlIgnore]
        internal Dictionary<DataMapperMapTypes, List<DataMapper.DataComponentDefinition>> MapTypeToComponentMapping { get; set; }

        [XmlIgnore]
        public double ComponentHeight
        {
            get
            {
                // Only the Assemblies and Hanger map types give 30 for the component row; every
                // other type gets 0.
                switch (MapType)
                {
                    case var _ when MapType == DataMapperMapTypes.Assemblies: return 30;
                    case var _ when MapType == DataMapperMapTypes.Hanger: return 30;
                    default: return 0d;
                }
            }
        }
        /// <summary>
        /// True only when at least one source item is picked and the component reports
        /// IsMultiItemComponent.
        /// </summary>
        private bool OperatorsApplyAcrossElements => SourceItems.Count != 0 && SourceComponent.IsMultiItemComponent();
        [XmlIgnore]
        public Visibility DelimiterVisibility
        {
            // Visible only when Operator is Concat and OperatorsApplyAcrossElements holds; every
            // other operator collapses it.
            get => Operator != DataMapperOperator.Concat || !OperatorsApplyAcrossElements ? Visibility.Collapsed : Visibility.Visible;
        }
        public string DelimiterToolTip => $"Delimiter to concat values between {SourceComponent.GetDescription()}";
        public string DistinctValuesToolTip => $"Will use a distinct list of values from {SourceComponent.GetDescription()}";
    }
}
