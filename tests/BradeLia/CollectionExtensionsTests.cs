using System.Collections.Generic;
using System.Collections.ObjectModel;
using BradeLia.Net.Extensions.System_Classes;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // Collection helpers of the library: runs cut at gaps (dimension strings and hanger runs use
    // them), and a list kept in step with the collection a window edits.
    public class CollectionExtensionsTests
    {
        [Fact]
        public void RunsCutAtGapsEndAtTheGap()
        {
            // Without the splitting element, it is the last piece before a gap and ends its run.
            var pieces = new List<int> { 1, 9, 2, 3, 9, 4 };
            Assert.Equal<IEnumerable<int>>(new[] { new[] { 1, 9 }, new[] { 2, 3, 9 }, new[] { 4 } }, pieces.SplitBy(x => x == 9, false));
        }

        [Fact]
        public void AListFollowsItemsMovedForwardInTheEditedCollection()
        {
            var edited = new ObservableCollection<string> { "a", "b", "c", "d" };
            var list = new List<string>(edited);
            edited.CollectionChanged += (s, e) => list.UpdateFromObservableCollectionEvent(e, edited);

            edited.Move(0, 2);
            edited.Move(3, 1);

            Assert.Equal(new[] { "b", "d", "c", "a" }, edited);
            Assert.Equal(edited, list);
        }
    }
}
