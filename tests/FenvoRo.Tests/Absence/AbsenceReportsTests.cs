/*
 * Each step opens the report page afresh through Open, which builds the controls, form, script
 * manager, update panels, tab strip and master that the page's markup and master would supply,
 * then runs its Page_Load. The test then sets control values, calls the page's click handlers by
 * name through AccountPages.Run, and checks the result in the database through pages.Scalar and in
 * the page's lists. Reopening the page after saving shows that the element order is read back from
 * the database and not kept in the page object.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The absence e-mail report editor driven in process behind the licence check: a global administrator of a site with the
    // extended absence licence creates a report, puts content elements in it in an order, and deletes it again.
    [Collection("Global_asax")]
    public class AbsenceReportsTests : IDisposable
    {
        /// <summary>
        /// One AccountPages, with the extended absence licence, serves every Open call in the test,
        /// so what one page instance saves is seen by the next; Dispose releases it after the test.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { AbsenceExtendedLicense = true });

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// Gives a list box a header that holds only a label with the ID the test passes, in place
        /// of the header template the markup would give the list boxes.
        /// </summary>
        private class Header : ITemplate
        {
            private readonly string id;
            public Header(string id) => this.id = id;
            public void InstantiateIn(Control container) => container.Controls.Add(new Label { ID = id });
        }

        private FenvoRo.AbsenceReports.AbsenceReports Open()
        {
            // A master with only the two links home_button and back_button, both hidden; it
            // becomes the page's master through the private masterPage field further down.
            var master = new MasterPage();
            master.Controls.Add(new HtmlGenericControl("a") { ID = "home_button", Visible = false });
            master.Controls.Add(new HtmlGenericControl("a") { ID = "back_button", Visible = false });
            // A global administrator with English as language; the assertions below expect the
            // elements' English names from Element_Name_UK.
            var user = new UserVariables { UserName = "admin1", UserType = "employee", GlobalAdmin = true, LanguageID = ELDANOR.Common.LanguageTypes.English };
            var page = pages.Open(() => new FenvoRo.AbsenceReports.AbsenceReports(), user, "FenvoRo/AbsenceReport/AbsenceReports.aspx", p =>
            {
                AbsencePages.AllControls(p);
                // the windows' client ids as the page names them (a request outside a hosted site reads no configuration for them)
                foreach (var field in typeof(FenvoRo.AbsenceReports.AbsenceReports).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                    if (field.GetValue(p) is Control control) control.ClientIDMode = ClientIDMode.Static;
                var form = new HtmlForm { ID = "form1" };
                p.Controls.Add(form);
                // the form registers itself with its page as it starts
                typeof(Page).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Single(f => f.FieldType == typeof(HtmlForm)).SetValue(p, form);
                // Both list boxes get their header template before Page_Load runs.
                AccountPages.Field<RadListBox>(p, "ActiveList").HeaderTemplate = new Header("lblActiveListHeader");
                AccountPages.Field<RadListBox>(p, "InactiveList").HeaderTemplate = new Header("lblInactiveListHeader");
                // the page's script manager, as it registers itself with its page as it starts
                p.Items[typeof(ScriptManager)] = AccountPages.Field<ScriptManager>(p, "scm");
                // Each update panel is set to conditional updates and put into the page's control
                // tree.
                foreach (var panel in new[] { "ErrorUpdatePanel", "ChangeStyleUpdatePanel" }) {
                    AccountPages.Field<UpdatePanel>(p, panel).UpdateMode = UpdatePanelUpdateMode.Conditional;
                    p.Controls.Add(AccountPages.Field<UpdatePanel>(p, panel));
                }
                // The tab strip has no tabs until these two, with the values 0 and 1, are added.
                foreach (var value in new[] { "0", "1" }) AccountPages.Field<RadTabStrip>(p, "RadTabStrip1").Tabs.Add(new RadTab { Value = value });
                p.MasterPageFile = "~/UserManagement/Site.Master";
                master.Page = p;
                // Page.Master has no setter, so the master is written into Page's private
                // masterPage field; MasterPageFile is set as well, and master.Page links the
                // master back to the page.
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
            });
            // Page_Load runs only once every control above is in place, so each Open gives a
            // freshly loaded page.
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        private static RadListBox List(Page page, string name) => AccountPages.Field<RadListBox>(page, name);

        /// <summary>
        /// The item texts in list order, so the assertions check the order as well as the contents.
        /// </summary>
        private static string[] Texts(RadListBox list) => list.Items.Cast<RadListBoxItem>().Select(i => i.Text).ToArray();

        [Fact]
        public void A_report_is_created_its_elements_put_in_order_and_it_is_deleted()
        {
            // Three content elements of types 1 to 3; their English names are what the lists are
            // expected to show.
            pages.Db.Execute(@"INSERT INTO Absence_EmailReports_ContentElements (Element_type, Element_Name_DK, Element_Name_UK) VALUES
                (1, 'Fravær i procent', 'Absence percentage'), (2, 'Fraværsnoter', 'Absence notes'), (3, 'Sygemeldinger', 'Sick reports')");

            var page = Open();
            // With no report yet, the report drop-down has no items and the active list is
            // disabled.
            Assert.Empty(AccountPages.Field<RadDropDownList>(page, "ddlSettings").Items);
            Assert.False(List(page, "ActiveList").Enabled);

            AccountPages.Field<TextBox>(page, "txtPortalDescription").Text = "Weekly absence";
            AccountPages.Run(page, "btnAddSetting_Click"); // the window's "create" button (btnAddPortal)

            // The new report is saved with the description as its name, starts with no active
            // element, and lists all three elements as inactive in the order they were inserted.
            Assert.Equal("Weekly absence", pages.Scalar("SELECT ReportName FROM Absence_EmailReports"));
            Assert.Empty(Texts(List(page, "ActiveList")));
            Assert.Equal(new[] { "Absence percentage", "Absence notes", "Sick reports" }, Texts(List(page, "InactiveList")));

            // the notes first, then the percentage, moved into the report and saved
            var inactive = List(page, "InactiveList");
            // Moving items between the lists changes only the page object; btnSaveOrder_Click is
            // what stores the active list's order.
            foreach (var name in new[] { "Absence notes", "Absence percentage" })
            {
                var item = inactive.Items.Cast<RadListBoxItem>().Single(i => i.Text == name);
                inactive.Items.Remove(item);
                List(page, "ActiveList").Items.Add(item);
            }
            AccountPages.Run(page, "btnSaveOrder_Click");

            // A new page instance loads from the database, so seeing notes before percentage
            // proves the saved order.
            page = Open();
            Assert.Equal(new[] { "Absence notes", "Absence percentage" }, Texts(List(page, "ActiveList")));
            Assert.Equal(new[] { "Sick reports" }, Texts(List(page, "InactiveList")));

            // Deleting takes two handlers, the delete button and then the confirmation's OK; after
            // both, neither the report nor its rows in Absence_EmailReports_Design remain and the
            // drop-down is empty again.
            AccountPages.Run(page, "btnDeleteSettings_Click");
            AccountPages.Run(page, "btnYesNoOk_Click");

            // Convert.ToInt64 accepts whichever numeric type the COUNT query comes back as.
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Absence_EmailReports")));
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Absence_EmailReports_Design")));
            Assert.Empty(AccountPages.Field<RadDropDownList>(page, "ddlSettings").Items);
        }
    }
}
