/*
 * Models a named search: an ID, a match-all or match-any flag, an ordered criteria list and
 * UI-only flags excluded from JSON and XML serialization. Identity (Equals and GetHashCode) rests
 * only on ID. IsEquivalentTo compares content instead. Clone produces a new search with a new ID
 * and deep-cloned criteria. An extension replaces a search's criteria with ones converted from the
 * older settings format.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SelectAllLike.Model
{
    [XmlType("SelectAllLikeSearch")]
    public class Search
    {
        public System.Guid ID { get; set; } = System.Guid.NewGuid();
        public bool MatchesAllCriteria { get; set; } = false;
        public string SearchName { get; set; }
        public List<SearchCriteria> SearchCriteria { get; set; } = new List<SearchCriteria>();
        public bool IsSelected { get; set; }

        /// <summary>
        /// Checks if Name Given does not exist
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool IsValidRule { get; set; }

        public Search()
        {
            this.SearchCriteria = new List<SearchCriteria>();
        }

        [JsonIgnore]
        [XmlIgnore]
        public bool NoPropertyKeyUpdated { get; set; } = false;

        /// <summary>
        /// The clone gets a new ID, so it is not Equal to its source but can be IsEquivalentTo it.
        /// IsSelected is not copied.
        /// </summary>
        internal Search Clone()
        {
            Search clone = new Search()
            {
                SearchName = SearchName,
                MatchesAllCriteria = MatchesAllCriteria
            };

            foreach (SearchCriteria criteria in this.SearchCriteria)
                clone.SearchCriteria.Add(criteria.Clone());

            return clone;
        }

        public override bool Equals(object obj)
        {
            Search otherCriteria = obj as Search;
            return otherCriteria != null && otherCriteria.ID == this.ID;
        }

        /// <summary>
        /// This checks content, not identity: name, match mode and criteria in the same order. A
        /// null other always gives false, because the lifted comparison on MatchesAllCriteria
        /// yields false.
        /// </summary>
        public bool IsEquivalentTo(Search other)
        {
            return other?.SearchName == SearchName &&
                    other?.MatchesAllCriteria == MatchesAllCriteria &&
                    (other?.SearchCriteria?.SequenceEqual(SearchCriteria) ?? SearchCriteria == null);
        }

        /// <summary>
        /// The hash uses only ID, matching Equals, so a search can be found in hashed collections
        /// after its name or criteria change.
        /// </summary>
        public override int GetHashCode()
        {
            return 1213502048 + ID.GetHashCode();
        }
    }

    internal static class SearchExtensions
    {
        /// <summary>
        /// Only the criteria are replaced, and existing ones are cleared first. Name, ID and match
        /// mode of the current search stay as they are.
        /// </summary>
        public static void UpdateToCurrent(this Search currentSearch, SelectAllLike.OldSettings._4_4_2_2.Search oldSearch)
        {
            currentSearch.SearchCriteria.Clear();
            foreach (OldSettings._4_4_2_2.SearchCriteria oldSearchCriteria in oldSearch.SearchCriteria)
            {
                currentSearch.SearchCriteria.Add(oldSearchCriteria.ConvertToCurrent());
            }
        }
    }
}
