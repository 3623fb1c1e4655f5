/*
 * Lets a global admin choose which languages are active for the current web site. Page_Load checks
 * the session on every request and fills the repeater only on the first load. PopulateLanguages
 * reads each language allowed on the web and marks it active where this site has a link row. The
 * Save command walks every repeater row and calls UpdateLanguage with its checkbox state and
 * hidden LCID, which inserts or deletes that link row. Afterwards the allowed-language cache in
 * Global_asax is cleared and reloaded.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo {
public partial class LanguageSelector : UMSPage {
    /// <summary>
    /// Repeater binding item: Value holds the LCID, Text the culture, Name the description and
    /// Selected the active flag; Path is always set to empty here.
    /// </summary>
    public class LanguageTypeWeb {
        #region Properties

        public string Name { get; set; }

        public string Path { get; set; }

        public bool Selected {
            get;
            set;
        }

        public string Text { get; set; }

        public int Value { get; set; }
        #endregion
    }
    public LanguageSelector() : base(true) {
        Load += Page_Load;
    }

    protected void Page_Load(
        object sender,
        EventArgs e) {

        // Unlike the progress page, this check also runs on postbacks, so a lost session during
        // Save leads to the login page.
        UserVariables MyUserVariables = (UserVariables)Session["UserVariables"];
        if (MyUserVariables == null) {
            Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
            Server.Transfer("/Login/Default.aspx");
            return; // A response.redirect(/login/default.aspx) cannot be used as this will (unlogical) insert a "lost db circuit"-exception. see blog entry "Web: Id10T at the keyboard".
        }

        // User must be global admin
        if (!MyUserVariables.GlobalAdmin) {
            // Logged-in users who are not global admins are sent to the logged-in start page
            // instead of login.
            Server.Transfer("/LoggedIn/Default.aspx");
        }


        // Binding only on the first load keeps the user's checkbox states in the postback so Save
        // can read them.
        if (!Page.IsPostBack) {
            PopulateLanguages();
        }
    }

    /// <summary>
    /// Every row is written on Save, changed or not; Convert.ToInt32 throws if a hidden LCID field
    /// is not numeric.
    /// </summary>
    protected async void dataLanguages_ItemCommand(
        object source,
        RepeaterCommandEventArgs e) {

        // Save
        if (e.CommandName == "Save") {
            foreach (RepeaterItem item in dataLanguages.Items) {
                var chkSelected = (CheckBox)item.FindControl("chkSelected");
                var hfvLCID = (HiddenField)item.FindControl("hfvLCID");

                UpdateLanguage(chkSelected.Checked, Convert.ToInt32(hfvLCID.Value));
            }
            // Reload Languages
            await Global_asax.LoadAllowLanguages(true);
        }
    }

    private void PopulateLanguages() {

        using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("")) {
            var returnList = new List<LanguageTypeWeb>();

            // The WebID condition sits in the ON clause, so languages with no link row for this
            // site still appear with Active false; in the WHERE clause it would drop them.
            string SQLString = @"
Select LCID, Description, Culture
, Convert(bit, (Case When UMSWebGeneralSettings_Xref_Languages.ID Is Null Then 'False' Else 'True' End)) As Active
FROM Languages
LEFT JOIN UMSWebGeneralSettings_Xref_Languages ON UMSWebGeneralSettings_Xref_Languages.Languages_LCID = Languages.LCID
And UMSWebGeneralSettings_Xref_Languages.UMSWebGeneralSettings_ID = @WebID
WHERE
Languages.AllowedOnWeb = 'True'
";

            using (var SQLcmd = new SqlCommand(SQLString, LocalSQLDBConnection)) {
                // The site ID comes from the session user, which Page_Load has already confirmed
                // is present.
                SQLcmd.Parameters.AddWithValue("WebID", Global_asax.WebSiteSettings[((UserVariables)Session["UserVariables"]).WebSiteID].UMSWebGeneralSettings_ID);
                using (var SQLReader = SQLcmd.ExecuteReader()) {
                    // An empty result still reaches the bind below, so the repeater renders no
                    // rows.
                    if (SQLReader.HasRows) {
                        while (SQLReader.Read()) {

                            returnList.Add(new LanguageTypeWeb {
                                Value = Convert.ToInt32(SQLReader["LCID"]),
                                Text = Convert.ToString(SQLReader["Culture"]),
                                Name = Convert.ToString(SQLReader["Description"]),
                                Selected = Convert.ToBoolean(SQLReader["Active"]),
                                Path = ""
                            });
                        }
                    }
                    SQLReader.Close();

                    dataLanguages.DataSource = returnList;
                    dataLanguages.DataBind();
                }
            }
        }
    }

    /// <summary>
    /// A checked box inserts the link row only if it is absent, so repeated saves add no
    /// duplicates; an unchecked box deletes it, which does nothing if it is already absent. Each
    /// call opens its own connection, so saving N rows opens N connections.
    /// </summary>
    private void UpdateLanguage(
        bool isChecked,
        int lCID) {

        UserVariables MyUserVariables = (UserVariables)Session["UserVariables"];

        if (isChecked) {
            using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("")) {
                string SQLString = @"
If Not exists(
SELECT top 1 1
FROM UMSWebGeneralSettings_Xref_Languages
WHERE UMSWebGeneralSettings_ID = @WebID And
Languages_LCID = @LCID)
	INSERT INTO UMSWebGeneralSettings_Xref_Languages (UMSWebGeneralSettings_ID, Languages_LCID) VALUES (@WebID, @LCID)
";

                using (var SQLcmd = new SqlCommand(SQLString, LocalSQLDBConnection)) {
                    SQLcmd.Parameters.AddWithValue("LCID", lCID);
                    SQLcmd.Parameters.AddWithValue("WebID", Global_asax.WebSiteSettings[MyUserVariables.WebSiteID].UMSWebGeneralSettings_ID);

                    SQLcmd.ExecuteNonQuery();
                }
            }
        } else {
            using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("")) {
                string SQLString = @"
	DELETE FROM UMSWebGeneralSettings_Xref_Languages
    WHERE UMSWebGeneralSettings_ID = @WebID And
    Languages_LCID = @LCID
";

                using (var SQLcmd = new SqlCommand(SQLString, LocalSQLDBConnection)) {
                    SQLcmd.Parameters.AddWithValue("LCID", lCID);
                    SQLcmd.Parameters.AddWithValue("WebID", Global_asax.WebSiteSettings[MyUserVariables.WebSiteID].UMSWebGeneralSettings_ID);

                    SQLcmd.ExecuteNonQuery();
                }
            }
        }

        // Reload allowed languages
        Global_asax.AllowedLanguages = null;
    }
}
}
