/*
 * Shows an administrator the picture links built for one student, for each PictureTypes value. The
 * button handler first reads the student's PicturePrivacySetting from Students by study number; if
 * no row matches, it only sets the heading and stops. Otherwise it colours a privacy line by that
 * setting and builds an HTML table in lblPanelBody with one row per picture type. Each row shows
 * the anonymous image inline, plus the normal and anonymous URLs as text, each prefixed with the
 * current request's scheme, host and port.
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
public partial class ImageWebserviceTester : UMSPage {
    public ImageWebserviceTester() : base(true) {
        Load += Page_Load;
    }

    protected void Page_Load(
        object sender,
        EventArgs e) {
    
    }

    protected void btnGeneratePictureURL_Click(
        object sender,
        EventArgs e) {

        // Starts at none but is always overwritten from the database before it is used, because
        // the not-found branch returns first.
        var privacySetting = PicturePrivacySettings.none;
        // Every value of the enum is listed, so each enum member gets its own table row.
        var validPictureTypes = (PictureTypes[])Enum.GetValues(typeof(PictureTypes));

        //get user's privacy setting
        using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web")) {
            var SQLcmd2 = new SqlCommand(@"
Select Top 1 PicturePrivacySetting
From Students
Where
StudieNr = @Username
", LocalSQLDBConnection);

            SQLcmd2.Parameters.AddWithValue("Username", txtUserName.Text);

            // Only the first row is read; Top 1 limits the query to one row even if several share
            // the study number.
            var SQLReader = SQLcmd2.ExecuteReader();

            if (SQLReader.HasRows) {
                SQLReader.Read();
                privacySetting = (PicturePrivacySettings)Convert.ToInt32(SQLReader["PicturePrivacySetting"]);

            } else {
                SQLReader.Close();
                lblPanelHeading.Text = Global_asax.GetTranslationText("image_webservice_tester_user_not_found");
                return;
            }
            SQLReader.Close();
        }

        var privacyClass = "";

        // Show the result in the page
        lblPanelHeading.Text = string.Format(Global_asax.GetTranslationText("image_webservice_tester_showing_images_for"), Server.HtmlEncode(txtUserName.Text));

        // none maps to text-success, view_only to text-warning, and any other value falls through
        // to text-danger.
        switch (privacySetting) {
            case PicturePrivacySettings.none:
                privacyClass = "text-success";
                break;
            case PicturePrivacySettings.view_only:
                privacyClass = "text-warning";
                break;
            default:
                privacyClass = "text-danger";
                break;
        }

        lblPanelBody.Text = "<p class='" + privacyClass + "'>" + Global_asax.GetTranslationText("image_webservice_tester_privacy_settings", new List<string> { privacySetting.ToString() }) + "</p>";
        lblPanelBody.Text += "<div class='table-responsive'><table class='table'>";

        foreach (PictureTypes validType in validPictureTypes) {
            var imageType = (PictureTypes)Convert.ToInt32(validType);

            lblPanelBody.Text += "<tr><th>" + Global_asax.GetTranslationText("image_webservice_tester_link_for", new List<string> { imageType.ToString() }) + "</th><td>" +
                "<img src='" + HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Host + ":" + HttpContext.Current.Request.Url.Port.ToString() +
                Global_asax.userManagement.GetImageAnonymous(txtUserName.Text, (PictureTypes)Convert.ToInt32(validType), txtUserName.Text, true) + "' class='img-responsive' /></td><td>" +
                Global_asax.GetTranslationText("image_webservice_tester_normal") + HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Host + ":" + HttpContext.Current.Request.Url.Port.ToString() +
                Global_asax.userManagement.GetImage((PictureTypes)Convert.ToInt32(validType), txtUserName.Text, true) + "<br /><br />" +              
                Global_asax.GetTranslationText("image_webservice_tester_anonymous") + HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Host + ":" + 
                HttpContext.Current.Request.Url.Port.ToString() + Global_asax.userManagement.GetImageAnonymous(txtUserName.Text, (PictureTypes)Convert.ToInt32(validType), txtUserName.Text, true) + "<br /><br /></td></tr>";
        }
        
        // Closes the table and its wrapper div opened before the loop.
        lblPanelBody.Text += "</table></div>";
    }
}
}
