/*
 * Builds a small item tree and checks that SelectOnly and unchecking a branch change which ids
 * GetIds returns and the selected count. It also checks that parents with mixed children show as
 * undecided. Every node carries the ids of all the leaves below it.
 */
using System.Collections.Generic;
using ObroLix.DrawingAndProductivity.DataModel;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // The item numbering dialog's tree: the checked leaves decide which items get a number.
    public class ItemNumberingSelectionTests
    {
        // Pipes > Hot water (straights 1 2, elbows 3), Cold water (straights 4 5); parents hold all their leaves' ids.
        private static (NumberItemsDataModel_Revit Model, ItemStructure HotWater) tree()
        {
            // Keys are paths joined with "|", and SelectOnly looks nodes up by these keys. The
            // third argument matches each node's id count.
            var straightsHot = new ItemStructure("Pipes|HW|Straight", "Straight", 2, null, null, true) { Ids = new List<string> { "1", "2" } };
            var elbowsHot = new ItemStructure("Pipes|HW|Elbow", "Elbow", 1, null, null, true) { Ids = new List<string> { "3" } };
            var straightsCold = new ItemStructure("Pipes|CW|Straight", "Straight", 2, null, null, true) { Ids = new List<string> { "4", "5" } };
            var hotWater = new ItemStructure("Pipes|HW", "Hot water", 3, new List<ItemStructure> { straightsHot, elbowsHot }, null, true) { Ids = new List<string> { "1", "2", "3" } };
            var coldWater = new ItemStructure("Pipes|CW", "Cold water", 2, new List<ItemStructure> { straightsCold }, null, true) { Ids = new List<string> { "4", "5" } };
            var pipes = new ItemStructure("Pipes", "Pipes", 5, new List<ItemStructure> { hotWater, coldWater }, null, true) { Ids = new List<string> { "1", "2", "3", "4", "5" } };

            var model = new NumberItemsDataModel_Revit { ItemsListStructure = new List<ItemStructure> { pipes } };
            return (model, hotWater);
        }

        [Fact]
        public void SelectOnlyNumbersJustThatNodesItems()
        {
            var (model, hotWater) = tree();

            // Only the elbow leaf under Hot water stays checked, so its single id "3" is all that
            // is numbered.
            model.SelectOnly("Pipes|HW|Elbow");

            Assert.Equal(new List<string> { "3" }, model.GetIds(model.ItemsListStructure));
            Assert.Equal(1, model.NumberOfSelectedItems_Number);
            // Mixed children show as undecided on their parents.
            Assert.Null(hotWater.Selection);
            // The root also turns undecided because its descendants disagree, not only the direct
            // parent.
            Assert.Null(model.ItemsListStructure[0].Selection);
        }

        [Fact]
        public void UncheckingABranchDropsItsItemsAndEachItemCountsOnce()
        {
            var (model, hotWater) = tree();
            // An item listed under two leaves is numbered once.
            hotWater.Children[1].Ids.Add("1");

            // Children[1] of Pipes is Cold water. Its selection is set directly, then
            // OnTreeViewCheckChange runs before the ids and the count are read.
            model.ItemsListStructure[0].Children[1].Selection = false;
            model.OnTreeViewCheckChange();

            Assert.Equal(new List<string> { "1", "2", "3" }, model.GetIds(model.ItemsListStructure));
            // Hot water's leaves hold 1, 2, 3 and 1 again, and the count of 3 shows the duplicate
            // counted once.
            Assert.Equal(3, model.NumberOfSelectedItems_Number);
        }
    }
}
