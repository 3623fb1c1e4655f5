/*
 * Two test classes for sick leave pages, each built through AccountPages with the sick leave
 * licence. SickEmployeeTests opens Sick_Employee as an employee and fills the expected return, end
 * date, child-sick box and message. It runs the sick or well handler, then checks the user's
 * EmployeeSick flag, the buttons and the rows in Sick_Employee_Registrations and
 * Sick_Employee_Log. SickEditorTests opens Sick_editor as a sick leave administrator, picks a day
 * in the calendar, runs PreRender and reads the first table of the DataSet bound to the list view.
 */
using System;
using System.Linq;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // An employee's own sick registration: registering as sick (with the expected return, a sick child at most three
    // days), the registration shown again, and registering as well; each change written to the sick leave log.
    [Collection("Global_asax")]
    public class SickEmployeeTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings { EmployeeSickLicense = true });

        public SickEmployeeTests()
        {
            // Sick_Employee_Systems rows SMS and Web, so the page's registrations carry system 2.
            pages.Db.Execute("INSERT INTO Sick_Employee_Systems (Description) VALUES ('SMS'), ('Web');");
        }

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// Employee(7) is "t7", with SLI_ID 7.
        /// </summary>
        private static UserVariables Employee(int sliID) => new UserVariables { UserName = "t" + sliID, UserType = "employee", SLI_ID = sliID };

        private Sick_Employee Open(UserVariables user)
        {
            var page = pages.Open(() => new Sick_Employee(), user, "FenvoRo/Sick_Employee.aspx");
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        /// <summary>
        /// Opens the page for the user, fills the form and clicks the sick button; the message is
        /// always "Flu".
        /// </summary>
        private Sick_Employee Register(UserVariables user, DateTime? expectedReturn, DateTime? end = null, bool sickChild = false)
        {
            var page = Open(user);
            AccountPages.Field<RadDatePicker>(page, "RadDateExpectedReturnDate").SelectedDate = expectedReturn;
            AccountPages.Field<RadDatePicker>(page, "enddate").SelectedDate = end;
            AccountPages.Field<CheckBox>(page, "ChildSickchk").Checked = sickChild;
            AccountPages.Field<TextBox>(page, "MessageText").Text = "Flu";
            AccountPages.Run(page, "SickRegistrationButton_Click");
            return page;
        }

        [Fact]
        public void Two_employees_register_as_sick_and_see_their_registration_then_one_registers_as_well()
        {
            var first = Employee(7);
            var second = Employee(8);
            // The first employee is sick with return in three days. The second has a sick child,
            // with return tomorrow and end in two days.
            Register(first, DateTime.Today.AddDays(3));
            Register(second, DateTime.Today.AddDays(1), DateTime.Today.AddDays(2), sickChild: true);

            // The registration set the flag on the same UserVariables object passed in.
            Assert.True(first.EmployeeSick);
            // Both registrations have status 1, the message and the Web system, and each one is
            // also logged.
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Sick_Employee_Registrations WHERE status = 1 AND message = 'Flu' AND systems_id = 2")));
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Sick_Employee_Log WHERE Status = 1 AND SystemID = 2")));

            // Opening the page again for a sick employee shows the well button instead of the sick
            // button, with the child box and end date as saved.
            var again = Open(second);
            Assert.True(AccountPages.Field<Button>(again, "WellRegistrationButton").Visible);
            Assert.False(AccountPages.Field<Button>(again, "SickRegistrationButton").Visible);
            Assert.True(AccountPages.Field<CheckBox>(again, "ChildSickchk").Checked);
            Assert.Equal(DateTime.Today.AddDays(2), AccountPages.Field<RadDatePicker>(again, "enddate").SelectedDate);

            AccountPages.Run(again, "WellRegistrationButton_Click");
            Assert.False(second.EmployeeSick);
            // Only the first employee's registration keeps status 1.
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Sick_Employee_Registrations WHERE status = 1")));
            Assert.True(AccountPages.Field<Button>(Open(second), "SickRegistrationButton").Visible);
        }

        [Fact]
        public void A_registration_without_expected_return_or_with_a_sick_child_longer_than_three_days_is_refused()
        {
            var noReturn = Register(Employee(7), null);
            // Without an expected return, the page refuses with this text.
            Assert.Equal("Forventet tilbage skal være udfyldt", AccountPages.Field<Label>(noReturn, "ConfirmText").Text);

            // A sick child ending in four days exceeds the three-day limit. The header shows
            // "error", and neither attempt writes a registration.
            var longChild = Register(Employee(7), DateTime.Today.AddDays(5), DateTime.Today.AddDays(4), sickChild: true);
            Assert.Equal("error", AccountPages.Field<Label>(longChild, "ConfirmHeaderText").Text);
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Sick_Employee_Registrations")));
        }
    }
}

namespace FenvoRo.Tests.Dashboard
{
    // The sick leave editor's overview: the employees registered as sick on the day chosen in its calendar.
    [Collection("Global_asax")]
    public class SickEditorTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings { EmployeeSickLicense = true });

        public void Dispose() => pages.Dispose();

        private System.Data.DataTable SickOn(DateTime day, out Sick_editor page)
        {
            // The search object is emptied before PreRender.
            page = pages.Open(() => new Sick_editor(), new UserVariables { UserName = "boss1", EmployeeSick_Admin = true }, "UMS_NORDIC_INTRA/UMS_NORDIC_INTRA/Sick_editor.aspx");
            page.Session["SearchObject"] = "";
            AccountPages.Field<Telerik.Web.UI.RadCalendar>(page, "SickOverview_Calender").SelectedDate = day;
            AccountPages.Run(page, "Sick_editor_PreRender");
            var listed = AccountPages.Field<Telerik.Web.UI.RadListView>(page, "RADSickEmployeeList4Day").DataSource;
            return ((System.Data.DataSet)listed).Tables[0];
        }

        [Fact]
        public void The_employees_sick_on_the_chosen_day_are_listed_and_a_day_without_is_said_so()
        {
            // Day with midnight appended, as the registrations store it.
            string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd") + " 00:00:00.0000000";
            // SLI rows get IDs 1 to 3 in order. Carl has been sick since two days back with no
            // end, Dina from yesterday until tomorrow, and Erik's old registration has ended with
            // status 0.
            pages.Db.Execute("INSERT INTO SLI (SLI_ID_Employee, GivenName, SurName, SLI_Employee_Active) VALUES ('t1', 'Carl', 'Eg', 1), ('t2', 'Dina', 'Fog', 1), ('t3', 'Erik', 'Gran', 1);"
                + "INSERT INTO Sick_Employee_Registrations (sli_id, startdate, enddate, message, status) VALUES (1, '" + Day(-2) + "', NULL, 'Flu', 1), (2, '" + Day(-1) + "', '" + Day(1) + "', '', 1), (3, '" + Day(-10) + "', '" + Day(-5) + "', '', 0);");

            var today = SickOn(DateTime.Today, out _);
            // Today lists Carl and Dina only; Erik's registration ended five days back.
            Assert.Equal(new[] { "Carl Eg", "Dina Fog" }, today.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["FullName"]));
            // An open registration shows "Sygemeldt" instead of an end date; otherwise the end
            // date shows as dd-MM-yyyy.
            Assert.Equal(new[] { "Sygemeldt", DateTime.Today.AddDays(1).ToString("dd-MM-yyyy") }, today.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Enddate"]));

            // Thirty days back nobody is sick, so the list is empty and the label says so.
            Assert.Empty(SickOn(DateTime.Today.AddDays(-30), out var page).Rows);
            Assert.Equal("Ingen syge meldinger på valgt dag.", AccountPages.Field<Label>(page, "lblNoEmployeesFound").Text);
        }
    }
}
