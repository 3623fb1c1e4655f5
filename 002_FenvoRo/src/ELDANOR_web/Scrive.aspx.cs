/*
 * Finishes a Scrive-based MitID sign-in and turns it into a local login. Page_Load resolves the
 * website from the host header, builds a ScriveService from that site's settings and, while the
 * CPR box is empty, runs CheckLogin. CheckLogin looks up the pending request by the transaction_id
 * query value, asks Scrive for the transaction's status and maps the MitID user to a username
 * through the SLI tables. When no username is found, the MitID data is stored on the pending
 * request and the CPR form is shown. btnSubmitCPR_Click then checks the typed CPR with Scrive,
 * links it to the MitID and retries the lookup.
 */
using System;
using System.Web;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using System.Globalization;
using System.Diagnostics;

using Telerik.Web.UI.GridExcelBuilder;
using AjaxControlToolkit;

using Telerik.Web.UI;
using ELDANOR;
using ELDANOR.Data;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Models;
using System.Data.Common;
using System.ServiceModel.Channels;
using FenvoRo.Scrive;
using FenvoRo.Scrive.Models;
using Action = FenvoRo.Scrive.Models.Action;

namespace FenvoRo
{
    public class ScrivePage : ELDANORPage
    {
        /// <summary>
        /// Built anew in every Page_Load; CheckLogin and btnSubmitCPR_Click depend on it, which
        /// works because Load runs before control events.
        /// </summary>
        ScriveService scrive;
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label lblStatus;
        protected System.Web.UI.HtmlControls.HtmlGenericControl CPRGroup;
        protected System.Web.UI.WebControls.Label lblHelpTextForCPR;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegExValidator1;
        protected System.Web.UI.WebControls.TextBox txtCPR;
        protected System.Web.UI.WebControls.Button btnSubmitCPR;

        public ScrivePage() : base(false)
        {
            this.Load += Page_Load;
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            // The value is -1 when the host header matches no configured website; that case is
            // handled only on the first request.
            int WebSiteID = Convert.ToInt32(Global_asax.GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]));
            if (!IsPostBack)
            {
                if (WebSiteID == -1)
                {
                    Global_asax.objEventLog.WriteEntry("No hostheader information in ELDANOR for = " + HttpContext.Current.Request.ServerVariables["HTTP_HOST"], EventLogEntryType.Warning);

                    lblStatus.Text = GetMessage(ELDANORExceptionCode.UnexpectedError);
                    CPRGroup.Visible = false;
                    return;
                }
                // On postbacks this session value is not refreshed; it stays as it was set on the
                // first load.
                Session["websiteID"] = WebSiteID;
            }

            // Every later step keys on transaction_id, so without it the page only shows a generic
            // error and hides the CPR form.
            if (Request.QueryString["transaction_id"] == null)
            {
                Global_asax.objEventLog.WriteEntry(lblStatus.Text, EventLogEntryType.Error);
                lblStatus.Text = GetMessage(ELDANORExceptionCode.UnexpectedError);
                CPRGroup.Visible = false;
                return;
            }

            var websiteSettings = Global_asax.WebSiteSettings[WebSiteID];
            scrive = new ScriveService(websiteSettings.Scrive_Enviroment, websiteSettings.Scrive_AccessToken);
            // A non-empty CPR box means a postback from the CPR form, so CheckLogin is skipped and
            // btnSubmitCPR_Click carries the flow instead.
            if (String.IsNullOrWhiteSpace(txtCPR.Text))
            {
                await CheckLogin();
            }
        }

        /// <summary>
        /// Picks a localized string from the language returned by Global_asax.GetLanguageID. The
        /// Text argument "Loading..." overrides the exception code entirely; any code other than
        /// the two handled ones falls back to the English unexpected-error text.
        /// </summary>
        public string GetMessage(ELDANORExceptionCode ELDANORExceptionCode, string Text = "")
        {
            var LanguageTypes = Global_asax.GetLanguageID();


            if (Text != "" && Text == "Loading...")
            {
                switch (LanguageTypes)
                {
                    case ELDANOR.Common.LanguageTypes.Danish:
                        return "Vent...";
                    case ELDANOR.Common.LanguageTypes.Norwegian:
                        return "Vent...";
                    case ELDANOR.Common.LanguageTypes.Swedish:
                        return "Vent...";
                    default:
                        return "Loading...";
                }
            }

            switch (ELDANORExceptionCode)
            {
                case ELDANORExceptionCode.Transaction_RequestNotFound:
                    switch (LanguageTypes)
                    {
                        case ELDANOR.Common.LanguageTypes.Danish:
                            return "Fejl. Kunne ikke finde din anmodning, prøv igen!";
                        case ELDANOR.Common.LanguageTypes.Norwegian:
                            return "Feil. Fant ikke forespørselen din, prøv på nytt!";
                        case ELDANOR.Common.LanguageTypes.Swedish:
                            return "Fejl. Kunne ikke finde din anmodning, prøv igen!";
                        default:
                            return "Error. Could not find your request, please try again!";
                    }
                case ELDANORExceptionCode.UnexpectedError:
                    switch (LanguageTypes)
                    {
                        case ELDANOR.Common.LanguageTypes.Danish:
                            return "Der er opstået en uventet fejl.";
                        case ELDANOR.Common.LanguageTypes.Norwegian:
                            return "Det var en uventet feil.";
                        case ELDANOR.Common.LanguageTypes.Swedish:
                            return "Der er opstået en uventet fejl.";
                        default:
                            return "An unexpected error occurred.";
                    }
                default:
                    return "An unexpected error occurred.";
            }
        }
        /// <summary>
        /// Resolves a returning Scrive transaction into a login, a mobile-app hand-off or the CPR
        /// form, and reports errors through lblStatus. A missing or expired request makes
        /// GetRequest throw ELDANORException, which the first catch shows via GetMessage. A
        /// malformed transaction_id raises FormatException, which falls to the general catch.
        /// </summary>
        public async Task CheckLogin()
        {
            try
            {
                var guid = new Guid(Request.QueryString["transaction_id"]);
                var foundRequest = await Global_asax.ScriveTransactionsService_RequestList.GetRequest(guid);
                var response = await scrive.GetTransaction(new Guid(Request.QueryString["transaction_id"]));

                // Any status other than Complete ends this transaction: the pending request is
                // dropped, so a retry needs a new transaction.
                if (response.Status != Status.Complete)
                {
                    await Global_asax.ScriveTransactionsService_RequestList.DeleteRequest(guid);
                    lblStatus.Text = "Failed";
                    if (response.ProviderInfo?.DkMitID?.errorData != null)
                    {
                        // A MitID user error sends the browser back to the site root. Other MitID
                        // errors show the enum's description in place of "Failed".
                        if (response.ProviderInfo.DkMitID.errorData == MitIDErrorData.CpDkMitidUserError)
                        {
                            // Passing false and then calling CompleteRequest ends the request
                            // without the thread abort that Response.Redirect(url) would raise.
                            Response.Redirect("~/", false);
                            this.Context.ApplicationInstance.CompleteRequest();
                        }
                        else
                        {
                            lblStatus.Text = EnumHelper.GetEnumDescription(response.ProviderInfo.DkMitID.errorData);
                        }
                    }
                    return;
                }

                var MitId = ScriveService.GetMitIDFromTransaction(response);
                var username = await MitIDGetUserNameFromDB(MitId.UserId, foundRequest.EmployeeLogin);
                if (!String.IsNullOrWhiteSpace(username))
                {
                    // Only a found username reaches this switch. Programs other than Login and
                    // MobileAppAPI still fall through to the CPR form.
                    switch (foundRequest.ELDANORProgram)
                    {
                        case ELDANOR.Common.ELDANORPrograms.Login:
                            Session["UserVariables"] = await Global_asax.GetRealLoginInformation(ELDANOR.Common.ELDANORPrograms.Login, username, null, true, ELDANOR.Common.SSO.LoginFrom.WebSSO,ELDANOR.Common.SSO.LoginProvider.Scrive);

                            await Global_asax.ScriveTransactionsService_RequestList.DeleteRequest(guid);
                            var cookie = System.Web.Security.FormsAuthentication.GetAuthCookie(username, true);
                            // A persistent forms-auth cookie set to expire one month from now.
                            cookie.Expires = DateTime.Now.AddMonths(1);
                            Response.Cookies.Add(cookie);
                            Response.SetCookie(cookie);
                            Response.Redirect("..\\login\\default.aspx", false);
                            this.Context.ApplicationInstance.CompleteRequest();
                            break;
                        // The request is kept rather than deleted, so the app can fetch the stored
                        // Username by the guid in the custom-scheme redirect. It must do so before
                        // the entry expires.
                        case ELDANOR.Common.ELDANORPrograms.MobileAppAPI:
                            foundRequest.Username = username;
                            Response.Redirect(string.Format("ELDANORScrive://{0}", guid), false);
                            this.Context.ApplicationInstance.CompleteRequest();
                            break;
                        default:
                            foundRequest.TransactionMitIdCompletionData = MitId;
                            CPRGroup.Visible = true;
                            break;
                    }
                }
                else
                {
                    // The stored MitID data is what btnSubmitCPR_Click reads later. Both run in
                    // separate requests, so the pending request object is their only shared state.
                    foundRequest.TransactionMitIdCompletionData = MitId;
                    CPRGroup.Visible = true;
                }
            }
            catch (ELDANORException ex)
            {
                lblStatus.Text = GetMessage(ex.ExceptionCode);
                Global_asax.objEventLog.WriteEntry(ex.Message);
            }
            catch (Exception ex)
            {
                lblStatus.Text = GetMessage(ELDANORExceptionCode.UnexpectedError);
                Global_asax.objEventLog.WriteEntry("Scrive error\r\n" + string.Join("\r\n", ex));
            }
        }
        /// <summary>
        /// Returns null when no SLI_MitID row matches and an empty string when a row matches but no
        /// CASE branch applies. Callers test with IsNullOrWhiteSpace, so both count as "not found".
        /// Only the first row is read.
        /// </summary>
        public async static Task<string> MitIDGetUserNameFromDB(Guid ID, bool EmployeeLogin)
        {
            string Username = null;
            using (var mySQLdataConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                // An active employee ID always wins. Parent and student IDs are used only when
                // @EmployeeLogin is false, so an employee login never resolves to a parent or
                // student account.
                SqlCommand oCmd = new SqlCommand(@"
Select 
(Case 
    When SLI_Employee_Active = 1 And SLI_ID_Employee Is Not Null And SLI_ID_Employee <> '' Then SLI_ID_Employee
    When SLI_ID_Parent Is Not Null And SLI_ID_Parent <> '' And @EmployeeLogin = 'False' Then SLI_ID_Parent
    When SLI_Student_Active = 1 And SLI_ID_Student Is Not Null And SLI_ID_Student <> '' And @EmployeeLogin = 'False' Then SLI_ID_Student
Else '' End) As UserName
From SLI
Join SLI_MitID On SLI_MitID.SLI_ID = SLI.ID
Where
(MitID = @MitID)
", mySQLdataConnection);
                oCmd.Parameters.AddWithValue("MitID", ID);
                oCmd.Parameters.AddWithValue("EmployeeLogin", EmployeeLogin);
                SqlDataReader oReader = await oCmd.ExecuteReaderAsync();

                if (oReader.HasRows)
                {
                    oReader.Read();
                    Username = oReader["UserName"].ToString();
                }
                oReader.Close();
            }
            return Username;
        }
        /// <summary>
        /// Links a MitID to the SLI row whose CPR matches. It throws Transaction_RequestNotFound
        /// when ExecuteNonQuery reports no affected rows.
        /// </summary>
        public async static Task MitIDInsert(Guid ID, string CPR)
        {
            using (var mySQLdataConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                // The script returns early when the MitID is already linked or when no SLI row has
                // the CPR. Only the Insert path writes a row.
                SqlCommand oCmd = new SqlCommand(@"
--Declare @CPR NvarChar(100) = ''
--Declare @MitID uniqueidentifier = ''

If (Exists(Select SLI_ID From SLI_MitID Where MitID = @MitID))
Begin
    Select SLI_ID From SLI_MitID Where (MitID = @MitID)
    return
End

Declare @SLI_ID int = (Select ID From SLI Where CPR = @CPR And CPR Is Not Null)
if (@SLI_ID Is Null)
    return


Insert Into SLI_MitID (SLI_ID, MitID)
Values (@SLI_ID, @MitID)

Select @SLI_ID As SLI_ID
", mySQLdataConnection);
                oCmd.Parameters.AddWithValue("CPR", CPR);
                oCmd.Parameters.AddWithValue("MitID", ID);

                var rowsAffected = await oCmd.ExecuteNonQueryAsync();
                if (rowsAffected <= 0)
                {
                    throw new ELDANORException(ELDANORExceptionCode.Transaction_RequestNotFound);
                }
            }
        }

        /// <summary>
        /// Handles the CPR form shown by CheckLogin. It relies on the pending request still
        /// existing and holding TransactionMitIdCompletionData. Because AddRequest gives entries a
        /// three-minute lifetime, the user has to submit within that window.
        /// </summary>
        protected async void btnSubmitCPR_Click(object sender, EventArgs e)
        {
            // Dashes are removed before every use, so "010190-1234" and "0101901234" are treated
            // alike.
            if (!IsValidCPR(txtCPR.Text.Replace("-", "")))
            {
                lblStatus.Text = "Invalid CPR number";
                return;
            }
            var id = new Guid(Request.QueryString["transaction_id"]);
            var foundRequest = await Global_asax.ScriveTransactionsService_RequestList.GetRequest(id);
            var MitId = foundRequest.TransactionMitIdCompletionData;
            try
            {
                // The CPR is first confirmed against the Scrive transaction; only a match is
                // written to the database.
                if (await scrive.IsCprMatch(id, txtCPR.Text.Replace("-", "")))
                {
                    await MitIDInsert(MitId.UserId, txtCPR.Text.Replace("-", ""));
                }
                else
                {
                    lblStatus.Text = "CPR validation failed";
                    return;
                }
            }
            catch (ELDANORException ex)
            {
                lblStatus.Text = ex.Message;
                return;
            }
            catch (Exception ex)
            {
                lblStatus.Text = ex.Message;
                return;
            }

            // The lookup is repeated because the new SLI_MitID link can now resolve to a username.
            var username = await MitIDGetUserNameFromDB(MitId.UserId, foundRequest.EmployeeLogin);
            if (!String.IsNullOrWhiteSpace(username))
            {
                // Only MobileAppAPI and Login are handled here. Other programs leave the page as
                // it is, with no message.
                switch (foundRequest.ELDANORProgram)
                {
                    case ELDANOR.Common.ELDANORPrograms.MobileAppAPI:
                        foundRequest.Username = username;
                        Response.Redirect(string.Format("ELDANORScrive://{0}", id), false);
                        this.Context.ApplicationInstance.CompleteRequest();
                        break;
                    case ELDANOR.Common.ELDANORPrograms.Login:
                        Session["UserVariables"] = await Global_asax.GetRealLoginInformation(ELDANOR.Common.ELDANORPrograms.Login, username, null, true, ELDANOR.Common.SSO.LoginFrom.WebSSO,ELDANOR.Common.SSO.LoginProvider.Scrive);

                        await Global_asax.ScriveTransactionsService_RequestList.DeleteRequest(id);
                        var cookie = System.Web.Security.FormsAuthentication.GetAuthCookie(username, true);
                        cookie.Expires = DateTime.Now.AddMonths(1);
                        Response.Cookies.Add(cookie);
                        Response.SetCookie(cookie);
                        Response.Redirect("..\\login\\default.aspx", false);
                        this.Context.ApplicationInstance.CompleteRequest();
                        break;
                }
            }
            else
            {
                lblStatus.Text = "User not found in ELDANOR";
            }
        }
        /// <summary>
        /// Checks only shape and date: ten digits whose first six form a valid day, month and
        /// two-digit year. Example: "0101901234" gives day 1, month 1, year 90 and passes.
        /// </summary>
        public static bool IsValidCPR(string cpr)
        {
            if (cpr.Length != 10)
            {
                return false;
            }

            // Parsing to long is the digit check. The value itself is not used.
            if (!long.TryParse(cpr, out long n))
            {
                return false;
            }

            int day = int.Parse(cpr.Substring(0, 2));
            int month = int.Parse(cpr.Substring(2, 2));
            int year = int.Parse(cpr.Substring(4, 2));
            // This range check comes before the date parse and rejects values like day 32 or month
            // 13 early.
            if (day < 1 || day > 31 || month < 1 || month > 12)
            {
                return false;
            }

            // Catches impossible dates within range. Example: "3102901234" fails "310290" as
            // ddMMyy and "31021990" as ddMMyyyy, since February has no 31st, so it returns false.
            if (!DateTime.TryParseExact(string.Format("{0:D2}{1:D2}{2:D2}", day, month, year), "ddMMyy", null, System.Globalization.DateTimeStyles.None, out _) && !DateTime.TryParseExact(string.Format("{0:D2}{1:D2}{2:D2}", day, month, year + 1900), "ddMMyyyy", null, System.Globalization.DateTimeStyles.None, out _))
            {
                return false;
            }
            return true;
        }
    }
}
