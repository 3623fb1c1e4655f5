/*
 * Tests FenvoRo.Search directly, without a page, for an employee user, against a database of three
 * students with UserTypes_ID 1 and Tina Hansen, 'tiha', with 0. SearchAllDataTable gives a DataSet
 * whose first table has LOGIN, DISPLAYNAME and TYPE; SearchAllLocal gives '|'-separated strings.
 */
using System.Linq;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Search
{
    // The site's search as the autocomplete service and the search result list use it (FenvoRo.Search),
    // behind the log-in: the user is an employee of a licensed site with the autocomplete search on.
    [Collection("Global_asax")]
    public class SearchServiceTests : System.IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        /// <summary>
        /// The calling user; only UserName and UserType are filled.
        /// </summary>
        private readonly UserVariables employee = new UserVariables { UserName = "teacher1", UserType = "employee" };

        public SearchServiceTests()
        {
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID) VALUES
 (11, 'anha01', 'SCHOOL', 'Anna Hansen', 1),
 (12, 'bohn02', 'SCHOOL', 'Bo Hansen', 1),
 (13, 'cila03', 'SCHOOL', 'Cilla Larsen', 1),
 (14, 'tiha', 'SCHOOL', 'Tina Hansen', 0);");
        }

        public void Dispose() => db.Dispose();

        [Fact]
        public void A_student_search_lists_the_two_matching_students_and_one_that_matches_nobody_lists_none()
        {
            var service = new FenvoRo.Search();

            // The context key has three '|'-separated parts: the scope, a page path and 0.
            var found = service.SearchAllDataTable(employee, "Hansen", "student|~/search_page/searchpage.aspx|0", "Search", false, "").Tables[0];
            Assert.Equal(new[] { "anha01|Anna Hansen|S", "bohn02|Bo Hansen|S" },
                found.Rows.Cast<System.Data.DataRow>().Select(r => r["LOGIN"] + "|" + r["DISPLAYNAME"] + "|" + r["TYPE"]));

            Assert.Empty(service.SearchAllDataTable(employee, "Jensen", "student|~/search_page/searchpage.aspx|0", "Search", false, "").Tables[0].Rows);
        }

        [Fact]
        public void The_scope_all_finds_employees_and_students_and_a_precise_search_matches_the_login_only()
        {
            var service = new FenvoRo.Search();

            // "all" with "Hansen" gives three items: anha01, bohn02, and tiha, whose item carries
            // "teacher|employee".
            var all = service.SearchAllLocal(employee, "Hansen", "all", returnNothingFound: true, precise: false);
            Assert.Equal(3, all.Length);
            Assert.Contains(all, item => item.Contains("teacher|employee|tiha|"));

            // A precise search for the login bohn02 gives exactly one student item.
            var precise = service.SearchAllLocal(employee, "bohn02", "student", returnNothingFound: true, precise: true);
            Assert.Contains("student|student|bohn02|", Assert.Single(precise));
        }

        [Fact]
        public void Nothing_found_gives_the_null_item_and_a_student_user_gets_no_answer()
        {
            var service = new FenvoRo.Search();

            Assert.Contains("null", Assert.Single(service.SearchAllLocal(employee, "Jensen", "all", returnNothingFound: true, precise: false)));
            // A user of type student gets null rather than an empty array.
            Assert.Null(service.SearchAllLocal(new UserVariables { UserType = "student" }, "Hansen", "all", true, false));
        }
    }
}
