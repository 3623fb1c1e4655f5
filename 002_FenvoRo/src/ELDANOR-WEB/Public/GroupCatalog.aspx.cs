/*
 * Lists the groups the signed-in user belongs to and sends them on to create or edit one. On the
 * first request, Page_Load checks the login, the site license and the user's group-folder right.
 * It then sets the translated texts and calls GetEnviromentVariables_Init_AD, which loads the
 * user's template and its configuration row into Session values and stores the user's directory
 * memberships in the session UserVariables object. PopulateGroupBox reads those values to build
 * the list from directory groups in the temporary or permanent OU, plus database groups that name
 * the user. Members of the configured administrator group are redirected to the approval page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Block;
using Utilities.CommonTasks.Shared.Functions;
using UserManagement.ELDANOR_SmartElements;

namespace FenvoRo
{
    public partial class GroupCatalog : ELDANORPage
    {
        public GroupCatalog() : base(true)
        {
            // Page_Load is attached here, so it runs on every request, postbacks included.
            this.Load += Page_Load;
        }

        #region ChangeLanguage

        /// <summary>
        /// Changes language dependent variables (Fetches data from the database)
        /// </summary>
        public void ChangeLanguage()
        {
            // The same translation key fills both the browser title and the visible header.
            Master.Page.Title = Global_asax.GetTranslationText("group_folder");
            module_header.Text = Global_asax.GetTranslationText("group_folder");
            module_text.Text = Global_asax.GetTranslationText("create_or_edit_groups_for_use_in_eg_projects");
            GroupListHeaderLbl.Text = Global_asax.GetTranslationText("you_are_a_member_of_these_groups");
            btnCreateGroup.Text = Global_asax.GetTranslationText("new_group");
            btnEditGroup.Text = Global_asax.GetTranslationText("edit_group");
            NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("invalid_selection");
            NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("please_select_a_group");
        }
        #endregion

        #region GetEnviromentVariables_Init_AD
        /// <summary>
        /// Gets enviroment specific global variables from the Configuration-Table.
        /// </summary>
        public void GetEnviromentVariables_Init_AD()
        {
            // Each return path below closes this connection before leaving.
            SqlConnection MyConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web");
            SqlDataReader MyReader;

            var usrVars = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
            string template;

            // Only the first row is read, so if the user has several distinct templates, the one
            // used is whichever the server returns first.
            SqlCommand templateCommand = new SqlCommand("Select Distinct PrimaryTemplate From dbo.students Where (StudieNr = @UserName)", MyConn);
            templateCommand.Parameters.AddWithValue("@UserName", Session["UserName"].ToString());
            SqlDataReader dataReader = templateCommand.ExecuteReader();

            if (dataReader.HasRows)
            {
                dataReader.Read();
                template = Convert.ToString(dataReader["PrimaryTemplate"]);
            }
            else
            {
                // A user with no student row gets error 9. Redirecting with false plus
                // CompleteRequest skips the rest of the pipeline, and the return stops any further
                // database use.
                dataReader.Close();
                MyConn.Close();
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(9);
                Response.Redirect("/ErrorMessage.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                return;
            }
            dataReader.Close();

            SqlCommand configurationCommand = new SqlCommand("Select * From dbo.ConfigurationTable Where (Template = @Template)", MyConn);
            configurationCommand.Parameters.AddWithValue("@Template", template);
            dataReader = configurationCommand.ExecuteReader();
            if (dataReader.HasRows)
            {
                dataReader.Read();

                // A null and an empty group-folder username are both treated as missing
                // configuration and give error 22.
                if (dataReader["GroupfolderADUsername"] == DBNull.Value)
                {
                    dataReader.Close();
                    MyConn.Close();
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(22);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                if (dataReader["GroupfolderADUsername"].ToString() == "")
                {
                    dataReader.Close();
                    MyConn.Close();
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(22);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // PopulateGroupBox later reads the OU and ADStringAddUser keys, and Page_Load
                // reads the two administrator keys on every request.
                Session["FQDN"] = dataReader["FQDNADDUser"];
                Session["DomainAndUsername"] = dataReader["FQDNADDUser"].ToString() + "\\" + dataReader["GroupfolderADUsername"].ToString();
                Session["PWD"] = dataReader["GroupfolderADPassword"];
                Session["GroupfolderADPermanentGroup"] = dataReader["GroupfolderADPermanentGroup"];
                Session["ADStringAddUser"] = dataReader["ADStringAddUser"];
                Session["GroupFolderADOUTemporary"] = dataReader["GroupFolderADOUTemporary"];
                Session["GroupFolderADOUPermanent"] = dataReader["GroupFolderADOUPermanent"];
                Session["Template"] = dataReader["Template"];
                Session["GroupfolderUseAdministratorFunction"] = dataReader["GroupfolderUseAdministratorFunction"];
                Session["GroupfolderADAdministratorGroup"] = dataReader["GroupfolderADAdministratorGroup"];

                // Every user starts as Temporary and is upgraded below only on a match with the
                // permanent group.
                usrVars.GroupFolderType = "Temporary";

                SqlCommand domainCommand = new SqlCommand("Select top 1 UserDomain from Students Where (Studienr = @UserName)", MyConn);
                domainCommand.Parameters.AddWithValue("@UserName", Session["UserName"].ToString());
                MyReader = domainCommand.ExecuteReader();
                // Without a domain row this returns without an error page, so
                // GroupFolderMembership and the share and display-name keys are left unset.
                if (!MyReader.HasRows)
                {
                    MyReader.Close();
                    MyConn.Close();
                    return;
                }
                MyReader.Read();
                string domain = Convert.ToString(MyReader["UserDomain"]);
                MyReader.Close();

                DirectoryEntry directoryEntry = Global_asax.userManagement.Connect2Domain(domain);
                List<string> MemberOfs = Global_asax.AD_WEB.GetMemberOfGroups(Convert.ToString(Session["UserName"]), directoryEntry);
                // These entries use the same two-part layout as ADGroups, which PopulateGroupBox
                // splits apart.
                usrVars.GroupFolderMembership = MemberOfs.ToArray();


                // Each ADGroups entry holds a name, then "\r\n", then a distinguished name. Only
                // the name part is compared, case-insensitively. For example,
                // "Staff\r\nCN=Staff,OU=..." matches a configured "staff".
                foreach (string ADGroup in usrVars.ADGroups ?? Enumerable.Empty<string>())
                {
                    if (ADGroup.Split(new string[] { "\r\n" }, StringSplitOptions.None)[0].ToLower() == Session["GroupfolderADPermanentGroup"].ToString().ToLower())
                    {
                        usrVars.GroupFolderType = "Permanent";
                        break;
                    }
                }

                // The configuration reader is still on its row, so the permanent or temporary
                // column set is copied into the same Session keys either way.
                if (usrVars.GroupFolderType.ToLower() == "permanent")
                {
                    Session["GroupFolderDisplayName"] = dataReader["GroupFolderDisplayNamePermanent"];
                    Session["GroupNamePrefix"] = dataReader["GroupFolderPrefixPermanent"];
                    Session["WindowsShare"] = dataReader["GroupFolderSharePermanent"];
                    Session["WindowsShareDisplayName"] = dataReader["GroupFolderDisplayNamePermanent"];
                    Session["Allow2BeAutoCreated"] = dataReader["AutoCreateFoldersPermanent"];
                }
                else
                {
                    Session["GroupFolderDisplayName"] = dataReader["GroupFolderDisplayNameTemporary"];
                    Session["GroupNamePrefix"] = dataReader["GroupFolderPrefixTemporary"];
                    Session["WindowsShare"] = dataReader["GroupFolderShareTemporary"];
                    Session["WindowsShareDisplayName"] = dataReader["GroupFolderDisplayNameTemporary"];
                    Session["Allow2BeAutoCreated"] = dataReader["AutoCreateFoldersTemporary"];
                }
            }
            dataReader.Close();
            MyConn.Close();
        }
        #endregion

        #region PopulateGroupBox
        public void PopulateGroupBox()
        {
            // The list is built only on the first request and is not rebuilt on postbacks.
            if (!IsPostBack)
            {
                SqlConnection MyConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web");

                var usrVars = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
                GroupNames.Items.Clear();

                // A group name left in NewGroup is listed first and then cleared, so it appears on
                // one load only.
                if (Convert.ToString(Session["NewGroup"]) != "")
                {
                    GroupNames.Items.Add(Session["NewGroup"].ToString());
                    Session["NewGroup"] = "";
                }

                string strTemp;

                // Builds lowercase OU paths to compare with. For example, OU "Temp" and
                // ADStringAddUser "DC=x,DC=y" give "ou=temp,dc=x,dc=y".
                string GroupFolderADOUTemporary = ("OU=" + Session["GroupFolderADOUTemporary"].ToString() + "," + Session["ADStringAddUser"].ToString()).ToLower();
                string GroupFolderADOUPermanent = ("OU=" + Session["GroupFolderADOUPermanent"].ToString() + "," + Session["ADStringAddUser"].ToString()).ToLower();

                foreach (string ug in usrVars.GroupFolderMembership)
                {
                    // Takes the distinguished-name part and drops everything before the first
                    // ",ou=". For example, "cn=proj1,ou=temp,dc=x,dc=y" becomes
                    // "ou=temp,dc=x,dc=y". With no ",ou=", IndexOf gives -1, the +1 makes it 0,
                    // and the whole string is kept.
                    strTemp = ug.Split(new string[] { "\r\n" }, StringSplitOptions.None)[1].ToLower();
                    strTemp = strTemp.Substring(strTemp.IndexOf(",ou=") + 1);
                    if (strTemp == GroupFolderADOUTemporary || strTemp == GroupFolderADOUPermanent)
                    {
                        // The name part is shown in its original case, while matching used
                        // lowercase.
                        GroupNames.Items.Add(ug.Split(new string[] { "\r\n" }, StringSplitOptions.None)[0]);
                    }
                }

                // Every GroupFolder row is loaded in name order, and the connection is closed as
                // soon as the fill is done.
                SqlDataAdapter grpAdapter = new SqlDataAdapter(new SqlCommand("Select * From dbo.GroupFolder Order By GroupFolderName", MyConn));
                DataSet grpDataSet = new DataSet();
                grpAdapter.Fill(grpDataSet);
                MyConn.Close();

                foreach (DataRow row in grpDataSet.Tables[0].Rows)
                {
                    // Rows whose name is already listed (ignoring case) are skipped, so a group is
                    // not shown twice.
                    int found = 0;

                    foreach (ListItem item in GroupNames.Items)
                    {
                        if (item.Value.ToLower() == row["GroupFolderName"].ToString().ToLower())
                        {
                            found = 1;
                        }
                    }

                    if (found == 0)
                    {
                        // UserNames is a semicolon-separated list. The four tests match the user
                        // as the only, a middle, the last or the first entry. For example,
                        // "u1;u2;u3" matches u2 through ";u2;", but a user "u" matches none of
                        // them.
                        string data = Convert.ToString(row["UserNames"].ToString().ToLower());

                        if (data == Session["UserName"].ToString().ToLower() || data.Contains(";" + Session["UserName"].ToString().ToLower() + ";") || data.EndsWith(";" + Session["UserName"].ToString().ToLower()) || data.StartsWith(Session["UserName"].ToString().ToLower() + ";"))
                        {
                            GroupNames.Items.Add(row["GroupFolderName"].ToString());
                        }
                    }
                }
            }
        }
        #endregion

        #region Page_Load
        protected void Page_Load(object sender, EventArgs e)
        {
            ELDANOR.Data.Models.UserVariables usrVars = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            // The login, license and rights checks and the configuration load happen only on the
            // first request.
            if (!this.Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // Stores the requested path so the login page can return here.
                    Session["FromHTTP"] = Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                }

                // WebSiteID selects this site's settings, and a site without the GCLicense flag
                // gets error 6.
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].GCLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Users with no session variables, or without the group-folder right, get error
                // 23.
                if (usrVars == null || !usrVars.GroupFolders)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                ChangeLanguage();
                // This must run before PopulateGroupBox, which depends on the Session keys and the
                // GroupFolderMembership set here.
                GetEnviromentVariables_Init_AD();
            }

            // This check runs on postbacks too and uses the Session flag loaded from
            // configuration.
            if (Convert.ToBoolean(Session["GroupfolderUseAdministratorFunction"]))
            {
                if (usrVars.ADGroups != null)
                {

                    foreach (string ad in usrVars.ADGroups)
                    {
                        if (ad.Split(new string[] { "\r\n" }, StringSplitOptions.None)[0].ToLower() == Session["GroupfolderADAdministratorGroup"].ToString().ToLower())
                        {
                            // Because the redirect passes false, the rest of Page_Load still runs.
                            // The break only stops the loop after the first match.
                            Response.Redirect("ApproveGroupFolders.aspx", false);
                            this.Context.ApplicationInstance.CompleteRequest();
                            break;
                        }
                    }
                }
            }

            Master.FindControl("home_button").Visible = true;
            Master.FindControl("back_button").Visible = true;

            // With no ADGroups, the list is left empty.
            if (usrVars.ADGroups != null)
            {
                PopulateGroupBox();
            }
        }
        #endregion

        #region btn - click

        protected void btnCreateGroup_Click(object sender, EventArgs e)
        {
            // The target page receives "Default.aspx" in FromHTTPPage.
            Session["FromHTTPPage"] = "Default.aspx";
            Response.Redirect("CreateGroup.aspx", false);
            this.Context.ApplicationInstance.CompleteRequest();
        }

        protected void btnEditGroup_Click(object sender, EventArgs e)
        {
            // Editing needs a selected group, whose text is passed to ChangeGroup.aspx through
            // Session. Without a selection, the dialog asking for one is shown instead.
            if (GroupNames.SelectedItem != null)
            {
                Session["FromHTTPPage"] = "Default.aspx";
                Session["GroupName"] = GroupNames.SelectedItem.Text;
                Response.Redirect("ChangeGroup.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
            }
            else
                NoneSelectedDialog.Show();
        }
        #endregion
    }
}
