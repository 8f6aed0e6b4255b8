using Xunit;

namespace ValbeDex.Tests
{
    [Collection("Site")]
    public class FoundationTests
    {
        readonly SiteFixture site;

        public FoundationTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void AdminPageWithoutAdministratorRedirectsHome()
        {
            var page = site.Browser().Get("/AdminCategory");
            Assert.Equal(302, page.Status);
            Assert.EndsWith("/Home", page.Location);
        }
    }
}
