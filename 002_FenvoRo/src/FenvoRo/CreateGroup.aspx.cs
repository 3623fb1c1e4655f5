/*
 * Runs a web form for creating a group folder: the signed-in user builds a member list, picks a
 * group name and, when the folder type is permanent, a share template, then submits. The first
 * load checks the session, licence and rights, translates the controls, adds the signed-in user as
 * the first member and fills the share list. Member lookups go through the Students table and the
 * domain directory. Submitting confirms the group is new in both the database and the directory,
 * requires at least two members, inserts a 'Create' row into dbo.GroupFolder and then starts an
 * external executable with the full group name. Several methods compare the folder-type dropdown
 * text with the translated "temporary"/"permanent" strings, so the dropdown must already be filled
 * in the current language before they run.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using System.DirectoryServices;
using System.Xml.Serialization;

using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using ELDANOR.Common;


namespace FenvoRo
{
    public partial class CreateGroup : UMSPage
    {
        public CreateGroup() : base(true)
        {
            // Page_Load runs through this subscription.
            Load += Page_Load;
        }

        /// <summary>
        /// Adds a member entry as "UserName - CN" to the UserNames list. It reads the user's domain
        /// from the Students row whose Studienr equals the name, connects to that domain and
        /// fetches the directory user. It returns silently when there is no matching student row,
        /// and adds nothing when the directory lookup gives null.
        /// </summary>
        public void AddUserNameToGroup(string UserName)
        {
            SearchResult User;
            var IsBeingAddedToGroup = 0;
            SqlDataReader myReader;
            DirectoryEntry Entry;
            string FQDNUPNsuffix;

            if (!(string.IsNullOrEmpty(UserName)))
            {
                SqlConnection SQLConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
                SqlCommand myCommand = new SqlCommand("Select top 1 UserDomain from Students Where (Studienr = @UserName)", SQLConn);
                myCommand.Parameters.AddWithValue("@UserName", UserName);
                myReader = myCommand.ExecuteReader();
                // No student row means no domain to search, so the connection is closed and the
                // textbox keeps its text.
                if (!(myReader.HasRows))
                {
                    myReader.Close();
                    SQLConn.Close();
                    return;
                }

                myReader.Read();
                FQDNUPNsuffix = Convert.ToString(myReader["UserDomain"]);
                myReader.Close();

                Entry = Global_asax.userManagement.Connect2Domain(FQDNUPNsuffix);

                SQLConn.Close();

                User = Global_asax.AD_WEB.GetUserInfoNew(UserName, Entry);

                if (User != null)
                {
                    foreach (ListItem item in UserNames.Items)
                    {
                        // A duplicate is detected by comparing the lowercased item value with the
                        // name plus the lowercased CN, so the same member is not listed twice.
                        if (item.Value.ToLower() == UserName + " - " + User.Properties["CN"][0].ToString().ToLower())
                            IsBeingAddedToGroup = 1;
                    }
                }

                if ((IsBeingAddedToGroup == 0) && (User != null))
                {
                    UserNames.Items.Add(UserName + " - " + User.Properties["CN"][0].ToString());
                }

                // Cleared whenever a student row was found, even if the directory lookup returned
                // no user.
                this.UserName.Text = "";
            }
        }

        /// <summary>
        /// Sets every visible label and button from the translation table for the current language.
        /// </summary>
        public void ChangeLanguage()
        {
            Master.Page.Title = Global_asax.GetTranslationText("group_folder");

            module_header.Text = Global_asax.GetTranslationText("create_new_group");

            module_text.Text = Global_asax.GetTranslationText("please_note_that_you_will_not_be_able_to_use_the_newly_created_group_until_you_have_been_logged_off_the_machine");

            GroupNamePrefixLabelHeader.Text = Global_asax.GetTranslationText("prefix_for_group");

            GCHeadTopLabel.Text = Global_asax.GetTranslationText("enter_the_desired_group_name_and_add_members_to_the_group");

            GroupNameLabel.Text = Global_asax.GetTranslationText("group_name");

            EnterUsernameLabel.Text = Global_asax.GetTranslationText("enter_username") + ": ";

            Accept.Text = Global_asax.GetTranslationText("ok");

            Cancel.Text = Global_asax.GetTranslationText("cancel");

            AddUserName.Text = Global_asax.GetTranslationText("add_user");

            RemoveUserName.Text = Global_asax.GetTranslationText("remove_user");

            GroupFolderTypeLabel.Text = Global_asax.GetTranslationText("select_group_folder_type");

            PathOnDiskLabel.Text = Global_asax.GetTranslationText("the_group_folder_will_be_placed_here");

            // The dropdown items are rebuilt in the current language, so the selected index is
            // saved and restored to keep the user's choice across a language switch.
            var index = GroupFolderType.SelectedIndex;
            GroupFolderType.Items.Clear();
            GroupFolderType.Items.Add(Global_asax.GetTranslationText("temporary"));
            GroupFolderType.Items.Add(Global_asax.GetTranslationText("permanent"));
            GroupFolderType.SelectedIndex = index;
        }

        /// <summary>
        /// Starts GroupFolderExe.exe from the install folder with the group name as its argument.
        /// It returns true once the process has started; its exit code and output are not read
        /// here. A missing install location or a failed start stores an error message, redirects to
        /// the error page and returns false.
        /// </summary>
        public bool CreateUserInAd(string GroupName)
        {
            bool FenvoRoCreateAD = false;

            if (string.IsNullOrEmpty(Global_asax.UMSInstallLocation))
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)ELDANOR.Common.ErrorMessages.EMPTY_UMSINSTALLLOCATION);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();

                return FenvoRoCreateAD;
            }

            FenvoRoCreateAD = false;

            try
            {
                System.Diagnostics.Process myProcess;

                // Quotes the name for the Windows command line: backslashes before a double quote
                // are doubled and the quote is escaped, e.g. a"b becomes a\"b and a\"b becomes
                // a\\\"b.
                var escapedGroupName = System.Text.RegularExpressions.Regex.Replace(GroupName, @"(\\*)""", @"$1$1\""");
                // Trailing backslashes are doubled so they cannot escape the closing quote added
                // around the argument, e.g. dir\ becomes dir\\.
                escapedGroupName = System.Text.RegularExpressions.Regex.Replace(escapedGroupName, @"(\\+)$", "$1$1");

                // The surrounding quotes are trimmed again, so the file name passed is the bare
                // path. When an ini file is configured, its name is appended as a /name:value
                // switch.
                var processStartInfo = new System.Diagnostics.ProcessStartInfo(("\"" + Global_asax.UMSInstallLocation + "GroupFolderExe.exe\"").Trim('"'))
                {
                    Arguments = " \"" + escapedGroupName + "\" " + (Global_asax.inifile != null ? "/" + UserManagement.UserManagement.IniFileParameterName + ":" + Global_asax.inifile.Name : ""),
                    WorkingDirectory = Global_asax.UMSInstallLocation,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
                myProcess = System.Diagnostics.Process.Start(processStartInfo);

            }
            catch (Exception)
            {
                // If an error occurs, we always redirect with error message.
                Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)ELDANOR.Common.ErrorMessages.CREATE_GROUPFOLDEREXE_FAILED);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();

                return false;
            }

            FenvoRoCreateAD = true;

            return FenvoRoCreateAD;
        }

        /// <summary>
        /// Fills the WindowsShare list. For a permanent folder type it lists configuration rows for
        /// the session FQDN whose share and OU columns for the selected type are set. For a
        /// temporary type it adds the single template held in the session. It then sizes the list
        /// and selects the first entry, which also updates the path label and prefix.
        /// </summary>
        public void PopulateWindowsShare()
        {
            string GroupFolderShareTemplateName = "", Template;
            var Width = 0;
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            var sqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            if (UserVariablesObject.GroupFolderType.ToLower() == "permanent")
            {
                var selectString = "Select * From dbo.ConfigurationTable Where (FQDNADDUser = @FQDN) ";

                // The filter and sort columns depend on which translated type is chosen in the
                // dropdown. That is "temporary" on first load, because Page_Load sets index 0
                // before calling this method.
                if ((GroupFolderType.Text ?? "") == (Global_asax.GetTranslationText("temporary") ?? ""))
                {
                    selectString = selectString + " And (GroupFolderShareTemporary Is Not Null) And (GroupFolderShareTemporary <> '') And " +
                                   "(GroupFolderADOUTemporary Is Not Null) And (GroupFolderADOUTemporary <> '') Order By GroupFolderDisplayNameTemporary";
                }
                else if ((GroupFolderType.Text ?? "") == (Global_asax.GetTranslationText("permanent") ?? ""))
                {
                    selectString = selectString + " And (GroupFolderSharePermanent Is Not Null) And (GroupFolderSharePermanent <> '') And " +
                                                  "(GroupFolderADOUPermanent Is Not Null) And (GroupFolderADOUPermanent <> '') Order By GroupFolderDisplayNamePermanent";
                }

                var myCommand = new SqlCommand(selectString, sqlConnection);
                myCommand.Parameters.AddWithValue("@FQDN", Session["FQDN"].ToString());

                var dataSet = new System.Data.DataSet();
                var myAdapter = new SqlDataAdapter(myCommand);
                myAdapter.Fill(dataSet);
                
                if (dataSet.Tables[0].Rows.Count != 0)
                {
                    foreach (System.Data.DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        
                        if ((GroupFolderType.Text ?? "") == (Global_asax.GetTranslationText("temporary") ?? ""))
                        {
                            GroupFolderShareTemplateName = "GroupFolderDisplayNameTemporary";
                        }
                        else if ((GroupFolderType.Text ?? "") == (Global_asax.GetTranslationText("permanent") ?? ""))
                        {
                            GroupFolderShareTemplateName = "GroupFolderDisplayNamePermanent";
                        }

                        // Rows with an empty display name for the chosen type are left out. The
                        // item value is the template, which UpdateDiskPathLabel and Accept_Click
                        // later use as the key.
                        if ((dataRow[GroupFolderShareTemplateName] != DBNull.Value) && (dataRow[GroupFolderShareTemplateName].ToString() != ""))
                        {
                            var item = new ListItem
                            {
                                Text = dataRow[GroupFolderShareTemplateName] + " - " + dataRow["Template"],
                                Value = Convert.ToString(dataRow["Template"])
                            };
                            // Ensure that valid template no will be add to WindowsShare.
                            WindowsShare.Items.Add(item);
                            // Tracks the longest item text so the list width can be chosen below.
                            if (Width < item.Text.Length)
                            {
                                Width = item.Text.Length;
                            }
                        }
                    }
                }

                
                sqlConnection.Close();
            }

            if (UserVariablesObject.GroupFolderType.ToLower() == "temporary")
            {
                // TEMPORÄRER ORDNER:
                var item = new ListItem
                {
                    Text = Convert.ToString(Session["WindowsShareDisplayName"]),
                    Value = Convert.ToString(Session["Template"])
                };
                WindowsShare.Items.Add(item);
            }

            sqlConnection.Close();

            // A single item still gets two visible rows; otherwise one row is shown per item.
            if (WindowsShare.Items.Count == 1)
            {
                WindowsShare.Rows = 2;
            }
            else
            {
                WindowsShare.Rows = WindowsShare.Items.Count;
            }

            // Roughly six pixels per character are assumed: a longest text of 40 characters gives
            // 240, so the list fills its container; 42 characters gives 252, so the default width
            // is used.
            if ((Width * 6) < 250)
            {
                WindowsShare.Width = Unit.Percentage(100);
            }
            else
            {
                WindowsShare.Width = default(Unit);
            }

            WindowsShare.SelectedIndex = 0;

            UpdateDiskPathLabel();
        }

        /// <summary>
        /// Removes each character from the set &lt; &gt; / \ [ ] : ; | = , + ? wherever it occurs;
        /// other characters pass through. Example: "Team:A/B" becomes "TeamAB".
        /// </summary>
        public string ReplaceNonAllowedADCharsInStr(string Str)
        {
            if (Str.Contains("<"))
            {
                Str = Str.Replace("<", "");
            }

            if (Str.Contains(">"))
            {
                Str = Str.Replace(">", "");
            }

            if (Str.Contains("/"))
            {
                Str = Str.Replace("/", "");
            }

            if (Str.Contains("\\"))
            {
                Str = Str.Replace("\\", "");
            }

            if (Str.Contains("["))
            {
                Str = Str.Replace("[", "");
            }

            if (Str.Contains("]"))
            {
                Str = Str.Replace("]", "");
            }

            if (Str.Contains(":"))
            {
                Str = Str.Replace(":", "");
            }

            if (Str.Contains(";"))
            {
                Str = Str.Replace(";", "");
            }

            if (Str.Contains("|"))
            {
                Str = Str.Replace("|", "");
            }

            if (Str.Contains("="))
            {
                Str = Str.Replace("=", "");
            }

            if (Str.Contains(","))
            {
                Str = Str.Replace(",", "");
            }

            if (Str.Contains("+"))
            {
                Str = Str.Replace("+", "");
            }

            if (Str.Contains("?"))
            {
                Str = Str.Replace("?", "");
            }

            return Str;
        }

        /// <summary>
        /// Looks up the configuration row for the selected share template. It shows that row's
        /// display name as the path label and its prefix for the chosen folder type, then
        /// normalises the group name. If no row matches, the labels keep their previous text.
        /// </summary>
        public void UpdateDiskPathLabel()
        {
            var sqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            var ListItemObject = WindowsShare.Items[WindowsShare.SelectedIndex];
            var myCommand = new SqlCommand("Select * From dbo.ConfigurationTable Where (Template = @Template)", sqlConnection);
            // Works only after WindowsShare has a selected item, so PopulateWindowsShare must have
            // run first.
            myCommand.Parameters.AddWithValue("Template", ListItemObject.Value);

            var myReader = myCommand.ExecuteReader();

            if (myReader.HasRows)
            {
                myReader.Read();
                string GroupFolderPrefix = "", GroupFolderShareTemplateName = "";

                if ((GroupFolderType.Text ?? "") == (Global_asax.GetTranslationText("temporary") ?? ""))
                {
                    GroupFolderShareTemplateName = "GroupFolderDisplayNameTemporary";
                    GroupFolderPrefix = "GroupFolderPrefixTemporary";
                }
                else if ((GroupFolderType.Text ?? "") == (Global_asax.GetTranslationText("permanent") ?? ""))
                {
                    GroupFolderShareTemplateName = "GroupFolderDisplayNamePermanent";
                    GroupFolderPrefix = "GroupFolderPrefixPermanent";
                }

                DiskPathLabel.Text = Convert.ToString(myReader[GroupFolderShareTemplateName]);
                // This prefix is later joined to the entered name to form the full group name used
                // in the existence check, the insert and the executable call.
                GroupNamePrefixLabel.Text = Convert.ToString(myReader[GroupFolderPrefix]);
                UpdateGroupName();
            }

            myReader.Close();
            sqlConnection.Close();
        }

        /// <summary>
        /// Normalises the entered group name: one trailing period is dropped, apostrophes are
        /// removed, and then the characters listed in ReplaceNonAllowedADCharsInStr are removed.
        /// Example: "Bob's/Team." becomes "BobsTeam".
        /// </summary>
        public void UpdateGroupName()
        {
            if (GroupName.Text.EndsWith("."))
            {
                GroupName.Text = GroupName.Text.Substring(0, GroupName.Text.Length - 1);
            }

            if (GroupName.Text.Contains("'"))
            {
                GroupName.Text = ReplaceNonAllowedADCharsInStr(GroupName.Text.Replace("'", ""));

                return;
            }

            GroupName.Text = ReplaceNonAllowedADCharsInStr(GroupName.Text);
        }
        /// <summary>
        /// Shows or hides the share selectors on every request, depending on the session folder
        /// type. On the first load it runs the access checks and initial setup in order; on
        /// postbacks it only moves focus to the username box.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (UserVariablesObject != null && UserVariablesObject.GroupFolderType.ToLower() == "temporary")
            {
                GroupFolderTypeLabel.Visible = false;
                GroupFolderType.Visible = false;
                WindowsShare.Visible = false;

                // Besides hiding the server controls, this startup script hides the surrounding
                // WindowsShareDiv element in the browser.
                var HIDE_DIV = "<script language=javascript type='text/javascript'> document.getElementById('WindowsShareDiv').style.visibility = 'hidden' </script> ";

                ClientScript.RegisterStartupScript(GetType(), "HideWindowsShare", HIDE_DIV);
            }
            else
            {
                GroupFolderTypeLabel.Visible = true;
                GroupFolderType.Visible = true;
                WindowsShare.Visible = true;
            }

            if (!IsPostBack)
            {
                // No session with username, direct the user to the HTTP login page.
                if (Session["UserName"] == null)
                {
                    // The current path is saved so the login page can send the user back here
                    // after signing in.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");

                    return;
                }

                Session["FromHTTP"] = "";

                if (!(Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].GCLicense))
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)ELDANOR.Common.ErrorMessages.ERROR_MESSAGE_NO_LICENSE_GC);
                    // Redirect with false followed by CompleteRequest ends the request without
                    // aborting the thread; the return keeps the rest of the method from running.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();

                    return;
                }

                if (Session["UserVariables"] == null || UserVariablesObject.GroupFolders == false)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)ErrorMessages.NO_RIGHTS_GROUP_FOLDERS);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();

                    return;
                }

                // Translation must come first: it fills the folder-type dropdown that
                // PopulateWindowsShare compares against.
                ChangeLanguage();

                // The signed-in user is added as the first member, so the list starts with at
                // least one entry.
                AddUserNameToGroup(Convert.ToString(Session["Username"]));

                GroupName.Focus();

                GroupFolderType.SelectedIndex = 0;

                PopulateWindowsShare();

                GroupName.Focus();
            }
            else
            {
                UserName.Focus();
            }

            Control ContentPlaceHolderObject;

            ContentPlaceHolderObject = Master.FindControl("home_button");
            ContentPlaceHolderObject.Visible = true;
        }

        /// <summary>
        /// Creates the group on submit. It finds the domain for the session template and rejects a
        /// name that already exists in the database or the directory. It then joins the member
        /// names, requires at least two members, inserts the 'Create' row and starts the
        /// executable. On success it stores the new name in the session and returns to the calling
        /// page.
        /// </summary>
        protected async void Accept_Click(object sender, EventArgs e)
        {
            string UserNames = "";
            var Count = 0;
            string FQDNUPNsuffix, Template, GroupFolderType;
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            DirectoryEntry Entry;

            // An empty group name is ignored without any message.
            if (string.IsNullOrEmpty(GroupName.Text))
            {
                return;
            }

            // Connect to the database to insert the sql job to the SqlTable.
            SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommand SqlCommandObj = new SqlCommand("Select FQDNAddUser from ConfigurationTable Where (Template = @Template)", LocalSQLDBConnection);
            SqlCommandObj.Parameters.AddWithValue("@Template", Session["Template"].ToString());
            SqlDataReader myReader = SqlCommandObj.ExecuteReader();

            if (!(myReader.HasRows))
            {
                myReader.Close();
                LocalSQLDBConnection.Close();
                return;
            }

            myReader.Read();
            FQDNUPNsuffix = Convert.ToString(myReader["FQDNAddUser"]);
            myReader.Close();

            Entry = Global_asax.userManagement.Connect2Domain(FQDNUPNsuffix);

            LocalSQLDBConnection.Close();

            // The non-short-circuit | runs both lookups every time; a non-null result from either
            // one counts as the group already existing.
            if ((await Global_asax.GetMembersInGroupFromDB(GroupNamePrefixLabel.Text + GroupName.Text) != null) |
                (Global_asax.AD_WEB.GetMembersInGroupNoErrorHandling(GroupNamePrefixLabel.Text + GroupName.Text, Entry) != null))
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)ELDANOR.Common.ErrorMessages.GROUP_ALREADY_EXIST);

                LocalSQLDBConnection.Close();

                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();

                return;
            }

            // Each entry has the form "UserName - CN", and only the part before " - " is kept. For
            // example, "s1 - Ann" and "s2 - Bob" give "s1;s2" with Count 2. A value with a hyphen
            // but no " - " is kept whole.
            foreach (ListItem item in this.UserNames.Items)
            {
                if (item.Value.Contains("-"))
                {
                    UserNames = UserNames + item.Value.Split(new[] { " - " }, StringSplitOptions.None)[0] + ";";
                }
                else
                {
                    UserNames = UserNames + item.Value + ";";
                }

                Count += 1;
            }

            // Drops the final semicolon left by the loop.
            if (UserNames.Length > 0)
            {
                UserNames = UserNames.Substring(0, UserNames.Length - 1);
            }

            // A group needs at least two members; the signed-in user alone is not enough.
            if (Count < 2)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)ErrorMessages.NOT_ENOUGH_MEMBERS);
                myReader.Close();
                LocalSQLDBConnection.Close();
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();

                return;
            }

            var sqlInsertCommand = "INSERT INTO dbo.GroupFolder (GroupFolderName, UserNames, Action, Allow2BeAutoCreated, Template, GroupFolderType)\n" +
                                   "            VALUES (@GroupName, @UserNames, 'Create', @AutoCreated, @Template, @GroupFolderType)";

            // Permanent folders use the template of the selected share and the dropdown text as
            // the type; temporary folders use the session template and the literal "Temporary".
            if (UserVariablesObject.GroupFolderType.ToLower() == "permanent")
            {
                Template = WindowsShare.Items[WindowsShare.SelectedIndex].Value;
                GroupFolderType = this.GroupFolderType.Text;
            }
            else
            {
                Template = Convert.ToString(Session["Template"]);
                GroupFolderType = "Temporary";
            }

            LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            SqlCommandObj = new SqlCommand(sqlInsertCommand, LocalSQLDBConnection);
            SqlCommandObj.Parameters.AddWithValue("GroupName", GroupNamePrefixLabel.Text + GroupName.Text);
            SqlCommandObj.Parameters.AddWithValue("UserNames", UserNames);
            SqlCommandObj.Parameters.AddWithValue("AutoCreated", Session["Allow2BeAutoCreated"]);
            SqlCommandObj.Parameters.AddWithValue("Template", Template);
            SqlCommandObj.Parameters.AddWithValue("GroupFolderType", GroupFolderType);
            // The row is written before the executable is started, so a failed process start still
            // leaves the 'Create' row in dbo.GroupFolder.
            SqlCommandObj.ExecuteNonQuery();
            LocalSQLDBConnection.Close();

            if (!CreateUserInAd(GroupNamePrefixLabel.Text + GroupName.Text))
            {
                return;
            }

            Session["NewGroup"] = GroupNamePrefixLabel.Text + GroupName.Text;
            // The calling page can read Session["NewGroup"] to pick up the name just created.
            Response.Redirect(Convert.ToString(Session["FromHTTPPage"]), false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Adds the name typed in the username box, using the same lookup and duplicate check as
        /// the initial member.
        /// </summary>
        protected void AddUserName_Click(object sender, EventArgs e)
        {
            AddUserNameToGroup(UserName.Text);
        }

        protected void Cancel_Click(object sender, EventArgs e)
        {
            //This page is called from other pages, so we have to navigate the user back to the calling page.
            Response.Redirect(Convert.ToString(Session["FromHTTPPage"]), false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Removes the selected members from the list, but returns without removing anything when
        /// the first selected entry is the signed-in user.
        /// </summary>
        protected void RemoveUserName_Click(object sender, EventArgs e)
        {
            var CountNames = 0;

            string[] Namestoberemoved = new string[UserNames.Items.Count + 1];

            if (UserNames.SelectedItem != null)
            {
                // Logged on user cannot be removed 
                if (UserNames.SelectedItem.Value.Split(new[] { " - " }, StringSplitOptions.None)[0].ToLower() == Session["UserName"].ToString().ToLower())
                {
                    return;
                }
                
                // All selected values are collected first and removed afterwards, so the
                // collection is not changed while it is being enumerated.
                foreach (ListItem item in UserNames.Items)
                {
                    if (item.Selected)
                    {
                        Namestoberemoved[CountNames] = item.Value;
                        CountNames++;
                    }
                }

                if (CountNames > 0)
                {
                    for (var i = 0; i <= CountNames; i++)
                    {
                        UserNames.Items.Remove(Namestoberemoved[i]);
                    }
                }
            }
        }
    }
}
