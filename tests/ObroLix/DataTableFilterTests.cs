using System;
using System.Data;
using System.Linq;
using ObroLix.BRADELIA.WPF;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // A data table's column filter: the values ticked for a column become its row filter.
    public class DataTableFilterTests
    {
        [Fact]
        public void DateValueFiltersItsRows()
        {
            var table = new DataTable();
            table.Columns.Add("Created", typeof(DateTime));
            table.Rows.Add(new DateTime(2026, 12, 14));
            table.Rows.Add(new DateTime(2026, 12, 15));

            var view = new DataView(table) { RowFilter = new FilterItem("Created", new DateTime(2026, 12, 14)).FilterString };

            Assert.Equal(new DateTime(2026, 12, 14), Assert.Single(view.Cast<DataRowView>())["Created"]);
        }
    }
}
