using System;
using System.Threading.Tasks;
using FenvoRo.Services;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The absence services' look-up of a user's SLI id by user name: read once from the database and kept, until a
    // user name is changed (RemoveUsername) or given a new id (UpdateSliId).
    [Collection("Global_asax")]
    public class SliServiceTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();

        public SliServiceTests() => SliService.ClearCache();

        public void Dispose()
        {
            SliService.ClearCache();
            site.Dispose();
        }

        [Fact]
        public async Task A_users_sli_id_is_read_once_and_kept_until_the_user_name_is_removed_or_updated()
        {
            Assert.Equal(12, await SliService.GetSliId("elev2"));

            site.Db.Execute("UPDATE Students SET SLI_ID = 22 WHERE Studienr = 'elev2'");
            Assert.Equal(12, await SliService.GetSliId("elev2"));

            SliService.RemoveUsername("elev2");
            Assert.Equal(22, await SliService.GetSliId("elev2"));

            SliService.UpdateSliId("elev2", 33);
            Assert.Equal(33, await SliService.GetSliId("elev2"));
            Assert.Equal(0, await SliService.GetSliId("nobody"));
        }
    }
}
