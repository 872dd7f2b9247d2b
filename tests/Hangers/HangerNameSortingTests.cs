using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DirectShapeManagement.Comparers;
using DirectShapeManagement.ViewModels;
using Xunit;

namespace BIMPro.Tests.Hangers
{
    // The hanger manager sorts its rows by the letters of their names first and the numbers in
    // them second, so H2 comes before H10.
    public class HangerNameSortingTests
    {
        private class Row : Hanger_ViewModel
        {
        }

        private static List<string> sorted(ListSortDirection direction, params string[] names)
        {
            var rows = names.Select(x => new Row { Name = x }).ToList<Hanger_ViewModel>();
            var comparer = new LiteralNumericalComparer(direction);
            rows.Sort((x, y) => comparer.Compare(x, y));
            return rows.Select(x => x.Name).ToList();
        }

        [Fact]
        public void NamesSortByLettersThenByTheirNumbersAsNumbers()
        {
            Assert.Equal(new[] { "A5", "H2", "H10", "L1_H3", "L1_H12" },
                sorted(ListSortDirection.Ascending, "H10", "L1_H12", "A5", "H2", "L1_H3"));

            Assert.Equal(new[] { "L1_H12", "L1_H3", "H10", "H2", "A5" },
                sorted(ListSortDirection.Descending, "H10", "L1_H12", "A5", "H2", "L1_H3"));
        }
    }
}
