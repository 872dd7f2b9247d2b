using System.Collections.Generic;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using SelectAllLike.Model;
using Xunit;
using Old = SelectAllLike.OldSettings._4_4_2_2;

namespace BIMPro.Tests.SelectAllLike
{
    // Saved searches from version 4.4.2.2 named the searched property only by its name; on loading
    // they are carried over to the current form, the property then waiting for its key.
    public class SelectAllLikeSettingsTests
    {
        private static Old.SearchCriteria OldCriterion(string property, EvaluationType evaluation, params string[] values)
        {
            var criterion = new Old.SearchCriteria { FilterType = SelectionFilterType.ByParameter, FilterTypeProperty = property, EvaluationType = evaluation };
            foreach (var value in values)
                criterion.BindableValues.Add(new Old.SearchCriteriaValue { DisplayValue = value, Value = value });
            return criterion;
        }

        [Fact]
        public void ASearchSavedByAnOlderVersionGetsItsCriteriaBack()
        {
            var oldSearch = new Old.Search { SearchName = "Sleeves", MatchesAllCriteria = true };
            oldSearch.SearchCriteria.Add(OldCriterion("Size", EvaluationType.EqualTo, "4\"", "6\""));
            oldSearch.SearchCriteria.Add(new Old.SearchCriteria { FilterType = SelectionFilterType.ByCategory, EvaluationType = EvaluationType.NotEqualTo });
            var oldSettings = new Old.SelectAllLikeSettings { Searches = new List<Old.Search> { oldSearch } };

            // The current settings read from the same file hold the search with the same id but
            // without criteria it could read.
            var untouched = new Search { SearchName = "Other" };
            var settings = new SelectAllLikeSettings
            {
                Searches = new List<Search> { new Search { ID = oldSearch.ID, SearchName = "Sleeves", MatchesAllCriteria = true }, untouched }
            };
            untouched.SearchCriteria.Add(new SearchCriteria { FilterType = SelectionFilterType.ByLevel });

            settings.BuildFromOldVersion(oldSettings, folderPath: null);

            var criteria = settings.Searches[0].SearchCriteria;
            Assert.Equal(2, criteria.Count);

            Assert.Equal(SelectionFilterType.ByParameter, criteria[0].FilterType);
            Assert.Equal(ItemProperty_Settings.NoKeyProperty, criteria[0].ItemProperty.Key);
            Assert.Equal("Size", criteria[0].ItemProperty.PropertyName);
            Assert.Equal(new[] { "4\"", "6\"" }, criteria[0].Values.ConvertAll(v => v.DisplayValue));
            Assert.Equal(4.0 / 12.0, criteria[0].Values[0].NumericValue, 9);

            // A criterion that named no property keeps none.
            Assert.Equal(SelectionFilterType.ByCategory, criteria[1].FilterType);
            Assert.Equal(EvaluationType.NotEqualTo, criteria[1].EvaluationType);
            Assert.Null(criteria[1].ItemProperty);

            // A search the old file does not hold is left as it was.
            Assert.Single(untouched.SearchCriteria);
        }
    }
}
