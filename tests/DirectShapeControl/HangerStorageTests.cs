using System;
using System.Linq;
using DirectShapeControl.Compatibility;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using Newtonsoft.Json;
using Xunit;

namespace BIMPro.Tests.DirectShapeControl
{
    // A hanger's settings are stored on it as JSON and read back when it is rebuilt.
    public class HangerStorageTests
    {
        private static T ReadBack<T>(T stored) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(stored));

        // The default tier's width, washer and nut and an attached rod equal their declared
        // defaults, which the JSON leaves out; reading them back gives them again.
        [Fact]
        public void StoredTrapezeTierAndRodReadBackAsSaved()
        {
            var tier = ReadBack(TrapezeModel.GetDefault(TrapezeHangerTierTypes.Strut));
            var rod = ReadBack(new TrapezeRodModel { IsAttached = true });

            Assert.Equal(2, tier.TrapezeWidth, 9);
            Assert.Equal("Square Washer", tier.HangerWasher);
            Assert.Equal("Hex Nut", tier.HangerNut);
            Assert.True(rod.IsAttached);
        }

        // Sorted by Order, as the compatibility manager sorts them, each version step starts where
        // the one before it ends, whatever order the steps are found in.
        [Fact]
        public void StoredVersionStepsSortedByOrderFollowOneAnother()
        {
            var found = Enumerable.Range(0, 16)
                .Select(i => typeof(ICompatibilityUpdater).Assembly.GetType($"DirectShapeControl.Compatibility.Updaters.CompatibilityUpdater_0_0_{i}"))
                .Select(type => (ICompatibilityUpdater)Activator.CreateInstance(type, true))
                .ToList();

            foreach (var steps in new[] { found, Enumerable.Reverse(found).ToList() })
            {
                var sorted = steps.OrderBy(cu => cu.Order).ToList();
                for (var i = 1; i < sorted.Count; i++)
                    Assert.Equal(sorted[i - 1].ToVersion, sorted[i].FromVersion);
            }
        }
    }
}
