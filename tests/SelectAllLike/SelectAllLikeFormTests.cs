/*
 * Checks that the Select All Like form data offers the values saved for a property, keeping custom
 * data searches and hanger data searches in separate lists.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Data;
using SelectAllLike.Model;
using SelectAllLike_Revit;
using Xunit;

namespace BIMPro.Tests.SelectAllLike
{
    // The Select All Like form: the values offered for a property start with those its saved
    // searches chose.
    public class SelectAllLikeFormTests
    {
        /// <summary>
        /// Builds one saved search for the property with a single value, used as both its display
        /// text and its value.
        /// </summary>
        private static List<SearchCriteria> Saved(ItemProperty_Settings property, string value) =>
            new List<SearchCriteria>
            {
                new SearchCriteria { ItemProperty = property, BindableValues = new List<object> { new SearchCriteriaValue { DisplayValue = value, Value = value } } }
            };

        [Fact]
        public void SavedValuesOfACustomDataOrHangerPropertyAreOffered()
        {
            var property = new ItemProperty_Settings { Key = "Insulated", PropertyName = "Insulated" };
            // The model search data covers an empty element list, so the offered values can only
            // come from the saved searches.
            var formData = new SelectAllLike_FormData_Revit(new ModelSearchData(new Document("Model.rvt"), new ElementId[0]))
            {
                // Parameter and fabrication property searches are empty, so only the custom data
                // and hanger lists hold values.
                SettingsData_Parameters = new List<SearchCriteria>(),
                SettingsData_FabProperties = new List<SearchCriteria>(),
                SettingsData_CustomData = Saved(property, "Yes"),
                SettingsData_HangerData = Saved(property, "Clevis"),
            };

            // The same property key is saved in both lists with different values. Each getter must
            // return only the value from its own list: "Yes" for custom data and "Clevis" for
            // hanger data.
            Assert.Equal(new[] { "Yes" }, formData.GetCustomDataValueOptions(property).ConvertAll(v => v.DisplayValue));
            Assert.Equal(new[] { "Clevis" }, formData.GetHangerDataValueOptions(property).ConvertAll(v => v.DisplayValue));
        }
    }
}
