/*
 * Tests the authentication and navigation plugins directly, without a web server. The first test
 * writes a one-line password file holding a login, an iteration count, a Base64 salt and a Base64
 * PBKDF2 hash, then checks that only the matching login and password pass. It also checks that a
 * Faculty user with no department, or a Janitor, is rejected. The second test builds users and a
 * workflow in a session from Site.Request and checks the start page for each role.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using SelfEvaluation.Plugins.Standard;
using Xunit;

namespace SelfEvaluation.Tests
{
    public class SignInTests
    {
        [Fact]
        public void APasswordIsCheckedAgainstThePasswordFileAndTheUserMustBePlaced()
        {
            var salt = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            using (var pbkdf2 = new Rfc2898DeriveBytes("s3cret!", salt, 1000))
            {
                // The line reads login:iterations:salt:hash, where 1000 matches the
                // Rfc2898DeriveBytes count and the hash is 20 derived bytes, so the plugin must
                // recompute it with the same salt and count.
                File.WriteAllText("passwords-tests.txt", "signin01:1000:" + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(20)) + "\n");
            }
            var authentication = new AuthenticationPlugin();

            Assert.True(authentication.IsValidUser("signin01", "s3cret!"));
            Assert.False(authentication.IsValidUser("signin01", "s3cret"));
            Assert.False(authentication.IsValidUser("nobody", "s3cret!"));

            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                Assert.True(authentication.HasValidConfiguration(Data.User(session, "Faculty", department)));
                Assert.False(authentication.HasValidConfiguration(Data.User(session, "Faculty", null)));
                Assert.False(authentication.HasValidConfiguration(Data.User(session, "Janitor", department)));
            }
        }

        [Fact]
        public void EachRoleStartsOnItsOwnPage()
        {
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var owner = Data.User(session, "Faculty", department);
                var chief = Data.User(session, "Division Chief", department);
                Data.Workflow(session, owner, chief);
                // Flush writes the pending users and workflow to the database before the
                // navigation plugin looks them up.
                session.Flush();
                var navigation = new NavigationPlugin();

                Assert.Equal("~/FacultyProfile.aspx", navigation.GetStartPage(owner));
                Assert.Equal("~/DelegateQueue.aspx", navigation.GetStartPage(chief));
                Assert.Equal("~/Admin/Home.aspx", navigation.GetStartPage(Data.User(session, "Faculty Administrator", department)));
            }
        }
    }
}
