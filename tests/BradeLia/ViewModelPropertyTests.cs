/*
 * Checks the defaults, set values and copies of HangerNamePart, PropertyView and
 * ItemProperty_CalculatedValue.
 */
using BradeLia.Data;
using ObroLix.Hangers;
using ObroLix.HELPERS.Views;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // View-model properties keep their values by property name: a default until they are set,
    // an initial value made on the first read only.
    public class ViewModelPropertyTests
    {
        [Fact]
        public void ANewHangerNamePartIsTheTextHAndADash_AndKeepsWhatIsSet()
        {
            var part = new HangerNamePart();
            Assert.Equal("H-", part.DisplayValue);

            // Once IsTextEntry is false, the shown value is the hanger part property followed by
            // the delimiter, "H1" + "_". A clone shows the same.
            part.IsTextEntry = false;
            part.HangerPartProperty = "H1";
            part.Delimiter = "_";

            Assert.Equal("H1_", part.DisplayValue);
            Assert.Equal("H1_", part.Clone().DisplayValue);
        }

        [Fact]
        public void APropertyViewMakesItsComponentListOnceAndKeepsIt()
        {
            var view = new PropertyView();
            view.Components.Add(DataComponent.Assembly);

            Assert.Equal(new[] { DataComponent.Assembly }, view.Components);
            Assert.Equal(PropertySource.None, view.PropertySource);
        }

        [Fact]
        public void ACopyOfACalculatedValueMadeBeforeTheFirstReadStillCalculatesIt()
        {
            var weight = new ItemProperty_CalculatedValue("Weight", () => (object)12.5);

            // The copy is taken before any read of Value and still works out 12.5 from the
            // function given to the original.
            var copy = (ItemProperty)weight.Clone();

            Assert.Equal(12.5, copy.Value);
        }
    }
}
