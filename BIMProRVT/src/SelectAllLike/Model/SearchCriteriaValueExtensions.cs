namespace SelectAllLike.Model
{
    static class SearchCriteriaValueExtensions
    {
        /// <summary>
        /// NumericValue is set after DisplayValue, so the old stored number replaces the parsed
        /// one.
        /// </summary>
        internal static SearchCriteriaValue ConvertToCurrent(this OldSettings._4_4_2_2.SearchCriteriaValue oldSearchCriteriaValue)
        {
            return new SearchCriteriaValue()
            {
                DisplayValue = oldSearchCriteriaValue.DisplayValue,
                IsSelected = oldSearchCriteriaValue.IsSelected,
                NumericValue = oldSearchCriteriaValue.NumericValue,
                Value = oldSearchCriteriaValue.Value
            };
        }
    }
}
