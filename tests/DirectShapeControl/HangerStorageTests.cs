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
    }
}
