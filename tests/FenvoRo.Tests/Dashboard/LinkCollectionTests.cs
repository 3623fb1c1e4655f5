/*
 * Opens the link collection page as a link collection administrator and builds its control tree by
 * hand. Each control field the page declares gets its field name as ID and is added to the page,
 * the data list gets a row template like the markup's, and an Ajax manager is stored in the page's
 * items under its type. Handlers are then run as a postback would run them. Each step works on a
 * freshly opened page, so only the database carries state between steps. Drop-down change handlers
 * that await are run through Changed.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The link collection (/ControlPanel/LinkCollection.aspx): links made, listed and deleted, link settings (sets of links)
    // made, filled with links and given to a template.
    [Collection("Global_asax")]
    public class LinkCollectionTests : IDisposable
    {
        /// <summary>
        /// The links licence is on.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { LinksLicense = true });

        public LinkCollectionTests()
        {
            // Two templates exist in every fact. The template step links a setting to template 2
            // only.
            pages.Db.Execute("INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'Students'), (2, 'Employees');");
        }

        public void Dispose() => pages.Dispose();

        // The list's rows as the markup's item template makes them: a check box and the link's id, text and description.
        private sealed class LinkRow : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                container.Controls.Add(new CheckBox { ID = "Selected" });
                foreach (var id in new[] { "lblLinkID", "lblLinkText", "lblLinkDescription" })
                {
                    var label = new Label { ID = id };
                    // Each label binds from its row's data item: lblLinkID from ID, and the other
                    // two from Text and Description. id is captured per iteration, as foreach
                    // gives a fresh variable each pass, so each label reads its own column. The
                    // check box has no binding, and Select sets it.
                    label.DataBinding += (s, e) => label.Text = Convert.ToString(DataBinder.Eval(((DataListItem)label.NamingContainer).DataItem, id == "lblLinkID" ? "ID" : id == "lblLinkText" ? "Text" : "Description"));
                    container.Controls.Add(label);
                }
            }
        }

        private LinkCollection Open()
        {
            var page = pages.Open(() => new LinkCollection(), new UserVariables { UserName = "admin1", LinkCollectionAdmin = true }, "ControlPanel/LinkCollection.aspx");
            PageRequest.Give(page, "/ControlPanel/LinkCollection.aspx");
            page.Page = page;
            page.ClientIDMode = ClientIDMode.AutoID;
            foreach (var field in typeof(LinkCollection).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                // Only controls already held by the page's own fields are added; fields that are
                // still null are skipped.
                if (field.GetValue(page) is Control control)
                {
                    control.ID = field.Name;
                    page.Controls.Add(control);
                }
            }
            page.Items[typeof(RadAjaxManager)] = new RadAjaxManager();
            // Without markup the data list has no template, so LinkRow makes its rows.
            AccountPages.Field<DataList>(page, "LinkCollectionDataList").ItemTemplate = new LinkRow();
            AccountPages.Field<UpdatePanel>(page, "ErrorUpdatePanel").UpdateMode = UpdatePanelUpdateMode.Conditional;
            AccountPages.Field<UpdatePanel>(page, "InformationPanel").UpdateMode = UpdatePanelUpdateMode.Conditional;
            return page;
        }

        private LinkCollection Listed()
        {
            var page = Open();
            // SearchDataList_PreRender fills and binds the data list, so its rows exist for Texts
            // and Select.
            AccountPages.Run(page, "SearchDataList_PreRender");
            return page;
        }

        private LinkCollection SaveLink(string text, string description, string url)
        {
            var page = Open();
            AccountPages.Field<TextBox>(page, "txtLinkText").Text = text;
            AccountPages.Field<TextBox>(page, "txtDescription").Text = description;
            AccountPages.Field<TextBox>(page, "txtURL").Text = url;
            AccountPages.Run(page, "btnSaveLink_Click");
            return page;
        }

        // A drop-down's change handler run as on a request: its awaits come back to this thread and are waited for.
        private static void Changed(LinkCollection page, string handler)
        {
            var previous = System.Threading.SynchronizationContext.Current;
            var request = new FenvoRo.Mono.PageSynchronizationContext();
            System.Threading.SynchronizationContext.SetSynchronizationContext(request);
            try
            {
                typeof(LinkCollection).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                    .Invoke(page, new object[] { page, new DropDownListEventArgs(0, "", "") });
                request.Run();
            }
            finally
            {
                // The previous context is restored in finally, even if the handler throws, so this
                // thread isn't left on the page's context.
                System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static string[] Texts(LinkCollection page) =>
            AccountPages.Field<DataList>(page, "LinkCollectionDataList").Items.Cast<DataListItem>().Select(i => ((Label)i.FindControl("lblLinkText")).Text).ToArray();

        private static void Select(LinkCollection page, params string[] texts)
        {
            foreach (DataListItem item in AccountPages.Field<DataList>(page, "LinkCollectionDataList").Items)
                ((CheckBox)item.FindControl("Selected")).Checked = texts.Contains(((Label)item.FindControl("lblLinkText")).Text);
        }

        [Fact]
        public void Two_links_are_made_put_in_a_link_setting_given_to_a_template_and_one_is_deleted()
        {
            SaveLink("Moodle", "Courses", "https://moodle.school.test");
            SaveLink("Canteen", "Menu", "https://canteen.school.test");
            // Both links are stored without a picture and with SSO off.
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Links WHERE Picture IS NULL AND SSO = 0")));
            // Canteen comes before Moodle even though it was saved second.
            Assert.Equal(new[] { "Canteen", "Moodle" }, Texts(Listed()));

            var setting = Open();
            AccountPages.Field<TextBox>(setting, "txtLinkSettingName").Text = "Staff";
            AccountPages.Run(setting, "btnCreateLinkSettingsAdd_Click");
            // Creating the setting refreshes the settings drop-down on the same page.
            Assert.Equal(new[] { "Staff" }, AccountPages.Field<RadDropDownList>(setting, "ddlLinkSettings").Items.Cast<DropDownListItem>().Select(i => i.Text));

            var connect = Open();
            // The add dialog opens once. In each of the two rounds, the setting's change handler
            // refills the links, the first is picked and then added. After both rounds the
            // drop-down is empty and two link rows are in the setting.
            AccountPages.Run(connect, "btnAddLinkToLinkSetting_Click");
            var links = AccountPages.Field<RadDropDownList>(connect, "ddlLinksForConnectLinks");
            foreach (var _ in new[] { 1, 2 })
            {
                Changed(connect, "ddlLinkSettingsForConnect_SelectedIndexChanged");
                links.SelectedIndex = 0;
                AccountPages.Run(connect, "btnAddLinkToLinkSettings_Click");
            }
            Assert.Empty(links.Items);
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM LinksSettings_Links_Xref")));

            var template = Open();
            AccountPages.Run(template, "btnAddLinkSettingToTemplate_Click");
            // Index 1 is expected to pick the template with Number 2, as the checks below show,
            // while template 1 keeps no setting.
            AccountPages.Field<RadDropDownList>(template, "ddlTemplateForConnectLinkSettings").SelectedIndex = 1;
            Changed(template, "ddlTemplateForConnectLinkSettings_SelectedIndexChanged");
            // This pick is expected to be the setting with ID 1, which the check below finds on
            // template 2.
            AccountPages.Field<RadDropDownList>(template, "ddlLinkSettingsForConnectTemplate").SelectedIndex = 1;
            AccountPages.Run(template, "btnSelectLinkSettingsForConnectTemplate_Click");
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("SELECT LinksSettings_ID FROM ConfigurationTable WHERE Number = 2")));
            Assert.Equal(DBNull.Value, pages.Scalar("SELECT LinksSettings_ID FROM ConfigurationTable WHERE Number = 1"));

            var delete = Listed();
            // Only Canteen is checked, so only it is deleted.
            Select(delete, "Canteen");
            AccountPages.Run(delete, "btnDeleteLink_Click");
            Assert.Equal(new[] { "Moodle" }, Texts(Listed()));
        }

        [Fact]
        public void A_link_without_its_address_a_setting_named_as_another_and_two_links_edited_at_once_are_refused()
        {
            // An address of only a space counts as missing. The missing-input header shows and no
            // link row is written.
            var missing = SaveLink("Moodle", "Courses", " ");
            Assert.Equal("link_collection_missing_input_header", AccountPages.Field<Label>(missing, "lblErrorHeadline").Text);
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM Links")));

            pages.Db.Execute("INSERT INTO LinksSettings (Description) VALUES ('Staff');");
            var setting = Open();
            AccountPages.Run(setting, "btnCreateLinkSetting_Click");
            AccountPages.Field<TextBox>(setting, "txtLinkSettingName").Text = "staff";
            // Staff already exists, so staff in lower case is refused and the count stays at one,
            // which shows the name check ignores case.
            AccountPages.Run(setting, "btnCreateLinkSettingsAdd_Click");
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM LinksSettings")));

            SaveLink("Moodle", "Courses", "https://moodle.school.test");
            SaveLink("Canteen", "Menu", "https://canteen.school.test");
            var edit = Listed();
            Select(edit, "Canteen", "Moodle");
            // With two links checked, edit shows the more-than-one header and leaves the ID box
            // empty, so no link is loaded into the form.
            AccountPages.Run(edit, "btnEditLink_Click");
            Assert.Equal("link_collection_more_than_one_link_header", AccountPages.Field<Label>(edit, "lblNoneSelectedHeader").Text);
            Assert.Equal("", AccountPages.Field<TextBox>(edit, "txtID").Text);
        }
    }
}
