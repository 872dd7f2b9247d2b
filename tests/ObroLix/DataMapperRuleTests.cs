using System.Collections.ObjectModel;
using BradeLia.Data;
using ObroLix.DrawingAndProductivity;
using ObroLix.HELPERS.Views;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // A data mapper rule copies values from source properties into one target property.
    public class DataMapperRuleTests
    {
        // Copying a rule keeps the property it writes to.
        [Fact]
        public void ACopiedRuleKeepsItsTargetProperty()
        {
            var rule = new DataMapperRule
            {
                MapType = DataMapperMapTypes.Assemblies,
                TargetComponent = DataComponent.Assembly,
                AvailableSourceItems = new ObservableCollection<PropertyOrTextView>(),
                AvailableTargetItems = new ObservableCollection<PropertyView>()
            };
            rule.Target = new PropertyView("Mark", PropertySource.None, "Mark", "Model", false, null);

            var copy = rule.CloneDataMapperRule();

            Assert.Equal("Mark", copy.Target?.PropertyName);
            Assert.Equal(DataComponent.Assembly, copy.TargetComponent);
        }
    }
}
