using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.XMLSettings;
using SelectAllLike.Model;
using SelectAllLike.ViewModel;
using SelectAllLike_Revit;
using Xunit;

namespace BIMPro.Tests.SelectAllLike
{
    // The Select All Like form: the values offered for a property start with those its saved
    // searches chose, and the all/any choice between searches is kept as made.
    public class SelectAllLikeFormTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "bimpro-sal-" + Guid.NewGuid().ToString("N"));

        public SelectAllLikeFormTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        private static List<SearchCriteria> Saved(ItemProperty_Settings property, string value) =>
            new List<SearchCriteria>
            {
                new SearchCriteria { ItemProperty = property, BindableValues = new List<object> { new SearchCriteriaValue { DisplayValue = value, Value = value } } }
            };

        [Fact]
        public void SavedValuesOfACustomDataOrHangerPropertyAreOffered()
        {
            var property = new ItemProperty_Settings { Key = "Insulated", PropertyName = "Insulated" };
            var formData = new SelectAllLike_FormData_Revit(new ModelSearchData(new Document("Model.rvt"), new ElementId[0]))
            {
                SettingsData_Parameters = new List<SearchCriteria>(),
                SettingsData_FabProperties = new List<SearchCriteria>(),
                SettingsData_CustomData = Saved(property, "Yes"),
                SettingsData_HangerData = Saved(property, "Clevis"),
            };

            Assert.Equal(new[] { "Yes" }, formData.GetCustomDataValueOptions(property).ConvertAll(v => v.DisplayValue));
            Assert.Equal(new[] { "Clevis" }, formData.GetHangerDataValueOptions(property).ConvertAll(v => v.DisplayValue));
        }

        [Fact]
        public void ChoosingToCrossTheSearchesCrossesThem()
        {
            var formData = new SelectAllLike_FormData_Revit(new ModelSearchData(new Document("Model.rvt"), new ElementId[0]));
            var viewModel = new SelectAllLike_ViewModel(new SettingsXML<SelectAllLikeSettings>(folder), formData);

            viewModel.UnionResults = true;
            viewModel.IntersectResults = true;

            Assert.False(viewModel.UnionResults);
            Assert.False(viewModel.Settings.UnionResults);
        }
    }
}
