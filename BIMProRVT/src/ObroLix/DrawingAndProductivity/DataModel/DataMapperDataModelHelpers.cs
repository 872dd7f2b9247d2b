/*
 * Supports the data mapper with a property-list collection type, an equality rule for source
 * items, and the root object that is stored in the mapper's XML settings.
 */
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using ObroLix.HELPERS.Views;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    public class DataMapperPropertyCollectionWithBase<T> : ObservableCollectionWithBase<T, PropertyOrTextView> where T : PropertyOrTextView { }

    class PropertyOrTextViewHasEqualPropertyEqualityComparer : System.Collections.Generic.IEqualityComparer<PropertyOrTextView>
    {
        /// <summary>
        /// Two non-text items are equal when their Property values compare equal with ==. Any pair
        /// that involves a text entry is never equal, so text entries are never removed by Distinct
        /// or Except.
        /// </summary>
        public bool Equals(PropertyOrTextView x, PropertyOrTextView y)
        {
            // Text entry nextProperty's don't have the same comparison semantics as nextProperty based nextProperty's
            if (!x.IsTextEntry && !y.IsTextEntry)
            {
                return x?.Property == y?.Property;
            }

            return false;
        }

        public int GetHashCode(PropertyOrTextView obj)
        {
            return 910178488 + System.Collections.Generic.EqualityComparer<PropertyOrTextView>.Default.GetHashCode();
        }
    }

    /// <summary>
    /// Both rule lists start empty, so a newly created settings object has no null lists.
    /// </summary>
    public class DataMapperSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        public System.Collections.Generic.List<DataMapperRule> DataMapperRules { get; set; }
            = new System.Collections.Generic.List<DataMapperRule>();

        public System.Collections.Generic.List<DataMapperAutomationRule> AutomationRules { get; set; }
            = new System.Collections.Generic.List<DataMapperAutomationRule>();

    }
}
