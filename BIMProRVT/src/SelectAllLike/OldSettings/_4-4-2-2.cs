/*
 * Settings model for saved searches, serialized to XML under fixed XmlType names.
 * SelectAllLikeSettings holds Search rules, each Search holds SearchCriteria, and each criterion
 * keeps its chosen values as SearchCriteriaValue items inside the loosely typed BindableValues
 * list. Search.Equals uses the random ID, while IsEquivalentTo and the criteria's Equals compare
 * content. Clone follows the same chain down to the values, giving every copy fresh IDs.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using SelectAllLike.Model;
using BradeLia.Revit.Extensions;
using BradeLia.XMLSettings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace SelectAllLike.OldSettings
{
	namespace _4_4_2_2
	{
		[XmlType("SelectAllLikeSearch")]
		public class Search
		{
			public bool MatchesAllCriteria { get; set; }
			public string SearchName { get; set; }
			public List<SearchCriteria> SearchCriteria { get; set; }
			public bool IsSelected { get; set; }
			/// <summary>
			/// A new GUID per instance; Clone does not copy it, so a clone never Equals its source
			/// but can be IsEquivalentTo it.
			/// </summary>
			public Guid ID { get; set; } = Guid.NewGuid();

			/// <summary>
			/// Runtime-only flag excluded from JSON and XML, so it is false after loading until
			/// recomputed.
			/// </summary>
			[JsonIgnore, XmlIgnore]
			public bool IsValidRule { get; set; }

			public Search()
			{
				SearchCriteria = new List<SearchCriteria>();
			}

			/// <summary>
			/// Copies name, match mode and a clone of each criterion; IsSelected, IsValidRule and
			/// ID are not carried over.
			/// </summary>
			internal Search Clone()
			{
				Search clone = new Search()
				{
					SearchName = this.SearchName,
					MatchesAllCriteria = this.MatchesAllCriteria
				};

				foreach (SearchCriteria sc in SearchCriteria)
				{
					clone.SearchCriteria.Add(sc.Clone());
				}

				return clone;
			}

			public override bool Equals(object obj)
			{
				return
					obj is Search otherSearch &&
					otherSearch.ID == this.ID;
			}

			public bool IsEquivalentTo(Search other)
			{
				// Criteria lists must match element by element through SearchCriteria.Equals, so
				// the same criteria in a different order are not equivalent.
				if (other?.SearchName == this.SearchName
					&& other?.MatchesAllCriteria == this.MatchesAllCriteria
					&& (other?.SearchCriteria?.SequenceEqual(this.SearchCriteria) ?? this.SearchCriteria == null))
					return true;
				return false;
			}

			public override int GetHashCode()
			{
				return 1213502048 + this.ID.GetHashCode();
			}
		}

		[XmlType("SelectAllLikeSearchCriteria")]
		public class SearchCriteria : IEquatable<SearchCriteria>
		{
			public SelectionFilterType FilterType { get; set; } = SelectionFilterType.ByParameter;
			public string FilterTypeProperty { get; set; }
			public EvaluationType EvaluationType { get; set; } = EvaluationType.EqualTo;
			public string TextEntryValue { get; set; }
			public bool IsTextEntry { get; set; }
			public string TextToggleToolTip { get; set; }

			/// <summary>
			/// Rebuilt on each read, keeping only SearchCriteriaValue items; other objects in
			/// BindableValues take no part in Values, equality or clones.
			/// </summary>
			public List<SearchCriteriaValue> Values => BindableValues?.OfType<SearchCriteriaValue>().ToList();
			public List<object> BindableValues { get; set; } = new List<object>();

			/// <summary>
			/// Internal, so the XML serializer, which writes public members only, leaves it out;
			/// each clone gets a new one.
			/// </summary>
			internal Guid ID { get; set; } = Guid.NewGuid();

			public SearchCriteria() { }

			public SearchCriteria Clone()
			{
				SearchCriteria cloned = new SearchCriteria
				{
					FilterType = this.FilterType,
					FilterTypeProperty = this.FilterTypeProperty,
					EvaluationType = this.EvaluationType,
					TextEntryValue = this.TextEntryValue,
					IsTextEntry = this.IsTextEntry,
					TextToggleToolTip = this.TextToggleToolTip
				};

				this.Values.ForEach(x => cloned.BindableValues.Add(x.Clone()));
				return cloned;
			}

			public override bool Equals(object obj)
			{
				return Equals(obj as SearchCriteria);
			}

			/// <summary>
			/// TextEntryValue, IsTextEntry and the tooltip are not compared, so criteria differing
			/// only there are equal.
			/// </summary>
			public bool Equals(SearchCriteria other)
			{
				return
					other != null &&
					FilterType == other.FilterType &&
					FilterTypeProperty == other.FilterTypeProperty &&
					EvaluationType == other.EvaluationType &&
					valuesAreEqual(this.Values, other?.Values);
			}

			/// <summary>
			/// Two null lists match, one null does not; otherwise values must be equal pairwise and
			/// in order.
			/// </summary>
			private bool valuesAreEqual(List<SearchCriteriaValue> values, List<SearchCriteriaValue> otherValues)
			{
				if (values is null && otherValues is null)
					return true;

				if (values is null || otherValues is null)
					return false;

				return otherValues.SequenceEqual(values);
			}
		}

		public class SelectAllLikeSettings
			: ISettingsXML
		{
			public List<Search> Searches { get; set; } = new List<Search>();

			public bool UnionResults { get; set; }

			public BRADELIA_Version SettingsVersion { get; set; }
		}

		[XmlType("SelectAllLikeValue")]
		public class SearchCriteriaValue : INotifyPropertyChanged, IEquatable<SearchCriteriaValue>
		{
			#region INotifyPropertyChanged

			private bool isSelected;
			public bool IsSelected
			{
				get => isSelected;
				set
				{
					isSelected = value;
					OnPropertyChanged();
				}
			}

			public event PropertyChangedEventHandler PropertyChanged;

			protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			#endregion

			private string _displayValue;
			/// <summary>
			/// Setting the text also derives NumericValue: a parsed measurement gives its Value, a
			/// failed parse or null parsed value gives NaN.
			/// </summary>
			public string DisplayValue
			{
				get => _displayValue;
				set
				{
					_displayValue = value;

					NumericValue = Evaluations.TryParseAsMeasurement(value, out IDisplayValueParsible displayParsedValue)
						? displayParsedValue?.Value ?? Double.NaN
						: Double.NaN;

					OnPropertyChanged();
				}
			}

			/// <summary>
			/// Not serialized; rebuilt whenever DisplayValue is set, including when the serializer
			/// assigns it on load.
			/// </summary>
			[XmlIgnore]
			public double NumericValue { get; set; }

			private object _value;
			public object Value
			{
				get => _value;
				set
				{
					// Level, Grid, Category and Element are stored as their integer id; the checks
					// compare exact runtime types, so a subclass of Element is kept as the object.
					if (value is null)
					{ _value = value; }
					else if (value.GetType() == typeof(Autodesk.Revit.DB.Level))
					{ _value = ((Autodesk.Revit.DB.Level)value).Id.GetValue_Integer(); }
					else if (value.GetType() == typeof(Autodesk.Revit.DB.Grid))
					{ _value = ((Autodesk.Revit.DB.Grid)value).Id.GetValue_Integer(); }
					else if (value.GetType() == typeof(Autodesk.Revit.DB.Category))
					{ _value = ((Autodesk.Revit.DB.Category)value).Id.GetValue_Integer(); }
					else if (value.GetType() == typeof(Autodesk.Revit.DB.Element))
					{ _value = ((Autodesk.Revit.DB.Element)value).Id.GetValue_Integer(); }
					else
					{ _value = value; }

					OnPropertyChanged();
				}
			}

			public SearchCriteriaValue() { }

			public override bool Equals(object obj)
			{
				if (!(obj is SearchCriteriaValue sv))
					return false;
				return Equals(sv);
			}

			public bool Equals(SearchCriteriaValue other)
			{
				return (other?.Value?.Equals(this.Value) ?? this.Value is null)
					&& (other?.DisplayValue?.Equals(this.DisplayValue) ?? this.DisplayValue is null)
					;
			}

			/// <summary>
			/// Value already holds an id or plain object, so reassigning passes it through, and
			/// setting DisplayValue recomputes NumericValue; IsSelected is not copied.
			/// </summary>
			public SearchCriteriaValue Clone()
			{
				return new SearchCriteriaValue()
				{
					Value = this.Value,
					DisplayValue = this.DisplayValue
				};
			}
		}
	}
}
