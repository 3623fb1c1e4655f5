using System.IO;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.Search
{
    // The search on the started site's own settings: the configuration its start command laid out (Web.config) and its
    // database, the result list hosted in process on them for a logged-in employee, behind the licence check.
    [Collection("Site")]
    public class SearchSiteTests
    {
        private readonly SiteFixture site;

        public SearchSiteTests(SiteFixture site) => this.site = site;

        [Fact]
        public void A_search_on_the_started_sites_settings_finds_its_users()
        {
            using (var connection = new SqlConnection("Data Source=" + site.Database))
            {
                connection.Open();
                new SqlCommand(@"INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID) VALUES
 (9101, 'sise01', 'SCHOOL', 'Sif Searle', 1), (9102, 'tose02', 'SCHOOL', 'Tor Searle', 1);", connection).ExecuteNonQuery();
            }
            using (var markup = new MarkupSite("FenvoRo/SearchResultControl.ascx"))
            {
                File.Copy(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(site.Database)), "Web.config"), Path.Combine(markup.Folder, "Web.config"));

                Assert.Equal("2: sise01, tose02", markup.Host<SearchResultControlTests.SearchFromMarkup>().Search(site.Database, "Searle"));
            }
        }
    }
}
