/*
 * Drives the administration controller for guardian users against the test database. Most tests
 * seed an admin through the GuardianSite base and give each action call a new controller built for
 * a named signed-in user. The outcome is read back from TempData, from the Index view's user list,
 * from JSON results, or from direct SQL on PAP_Users, PAP_Connections and PAP_Connections_Log.
 * Posted forms are built by the Form helper from alternating names and values. The tests cover who
 * may use the controller; how users are created, edited and deleted; and how grouping codes and
 * student connections are kept, including the log rows each connection opens and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GuardianMVC.Controllers;
using GuardianMVC.Models;
using GuardianWeb.Controllers;
using Xunit;

namespace GuardianMVC.Tests
{
    // The administration of the guardian (external) users: the users, their grouping codes and their students (AccountAdminController).
    public class AdminTests : GuardianSite
    {
        /// <summary>
        /// Arguments are read two at a time as a name and then a value, so the count must be even;
        /// an odd count indexes past the end of the array. With no arguments it returns an empty
        /// form.
        /// </summary>
        private static FormCollection Form(params string[] pairs)
        {
            var form = new FormCollection();
            for (var i = 0; i < pairs.Length; i += 2) form.Add(pairs[i], pairs[i + 1]);
            return form;
        }

        [Fact]
        public void An_admin_creates_edits_lists_and_deletes_a_guardian_user()
        {
            AddUser("admin", isAdmin: true, pin: "1");

            var create = Controller<AccountAdminController>("admin");
            // With Username left empty, the user is stored under the mail address, which the next
            // line relies on to find its ID.
            create.Create(Form("Username", "", "Email", "eva@kommune.test", "MobilePhone", "22334455", "GivenName", " Eva ", "SurName", "Lund", "Password", "Start-1"));
            Assert.Equal("Brugeren er nu blevet oprettet.", create.TempData["Success"]);
            var id = Scalar<int>("SELECT ID FROM PAP_Users WHERE UserName = 'eva@kommune.test'");
            // A user created this way is not an admin until an edit says so.
            Assert.False(((List<User>)((ViewResult)Controller<AccountAdminController>("admin").Index()).Model).Single(u => u.ID == id).IsAdmin);

            var edit = Controller<AccountAdminController>("admin");
            // The second argument true makes the user an admin, and the padded comment is stored
            // trimmed, as the tuple check below shows.
            edit.Edit(id, true, Form("Username", "eva@kommune.test", "Email", "eva@kommune.test", "MobilePhone", "22334455", "GivenName", "Eva", "SurName", "Lund-Hansen", "Comment", " Sagsbehandler ", "Password", ""));
            Assert.Equal("Brugeren er nu blevet opdateret.", edit.TempData["Success"]);

            var users = (List<User>)((ViewResult)Controller<AccountAdminController>("admin").Index()).Model;
            var eva = users.Single(u => u.ID == id);
            Assert.Equal(("Eva", "Lund-Hansen", "Sagsbehandler", true), (eva.GivenName, eva.SurName, eva.Comment, eva.IsAdmin));

            // Delete takes an empty form; afterwards the user is missing from the Index list.
            Controller<AccountAdminController>("admin").Delete(id, Form());
            Assert.DoesNotContain(((List<User>)((ViewResult)Controller<AccountAdminController>("admin").Index()).Model), u => u.ID == id);
        }

        [Fact]
        public void Only_an_admin_gets_in_and_only_an_admin_makes_an_admin()
        {
            AddUser("ole", pin: "1");
            var id = AddUser("per", pin: "1");

            // A non-admin gets an Exception from Index, and from Edit even when asking to make
            // someone an admin. The database check below shows the flag was not set.
            Assert.Equal("User not allowed!", Assert.Throws<Exception>(() => Controller<AccountAdminController>("ole").Index()).Message);
            Assert.Equal("User not allowed!", Assert.Throws<Exception>(() => Controller<AccountAdminController>("ole").Edit(id, true, Form())).Message);
            Assert.False(Scalar<bool>("SELECT IsAdmin FROM PAP_Users WHERE ID = @id", new { id }));
        }

        [Fact]
        public void Creating_a_user_without_name_mail_or_phone_or_one_that_exists_is_refused()
        {
            AddUser("admin", isAdmin: true, pin: "1");
            AddUser("22334455", pin: "1");

            var blank = Controller<AccountAdminController>("admin");
            // A form with no user name, mail or phone sends the admin back to the Create action
            // with an error.
            Assert.Equal("Create", ((RedirectToRouteResult)blank.Create(Form("Username", "", "Email", "", "MobilePhone", "", "GivenName", "", "SurName", "", "Password", "x"))).RouteValues["action"]);
            Assert.Contains("Brugeren skal oprettes med brugernavn, email eller telefonnummer", (string)blank.TempData["Error"]);

            var twice = Controller<AccountAdminController>("admin");
            // The mobile number matches an existing user name, so the create is refused and the
            // row count stays at one.
            twice.Create(Form("Username", "", "Email", "", "MobilePhone", "22334455", "GivenName", "", "SurName", "", "Password", "x"));
            Assert.Equal("Kunne ikke oprette brugeren, da den allerede findes.", twice.TempData["Error"]);
            Assert.Equal(1, Scalar<int>("SELECT COUNT(*) FROM PAP_Users WHERE UserName = '22334455'"));
        }

        [Fact]
        public void Grouping_codes_are_added_once_removed_and_renew_the_users_automatic_students()
        {
            AddUser("admin", isAdmin: true, pin: "1");
            var id = AddUser("kommune", pin: "1");
            // There are two codes and one student per code, so only the student whose municipal
            // code is assigned to the user should become an automatic connection.
            Execute("INSERT INTO PAP_GroupingCodes (Code) VALUES ('0101')");
            Execute("INSERT INTO PAP_GroupingCodes (Code) VALUES ('0202')");
            Execute("INSERT INTO Students (SLI_ID, Internship_MunicipalCode, Internship_CategoryCode) VALUES (41, '0101', 'K3')");
            Execute("INSERT INTO Students (SLI_ID, Internship_MunicipalCode, Internship_CategoryCode) VALUES (42, '0202', 'K3')");
            // GetGroupingCodes is static and lists codes by Name and ID; the controller actions
            // take the ID.
            var code = AccountAdminController.GetGroupingCodes().Single(c => c.Name == "0101").ID;

            // UpdateGroupingCode answers true when it adds the code and false for the same code a
            // second time, so a code is held only once per user.
            Assert.True(Controller<AccountAdminController>("admin").UpdateGroupingCode(id, code));
            Assert.False(Controller<AccountAdminController>("admin").UpdateGroupingCode(id, code));
            // Update with an empty form renews the automatic connections. Student 41, with code
            // 0101, is connected with Automatic = 1, while student 42, with code 0202, is not.
            Controller<AccountAdminController>("admin").Update(id, Form());

            Assert.Equal(new long[] { 41 }, SqlUtilRows("SELECT SLI_ID FROM PAP_Connections WHERE PAP_Users_ID = @id AND Automatic = 1", id));
            // CreateGroup shows the user with its assigned codes in MunicipalCode.
            var user = (User)((ViewResult)Controller<AccountAdminController>("admin").CreateGroup(id)).Model;
            Assert.Equal("0101", user.MunicipalCode.Single().Name);

            // Removal mirrors adding: true the first time, and false once the code is already
            // gone.
            Assert.True(Controller<AccountAdminController>("admin").DeleteGroupingCode(id, code));
            Assert.False(Controller<AccountAdminController>("admin").DeleteGroupingCode(id, code));
        }

        [Fact]
        public void Students_are_searched_connected_listed_and_disconnected_with_a_history()
        {
            var id = AddUser("kommune", pin: "1");
            var other = AddUser("anden", pin: "1");
            // The students belong to another user, so searching and connecting work across users.
            var sli = AddStudent(other, "s1", "Hans", "Hansen", "0101001234", new int[0], new int[0]);
            AddStudent(other, "s2", "Grete", "Jensen", "0202002345", new int[0], new int[0]);

            // The search term travels URL-encoded in the query string as the first filter's value.
            // Written in lower case, it matches only the student with that given name and surname,
            // not the other one.
            var search = Controller<AccountAdminController>("kommune", "filter%5Bfilters%5D%5B0%5D%5Bvalue%5D=hans");
            var found = (List<Student>)search.SearchStudent(id).Data;
            Assert.Equal("s1", found.Single().STUDIENR);

            // The JSON data is an anonymous object, so its Succes flag is read by reflection.
            var connected = Controller<AccountAdminController>("kommune").ConnectStudentToPAP_User(sli.ToString(), id).Data;
            Assert.Equal(true, connected.GetType().GetProperty("Succes").GetValue(connected));
            Assert.Equal("s1", PAP(id).Single().STUDIENR);
            // Connecting opens one log row with no EndDate.
            Assert.Equal(1, Scalar<int>("SELECT COUNT(*) FROM PAP_Connections_Log WHERE SLI_ID = @sli AND PAP_Users_ID = @id AND EndDate IS NULL", new { sli, id }));

            Controller<AccountAdminController>("kommune").DeleteConnectedStudent(id, sli);
            Assert.Empty(PAP(id));
            // Disconnecting removes the connection and closes that log row by setting EndDate,
            // rather than deleting the row.
            Assert.Equal(1, Scalar<int>("SELECT COUNT(*) FROM PAP_Connections_Log WHERE SLI_ID = @sli AND PAP_Users_ID = @id AND EndDate IS NOT NULL", new { sli, id }));
        }

        [Fact]
        public void A_user_who_is_not_an_admin_cannot_list_or_disconnect_the_students_of_another_user()
        {
            AddUser("kommune", pin: "1");
            var other = AddUser("anden", pin: "1");
            var sli = AddStudent(other, "s1", "Hans", "Hansen", "0101001234", new int[0], new int[0]);

            // A non-admin may neither list nor disconnect another user's students. Both calls
            // throw, and the connection row stays.
            Assert.Equal("User not allowed!", Assert.Throws<Exception>(() => Controller<AccountAdminController>("kommune").GetConnectedStudents(other)).Message);
            Assert.Equal("User not allowed!", Assert.Throws<Exception>(() => Controller<AccountAdminController>("kommune").DeleteConnectedStudent(other, sli)).Message);
            Assert.Equal(1, Scalar<int>("SELECT COUNT(*) FROM PAP_Connections WHERE PAP_Users_ID = @other", new { other }));
        }

        [Fact]
        public void An_admin_who_connects_a_student_to_another_user_logs_the_connection_under_that_user()
        {
            var admin = AddUser("admin", isAdmin: true, pin: "1");
            var id = AddUser("kommune", pin: "1", mobile: "22334455", email: "kommune@school.test");
            var sli = AddStudent(AddUser("anden", pin: "1"), "s1", "Hans", "Hansen", "0101001234", new int[0], new int[0]);

            Controller<AccountAdminController>("admin").ConnectStudentToPAP_User(sli.ToString(), id);
            // The log row carries the target user's ID, mail and phone, not the admin's.
            Assert.Equal(1, Scalar<int>("SELECT COUNT(*) FROM PAP_Connections_Log WHERE SLI_ID = @sli AND PAP_Users_ID = @id AND EndDate IS NULL AND eMail = 'kommune@school.test' AND MobilePhone = '22334455'", new { sli, id }));

            Controller<AccountAdminController>("admin").DeleteConnectedStudent(id, sli);
            Assert.Equal(1, Scalar<int>("SELECT COUNT(*) FROM PAP_Connections_Log WHERE SLI_ID = @sli AND PAP_Users_ID = @id AND EndDate IS NOT NULL", new { sli, id }));
            // No log row is written under the admin who made the connection.
            Assert.Equal(0, Scalar<int>("SELECT COUNT(*) FROM PAP_Connections_Log WHERE PAP_Users_ID = @admin", new { admin }));
        }

        [Fact]
        public void An_admins_new_password_for_a_user_with_a_pin_replaces_the_pin()
        {
            AddUser("admin", isAdmin: true, pin: "1");
            var id = AddUser("eva", pin: "135790");

            // An edit with isAdmin false and a new password replaces the PIN: the PIN stops
            // working, the new password works, and no readable Password is stored.
            Controller<AccountAdminController>("admin").Edit(id, false, Form("Username", "eva", "Email", "", "MobilePhone", "", "GivenName", "Eva", "SurName", "Lund", "Comment", "", "Password", "Ny-kode-7"));

            Assert.Equal(0, Scalar<int>("SELECT COUNT(*) FROM PAP_Users WHERE UserName = 'eva' AND Password IS NOT NULL"));
            Assert.Equal("Login", ((RedirectToRouteResult)Controller<AccountController>(null).LoginAction(new User { Username = "eva", Password = "135790" }, null)).RouteValues["action"]);
            Assert.Equal("Index", ((RedirectToRouteResult)Controller<AccountController>(null).LoginAction(new User { Username = "eva", Password = "Ny-kode-7" }, null)).RouteValues["action"]);
        }

        /// <summary>
        /// Lists a user's connected students through the JSON action as user kommune, unpacking the
        /// anonymous object's data property by reflection.
        /// </summary>
        private List<Student> PAP(int id)
        {
            var json = Controller<AccountAdminController>("kommune").GetConnectedStudents(id).Data;
            return (List<Student>)json.GetType().GetProperty("data").GetValue(json);
        }

        private static long[] SqlUtilRows(string sql, int id)
        {
            var rows = new List<long>();
            GuardianMVC.Utils.SqlUtil.ReadSql(sql, new { id }, r => { while (r.Read()) rows.Add(Convert.ToInt64(r[0])); });
            return rows.ToArray();
        }
    }
}
