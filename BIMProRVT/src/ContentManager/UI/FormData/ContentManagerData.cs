/*
 * Gathers the data the content manager forms work with, built from model data, a sync controller
 * and the saved parameter sets. The constructor first makes sure the default set is among the
 * saved sets and wraps them in view models, then builds a default set that carries the model's
 * default overrides, then builds the list of properties offered for selection. That list merges
 * the model's properties, the properties referenced by saved sets and the data properties used in
 * the model's default overrides, with the undefined entry first. Content data, default overrides
 * and validity checks are passed through to the model.
 */
using ContentManager.Settings;
using ContentManager.UI.ViewModels;
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace ContentManager.UI.FormData
{
    public class ContentManagerData : IContentGridData, IContentItemData, IContentOverrideData, IConstructedPropertyData, IPropertyItemData
    {
        public IModelContentData ModelData { get; }
        public ISyncContentController SyncContentController { get; }
        public ViewModelCollection<ParameterSet_VM, ParameterSet> ParameterSets { get; set; }
        public ParameterSet DefaultParameterSet { get; }
        public List<Property_VM> AvailableProperties { get; }
        public List<ContentOverride_VM> ContentOverrides { get; set; } = new List<ContentOverride_VM>();
        /// <summary>
        /// Concatenate is left out of the operators offered.
        /// </summary>
        public Dictionary<Operator, string> OperatorOptions { get; } = EnumExtensions.GetDescriptionMap<Operator>(x => x != Operator.Concatenate);
        /// <summary>
        /// Maps the PropertyItem.IsTextEntry flag to the label shown for it.
        /// </summary>
        public Dictionary<bool, string> IsTextEntryDict { get; } = new Dictionary<bool, string>() { { false, "Data" }, { true, "Text" } };

        public ContentManagerData(IModelContentData modelData, ISyncContentController syncContentController, List<ParameterSet> savedParameterSets)
        {
            this.ModelData = modelData;
            SyncContentController = syncContentController;
            // ModelData must already be set here, because the view-model factory reads its default
            // overrides.
            getAvailableParameterSets(savedParameterSets);
            // Takes Default's Guid.Empty key, so it equals ParameterSet.Default, but holds its own
            // list of the model's default overrides.
            DefaultParameterSet = new ParameterSet() { Key = ParameterSet.Default.Key, Name = ParameterSet.Default.Name, PropertyOverrides = modelData?.DefaultPropertyOverrides?.ToList() };
            AvailableProperties = getAvailableProperties(modelData, savedParameterSets);
        }

        private void getAvailableParameterSets(List<ParameterSet> savedParameterSets)
        {
            // Sets compare by Key, so a saved set with Guid.Empty already counts as the default
            // and none is inserted; the caller's list itself gets the insert.
            if (savedParameterSets.All(x => x != ParameterSet.Default))
            {
                savedParameterSets.Insert(0, ParameterSet.Default);
            }

            ParameterSets = new ViewModelCollection<ParameterSet_VM, ParameterSet>(savedParameterSets,
                paramSettings => 
                    new ParameterSet_VM(paramSettings, ModelData?.DefaultPropertyOverrides, this) 
                );
        }

        private List<Property_VM> getAvailableProperties(IModelContentData modelData, List<ParameterSet> savedParameterSets)
        {
            var modelProps = modelData?.AvailableProperties?.Where(x => x != null)?.ToList();

            if (modelProps == null)
            {
                modelProps = new List<Property_VM>();
            }

            // Distinct uses Property equality, so there is one entry per PropertyKey; the flag
            // records whether the model also offers that key.
            var savedProps = savedParameterSets
                .SelectMany(x =>
                    x.PropertyOverrides
                        .SelectMany(y =>
                            y.PropertyItems
                            .Where(z => z?.Property?.PropertyKey != null)
                            .Select(z => z.Property)))
                .Distinct()
                .Select(x => new Property_VM(x, modelProps.Any(y => y.PropertyKey.Equals(x.PropertyKey))))
                .ToList();

            // Adds data items, not text entries, whose key the model lacks, flagged false like the
            // saved-only properties.
            var textLabels = ModelData.DefaultPropertyOverrides
                .SelectMany(x => x.PropertyItems)
                .Where(x => !x.IsTextEntry && !modelProps.Any(y => y.PropertyKey.Equals(x.Property.PropertyKey)))
                .Distinct()
                .Select(x => new Property_VM(x.Property, false));

            // Union drops duplicates using Property_VM equality, keeping model properties ahead of
            // saved and default-override ones.
            var availableProps = modelProps
                .Union(savedProps)
                .Union(textLabels).ToList();

            // Remove then Insert moves Undefined to index 0 whether or not it was already present.
            availableProps.Remove(Property_VM.Undefined);
            availableProps.Insert(0, Property_VM.Undefined);

            return availableProps;
        }

        public List<IContentItem> ContentData => ModelData?.ContentData;

        List<ConstructedProperty> IContentOverrideData.DefaultPropertyOverrides => ModelData?.DefaultPropertyOverrides;

        bool IContentOverrideData.IsValidForContent(ConstructedProperty property, IContentItem contentItem)
        {
            return ModelData.IsValidForContent(property, contentItem);
        }
    }
}
