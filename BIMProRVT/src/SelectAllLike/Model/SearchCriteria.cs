/*
 * Defines one search condition: a filter type, an optional item property, an evaluation type, text
 * entry fields and a list of values. Clone builds a copy with a new ID and cloned values. Equality
 * compares type, property, evaluation and values, ignoring the ID and the text entry fields. An
 * extension converts the older settings format into this class, keeping the old ID, converting
 * each value and wrapping the old property name in an ItemProperty_Settings.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SelectAllLike.Model
{
    [XmlType("SelectAllLikeSearchCriteria")]
    public class SearchCriteria : System.IEquatable<SearchCriteria>
    {
        /// <summary>
        /// Each new instance gets a fresh Guid, including every Clone.
        /// </summary>
        internal System.Guid ID { get; set; } = System.Guid.NewGuid();
        public SelectionFilterType FilterType { get; set; } = SelectionFilterType.ByParameter;

        [XmlElement("FilterTypeProperty")]
        public ItemProperty_Settings ItemProperty { get; set; }

        public EvaluationType EvaluationType { get; set; } = EvaluationType.EqualTo;
        public string TextEntryValue { get; set; }
        public bool IsTextEntry { get; set; }
        public string TextToggleToolTip { get; set; }

        /// <summary>
        /// BindableValues is the stored list. Values is derived from it.
        /// </summary>
        public List<object> BindableValues { get; set; } = new List<object>();
        /// <summary>
        /// Values builds a new list on each read, filtered to SearchCriteriaValue items. Adding to
        /// it does not change BindableValues, and entries of other types are ignored.
        /// </summary>
        public List<SearchCriteriaValue> Values => BindableValues?.OfType<SearchCriteriaValue>()?.ToList();

        public SearchCriteria() { }
        public SearchCriteria Clone()
        {
            SearchCriteria cloned = new SearchCriteria()
            {
                FilterType = FilterType,
                ItemProperty = ItemProperty,
                EvaluationType = EvaluationType,
                TextEntryValue = TextEntryValue,
                IsTextEntry = IsTextEntry,
                TextToggleToolTip = TextToggleToolTip
            };

            // Each value is cloned into the copy's BindableValues, so the two criteria do not
            // share value objects.
            Values.ForEach(x => cloned.BindableValues.Add(x.Clone()));

            return cloned;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SearchCriteria);
        }

        public bool Equals(SearchCriteria other)
        {
            return other != null &&
                   FilterType == other.FilterType &&
                   ItemProperty == other.ItemProperty &&
                   EvaluationType == other.EvaluationType &&
                   valuesAreEqual(Values, other?.Values);
        }
        /// <summary>
        /// Two null lists count as equal and one null list does not. Otherwise SequenceEqual
        /// requires the same order, so [A, B] and [B, A] are unequal.
        /// </summary>
        private bool valuesAreEqual(List<SearchCriteriaValue> values, List<SearchCriteriaValue> otherValues)
        {
            if (values == null && otherValues == null) return true;
            if (values == null || otherValues == null) return false;

            return otherValues.SequenceEqual(values);
        }
    }

    internal static class SearchCriteriaExtensions
    {
        /// <summary>
        /// The old ID is carried over, while the new object is built with a fresh ID before that
        /// assignment replaces it.
        /// </summary>
        internal static SearchCriteria ConvertToCurrent(this OldSettings._4_4_2_2.SearchCriteria oldSearchCriteria)
        {
            SearchCriteria currentSearchCriteria = new SearchCriteria()
            {
                ID = oldSearchCriteria.ID,
                FilterType = oldSearchCriteria.FilterType,
                EvaluationType = oldSearchCriteria.EvaluationType,
                TextEntryValue = oldSearchCriteria.TextEntryValue,
                IsTextEntry = oldSearchCriteria.IsTextEntry,
                TextToggleToolTip = oldSearchCriteria.TextToggleToolTip
            };
            oldSearchCriteria.Values.ForEach(x => currentSearchCriteria.BindableValues.Add(x.ConvertToCurrent()));

            // An old criterion keeps only a property name. It becomes an ItemProperty_Settings
            // with that fixed key string and the name. Without a name, ItemProperty stays null.
            if (oldSearchCriteria.FilterTypeProperty != null)
            {
                currentSearchCriteria.ItemProperty = new ItemProperty_Settings() { Key = "#NoKeyProperty#", PropertyName = oldSearchCriteria.FilterTypeProperty };
            }

            return currentSearchCriteria;
        }

        internal static bool IsByParameter(this SearchCriteria searchCriteria)
        {
            return searchCriteria.FilterType == SelectionFilterType.ByParameter;
        }
    }
}
