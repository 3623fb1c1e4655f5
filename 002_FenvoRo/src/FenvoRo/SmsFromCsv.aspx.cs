/*
 * Lets an authorized user upload a semicolon-separated file of phone numbers and messages, preview
 * it with a status for each row, and send the messages as SMS. UploadCsv calls BindGrid, which
 * saves the upload briefly, reads it with the encoding from GetEncoding, builds a DataTable bound
 * to GridViewCsv, and then empties the upload folder. SendSmsCsv later reads numbers and messages
 * back from the grid rows, not from the file, and passes them to SendSMS. SendSMS sends each
 * unique number and message pair, logs the results, and after the first modem failure logs the
 * remaining messages as modem errors without trying to send them. Page_Load runs its login,
 * license and permission checks only on the first, non-postback request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.SMS;
using ELDANOR.Data.Models;
using UserManagement;

namespace FenvoRo
{
    public partial class SmsFromCsv : UMSPage
    {

        public SmsFromCsv() : base(true)
        {
            // Page_Load is attached here by hand, so it runs through this handler on every load.
            this.Load += new EventHandler(Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Allows up to 800 seconds per request, since sending a large file awaits one send and
            // one log write per message.
            Server.ScriptTimeout = 800;
            // Read before the postback test, but only the first-request branch below uses it.
            UserVariables uv = (UserVariables)Session["UserVariables"];
            if (!IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // Stores the current path so the login page can return here, then transfers
                    // the request to login and stops further checks.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                }
                // The license is looked up by the session's WebSiteID, so the settings table must
                // hold an entry for that ID.
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].SMSLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(wErrorMessages.UnlicensedSMSModule);
                    // Replaces the top-level window location, so the error page replaces any frame
                    // set and does not leave this page in the browser history.
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }

                // Only global admins and users with SmsCsvAdmin rights pass; everyone else is
                // redirected like the unlicensed case.
                if (!uv.GlobalAdmin && !uv.SmsCsvAdmin)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(wErrorMessages.NotAccessRight);
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }
                else
                {
                    Master.FindControl("home_button").Visible = true;
                    Master.FindControl("back_button").Visible = true;
                    // Resets a session entry keyed by this page's path, so a fresh visit starts
                    // without a value left from an earlier one.
                    Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = null;
                    ChangeLanguage();
                }

            }
        }
      
        /// <summary>
        /// Sends each entry and writes a log record for it. smsModemError, once set, makes every
        /// later entry skip the send and be logged as MODEMERROR. counter counts the entries
        /// handled, including failed ones, and drives the status text at the end.
        /// </summary>
        public async System.Threading.Tasks.Task SendSMS(List<UserManagement.SMS> smsTo)
        {
            bool smsModemError = false;
            // Holds the phone plus CRLF plus message key of each handled entry for duplicate
            // checks; counter is the next free slot, so Count + 1 slots always leave room.
            string[] sendSMSArr = new string[smsTo.Count + 1];
            int counter = 0;
            bool confidential = true;
            bool allowReply = false;

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Without a sender user name in the session, nothing is sent or logged and the grid is
            // left as it is.
            if(String.IsNullOrEmpty(UserVariablesObject.UserName))
            {
                return;
            }
            foreach (UserManagement.SMS userInfo in smsTo)
            {
                if (userInfo.NeverReceiveSMS == false)
                {
                    // Skips exact duplicates and entries with an empty number or blank message.
                    // For example, two rows with the same number and message "Hi" produce one SMS,
                    // and counter ends at 1.
                    if (!sendSMSArr.Contains(userInfo.PhoneNumber + "\r\n" + userInfo.Message) && !String.IsNullOrEmpty(userInfo.PhoneNumber) && !String.IsNullOrEmpty(userInfo.Message.Trim()))
                    {
                        ELDANOR.Common.SMS.SMS sms = new ELDANOR.Common.SMS.SMS
                        {
                            SendToPhone = userInfo.PhoneNumber,
                            Message = userInfo.Message,
                            ModemType = Global_asax.SMSSettings.ModemType,
                            SendToUserName = userInfo.Username,
                            SendToDomain = userInfo.Domain,
                            SendFromUserName = UserVariablesObject.UserName,
                            SendFromDomain = UserVariablesObject.Domain,
                            WhenSubmitted = DateTime.Now,
                            AllowAnswerBack = allowReply,
                            Confidential = confidential,
                            EntryType = EntryTypes.WEB,
                            UMSWebGeneralSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID
                        };

                        if (smsModemError == false)
                        {
                            try
                            {
                                // SendSMS2User returns the id that is stored on the SMS; it is
                                // marked SENT only after that call returns without an exception.
                                sms.SMS_ID = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
                                sms.Status = SMSStatus.SENT;
                                sms.WhenSent = DateTime.Now;
                                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                            }
                            catch (UMSException UMSEx)
                            {
                                // A timeout is logged as TIMEOUT but does not set smsModemError,
                                // so later entries are still sent.
                                if (UMSEx.ExceptionCode == UMSExceptionCode.SMS_ModemTimeoutError)
                                {
                                    Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMS") + ") SendSMS2User Error " +
                                                                       " = " + UMSEx.Message + "\r\n" +
                                                                       "UserName = " + userInfo.Username + "\r\n" +
                                                                       "Domain = " + userInfo.Domain + "\r\n" +
                                                                       "Phonenumber = " + userInfo.PhoneNumber + "\r\n" +
                                                                       "Message = " + userInfo.Message, EventLogEntryType.Error);
                                    sms.Status = SMSStatus.TIMEOUT;
                                    await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                                }
                                else if (UMSEx.ExceptionCode != UMSExceptionCode.SMS_NumberSurveilanceViolationError)
                                {
                                    Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMS") + ") SendSMS2User Error " +
                                                                       " = " + UMSEx.Message + "\r\n" +
                                                                       "UserName = " + userInfo.Username + "\r\n" +
                                                                       "Domain = " + userInfo.Domain + "\r\n" +
                                                                       "Phonenumber = " + userInfo.PhoneNumber + "\r\n" +
                                                                       "Message = " + userInfo.Message, EventLogEntryType.Error);
                                    sms.Status = SMSStatus.MODEMERROR;
                                    await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                                    // Any other UMSException marks the modem as failed; from then
                                    // on entries go to the else branch below.
                                    smsModemError = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMS") + ") SendSMS2User Error " +
                                                                   " = " + ex.Message + "\r\n" +
                                                                   "UserName = " + userInfo.Username + "\r\n" +
                                                                   "Domain = " + userInfo.Domain + "\r\n" +
                                                                   "Phonenumber = " + userInfo.PhoneNumber + "\r\n" +
                                                                   "Message = " + userInfo.Message, EventLogEntryType.Error);
                                sms.Status = SMSStatus.MODEMERROR;
                                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                                smsModemError = true;
                            }
                        }
                        else
                        {
                            // Once the modem has failed, remaining entries are still written to
                            // the SMS log as MODEMERROR, so each has a record even though it was
                            // never sent.
                            sms.Status = SMSStatus.MODEMERROR;
                            await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                            Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMS") + ") WriteSMS2LogManual Modem error\r\n" +
                                                               "UserName = " + userInfo.Username + "\r\n" +
                                                               "Domain = " + userInfo.Domain + "\r\n" +
                                                               "Phonenumber = " + userInfo.PhoneNumber + "\r\n" +
                                                               "Message = " + userInfo.Message, EventLogEntryType.Error);
                        }
                        // Recorded after every outcome, including failures, so a repeat of the
                        // same pair later in the list is skipped.
                        sendSMSArr[counter] = userInfo.PhoneNumber + "\r\n" + userInfo.Message;
                        counter++;
                    }
                }
                else
                {
                    // Users flagged NeverReceiveSMS are not sent anything; they get only an event
                    // log entry and are not counted.
                    Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMS") + ") Brugere vil ikke modtage SMS\r\n" +
                                                       "UserName = " + userInfo.Username + "\r\n" +
                                                       "Domain = " + userInfo.Domain + "\r\n" +
                                                       "Phonenumber = " + userInfo.PhoneNumber + "\r\n" +
                                                       "Message = " + userInfo.Message, EventLogEntryType.Error);
                }
            }
            // When nothing was handled, the status text is left unchanged and the preview grid
            // stays bound.
            if (counter != 0)
            {
                SendSMSStatus.Text = Global_asax.GetTranslationText("there_is") + counter.ToString() + Global_asax.GetTranslationText("sms_messages_queued_check_the_log_for_status_");
                GridViewCsv.DataSource = null;
                GridViewCsv.DataBind();
            }
        }

        /// <summary>
        /// Rebuilds the send list from the bound grid: cell 0 is the number and cell 1 the message.
        /// The Status column is not read, so rows pass or fail only on the checks repeated below.
        /// </summary>
        protected async void SendSmsCsv(object sender, EventArgs e)
        {
            List<UserManagement.SMS> userToSMSInfo = new List<UserManagement.SMS>();
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
           
            foreach (GridViewRow row in GridViewCsv.Rows)
            {
                // HtmlDecode reverses the encoding the GridView applies to cell text; Trim also
                // removes the carriage return that a CRLF file leaves at the end of each line.
                string mobilNr = HttpUtility.HtmlDecode(row.Cells[0].Text).Trim();
                // A literal <br> in the message becomes a line break in the SMS, which is the
                // marker the page instructions describe.
                string besked = HttpUtility.HtmlDecode(row.Cells[1].Text).Trim().Replace("<br>", "\r\n");
                UserManagement.SMS userInfo = new UserManagement.SMS();

                // Rows with a blank number, a blank message, or a number that IsNumeric rejects
                // are dropped without notice here.
                if (!string.IsNullOrWhiteSpace(mobilNr) && !string.IsNullOrWhiteSpace(besked) && Global_asax.userManagement.IsNumeric(mobilNr))
                {

                    userInfo.Domain = UserVariablesObject.Domain;
                    userInfo.Username = UserVariablesObject.UserName;
                    userInfo.PhoneNumber = mobilNr;
                    userInfo.Message = besked;
                    userToSMSInfo.Add(userInfo);
                }
            }

            if (userToSMSInfo.Count > 0)
            {
                await SendSMS(userToSMSInfo);

                // The send button stays hidden until the next upload with a file makes BindGrid
                // show it again.
                BtnSendSms.Visible = false;
            }
        }

        protected void UploadCsv(object sender, EventArgs e)
        {
            // Clears the status and confirmation text left from an earlier send before the new
            // preview is built.
            SendSMSStatus.Text = "";
            ConfirmText.Text = "";
            BindGrid();
        }

        /// <summary>
        /// Builds the preview table from the uploaded file. The first non-blank line supplies the
        /// names of the first two columns, and a Status column is added. Every later line becomes a
        /// row with the number, the message and a status text. Without a file, the grid is emptied.
        /// </summary>
        void BindGrid()
        {
           
            string folderPath = Server.MapPath("~/SmsUploadFiles/");
            if (csvFileUpload.HasFile)
            {
                Directory.CreateDirectory(folderPath);
                // A random GUID name keeps the saved copy apart from other files in the upload
                // folder.
                string filePath = folderPath + Guid.NewGuid().ToString("N");
                csvFileUpload.SaveAs(filePath);
               
                 
                DataTable dt = new DataTable();
                bool firstRow = true;

                // The whole file is read and then deleted at once. Splitting on '\n' alone leaves
                // a trailing '\r' on lines from CRLF files.
                string[] fileLines = File.ReadAllText(filePath, GetEncoding(filePath)).Split('\n');
                File.Delete(filePath);
                foreach (string str in fileLines)
                {
                   
            
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                       
                        // Only the first two fields are used for validation. col2 ends at the next
                        // semicolon, while the stored message cell below keeps the rest of the
                        // line.
                        string col1 = HttpUtility.HtmlDecode(str.Split(';')[0]);
                        string col2 = str.Split(';').Length > 1 ? HttpUtility.HtmlDecode(str.Split(';')[1]) : ""; 
                        if (firstRow)
                        {
                            dt.Columns.AddRange(new DataColumn[3] { new DataColumn() { ColumnName = col1, DataType = typeof(String) },
                                              new DataColumn() { ColumnName = col2, DataType = typeof(String) },
                                              new DataColumn() {ColumnName = "Status", DataType = typeof(String) } });
                        }
                        else
                        {
                            bool writeToDB = true;
                            bool IsValid = true;

                            // A blank number or blank message stops the row from being sent but
                            // keeps IsValid true, so the status reports missing text.
                            if (String.IsNullOrWhiteSpace(col1))
                            {
                                 writeToDB = false;
                            }
                            if (String.IsNullOrWhiteSpace(col2))
                            {
                                writeToDB = false;
                            }
                           
                            // A number that fails IsNumeric sets IsValid false, so the format
                            // message replaces the missing-text one.
                            if (!Global_asax.userManagement.IsNumeric(col1) && !firstRow)
                            {
                                
                                    writeToDB = false;
                                    IsValid = false;
                                
                            }
                            
                            dt.Rows.Add();

                            int i = 0;
                            // Splitting into at most two parts keeps semicolons inside the
                            // message. For example, "4512345678;Hi; see you" gives the cells
                            // "4512345678" and "Hi; see you". These cells hold the raw, undecoded
                            // text.
                            foreach (string cell in str.Split(new[] { ';' }, 2))
                            {
                                dt.Rows[dt.Rows.Count - 1][i] = cell;
                                i++;
                            }
                            if (writeToDB == false)
                            {
                                if (IsValid == true)
                                {
                                    // Column 2 is the Status column added with the header row.
                                    dt.Rows[dt.Rows.Count - 1][2] = "Tekst mangler, besked til " + col1 + " bliver ikke sendt!";
                                }
                                else
                                {
                                    dt.Rows[dt.Rows.Count - 1][2] = "Mobil nummer: " + col1+" er ikke i rigtig format!";
                                }
                                
                            }
                            else
                            {
                                dt.Rows[dt.Rows.Count - 1][2] = "OK";
                            }
                        }
                        
                        // Set only after a non-blank line has been handled, so leading blank lines
                        // do not take the header's place.
                        if (firstRow)
                            firstRow = false;
                    }
                }

                GridViewCsv.DataSource = dt;
                GridViewCsv.DataBind();
                BtnSendSms.Visible = true;

            }
            else
            {
                GridViewCsv.DataSource = null;
                GridViewCsv.DataBind();
            }
            // Runs after every call, with or without a file, and removes everything in the upload
            // folder.
            ClearFolder(folderPath);
        }
       
        void ChangeLanguage()
        {
           
            BtnSendSms.Text = Global_asax.GetTranslationText("send");
            // The header and help text are fixed strings here; only the button text goes through
            // the translation lookup.
            module_header.Text = "Afsendelse af sms fra en CSV fil";
            module_text.Text = "Her kan du uploade en CSV fil med beskeder og afsende dem på en gang. CSV format: Mobil;Besked. <xmp style='color:white;'>Der kan benyttes <br></xmp><br /><br />";
           
        }
        /// <summary>
        /// Recursively deletes every file and subfolder under FolderName but keeps the folder
        /// itself. The read-only flag is cleared first so that Delete does not fail on read-only
        /// files.
        /// </summary>
        void ClearFolder(string FolderName)
        {
            DirectoryInfo dir = new DirectoryInfo(FolderName);

            foreach (FileInfo fi in dir.GetFiles())
            {
                fi.IsReadOnly = false;
                fi.Delete();
            }

            foreach (DirectoryInfo di in dir.GetDirectories())
            {
                ClearFolder(di.FullName);
                di.Delete();
            }
        }
        /// <summary>
        /// Picks the decoding for the uploaded file from its first four bytes. A file shorter than
        /// four bytes leaves the unread bytes at zero.
        /// </summary>
        private Encoding GetEncoding(string filename)
        {
            // Read the BOM
            var bom = new byte[4];
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                file.Read(bom, 0, 4);
            }

            // Analyze the BOM
            if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76) return Encoding.UTF7;
            if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) return Encoding.UTF8;
            if (bom[0] == 0xff && bom[1] == 0xfe) return Encoding.Unicode; //UTF-16LE
            if (bom[0] == 0xfe && bom[1] == 0xff) return Encoding.BigEndianUnicode; //UTF-16BE
            if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff) return Encoding.UTF32;
            // A file with none of the listed byte-order marks, such as UTF-8 saved without one, is
            // read with Encoding.Default.
            return Encoding.Default;
        }

      
    }
}
