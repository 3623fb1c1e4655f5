/*
 * Tests ChangePrimaryTemplate as a global administrator. The constructor writes four templates and
 * two users: emp1 (UserTypes_ID 0) in Teachers and IT staff, and stud2 (UserTypes_ID 1) in Class
 * 1a and Class 1b. Each user has one Students row per template and an SLI row naming the current
 * primary template. Search types a user name into txtUsername and clicks the search button. The
 * tests then pick from ddlTemplates, click the change button and read Students and SLI back.
 */
using System;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // A global administrator changes a user's primary template among the templates the user is in (ChangePrimaryTemplate).
    [Collection("Global_asax")]
    public class ChangePrimaryTemplateTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        private readonly UserVariables admin = new UserVariables { UserName = "admin1", GlobalAdmin = true };

        public ChangePrimaryTemplateTests()
        {
            // Both Students rows of a user carry the same PrimaryTemplate and
            // PrimaryTemplateNumber. The checks below read them with DISTINCT and MAX, so they
            // expect the change to leave one common value on every row of the user.
            pages.Db.Execute(@"
INSERT INTO ConfigurationTable (Number, Template) VALUES (10, 'Teachers'), (11, 'IT staff'), (20, 'Class 1a'), (21, 'Class 1b');
INSERT INTO Students (Studienr, UserTypes_ID, Template, TemplateNumber, PrimaryTemplate, PrimaryTemplateNumber) VALUES
  ('emp1', 0, 'Teachers', 10, 'Teachers', 10), ('emp1', 0, 'IT staff', 11, 'Teachers', 10),
  ('stud2', 1, 'Class 1a', 20, 'Class 1a', 20), ('stud2', 1, 'Class 1b', 21, 'Class 1a', 20);
INSERT INTO SLI (SLI_ID_Employee, Primary_Template_Employees) VALUES ('emp1', 'Teachers');
INSERT INTO SLI (SLI_ID_Student, Primary_Template_Students) VALUES ('stud2', 'Class 1a');");
        }

        public void Dispose() => pages.Dispose();

        private ChangePrimaryTemplate Search(string userName)
        {
            var page = pages.Open(() => new ChangePrimaryTemplate(), admin, "ControlPanel/ChangePrimaryTemplate.aspx", p => AccountPages.Field<TextBox>(p, "txtUsername").Text = userName);
            AccountPages.Run(page, "btnSearchUser_Click");
            return page;
        }

        [Fact]
        public void The_chosen_template_becomes_the_primary_one_of_an_employee_and_of_a_student()
        {
            // Each tuple names the user, the value of the template to choose, that template's
            // name, and the SLI column that holds an employee's or a student's primary template.
            foreach (var (user, number, template, sliColumn) in new[] { ("emp1", "11", "IT staff", "Primary_Template_Employees"), ("stud2", "21", "Class 1b", "Primary_Template_Students") })
            {
                var page = Search(user);
                var templates = AccountPages.Field<DropDownList>(page, "ddlTemplates");
                // The dropdown lists the templates the user is in, two for each user here, with
                // the template number as each item's value.
                Assert.Equal(2, templates.Items.Count);
                templates.SelectedValue = number;
                AccountPages.Run(page, "btnChangeUsername_Click");

                Assert.Equal("change_primary_template_success_text", AccountPages.Field<Label>(page, "ConfirmText").Text);
                Assert.Equal(template, pages.Scalar("SELECT DISTINCT PrimaryTemplate FROM Students WHERE Studienr = '" + user + "'"));
                Assert.Equal(long.Parse(number), Convert.ToInt64(pages.Scalar("SELECT MAX(PrimaryTemplateNumber) FROM Students WHERE Studienr = '" + user + "'")));
                // Only one SLI row has a non-null value in each of the two columns, so this reads
                // the row of the user just changed.
                Assert.Equal(template, pages.Scalar("SELECT " + sliColumn + " FROM SLI WHERE " + sliColumn + " IS NOT NULL"));
            }
        }

        [Fact]
        public void An_unknown_username_is_reported_and_changes_nothing()
        {
            var page = Search("nobody");
            Assert.Equal("change_primary_template_user_not_found", AccountPages.Field<Label>(page, "lblError").Text);

            // Clicking change after a failed search gives the error text. The count checks that no
            // PrimaryTemplateNumber moved off its starting 10 or 20.
            AccountPages.Run(page, "btnChangeUsername_Click");
            Assert.Equal("change_primary_template_error_text", AccountPages.Field<Label>(page, "ConfirmText").Text);
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Students WHERE PrimaryTemplateNumber NOT IN (10, 20)")));
        }
    }
}
