/*
 * Shows one user's picture at a chosen size. On a first load it requires a logged-in user whose
 * user type is non-empty and not "student"; anyone else is sent to the error page with code 23.
 * When the LOGIN query value is present, it maps PICTURESIZE, or Size_90 if absent, to an image
 * width. The image source then comes from userManagement.GetImage for that login and size.
 */
using System;
using System.Web;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class BigPictPage : ELDANORPage
    {
        public BigPictPage() : base(true)
        {
            Load += new EventHandler(this.Page_Load);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                #region Session handling
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                    if (string.IsNullOrEmpty(((UserVariables)Session["UserVariables"]).UserType) | ((UserVariables)Session["UserVariables"]).UserType == "student")
                    {
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                }
                #endregion
            }
            // Without LOGIN the method stops, leaving the image with whatever the markup sets.
            if (Request.QueryString["LOGIN"] == null) { return; }
            
            PictureSize PS;
            
            if (Request.QueryString["PICTURESIZE"] != null)
            {
                // Convert.ToInt32 throws a FormatException on non-numeric text. Any integer is
                // accepted by the enum cast, including one that matches no listed size.
                PS = (PictureSize)Convert.ToInt32(Request.QueryString["PICTURESIZE"]);
            }
            else
            {
                PS = PictureSize.Size_90;
            }

            // Each size maps to the same pixel width. A value outside the four cases gets width
            // 90, but the raw value is still passed to GetImage.
            switch (PS)
            {
                case PictureSize.Size_90:
                    userPict.Width = 90;
                    break;
                case PictureSize.Size_64:
                    userPict.Width = 64;
                    break;
                case PictureSize.Size_128:
                    userPict.Width = 128;
                    break;
                case PictureSize.Size_256:
                    userPict.Width = 256;
                    break;
                default:
                    userPict.Width = 90;
                    break;
            }
            // The last argument passed to GetImage is true.
            userPict.Src = Global_asax.userManagement.GetImage(PictureTypes.User, Request.QueryString["LOGIN"], PS, true);
        }
    }
}
