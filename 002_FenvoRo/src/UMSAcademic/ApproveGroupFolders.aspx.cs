using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.DirectoryServices;
using System.Net.Http;
using System.DirectoryServices.ActiveDirectory;
using System.Net.NetworkInformation;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web;
using Newtonsoft.Json;
using ELDANOR.Data.Utilities;
using ELDANOR.Data.Models;

using System.Collections.Generic;
using ELDANOR.Data.Controllers;
using ELDANOR.Data;
using SMSFunctions;
using ELDANOR.Data.XmlConversionModels;

using Microsoft.Azure.NotificationHubs;
using ELDANOR.Common;
using ELDANOR.Data.Database;
using UserManagement;
using ComponentSpace.SAML2.Assertions;



namespace FenvoRo
{
    public partial class ApproveGroupFolders : UMSPage
    {
        public ApproveGroupFolders() : base(true)
        {
            Load += Page_Load;
        }

        public void ChangeLanguage()
        {
            // label, button.text, button.tooltip, linkbutton.text, checkbox.text
            Master.Page.Title = Global_asax.GetTranslationText("group_folder");
            module_header.Text = Global_asax.GetTranslationText("group_folder_administration");
            module_text.Text = Global_asax.GetTranslationText("manage_group_folders_and_members");
            GroupListHeaderLbl.Text = Global_asax.GetTranslationText("group_names");
            UserListHeaderLbl.Text = Global_asax.GetTranslationText("usernames");
            No.Text = Global_asax.GetTranslationText("decline_group");
            No.ToolTip = Global_asax.GetTranslationText("decline_usercreated_group");
            Create.Text = Global_asax.GetTranslationText("new_group");
            Create.ToolTip = Global_asax.GetTranslationText("create_new_group");
            Yes.Text = Global_asax.GetTranslationText("accept_group");
            Yes.ToolTip = Global_asax.GetTranslationText("approve_usercreated_group");
            ViewMembers.Text = Global_asax.GetTranslationText("view_members");
            ViewMembers.ToolTip = Global_asax.GetTranslationText("view_username_of_members");
            Delete.Text = Global_asax.GetTranslationText("delete_group");
            Delete.ToolTip = Global_asax.GetTranslationText("delete_existing_group");
            ChangeGroup.Text = Global_asax.GetTranslationText("edit_group");
            ChangeGroup.ToolTip = Global_asax.GetTranslationText("edit_existing_group");
            NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("nothing_selected");
            NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("to_perform_the_desired_function_you_must_first_select_a_user_or_a_course");
            NoneConfirm_Close.Text = Global_asax.GetTranslationText("ok");
        }

        public void PopulateGroupNames()
        {
            var ConnectionString = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            var GroupNameCommand = new SqlCommand("Select * From dbo.GroupFolder Order By GroupFolderName", ConnectionString);
            var GroupNameAdapter = new SqlDataAdapter(GroupNameCommand);
            var GroupNameDataSet = new DataSet();
            GroupNameAdapter.Fill(GroupNameDataSet);
            ConnectionString.Close();
            GroupNames.Items.Clear();

            foreach (DataRow GroupNameRecord in GroupNameDataSet.Tables[0].Rows)
            {
                var id = GroupNameRecord["GroupFolderName"] + " - ";
                if (Convert.ToBoolean(GroupNameRecord["Allow2BeAutoCreated"]))
                {
                    id += "Is autocreated";
                }
                else
                {
                    id += "Is not autocreated";
                }
                GroupNames.Items.Add(id);
            }
        }

        public void Update(string YesNo)
        {
            // All selected groups become approved or declined
            foreach (ListItem GroupName in GroupNames.Items)
            {
                if (GroupName.Selected)
                {
                    var GroupFolderName = GroupName.Value;
                    GroupFolderName = GroupFolderName.Split(new[] { " - " }, StringSplitOptions.None)[0];
                    using (var ConnectionString = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                    {
                        var UpdateIsUSerCreatedCommand = new SqlCommand("UPDATE dbo.GroupFolder SET Allow2BeAutoCreated=@YesNo Where GroupFolderName = @GroupName", ConnectionString);
                        UpdateIsUSerCreatedCommand.Parameters.AddWithValue("YesNo", YesNo);
                        UpdateIsUSerCreatedCommand.Parameters.AddWithValue("GroupName", GroupFolderName);
                        UpdateIsUSerCreatedCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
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

                Master.FindControl("home_button").Visible = true;
                ChangeLanguage();
                PopulateGroupNames();
            }
        }

        protected void ChangeGroup_Click(object sender, EventArgs e)
        {
            // Check if any group is selected
            if (GroupNames.SelectedItem != null)
            {
                Session["FromHTTPPage"] = "ApproveGroupFolders.aspx";
                Session["GroupName"] = GroupNames.SelectedItem.Text.Split(new[] { " - " }, StringSplitOptions.None)[0];
                Response.Redirect("ChangeGroup.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
            }
            else // If not, display message
            {
                NoneSelectedDialog.Show();
            }
        }

        protected void Create_Click(object sender, EventArgs e)
        {
            Session["FromHTTPPage"] = "ApproveGroupFolders.aspx";
            Response.Redirect("CreateGroup.aspx", false);
            Context.ApplicationInstance.CompleteRequest();
        }


        protected void Delete_Click(object sender, EventArgs e)
        {
            var GroupsToRemoveFromListBox = new string[GroupNames.Items.Count + 1];
            int noOfItemsSelected = 0;
            var ConnectionString = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            foreach (ListItem GroupName in GroupNames.Items)
            {
                if (GroupName.Selected)
                {
                    var GroupFolderName = GroupName.Value;
                    GroupFolderName = GroupFolderName.Split(new[] { " - " }, StringSplitOptions.None)[0];
                    var DeleteGroupCommand = new SqlCommand("Delete dbo.GroupFolder Where GroupFolderName = @GroupName", ConnectionString);
                    DeleteGroupCommand.Parameters.AddWithValue("GroupName", GroupFolderName);
                    DeleteGroupCommand.ExecuteNonQuery();
                    GroupsToRemoveFromListBox[noOfItemsSelected] = GroupName.Value;
                    noOfItemsSelected += 1;
                }
            }
            ConnectionString.Close();

            if (noOfItemsSelected > 0)
            {
                for (var x = 0; x <= noOfItemsSelected; x++)
                {
                    GroupNames.Items.Remove(GroupsToRemoveFromListBox[x]);
                }
            }
            UserNames.Items.Clear();
        }

        protected void No_Click(object sender, EventArgs e)
        {
            Update("0");
            PopulateGroupNames();
        }

        protected async void ViewMembers_Click(object sender, EventArgs e)
        {
            // Check if any group is selected
            DirectoryEntry Entry = null;
            string OldDomain = "";
            var UserDomain = "";

            if (GroupNames.SelectedItem != null)
            {
                string groupFolderName = GroupNames.SelectedItem.Value.Split(new[] { " - " }, StringSplitOptions.None)[0];

                UserNames.Items.Clear();

                using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
                {
                    foreach (var userName in await Global_asax.GetMembersInGroupFromDB(groupFolderName))
                    {
                        if (!string.IsNullOrEmpty(userName))
                        {
                            var LocalSQLDBQuery = new SqlCommand("Select Top 1 UserDomain from  Students Where (Studienr = @Username)", LocalSQLDBConnection);
                            LocalSQLDBQuery.Parameters.AddWithValue("Username", userName);

                            var LocalSQLDBDataReader = LocalSQLDBQuery.ExecuteReader();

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
        }

        protected void Yes_Click(object sender, EventArgs e)
        {
            Update("-1");
            PopulateGroupNames();
        }
    }
}
