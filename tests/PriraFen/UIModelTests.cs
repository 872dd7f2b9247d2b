using PriraFen.Data_CAD;
using Xunit;

namespace BIMPro.Tests.PriraFen
{
    // The CAD data client signs each request with the user's name and password (basic authentication).
    public class UIModelTests
    {
        [Theory]
        [InlineData("user@example.com", "app.vendor.example")]
        [InlineData("user@company.example", "devapp.vendor-dev.example")]
        public void TheClientSendsTheCredentialsOverHttpsToItsServer(string userName, string server)
        {
            var model = new UIModel { UserName = userName, Password = "secret" };

            var client = model.GetClient();

            Assert.Equal("https", client.BaseUrl.Scheme);
            Assert.Equal(server, client.BaseUrl.Host);
        }
    }
}
