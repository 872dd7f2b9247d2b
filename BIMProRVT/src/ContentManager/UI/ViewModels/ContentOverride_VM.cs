/*
 * Tracks one content item's property overrides against the parameter set it started with, and
 * moves the item between the default set, saved sets and a "Custom" set as the user edits. The
 * constructor builds the editable override collection from the item's current set, then snapshots
 * clones of those overrides and the starting set key. Every later change is compared against that
 * snapshot. On each change, propertyOverridesChangedEvent either saves a new "Custom" set, updates
 * an existing "Custom" set in place, or, when the edits are undone, restores the original key.
 * Save and OverwriteWithExisting apply a name or an existing set the user picked.
 */
using ContentManager.Settings;
using ContentManager.UI.FormData;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ContentManager.UI.ViewModels
{
    public class ContentOverride_VM : BradeLia.ViewModels.IViewModel
    {
        public ContentItem_VM ContentItem { get; }
        public IContentOverrideData ContentOverrideData { get; }
        public System.Windows.Data.ListCollectionView PropertyOverridesView { get; private set; }
        public BradeLia.ViewModels.ViewModelCollection<ConstructedProperty_VM,
                                                     ConstructedProperty> PropertyOverrides { get; set; }
        public ConstructedProperty_VM SelectedOverride { get => Get<ConstructedProperty_VM>(); set => SetNotify(value); }

        public ContentOverride_VM(ContentItem_VM contentItem, IContentOverrideData contentOverrideData)
        {
            ContentItem = contentItem;
            ContentOverrideData = contentOverrideData;

            // paramSet is null when no saved set has the item's key;
            // getContentOverridesFromParamSet then falls back to the default overrides.
            var paramSet = ContentOverrideData.ParameterSets.FirstOrDefault(x => x.Key == ContentItem.ParameterSetKey);
            buildPropertyOverrides(paramSet?.Model);
            // The snapshot holds clones, so later edits to the live models leave it untouched;
            // ChangesMade compares against it position by position.
            originalOverrides = PropertyOverrides.Select(x => x.Model.Clone()).ToList();
            // An item without a key records the default set's key, so undoing edits returns it to
            // the default set.
            originalParameterSetKey = ContentItem?.ParameterSetKey ?? ParameterSet.Default.Key;
        }

        private void buildPropertyOverrides(ParameterSet paramSet)
        {
            var overrides = getContentOverridesFromParamSet(paramSet);

            // The collection and view are replaced outright, which is why both property names are
            // raised afterwards so bindings pick up the new instances.
            PropertyOverrides = new BradeLia.ViewModels.ViewModelCollection<ConstructedProperty_VM, ConstructedProperty>(
                                    overrides,
                                    propertyItems =>
                                    new ConstructedProperty_VM(propertyItems,
                                                               ContentOverrideData.DefaultPropertyOverrides,
                                                               ContentOverrideData));

            // Any change inside an override re-runs propertyOverridesChangedEvent, which is what
            // drives the switch to a "Custom" set.
            PropertyOverrides.AddPropertyChangedEvent(() => propertyOverridesChangedEvent());

            PropertyOverridesView = new System.Windows.Data.ListCollectionView(PropertyOverrides);

            NotifyPropertyChanged(nameof(PropertyOverrides));
            NotifyPropertyChanged(nameof(PropertyOverridesView));
        }

        /// <summary>
        /// Get all the valid content overrides for a given param set
        /// 
        /// For custom param sets this will just take the overrides from that param set that are valid
        /// 
        /// For default param sets this will be derived from the Default Property Overrides, that are valid
        /// </summary>
        /// <param name="paramSet"></param>
        /// <returns></returns>
        private List<ConstructedProperty> getContentOverridesFromParamSet(ParameterSet paramSet)
        {
            // Defaults are cloned here so that editing the overrides never changes the shared
            // DefaultPropertyOverrides list.
            if (paramSet is null || paramSet.Key == ParameterSet.Default.Key)
            {
                return ContentOverrideData.DefaultPropertyOverrides.Where(x => x.IsValidForContent(ContentItem.ModelContentItem,
                                                                                            ContentOverrideData))
                                                          .Select(x => x.Clone())
                                                          .ToList();
            }

            var paramOverrides = paramSet.PropertyOverrides.Select(x => x.Clone()).ToList();

            // The Join keeps the default list's order and takes the saved set's version of each
            // matching property. Properties only in the saved set, or only in the defaults, are
            // dropped. Example: defaults A, B, C and a saved set holding C, A, D give A then C,
            // both from the saved set.
            var mergedOverrides = ContentOverrideData.DefaultPropertyOverrides
                                                     .Join(paramOverrides,
                                                           left => left.PropertyToOverride,
                                                           right => right.PropertyToOverride,
                                                           (left, right) => right)
                                                     .Where(x => x.IsValidForContent(ContentItem.ModelContentItem,
                                                                                 ContentOverrideData))
                                                     .ToList();

            return mergedOverrides;
        }

        /// <summary>
        /// Both snapshot members are set once in the constructor and define what "unchanged" means
        /// for ChangesMade and for undoing.
        /// </summary>
        private Guid originalParameterSetKey { get; set; }
        private List<ConstructedProperty> originalOverrides { get; set; }

        private void propertyOverridesChangedEvent()
        {
            bool changesMadeBool = ChangesMade;
            if (changesMadeBool)
            {
                //if we've got a custom parameter set already we're going to just modify that,
                // if we weren't, then in the method below we'll create a new that's based off the change made
                if (createdNewCustomParameterSet(changesMadeBool)) { return; }
                // Reached only when no new set was created; it changes anything only if the
                // current set is named "Custom".
                updatedExistingCustomParameterSet();
                // EditsMade is set only on this path. When a new "Custom" set is created, the
                // early return skips it, and Save raises its own notifications instead.
                ContentItem.EditsMade = true;
            }
            else
            {
                var paramSet = ContentOverrideData.ParameterSets.FirstOrDefault(x => x.Key == ContentItem.ParameterSetKey);
                if (paramSet != null)
                {
                    // This is an assignment, so the flag is also cleared on any other set. A
                    // "Custom" set created during this session is flagged for deletion, while one
                    // the item started with is kept.
                    paramSet.Delete = paramSet.Name == "Custom" && paramSet.Key != originalParameterSetKey;
                }

                ContentItem.ParameterSetKey = originalParameterSetKey;
            }

            NotifyPropertyChanged(nameof(ChangesMade));
            NotifyPropertyChanged(nameof(ParamSetName));
        }

        private bool createdNewCustomParameterSet(bool changesMade)
        {
            // A new set is created only if every override reports UserMakingChanges.
            if (PropertyOverrides.Any(x => !x.UserMakingChanges)) { return false; }

            if (createdNewCustomParamSetFromDefault(changesMade)) { return true; }
            if (createdNewCustomParamSetFromSaved()) { return true; }
            return false;
        }

        private bool createdNewCustomParamSetFromDefault(bool changesMade)
        {
            if ((ContentItem?.ParameterSetKey is null || ContentItem.ParameterSetKey == ParameterSet.Default.Key) && changesMade)
            {
                Save("Custom");
                return true;
            }

            return false;
        }

        private bool createdNewCustomParamSetFromSaved()
        {
            var savedParamSet = ContentOverrideData.ParameterSets.FirstOrDefault(x => x.Key == ContentItem.ParameterSetKey);

            // Leaving a saved, non-"Custom" set creates a "Custom" copy only when the current
            // overrides differ from that set's models.
            if (!(savedParamSet is null) && savedParamSet.Name != "Custom"
                && savedParamSet.PropertyOverrides != null && changesMade(savedParamSet.PropertyOverrides.ModelCollection))
            {
                Save("Custom");
                return true;
            }

            return false;
        }

        private void updatedExistingCustomParameterSet()
        {
            var savedParamSet = ContentOverrideData.ParameterSets.FirstOrDefault(x => x.Key == ContentItem.ParameterSetKey);

            //there isn't an existing custom param set to update
            if (savedParamSet is null || savedParamSet.Name != "Custom") { return; }

            // The set is changed only for properties present in both it and this override, so it
            // keeps any extra properties it has.
            savedParamSet.UpdateFromContentOverride(this);
        }

        public bool ChangesMade { get => changesMade(originalOverrides); }

        public string ParamSetName { get => getParamSetName(); }
        private string getParamSetName()
        {
            // A null or default key, and at the end an unknown key, all display as "<Default>".
            if (ContentItem?.ParameterSetKey is null || ContentItem.ParameterSetKey == ParameterSet.Default.Key)
            {
                return "<Default>";
            }

            var paramSetSettings = ContentOverrideData.ParameterSets.FirstOrDefault(x => x.Key == ContentItem.ParameterSetKey);

            return paramSetSettings?.Name ?? "<Default>";
        }

        private bool changesMade(IList<ConstructedProperty> propertiesToCompareWith)
        {
            // Differing counts mean a change. Otherwise each position is compared, so the same
            // overrides in a different order also count as changed.
            if (propertiesToCompareWith.Count != PropertyOverrides.Count) { return true; }

            for (int i = 0; i < PropertyOverrides.Count; i++)
            {
                var toCompare = propertiesToCompareWith[i];

                if (!PropertyOverrides.ModelCollection[i].IsEqualTo(toCompare)) { return true; }//changes were made
            }

            return false;//no changes
        }

        /// <summary>
        /// Save the current parameter overrides as a new param set
        /// </summary>
        internal void Save(string newName)
        {
            var newParamSet = new ParameterSet
            {
                Name = newName,
                PropertyOverrides = PropertyOverrides.ModelCollection.Select(x => x.Clone()).ToList(),
            };

            ContentOverrideData.ParameterSets.Add(newParamSet);

            // The snapshot is left as it was, so ChangesMade still reports true against the
            // original after this switch.
            ContentItem.ParameterSetKey = newParamSet.Key;

            NotifyPropertyChanged(nameof(ChangesMade));
            NotifyPropertyChanged(nameof(ParamSetName));
        }

        internal void OverwriteWithExisting(ParameterSet_VM paramSet)
        {
            foreach (var property in PropertyOverrides)
            {
                // A property with no match in the chosen set passes null to Updated.
                var paramSetOverride = paramSet.PropertyOverrides.FirstOrDefault(x => x.PropertyToOverride.Equals(property.PropertyToOverride));
                property.Updated(paramSetOverride);
            }

            ContentItem.ParameterSetKey = paramSet?.Key ?? ParameterSet.Default.Key;

            NotifyPropertyChanged(nameof(ChangesMade));
            NotifyPropertyChanged(nameof(ParamSetName));

            // EditsMade is raised only when the applied set actually differs from the original
            // snapshot.
            if (ChangesMade) { ContentItem.EditsMade = true; }
        }
    }
}
