/*
 * Saves a department and a user through the NHibernate mappings in one request. A second request
 * finds the user through UserRepository.GetAll by last name. It checks that the department comes
 * back with the user and that the value saved as HmsRank reads back as TorrelioRank.
 */
using System.Linq;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using Xunit;

namespace SelfEvaluation.Tests
{
    public class SchemaTests
    {
        [Fact]
        public void UserSavedThroughTheMappingsIsFoundByLogin()
        {
            using (var session = Site.Request())
            {
                var department = new Department { Name = "Medicine" };
                session.Save(department);
                // A fixed login rather than Data.Unique; the lookup below picks the user by it.
                session.Save(new User { Login = "schema01", FirstName = "Ada", LastName = "Lane", UserType = "Faculty", Department = department, HmsRank = "Professor" });
                session.Flush();
            }

            using (Site.Request())
            {
                // Other users may share the last name "Lane", so Single picks this one by login.
                var user = new UserRepository().GetAll(null, null, null, "Lane").Single(u => u.Login == "schema01");
                Assert.Equal("Medicine", user.Department.Name);
                Assert.Equal("Professor", user.TorrelioRank);
            }
        }
    }
}
