/*
 * Code-behind for a page where a logged-in user searches for activities and adds the chosen one as
 * a recipient of the news item whose ID is held in session. On the first request, Page_Load checks
 * the session login and the site's basic app license, then sets the button and label texts. The
 * search button fills the SearchResult list box. The add button writes the list box's selected
 * value, together with Session["CurrentNewsID"], into AppNews_Recipients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using ELDANOR.Common;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    public partial class AppSearchGroups : UMSPage

    {
        public AppSearchGroups() : base(true)
        {
            // Page_Load is attached to the Load event here in the constructor.
            this.Load += new EventHandler(Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // When no user name is in session, the requested path is saved in FromHTTP so
                // login can return to it, and the request is transferred to the login page.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                Session["FromHTTP"] = "";
                // License settings are looked up by the WebSiteID stored in session. Passing false
                // to Redirect and then calling CompleteRequest ends the request without aborting
                // the thread.
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].AppBasicLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    return;
                }
                // Texts are only set on the first request; on postbacks, view state keeps them.
                ChangeLangauge();
            }
        }

        private void ChangeLangauge()
        {
            // Only the activity search button is shown, so the student search handler cannot be
            // reached from this page as it stands.
            SearchUserButton.Visible = false;
            SearchActivityButton.Visible = true;
            AddButton.Text = Global_asax.GetTranslationText("add_course");
            SearchHeaderLbl.Text = Global_asax.GetTranslationText("course");
            SearchResultHedaerLbl.Text = Global_asax.GetTranslationText("search_results");
            SearchActivityButton.Text = Global_asax.GetTranslationText("search");
        }

        protected async void AddButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // The news ID must already be in session; if it is null or empty, nothing is inserted
            // and no message is shown.
            if (Session["CurrentNewsID"] == null || string.IsNullOrEmpty(Session["CurrentNewsID"].ToString()))
                return;
            AddResultLbl.Text = "";

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // The values are passed as parameters, and the list box's selected value is stored
                // as the Activity.
                SqlCommand Command = new SqlCommand("INSERT INTO AppNews_Recipients (AppNews_ID, Activity) VALUES (@NewsID, @SearchText)", LocalSQLDBConnection);
                Command.Parameters.AddWithValue("NewsID", Session["CurrentNewsID"]);
                Command.Parameters.AddWithValue("SearchText", SearchResult.SelectedValue);
                await Command.ExecuteNonQueryAsync();
            }

            // The confirmation is Danish only for Danish users; every other language gets English.
            if (UserVariablesObject.LanguageID == LanguageTypes.Danish)
            {
                AddResultLbl.Text = SearchResult.SelectedValue + " er tilføjet";
            }
            else
            {
                AddResultLbl.Text = SearchResult.SelectedValue + " has been added";
            }
        }

        protected async void SearchUserButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Results are appended to whatever the list box already holds, because it is not
            // cleared first.
            List<FenvoRo.Searches.Student> SearchResultList = await Global_asax.Search.GetStudents(UserVariablesObject, SearchField.Text, true, false, false, 300, false);
            foreach (FenvoRo.Searches.Student StudentEntry in SearchResultList)
            {
                ListItem NewItem = new ListItem
                {
                    Value = StudentEntry.Username,
                    Text = StudentEntry.Username + " - " + StudentEntry.Fullname,
                    Selected = false
                };
                SearchResult.Items.Add(NewItem);
            }
        }

        protected async void SearchActivityButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // The list is cleared before searching, so new results replace earlier ones, and a
            // search with no hits leaves it empty.
            SearchResult.Items.Clear();
            IEnumerable<FenvoRo.Searches.ActivityType> SearchResultList = await Global_asax.Search.GetActivities(UserVariablesObject, SearchField.Text, true, false);
            if (SearchResultList.Count() == 0)
                return;
            foreach (FenvoRo.Searches.ActivityType StudentEntry in SearchResultList)
            {
                ListItem NewItem = new ListItem
                {
                    Value = StudentEntry.Activity,
                    Text = StudentEntry.Activity + " - " + StudentEntry.Fullname,
                    Selected = false
                };
                SearchResult.Items.Add(NewItem);
            }
        }
    }
}
