/*
 * Edits the member list of the group folder named in Session["GroupName"] and, on Accept, saves it
 * and launches an external program to apply it. On the first request Page_Load checks login,
 * licence and the GroupFolders right. It then fills the UserNames list box with "user - display
 * name" entries, resolved through the Students table and the directory, depending on which page
 * set Session["FromHTTPPage"]. The add and remove buttons change only the list box, whose contents
 * persist across postbacks, so nothing reaches the database until Accept. Accept joins the user
 * names with semicolons into dbo.GroupFolder, inserting the row when it is missing, runs
 * GroupFolderExe.exe with the group name and redirects back to the calling page.
 */
using System;
using System.DirectoryServices;
using Microsoft.Data.SqlClient;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class ChangeGroup : UMSPage
    {
        /// <summary>
        /// Page_Load is subscribed to Load here, so it runs on every request, postbacks included.
        /// </summary>
        public ChangeGroup() : base(true)
        {
            Load += Page_Load;
        }

        /// <summary>
        /// Adds one user to the list box when the name has a Students row and is found in the
        /// directory. With no Students row it returns early and leaves the text box as typed;
        /// otherwise the text box is cleared whether or not the user was added. Example: "jdoe"
        /// with common name "Jane Doe" is added as "jdoe - Jane Doe" unless a matching entry is
        /// already listed.
        /// </summary>
        public void AddUserNameToGroup(string UserName)
        {
            int itemExists = 0;

            if (!string.IsNullOrEmpty(UserName))
            {
                var domainEntry = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
                // The domain stored for the user picks which directory connection to search.
                var LocalSQLDBQuery = new SqlCommand("Select top 1 UserDomain from Students Where (Studienr = @Username)", domainEntry);
                LocalSQLDBQuery.Parameters.AddWithValue("Username", UserName);
                var LocalSQLDBDataReader = LocalSQLDBQuery.ExecuteReader();

                if (!LocalSQLDBDataReader.HasRows)
                {
                    LocalSQLDBDataReader.Close();
                    domainEntry.Close();
                    return; // if no user found - just return
                }

                LocalSQLDBDataReader.Read();
                var UserDomain = Convert.ToString(LocalSQLDBDataReader["UserDomain"]);
                LocalSQLDBDataReader.Close();

                // Determine users domain
                var managedDomainEntry = Global_asax.userManagement.Connect2Domain(UserDomain);
                // The SQL connection is closed once the domain has been read; the directory lookup
                // needs only managedDomainEntry.
                domainEntry.Close();

                // Find the name of the user in question				
                var foundUser = Global_asax.AD_WEB.GetUserInfoNew(UserName, managedDomainEntry);

                if (foundUser != null)
                {
                    foreach (ListItem item in UserNames.Items)
                    {
                        // Each existing entry is lowercased and compared with the user name
                        // followed by " - " and the lowercased common name; a match sets
                        // itemExists to 1 and blocks the add.
                        if (item.Value.ToLower() == UserName + " - " + foundUser.Properties["CN"][0].ToString().ToLower())
                        {
                            itemExists = 1;
                        }
                    }
                }

                if ((itemExists == 0) && (foundUser != null))
                {
                    UserNames.Items.Add(UserName + " - " + foundUser.Properties["CN"][0]);
                }
                this.UserName.Text = "";
            }
        }

        /// <summary>
        /// Sets captions from the translation table; Page_Load calls it only on the first request.
        /// </summary>
        public void ChangeLanguage()
        {
            // label, button.text, button.tooltip, linkbutton.text, checkbox.text
            Master.Page.Title = Global_asax.GetTranslationText("group_folder");
            module_header.Text = Global_asax.GetTranslationText("edit_existing_group");
            module_text.Text = Global_asax.GetTranslationText("select_users_who_have_access_to_the_folder");
            AddUserName.Text = Global_asax.GetTranslationText("add_user");
            RemoveUserName.Text = Global_asax.GetTranslationText("remove_user");
            GroupNameLabel.Text = Global_asax.GetTranslationText("group_name");
            Accept.Text = Global_asax.GetTranslationText("ok");
            Cancel.Text = Global_asax.GetTranslationText("cancel");
            UserNameLabel.Text = Global_asax.GetTranslationText("enter_username");
        }

        /// <summary>
        /// Wraps a value in double quotes for a process command line so it reaches the program as
        /// one argument. Backslashes in front of a quote are doubled and the quote is escaped;
        /// trailing backslashes are doubled because the closing quote follows them. Examples: a"b
        /// becomes "a\"b", C:\dir\ becomes "C:\dir\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var escaped = Regex.Replace(value ?? "", @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Starts GroupFolderExe.exe for the group and returns true once the process has started;
        /// it does not wait for the program to finish or read its result. When it returns false, an
        /// error redirect has already been set, so callers only need to return.
        /// </summary>
        public bool CreateUserInAd(string GroupName)
        {
            bool created = false;

            // An empty install location gives no path to the executable, so error message 24 is
            // shown.
            if (string.IsNullOrEmpty(Global_asax.UMSInstallLocation))
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(24);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return created;
            }

            try
            {
                // Invoke the group folder application
                Process process = new Process();
                // The quotes added around the path are trimmed off again, so FileName is the plain
                // install location followed by the file name. UMSInstallLocation must therefore
                // end with a path separator: C:\UMS\ gives C:\UMS\GroupFolderExe.exe. Arguments
                // hold the quoted group name and, when an ini file is loaded, "/" plus
                // IniFileParameterName plus ":" plus its name.
                ProcessStartInfo processInfo = new ProcessStartInfo(("\"" + Global_asax.UMSInstallLocation + "GroupFolderExe.exe\"").Trim('"'))
                {
                    Arguments = " " + QuoteArgument(GroupName) + " " + (Global_asax.inifile != null ? "/" + UserManagement.UserManagement.IniFileParameterName + ":" + Global_asax.inifile.Name : ""),
                    WorkingDirectory = Global_asax.UMSInstallLocation,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
                process.StartInfo = processInfo;
                process.Start();
            }
            catch (Exception)
            {
                // Any failure to start the process, such as a missing executable, shows error
                // message 7.
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(7);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return false;
            }
            created = true;
            return created;
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            DirectoryEntry Entry = null;
            string OldDomain = "";
            var UserDomain = "";

            // This runs on every request after posted data is loaded, so the session's group name
            // always overrides the text box and Accept_Click saves under that name.
            GroupName.Text = Convert.ToString(Session["GroupName"]);

            if (!IsPostBack)
            {
                // Same gate as the group list page: login first, then GCLicense (message 6), then
                // the GroupFolders right (message 23).
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                Session["FromHTTP"] = "";
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].GCLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                var UserVariables = (UserVariables)Session["UserVariables"];
                if (UserVariables == null || !UserVariables.GroupFolders)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                ChangeLanguage();
                var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

                // Coming from default.aspx, members come from the database list, and the directory
                // group's members are used instead when that list is null.
                if (Session["FromHTTPPage"].ToString().ToLower() == "default.aspx")
                {

                    var UserNamesLoaded = await Global_asax.GetMembersInGroupFromDB(Convert.ToString(Session["GroupName"]));

                    if ((UserNamesLoaded != null))
                    {
                        foreach (string x in UserNamesLoaded)
                        {
                            var userName = x as string;
                            if (!string.IsNullOrEmpty(userName))
                            {
                                var LocalSQLDBQuery = new SqlCommand("Select Top 1 UserDomain from  Students Where (Studienr = @Username)", LocalSQLDBConnection);
                                LocalSQLDBQuery.Parameters.AddWithValue("Username", userName);

                                var LocalSQLDBDataReader = LocalSQLDBQuery.ExecuteReader();

                                // The directory connection is reopened only when the domain
                                // differs from the previous member's. A member without a Students
                                // row resets both values to "", so the next member with a known
                                // domain reconnects.
                                if (LocalSQLDBDataReader.HasRows)
                                {
                                    LocalSQLDBDataReader.Read();
                                    UserDomain = Convert.ToString(LocalSQLDBDataReader["UserDomain"]);
                                }
                                else
                                {
                                    UserDomain = "";
                                    OldDomain = "";
                                }
                                LocalSQLDBDataReader.Close();

                                // Determine users domain
                                if (OldDomain != UserDomain)
                                {
                                    Entry = Global_asax.userManagement.Connect2Domain(UserDomain);
                                    OldDomain = UserDomain;
                                }

                                if (!string.IsNullOrEmpty(UserDomain))
                                {
                                    var foundUser = Global_asax.AD_WEB.GetUserInfoNew(userName, Entry);
                                    if (foundUser != null)
                                    {
                                        UserNames.Items.Add(userName + " - " + foundUser.Properties["CN"][0]);
                                    }
                                    else
                                    {
                                        UserNames.Items.Add(userName + " - Not Found In AD");
                                    }
                                }
                                else
                                {
                                    UserNames.Items.Add(userName + " - Not Found In UMS");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Each directory member string holds two lines separated by CRLF and is
                        // shown as the second line, " - ", then the first; e.g. "Jane Doe\r\njdoe"
                        // becomes "jdoe - Jane Doe".
                        UserNamesLoaded = Global_asax.AD_WEB.GetMembersInGroupNoErrorHandling(Convert.ToString(Session["GroupName"]), Entry);
                        if (UserNamesLoaded != null)
                        {
                            foreach (string x in UserNamesLoaded)
                            {
                                var userName = x as string;
                                string[] indivStrings;
                                indivStrings = userName.Split(new[] { "\r\n" }, StringSplitOptions.None);
                                UserNames.Items.Add(indivStrings[1] + " - " + indivStrings[0]);
                            }
                        }
                    }
                }


                // The comparison is on the lowercased value, so "ApproveGroupFolders.aspx" as set
                // by that page matches. From this page only the database list is used, and a null
                // result leaves the list empty.
                if (Session["FromHTTPPage"].ToString().ToLower() == "approvegroupfolders.aspx")
                {
                    var UserNamesLoaded = await Global_asax.GetMembersInGroupFromDB(Convert.ToString(Session["GroupName"]));

                    if (UserNamesLoaded != null)
                    {
                        foreach (string x in UserNamesLoaded)
                        {
                            var userName = x as string;
                            if (!string.IsNullOrEmpty(userName))
                            {
                                var LocalSQLDBQuery = new SqlCommand("Select Top 1 UserDomain from  Students Where (Studienr = @Username)", LocalSQLDBConnection);
                                LocalSQLDBQuery.Parameters.AddWithValue("Username", userName);

                                var LocalSQLDBDataReader = LocalSQLDBQuery.ExecuteReader();


                                // Same domain lookup and caching as in the default.aspx branch.
                                if (LocalSQLDBDataReader.HasRows)
                                {
                                    LocalSQLDBDataReader.Read();
                                    UserDomain = Convert.ToString(LocalSQLDBDataReader["UserDomain"]);
                                }
                                else
                                {
                                    UserDomain = "";
                                    OldDomain = "";
                                }
                                LocalSQLDBDataReader.Close();
                                // Determine users domain
                                if (OldDomain != UserDomain)
                                {
                                    Entry = Global_asax.userManagement.Connect2Domain(UserDomain);
                                    OldDomain = UserDomain;
                                }

                                if (!string.IsNullOrEmpty(UserDomain))
                                {
                                    var foundUser = Global_asax.AD_WEB.GetUserInfoNew(userName, Entry);
                                    if (foundUser != null)
                                    {
                                        UserNames.Items.Add(userName + " - " + foundUser.Properties["CN"][0]);
                                    }
                                    else
                                    {
                                        UserNames.Items.Add(userName + " - Not Found In AD");
                                    }
                                }
                                else
                                {
                                    UserNames.Items.Add(userName + " - Not Found In UMS");
                                }
                            }
                        }
                    }
                }

                // One SQL connection serves every domain lookup in both branches and is closed
                // here.
                LocalSQLDBConnection.Close();
            }

            // These run on every request, so focus returns to the user name box after each add or
            // remove.
            Master.FindControl("home_button").Visible = true;
            UserName.Focus();
        }

        /// <summary>
        /// Saves the list box as the group's member list and then launches the external program.
        /// Fewer than two entries abort with error message 10 before any write.
        /// </summary>
        protected void Accept_Click(object sender, EventArgs e)
        {
            string UserNamesList = "";
            int noOfItemsInList = 0;

            var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            UserVariables UserVariables = (UserVariables)Session["UserVariables"];
            foreach (ListItem item in UserNames.Items)
            {
                // Only the part before " - " is kept, so display-name suffixes are dropped.
                // Example: entries "jdoe - Jane Doe" and "asmith - Not Found In AD" give
                // "jdoe;asmith" once the trailing semicolon is removed.
                if (item.Value.Contains("-"))
                {
                    UserNamesList = UserNamesList + item.Value.Split(new[] { " - " }, StringSplitOptions.None)[0] + ";";
                }
                else
                {
                    UserNamesList = UserNamesList + item.Value + ";";
                }
                noOfItemsInList++;
            }

            if (UserNamesList.Length > 0)
            {
                // Drops the final ";" so the stored list has no empty last element.
                UserNamesList = UserNamesList.Substring(0, UserNamesList.Length - 1);
            }
            // Fewer than two entries counts as too few members to save.
            if (noOfItemsInList < 2)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(10);
                LocalSQLDBConnection.Close();
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // The row is looked up by name. A new row gets Template and Allow2BeAutoCreated from
            // session, GroupFolderType from the user's variables, and Action 'Change'.
            var GroupFolderNameCheck = new SqlCommand("Select * From dbo.GroupFolder Where GroupFolderName = @GroupName", LocalSQLDBConnection);
            GroupFolderNameCheck.Parameters.AddWithValue("GroupName", GroupName.Text);
            var GroupFolderDataCheck = GroupFolderNameCheck.ExecuteReader();

            // If not, insert it
            if (!GroupFolderDataCheck.HasRows)
            {
                var NewGroupNameInsert = new SqlCommand(@"INSERT INTO dbo.GroupFolder (GroupFolderName, Template, 
                                                        GroupFolderType, Action, Allow2BeAutoCreated) VALUES (@GroupName, @Template, 
                                                        @GroupFolderType, 'Change', @AutoCreated)", LocalSQLDBConnection);
                NewGroupNameInsert.Parameters.AddWithValue("GroupName", GroupName.Text);
                NewGroupNameInsert.Parameters.AddWithValue("Template", Session["Template"]);
                NewGroupNameInsert.Parameters.AddWithValue("GroupFolderType", UserVariables.GroupFolderType);
                NewGroupNameInsert.Parameters.AddWithValue("AutoCreated", Session["Allow2BeAutoCreated"]);
                NewGroupNameInsert.ExecuteNonQuery();
            }
            GroupFolderDataCheck.Close();

            // The UPDATE runs for new and existing rows alike, so UserNames is written in both
            // cases.
            var UpdatedGroup = new SqlCommand(@"UPDATE dbo.GroupFolder SET UserNames=@UserNames Where GroupFolderName = @GroupName", LocalSQLDBConnection);
            UpdatedGroup.Parameters.AddWithValue("UserNames", UserNamesList);
            UpdatedGroup.Parameters.AddWithValue("GroupName", GroupName.Text);
            UpdatedGroup.ExecuteNonQuery();
            LocalSQLDBConnection.Close();

            // Make the user in AD
            if (!CreateUserInAd(GroupName.Text))
            {
                return;
            }

            // Returns to whichever page set FromHTTPPage.
            Response.Redirect(Convert.ToString(Session["FromHTTPPage"]), false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Adds the typed user name, then puts focus back in the text box for the next entry.
        /// </summary>
        protected void AddUserName_Click(object sender, EventArgs e)
        {
            AddUserNameToGroup(UserName.Text);
            UserName.Focus();
        }

        protected void Cancel_Click(object sender, EventArgs e)
        {
            // Cancel needs no rollback because the list box changes were never written; it returns
            // to the calling page.
            Response.Redirect(Convert.ToString(Session["FromHTTPPage"]), false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Removes every selected entry from the list box only, unless the first selected entry is
        /// the logged-in user, in which case nothing is removed. That check compares the name
        /// before " - " case-insensitively with Session["UserName"].
        /// </summary>
        protected void RemoveUserName_Click(object sender, EventArgs e)
        {
            // Values are collected first and removed after the loop because Items cannot change
            // while foreach enumerates it.
            var Remove = new string[UserNames.Items.Count + 1];
            int NoOfItemsSelected = 0;

            // Check if any name is selected
            if (UserNames.SelectedItem != null)
            {
                if (UserNames.SelectedItem.Value.Split(new[] { " - " }, StringSplitOptions.None)[0].ToLower() == Session["UserName"].ToString().ToLower())
                {
                    return;
                }
                else
                {
                    // all selected users
                    foreach (ListItem UserName in UserNames.Items)
                    {
                        if (UserName.Selected)
                        {
                            Remove[NoOfItemsSelected] = UserName.Value;
                            NoOfItemsSelected += 1;
                        }
                    }

                    // Remove items from the list box
                    if (NoOfItemsSelected > 0)
                    {
                        for (int x = 0; x <= NoOfItemsSelected; x++)
                        {
                            UserNames.Items.Remove(Remove[x]);
                        }
                    }
                }
            }
        }
    }
}
