using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BradeLia.XMLSettings;
using BradeLia.Revit.Extensions;
using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SelectAllLike.Model
{
    public class SelectAllLikeSettings : ISettingsXML, IClassForwardsCompatible
    {
        public bool UnionResults
        {
            get;
            set;
        }

        public List<Search> Searches
        {
            get;
            set;
        } = new List<Search>();

        public BRADELIA_Version SettingsVersion
        {
            get;
            set;
        }

        public BRADELIA_Version MiniumCompatibleVersion { get; } = new BRADELIA_Version(5, 2, 0, 0);

        public Type GetPreviousType(BRADELIA_Version version)
        {
            return typeof(OldSettings._4_4_2_2.SelectAllLikeSettings);
        }

        public void BuildFromOldVersion<T>(T oldClass, string folderPath)
        {
            switch (oldClass)
            {
                // Objects of any other type match no case and leave the settings unchanged.
                case OldSettings._4_4_2_2.SelectAllLikeSettings value:
                    updateSettingsFrom_4_4_2_2(value);
                    break;
            }
        }
        

        private void updateSettingsFrom_4_4_2_2(OldSettings._4_4_2_2.SelectAllLikeSettings oldSettings)
        {
            // Null entries are dropped from both lists before matching, so neither side is
            // dereferenced when null.
            List<OldSettings._4_4_2_2.Search> oldSearches = oldSettings.Searches.Where(x => x != null).ToList();

            using (var newSearchesEn = Searches.Where(x => x != null).GetEnumerator())
            {
                while (newSearchesEn.MoveNext())
                {
                    var newSearch = newSearchesEn.Current;
                    // Matching is by ID only, and if several old searches share an ID the first
                    // one wins. Only searches already in Searches are updated; an old search whose
                    // ID matches none is not added here.
                    var oldSearch = oldSearches.FirstOrDefault(x => x.ID == newSearch.ID);
                    if (oldSearch != null)
                        newSearch.UpdateToCurrent(oldSearch);
                }
            }
            
        }
    }

    [XmlType("SelectAllLikeValue")]
    public class SearchCriteriaValue : INotifyPropertyChanged, IEquatable<SearchCriteriaValue>
    {
        private string _displayValue;
        private object _value;
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string DisplayValue
        {
            get => _displayValue;
            set
            {
                _displayValue = value;
                // NumericValue becomes NaN both when parsing fails and when it succeeds with a
                // null result, so it is never left at its earlier value.
                NumericValue = BradeLia.Maths.Units.Evaluations.TryParseAsMeasurement(value, out var num) ? num?.Value ?? Double.NaN : Double.NaN;
                OnPropertyChanged(nameof(DisplayValue));
            }
        }

        /// <summary>
        /// It is not written to XML; when DisplayValue is read back through its setter, this value
        /// is derived again.
        /// </summary>
        [XmlIgnore]
        public double NumericValue { get; set; }

        public object Value
        {
            get => _value;
            set
            {
                // The checks compare exact runtime types, so a subclass of Element other than
                // Level or Grid, such as a wall, is kept as the object itself. The listed types
                // are stored as the integer from GetValue_Integer.
                if (value == null)
                    _value = value;
                else if (value.GetType() == typeof(Level))
                    _value = ((Level)value).Id.GetValue_Integer();
                else if (value.GetType() == typeof(Grid))
                    _value = ((Grid)value).Id.GetValue_Integer();
                else if (value.GetType() == typeof(Category))
                    _value = ((Category)value).Id.GetValue_Integer();
                else if (value.GetType() == typeof(Element))
                    _value = ((Element)value).Id.GetValue_Integer();
                else if (value.GetType() == typeof(ElementId))
                    _value = ((ElementId)value).GetValue_Integer();
                else
                    _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is SearchCriteriaValue searchValue)
                return Equals(searchValue);
            return false;
        }

        public bool Equals(SearchCriteriaValue other)
        {
            // Value contents are never compared, and only other.Value is checked for null. So
            // {Value 3, "A"} equals {Value 7, "A"}, and a null Value here still matches a non-null
            // one.
            if (other != null &&
                ((other.Value != null || (other.Value == null && Value == null)) && (other.DisplayValue != null && other.DisplayValue.Equals(DisplayValue) || (other.DisplayValue == null && DisplayValue == null))))
                return true;
            return false;
        }

        public SearchCriteriaValue Clone()
        {
            // IsSelected is not copied, so the clone starts unselected, and its NumericValue is
            // recomputed by the DisplayValue setter.
            return new SearchCriteriaValue()
            {
                Value = Value,
                DisplayValue = DisplayValue
            };
        }
    }
}
