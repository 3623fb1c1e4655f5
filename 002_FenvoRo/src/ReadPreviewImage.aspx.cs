/*
 * Returns the stored print preview image of a merge-list template as raw bytes in the response.
 * The caller must be logged in, on a site with the merge-list licence, and an employee. The
 * template description and entry type come from the query string and are matched against
 * ActivitiesWebMergeLists. When either value is blank, or no row has a preview, the response
 * carries no image bytes.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace FenvoRo
{
    /// <summary>
    /// Summary description for ReadPreviewImage.
    /// </summary>
    public class ReadPreviewImage : UMSPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        public ReadPreviewImage() : base(true)
        {
            Page.Load += new System.EventHandler(this.Page_Load);
        }

        //EVENTS
        //******

        #region Page events

        protected void Page_Load(System.Object sender, System.EventArgs e)
        {
            if (Session["UserName"] == null)
            {
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }
            else
                Session["FromHTTP"] = "";

            if (!(Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].MergeListLicense) |
                (((ELDANOR.Data.Models.UserVariables) Session["UserVariables"]).UserType != "employee"))
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                // The script replaces the top-level window's location, so the error page shows
                // there even when this response is loaded inside a frame.
                Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                return;
            }

            string Template = Request.QueryString["Template"];
            string EntryType = Request.QueryString["EntryType"];
            // Missing, empty or whitespace-only parameters end the request with nothing written.
            if (string.IsNullOrWhiteSpace(Template) || string.IsNullOrWhiteSpace(EntryType))
            {
                return;
            }

            byte[] Image = null;
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand cmd = new SqlCommand(
                    @"
Select TOP 1 PrintPreview From ActivitiesWebMergeLists
Where (Description = @Template)
And (PrintPreview is not NULL) and (EntryType = @EntryType)", conn);
                cmd.Parameters.AddWithValue("Template", Template);
                cmd.Parameters.AddWithValue("EntryType", EntryType);
                // Only the first matching row with a non-null preview is read; with no rows Image
                // stays null and nothing is sent.
                SqlDataReader r = cmd.ExecuteReader();
                if (r.HasRows)
                {
                    r.Read();
                    Image = (Byte[]) r["PrintPreview"];
                    r.Close();
                }

                conn.Close();
            }

            if (Image != null)
            {
                Response.BinaryWrite(Image);
            }
        }

        #endregion
    }
}
