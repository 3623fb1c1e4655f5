/*
 * Completes a password reset whose request id arrives in the query string and is looked up in the
 * shared SMS_RequestPasswordList. On first load the page resolves the site from the host header,
 * then shows or hides the logo and sets texts for the current language. On every load it checks
 * the id and hides the submit button if the lookup fails. Submitting fetches the request again,
 * resets the password through SMSActions, deletes the request and reports the outcome. Status
 * texts come from GetMessage, and the language choice is kept in session and, when present, in the
 * user variables.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using FenvoRo.Asset.Controls;
using LanguageID = ELDANOR.Common.LanguageTypes;

namespace FenvoRo
{
  public class ResetPasswordPage : UMSPage
  {
    protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.Image imgLogo;
    protected System.Web.UI.WebControls.Label lblPanelHeaderTitle;
    protected System.Web.UI.WebControls.HiddenField hfvLanguage;
    protected System.Web.UI.WebControls.Button btnChangeLanguage;
    protected System.Web.UI.WebControls.Label lblPanelBodyLead;
    protected System.Web.UI.WebControls.Label lblStatus;
    protected System.Web.UI.WebControls.Button btnSubmitRequest;

    /// <summary>
    /// Outcomes that GetMessage turns into a status text.
    /// </summary>
    public enum REQUEST_MESSAGE
    {
      REQUEST_NOT_FOUND,
      REQUEST_DONE,
      UNKNOWN_ERROR
    }

    public ResetPasswordPage()
        : base(false)
    {
      this.Load += new EventHandler(Page_Load);
    }

    /// <summary>
    /// Picks a fixed text by outcome and by the integer code of the language value; only codes 0,
    /// 1, 2 and 4 have texts, and 0 and 4 share the same wording. Any other code, for example 3,
    /// leaves ecode empty, so the caller's status label is set to an empty string.
    /// </summary>
    public string GetMessage(LanguageTypes LanguageID, REQUEST_MESSAGE ERROR_STRING)
    {
      string ecode = "";
      switch (ERROR_STRING)
      {
        case REQUEST_MESSAGE.REQUEST_NOT_FOUND:
          // The integer becomes its decimal string, so the cases compare against "0", "1" and so
          // on; ToLower and the null fallback leave that string unchanged.
          switch ((((int)LanguageID).ToString().ToLower() ?? ""))
          {
            case "0":
              ecode = "Fejl. Kunne ikke finde din anmodning, prøv igen!";
              break;
            case "1":
              ecode = "Error. Could not find your request, please try again!";
              break;
            case "2":
              ecode = "Feil. Fant ikke forespørselen din, prøv på nytt!";
              break;
            case "4":
              ecode = "Fejl. Kunne ikke finde din anmodning, prøv igen!";
              break;
          }

          break;
        case REQUEST_MESSAGE.REQUEST_DONE:
          switch ((((int)LanguageID).ToString().ToLower() ?? ""))
          {
            case "0":
              ecode = "En sms er blevet sendt til dit telefonnummer med den nye adgangskode.";
              break;
            case "1":
              ecode = "An SMS has been sent to your phone number with the new password.";
              break;
            case "2":
              ecode = "En SMS er sendt til telefonnummeret ditt med det nye passordet.";
              break;
            case "4":
              ecode = "En sms er blevet sendt til dit telefonnummer med den nye adgangskode.";
              break;
          }

          break;
        case REQUEST_MESSAGE.UNKNOWN_ERROR:
          switch ((((int)LanguageID).ToString().ToLower() ?? ""))
          {
            case "0":
            case "4":
              ecode = "Der er opstået en uventet fejl.";
              break;
            case "1":
              ecode = "An unexpected error occurred.";
              break;
            case "2":
              ecode = "Det var en uventet feil.";
              break;
          }

          break;
      }

      return ecode;
    }

    /// <summary>
    /// Init done page
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <remarks>
    /// Check existence of guid in querystring
    /// Canel request if guid not found
    /// </remarks>
    protected void Page_Load(object sender, EventArgs e)
    {
      if (!Page.IsPostBack)
      {
        int WebSiteID = Global_asax.GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
        // -1 means no site matches the host header; the request then stops with a generic error,
        // before the logo, the session site id and the texts are set.
        if (WebSiteID == -1)
        {
          Global_asax.objEventLog.WriteEntry("No hostheader information in UMS for = " + HttpContext.Current.Request.ServerVariables["HTTP_HOST"],
              System.Diagnostics.EventLogEntryType.Warning);
          lblStatus.Text = GetMessage((LanguageTypes)GetLanguageID(), REQUEST_MESSAGE.UNKNOWN_ERROR);
          return;
        }

        // ChangeLanguage reads the site's page titles through this session entry, so it must be
        // stored before the call below.
        Session["websiteID"] = WebSiteID;
        if (Global_asax.WebSiteSettings[WebSiteID].ShowLogoOnLogin == true)
        {
          imgLogo.ImageUrl = Global_asax.WebSiteSettings[WebSiteID].LogoFileName;
        }
        else
        {
          imgLogo.Visible = false;
        }

        ChangeLanguage();
      }

      // This check runs on every load, postbacks included. A malformed id makes the Guid
      // constructor throw, which is reported as request not found and hides the submit button.
      if (Request.QueryString["id"] != null)
      {
        try
        {
          Guid requestGUID = new Guid(Request.QueryString["id"]);
          var test = Global_asax.SMS_RequestPasswordList.GetRequest(requestGUID);
        }
        catch (Exception)
        {
          lblStatus.Text = GetMessage((LanguageTypes)GetLanguageID(), REQUEST_MESSAGE.REQUEST_NOT_FOUND);
          Global_asax.objEventLog.WriteEntry("ResetPassword: Request not found");
          btnSubmitRequest.Visible = false;
        }
      }
    }

    private void ChangeLanguage()
    {
      // Sets the title, labels, button text and hidden language value for four languages. The
      // Norwegian branch uses the English texts, the Greenlandic branch leaves the title
      // unchanged, and any other language leaves every control as it is.
      switch ((LanguageID)GetLanguageID())
      {
        case (LanguageID.Danish):
          Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleDK;
          hfvLanguage.Value = "danish";
          lblPanelBodyLead.Text = "Dit kodeord bliver nulstillet";
          lblPanelHeaderTitle.Text = "Nulstil kodeord";
          btnSubmitRequest.Text = "Udfør kodeords nulstilling";
          break;
        case (LanguageID.English):
          Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleUS;
          hfvLanguage.Value = "english";
          lblPanelBodyLead.Text = "Your password will be reset";
          lblPanelHeaderTitle.Text = "Reset password";
          btnSubmitRequest.Text = "Confirm password reset";
          break;
        case (LanguageID.Norwegian):
          Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleUS;
          hfvLanguage.Value = "no";
          lblPanelBodyLead.Text = "Your password will be reset";
          lblPanelHeaderTitle.Text = "Reset password";
          btnSubmitRequest.Text = "Confirm password reset";
          break;
        case (LanguageID.Greenlandic):
          lblPanelBodyLead.Text = "Your password will be reset";
          lblPanelHeaderTitle.Text = "Reset password";
          btnSubmitRequest.Text = "Confirm password reset";
          hfvLanguage.Value = "gl";
          break;
      }     // endselect
    }

    /// <summary>
    /// The logged-in user's language wins; without user variables the session value is used, seeded
    /// from Global_asax.LanguageID the first time it is missing.
    /// </summary>
    public int GetLanguageID()
    {
      if (Session["UserVariables"] == null)
      {
        if (Session["LanguageID"] == null)
          Session["LanguageID"] = Global_asax.LanguageID;
        return Convert.ToInt32(Session["LanguageID"]);
      }

      return (int)((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).LanguageID;
    }

    /// <summary>
    /// Button submit request event
    /// </summary>
    /// <remarks>
    /// GetRequest, send SMS for new random passowrd, and remove
    /// request guid from list of requests.
    /// </remarks>
    protected async void btnSubmitRequest_Click(object sender, EventArgs e)
    {
      int languageId = GetLanguageID();

      if (Request.QueryString["id"] != null)
      {
        int WebSiteId = Global_asax.GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);

        // The steps run in order: look up the request, reset through SMSActions, then delete the
        // request. If the reset throws, the delete is skipped and the request stays in the list;
        // an exception at any step is shown as request not found.
        try
        {
          var requestGUID = new Guid(Request.QueryString["id"]);
          var reset = await Global_asax.SMS_RequestPasswordList.GetRequest(requestGUID);

          await SMSActions.ResetPassword(
                                      HttpContext.Current.Request.ServerVariables["HTTP_HOST"],
                                      HttpContext.Current.Request.Url.AbsolutePath,
                                      reset.UserName,
                                      reset.UserDomain,
                                      reset.RecordTypes,
                                      reset.PhoneNumber,
                                      reset.LanguageID,
                                      WebSiteId);

          await Global_asax.SMS_RequestPasswordList.DeleteRequest(reset.Guid);
          lblStatus.Text = GetMessage((LanguageTypes)languageId, REQUEST_MESSAGE.REQUEST_DONE);
          // The button is hidden after success so this page offers no second submit.
          btnSubmitRequest.Visible = false;
        }
        catch (Exception)
        {
          lblStatus.Text = GetMessage((LanguageTypes)languageId, REQUEST_MESSAGE.REQUEST_NOT_FOUND);
          Global_asax.objEventLog.WriteEntry("ResetPassword: Request not found");
          btnSubmitRequest.Visible = false;
        }
      }
      else
      {
        // Without an id there is nothing to reset, so only the generic error is shown.
        lblStatus.Text = GetMessage((LanguageTypes)languageId, REQUEST_MESSAGE.UNKNOWN_ERROR);
        btnSubmitRequest.Visible = false;
      }
    }

    protected void btnChangeLanguage_Click(object sender, EventArgs e)
    {
      // Nothing happens when the hidden field is empty or whitespace.
      if (!string.IsNullOrWhiteSpace(hfvLanguage.Value))
      {
        // The choice is stored in session and also copied into the user variables, because
        // GetLanguageID prefers those whenever they exist.
        Session["LanguageID"] = Global_asax.convertLanguageToEnum(hfvLanguage.Value);
        if (Session["UserVariables"] != null)
          ((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).LanguageID =
              Global_asax.convertLanguageToEnum(hfvLanguage.Value);

        ChangeLanguage();
        // Redirecting to the same URL reloads the page as a non-postback request, so Page_Load
        // reruns the first-load setup in the new language; false plus CompleteRequest avoids
        // aborting the thread.
        Response.Redirect(Request.Url.AbsoluteUri, false);
        Context.ApplicationInstance.CompleteRequest();
      }
    }
  }
}
