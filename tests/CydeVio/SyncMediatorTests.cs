using System.Data;
using CydeVio.TrackChanges;
using Xunit;

namespace BIMPro.Tests.CydeVio
{
    // The point import compares imported points (source) with the points already in the model
    // (target); with no points in the model the mediator starts without a target.
    public class SyncMediatorTests
    {
        // Rows are left out: a tracked cell needs the WPF runtime.
        private static DataTable Points()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            return table;
        }

        [Fact]
        public void ANewSourceCanBeSetWhileThereIsNoTarget()
        {
            var mediator = new SyncMediator(Points(), null, "Name", string.Empty, true, null);

            mediator.SetSourceTable(Points(), "Name");

            Assert.True(mediator.HasValidSource);
            Assert.False(mediator.HasValidResults);
        }
    }
}
