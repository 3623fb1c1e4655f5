/*
 * Shows an error page: it stamps the current time, takes the message either from the ErrorMsg
 * query value or from the string array kept in Session["ErrorMessage"], and writes it HTML-encoded
 * into ErrorMessageBox. All of this runs in Page_Load, on the first request only. GetLanguageID
 * supplies the language, SetErrorLanguageMessage turns numeric error codes into text, and
 * ChangeLanguage comes last because its wording depends on whether ErrorMessageBox ended up with
 * text. After showing a query-string or plain-text message it blanks the per-site ErrorMessage,
 * which the front page checks before redirecting to /ErrorMessage.aspx.
 */
using System;
using System.Globalization;
using ELDANOR.Data.Models;
using ELDANOR.Common;
using System.Web;

namespace FenvoRo
{
    public partial class errorpage : UMSPage
    {
        public errorpage() : base(false) 
        {
            this.Load += new EventHandler(Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var iLanguageID = GetLanguageID();

            // Day-month-year, 24-hour time, then the UTC offset, for example "UTC+01:00". The
            // invariant culture keeps the separators fixed whatever the server culture is.
            string datoTid = DateTime.Now.ToString("dd-MM-yyyy HH:mm 'UTC'zzz", CultureInfo.InvariantCulture);
            CurrentTime.Text = datoTid;

            if (!IsPostBack)
            {
                // A message passed in the query string wins over anything stored in the session,
                // and the session array is then not read at all.
                if (Request.QueryString["ErrorMsg"] != null)
                {
                    // The value is URL-decoded once more and then HTML-encoded, so markup in the
                    // message is shown as text rather than rendered.
                    ErrorMessageBox.Text =
                        HttpUtility.HtmlEncode(HttpUtility.UrlDecode(Request.QueryString["ErrorMsg"]));

                    // The site's stored message can only be blanked when the session knows the
                    // site; otherwise only the application-wide message is cleared.
                    if (Session["WebSiteID"] != null)
                    {
                        Global_asax.ErrorMessage = "";
                        Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ErrorMessage = "";
                        Session["ErrorMessage"] = null;
                    }
                    else
                    {
                        Global_asax.ErrorMessage = "";
                    }
                }
                else
                {
                    // Session["ErrorMessage"] holds a string array whose element 0 is either a
                    // numeric error code or ready-made message text.
                    if (Session["ErrorMessage"] != null && ((string[])Session["ErrorMessage"])[0] != null)
                    {
                        if (Global_asax.userManagement.IsNumeric(((string[])Session["ErrorMessage"])[0]))
                        {
                            // Redirect with endResponse false does not stop this method, so
                            // CompleteRequest skips the rest of the pipeline and return skips the
                            // label setup below.
                            if (Convert.ToInt32((((string[])Session["ErrorMessage"])[0])) == 1)//1 = Der kunne ikke oprettes forbindelse til database
                            {
                                Response.Redirect("/NoDBConnection.aspx", false);
                                Context.ApplicationInstance.CompleteRequest();
                                return;
                            }
                        }
                        else
                        {
                            // Non-numeric text is shown as is. The site is found from the Host
                            // header here because this path does not read Session["WebSiteID"].
                            ErrorMessageBox.Text =
                                HttpUtility.HtmlEncode(((string[])Session["ErrorMessage"])[0]);
                            Global_asax.ErrorMessage = "";
                            Global_asax.WebSiteSettings[Global_asax.GetWebSiteIDFromHostHeaderName(Request.ServerVariables["HTTP_HOST"])].ErrorMessage = "";
                        }

                    }

                    // Numeric codes other than 1 get their text here. For text messages it writes
                    // the same encoded value again, and without any session message the box stays
                    // empty.
                    SetErrorLanguageMessage(iLanguageID);
                }
             
                
                // Must follow the lines that fill ErrorMessageBox, because the sorry text it picks
                // depends on whether the box is empty.
                ChangeLanguage(iLanguageID);
            }
        }

        /// <summary>
        /// Returns the LanguageID based on the session["UserVariables"] variabel.
        /// Returns the country based LanguageID if the user is not logged in
        /// </summary>
        public int GetLanguageID()
        {
            // A visitor who is not logged in gets the application-wide Global_asax.LanguageID,
            // copied once into the session so later calls reuse it. A logged-in user's own
            // LanguageID is used instead.
            if (Session["UserVariables"] == null)
            {
                if (Session["LanguageID"] == null)
                {
                    Session["LanguageID"] = Global_asax.LanguageID;
                }
                return Convert.ToInt32(Session["LanguageID"]);
            }
            else
            {
                return (int)((UserVariables)Session["UserVariables"]).LanguageID;
            }
        }

        /// <summary>
        /// 0 gives Danish, 2 gives Norwegian and every other value gives English, so an unknown ID
        /// still fills all labels.
        /// </summary>
        public void ChangeLanguage(int LanguageID)
        {
            if (LanguageID == 0) //danish
            {
                module_header.Text = "Fejlside";
                LblBugHeader.Text = "UPS - Du har fundet en BUG i vores system";
                if (!string.IsNullOrEmpty(ErrorMessageBox.Text))
                {
                    LblSorryText.Text = "Underret venligst vores udviklere om nedenstående fejlmeddelelse, og vi vil følge op på det snarest muligt.";
                }
                else
                {
                    LblSorryText.Text = "Underret venligst vores udviklere om denne BUG, og vi vil følge op på det snarest muligt.";
                }
                LblBackText.Text = "Vil du tilbage til forsiden? ";
                LblLinkText.Text = "Så klik her";
                LblBugExplain.Text = "Hvorfor hedder det en BUG?";

                return;
            }

            if (LanguageID == 2) //norwegian
            {
                module_header.Text = "Feilside";
                LblBugHeader.Text = "OISANN - Du har funnet en BUG i systemet vårt";
                if (!string.IsNullOrEmpty(ErrorMessageBox.Text))
                {
                    LblSorryText.Text = "Vennligst gi beskjed til utviklerne vores om understående feilmelding, så tar vi en titt snarest mulig";
                    LblBackText.Text = "Vil du tilbake til forsiden? ";
                    LblLinkText.Text = "Så klikk her";
                    LblBugExplain.Text = "Hvorfor heter det en BUG?";
                }
                else
                {
                    LblSorryText.Text = "Vennligst gi beskjed til utviklerne vores om denne BUG'en, så ser vi på det snarest mulig";
                    LblBackText.Text = "Vil du tilbake til forsiden? ";
                    LblLinkText.Text = "Så klikk her";
                    LblBugExplain.Text = "Hvorfor heter det en BUG?";
                }
                return;
            }
            else  //english
            {
                module_header.Text = "Error page";
                LblBugHeader.Text = "WHOOPS - You have discovered a BUG in our system";
                if (!string.IsNullOrEmpty(ErrorMessageBox.Text))
                {
                    LblSorryText.Text = "Please inform our developers about the below Error message, and we will take action regarding the issue ASAP.";
                    LblBackText.Text = "Do you want to return to the front page? ";
                    LblLinkText.Text = "Then click here";
                    LblBugExplain.Text = "Why is it called a BUG?";
                }
                else
                {
                    LblSorryText.Text = "Please inform our developers about this BUG, and we will take action regarding the issue ASAP.";
                    LblBackText.Text = "Do you want to return to the front page? ";
                    LblLinkText.Text = "Then click here";
                    LblBugExplain.Text = "Why is it called a BUG?";
                }
                return;
            }
        }


        /// <summary>
        /// Finds error info with id and sets it on the current error page
        /// </summary>
        public void SetErrorLanguageMessage(int LanguageID)
        {
            // Does nothing when no message is stored, which leaves whatever Page_Load put in
            // ErrorMessageBox.
            if (Session["ErrorMessage"] != null)
            {
                string[] data = null;

                // Translated text exists only for language 0 (via SetErrorMessageDK) and 1 (via
                // SetErrorMessageUS). For language 2 or any other, data stays null.
                if (Global_asax.userManagement.IsNumeric(((string[])Session["ErrorMessage"])[0]))
                {
                    switch ((LanguageID))
                    {
                        case 0: //danish
                            data = Global_asax.SetErrorMessageDK(Convert.ToInt32(((string[])Session["ErrorMessage"])[0]));
                            break;
                        case 1: //english
                            data = Global_asax.SetErrorMessageUS(Convert.ToInt32(((string[])Session["ErrorMessage"])[0]));
                            break;
                    }
                }
                // Falls back to the raw element 0 when no translation was found or it is empty, so
                // a code such as "33" with language 2 is shown as the digits themselves.
                if (data == null || string.IsNullOrEmpty(data[0]))
                {
                    ErrorMessageBox.Text =
                        HttpUtility.HtmlEncode(((string[])Session["ErrorMessage"])[0]);
                }
                else
                {
                    ErrorMessageBox.Text =
                        HttpUtility.HtmlEncode(data[0]);
                }
            }
        }
    }
}
