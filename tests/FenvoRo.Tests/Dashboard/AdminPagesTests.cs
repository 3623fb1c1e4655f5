/*
 * Runs three control panel pages in process through AccountPages. Each test opens a page as a
 * global administrator, sets its controls, calls its handlers by name and reads the result from
 * its labels, its repeater or the test database. The language selector test gives the repeater a
 * row template built in code that creates the two controls the save handler reads, then flips
 * every tick and saves. The progress check looks a student up by user name or CPR number across
 * the students tables. The settings view shows either the site's settings held in memory or the
 * search's students, and throws on a choice it doesn't know.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The language selector: the languages allowed on the web listed, ticked where the site offers them, and saved.
    [Collection("Global_asax")]
    public class LanguageSelectorTests : IDisposable
    {
        /// <summary>
        /// Settings ID 1 ties the page to the rows of UMSWebGeneralSettings_Xref_Languages with
        /// UMSWebGeneralSettings_ID 1.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { UMSWebGeneralSettings_ID = 1 });

        public void Dispose() => pages.Dispose();

        /// <summary>The repeater's row as its markup makes it: the tick and the language's LCID.</summary>
        private sealed class LanguageRow : ITemplate
        {
            /// <summary>
            /// Creates the two controls for each row under the IDs the save handler finds them by;
            /// their values are filled in when the row is data-bound.
            /// </summary>
            public void InstantiateIn(Control container)
            {
                var selected = new CheckBox { ID = "chkSelected" };
                var lcid = new HiddenField { ID = "hfvLCID" };
                // The item's DataItem is only there during binding, so the values are set in this
                // handler rather than at once.
                container.DataBinding += (s, e) =>
                {
                    var language = (LanguageSelector.LanguageTypeWeb)((RepeaterItem)container).DataItem;
                    selected.Checked = language.Selected;
                    lcid.Value = language.Value.ToString();
                };
                container.Controls.Add(selected);
                container.Controls.Add(lcid);
            }
        }

        [Fact]
        public void The_web_languages_are_listed_with_the_sites_own_ticked_and_the_ticks_are_saved()
        {
            // Svenska has AllowedOnWeb 0 and must not be listed. Only Dansk is linked to settings
            // 1, so it alone starts ticked.
            pages.Db.Execute(@"INSERT INTO Languages (LCID, Description, Culture, AllowedOnWeb) VALUES (1030, 'Dansk', 'da-DK', 1), (1033, 'English', 'en-US', 1), (1053, 'Svenska', 'sv-SE', 0);
INSERT INTO UMSWebGeneralSettings_Xref_Languages (UMSWebGeneralSettings_ID, Languages_LCID) VALUES (1, 1030);");
            // The template has to be in place before Page_Load binds the repeater.
            var page = pages.Open(() => new LanguageSelector(), new UserVariables { UserName = "admin1", GlobalAdmin = true }, "ControlPanel/LanguageSelector/Default.aspx",
                p => AccountPages.Field<Repeater>(p, "dataLanguages").ItemTemplate = new LanguageRow());
            AccountPages.Run(page, "Page_Load");

            var repeater = AccountPages.Field<Repeater>(page, "dataLanguages");
            var listed = ((System.Collections.Generic.List<LanguageSelector.LanguageTypeWeb>)repeater.DataSource);
            // The list is sorted by name, so the order the page binds in doesn't matter.
            Assert.Equal(new[] { ("Dansk", true), ("English", false) }, listed.Select(l => (l.Name, l.Selected)).OrderBy(x => x.Name));

            foreach (RepeaterItem item in repeater.Items)
            {
                var tick = (CheckBox)item.FindControl("chkSelected");
                // Flipping every tick leaves Dansk unticked and English ticked.
                tick.Checked = !tick.Checked;
            }
            // The handler is not public, so it is reached by reflection and given a Save command
            // on the first row.
            var save = page.GetType().GetMethod("dataLanguages_ItemCommand", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Search.AsyncPageEvent.Run(() => save.Invoke(page, new object[] { repeater, new RepeaterCommandEventArgs(repeater.Items[0], repeater, new CommandEventArgs("Save", null)) }));
            // The link for 1030 is gone and one for 1033 added. The count over the whole table
            // shows no other row remains.
            Assert.Equal(1033L, Convert.ToInt64(pages.Scalar("SELECT Languages_LCID FROM UMSWebGeneralSettings_Xref_Languages WHERE UMSWebGeneralSettings_ID = 1")));
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM UMSWebGeneralSettings_Xref_Languages")));
        }
    }

    // The students' progress check: in which of the UMS tables (the students, the users without UNI-Login, the
    // template runs' Students_Before_Criteria tables) a student's user name or CPR number stands.
    [Collection("Global_asax")]
    public class ControlStudentsProgressTests : IDisposable
    {
        /// <summary>
        /// Default settings; the progress check tests use none of their values.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings());

        public void Dispose() => pages.Dispose();

        private ControlStudentsProgress Check(string userName)
        {
            // A fresh page for each lookup, so two checks in one test don't share state.
            var page = pages.Open(() => new ControlStudentsProgress(), new UserVariables { UserName = "admin1", GlobalAdmin = true }, "Admin/ControlStudentsProgress.aspx");
            AccountPages.Field<TextBox>(page, "txtUsername").Text = userName;
            AccountPages.Run(page, "btnShowProgress_Click");
            return page;
        }

        [Fact]
        public void The_tables_holding_the_student_are_named()
        {
            // The CPR number stands in Students, in SLI_UsersWihtNoUniLogin (which has only an SSN
            // column) and in run table -3. Table -4 exists but is empty, so the search must skip a
            // table without the student.
            pages.Db.Execute(@"INSERT INTO Students (Studienr, CPR) VALUES ('s1', '0101011111');
INSERT INTO SLI_UsersWihtNoUniLogin (SSN) VALUES ('0101011111');
CREATE TABLE [Students_Before_Criteria-3] (Fornavne NVARCHAR(100), efternavn NVARCHAR(100), PostNummer NVARCHAR(20), AfdelingsNavn NVARCHAR(100), SLUTDATO NVARCHAR(20), CPR NVARCHAR(20), STUDIENR NVARCHAR(100));
CREATE TABLE [Students_Before_Criteria-4] (Fornavne NVARCHAR(100), efternavn NVARCHAR(100), PostNummer NVARCHAR(20), AfdelingsNavn NVARCHAR(100), SLUTDATO NVARCHAR(20), CPR NVARCHAR(20), STUDIENR NVARCHAR(100));
INSERT INTO [Students_Before_Criteria-3] (CPR, STUDIENR) VALUES ('0101011111', 's1');");

            // Looked up by CPR number, all three tables that hold it are named.
            string found = AccountPages.Field<Label>(Check("0101011111"), "ConfirmText").Text;
            Assert.Contains("control_students_progress_students_table", found);
            Assert.Contains("control_students_progress_sli_users_table", found);
            Assert.Contains("Students_Before_Criteria-3<br />", found);
            Assert.DoesNotContain("Students_Before_Criteria-4", found);

            // By user name only Students and table -3 match, since the SLI table holds CPR numbers
            // alone. Each hit is followed by a newline, and the run table's name also by a break
            // tag.
            Assert.Equal("control_students_progress_students_table" + Environment.NewLine + "Students_Before_Criteria-3<br />" + Environment.NewLine, AccountPages.Field<Label>(Check("s1"), "ConfirmText").Text);
        }

        [Fact]
        public void An_empty_or_unknown_student_is_told_so()
        {
            // An empty input and an unknown student give different headers.
            Assert.Equal("control_students_progress_empty_fields_header", AccountPages.Field<Label>(Check(""), "ConfirmHeaderText").Text);
            Assert.Equal("control_students_progress_not_found_header", AccountPages.Field<Label>(Check("nobody"), "ConfirmHeaderText").Text);
        }
    }
}

namespace FenvoRo.Tests.Dashboard
{
    // The in-memory settings view: the site's settings held in memory, and the search's students, shown as JSON.
    [Collection("Global_asax")]
    public class WebsiteSettingsTests : IDisposable
    {
        /// <summary>
        /// The display name is set so it can be found in the shown settings.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { DisplayName = "The School" });

        public void Dispose() => pages.Dispose();

        private WebsiteSettings Show(string value, bool addItem = false)
        {
            // Page_Load fills the drop-down list before a choice can be made in it.
            var page = pages.Open(() => new WebsiteSettings(), new UserVariables { UserName = "admin1", GlobalAdmin = true }, "ControlPanel/WebsiteSettings.aspx");
            AccountPages.Run(page, "Page_Load");
            var choice = AccountPages.Field<DropDownList>(page, "ddlSelectVariable");
            // addItem adds a value the page didn't list, since SelectedValue can only be set to an
            // item that exists.
            if (addItem) choice.Items.Add(value);
            choice.SelectedValue = value;
            AccountPages.Run(page, "btnShowSettings_Click");
            return page;
        }

        [Fact]
        public void The_sites_settings_and_the_searchs_students_are_shown()
        {
            // Only the rows with UserTypes_ID 1 are expected among the search's students.
            pages.Db.Execute("INSERT INTO Students (Studienr, FullName, UserTypes_ID) VALUES ('s1', 'Anna Berg', 1), ('s2', 'Bo Dahl', 1), ('t1', 'Carl Eg', 0);");
            // The settings are chosen by the text their ToString gives.
            string settings = AccountPages.Field<Label>(Show(Global_asax.WebSiteSettings.ToString()), "lblWebsiteSettings").Text;
            Assert.Contains("The School", settings);
            Assert.Contains("ums.school.test", settings);

            string students = AccountPages.Field<Label>(Show("Search Students", addItem: true), "lblWebsiteSettings").Text;
            Assert.Contains("Anna Berg", students);
            Assert.Contains("Bo Dahl", students);
            Assert.DoesNotContain("Carl Eg", students);
        }

        [Fact]
        public void A_choice_the_page_does_not_know_is_refused()
        {
            // An unknown choice throws, with a message that names the choice.
            var ex = Assert.ThrowsAny<Exception>(() => Show("Grades", addItem: true));
            Assert.Contains("Kunne ikke finde variable: Grades", ex.ToString());
        }
    }
}
