using BradeLia.Fab.Authentication;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // The update check names the host's platform version by its id.
    public class PlatformVersionTests
    {
        // Each host version has an id of its own, rising with the year.
        [Fact]
        public void The2023HostHasAnIdBetweenThoseOf2022And2024()
        {
            Assert.InRange(PlatformVersion.Revit_2023.Id.Value, PlatformVersion.Revit_2022.Id.Value + 1, PlatformVersion.Revit_2024.Id.Value - 1);
        }
    }
}
